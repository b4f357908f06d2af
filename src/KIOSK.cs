/*
 * Loads one KIOSKTanim record by code and prepares in-memory state from it: permission tables
 * parsed from its XML Data, up to four StokDepo objects chosen for the current user, a
 * CariKartList and a POSTanimList. The public operations check that state, and KIOSKData_Onay in
 * particular, before they touch the database. Each write opens a connection with Baglan, saves
 * HavuzIslem headers with HavuzStok or HavuzCari lines between BlokBaslat and BlokBitir, and
 * reports its outcome in m_objServis.m_objSonuc. Every matching *Sil method finds the header it
 * must remove by the same field set its writer stored, often with KayitZamani compared to the
 * second. SatisUretim adjusts linked production after a Satis record is written or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;

namespace fenbeRel
{
    /// <summary>
    /// Holds the state of one loaded kiosk. Nearly every public method returns false or null until
    /// the constructor has set m_objServis and m_objKIOSK and loaded the depots, so a failed
    /// constructor leaves an object that refuses all work.
    /// </summary>
    public class KIOSK
    {
        /// <summary>
        /// Service used for connections, transactions, results and the active user. It stays null
        /// when the constructor gets a null service or a blank code, and most methods test this
        /// field first.
        /// </summary>
        Servis m_objServis = null;
        /// <summary>
        /// Loaded KIOSKTanim. The constructor assigns it only after a lookup that returns an ID
        /// greater than 0, so a non-null value means a real record was found.
        /// </summary>
        KIOSKTanim m_objKIOSK = null;

        /// <summary>
        /// Builds a StokTransfer bound to this kiosk. It returns null when the kiosk is not loaded
        /// or when the object's own Kontrol call fails, so callers get either a checked object or
        /// nothing.
        /// </summary>
        public StokTransfer StokTransfer(DateTime tarih, DateTime islemzamani, string cikisdepokod, string girisdepokod)
        {
            if (m_objServis == null) return null;
            if (m_objKIOSK == null) return null;
            // KIOSKData is built in the constructor's first DataYukle call, so this null check
            // matters only when that call failed before the DataSet was created.
            if (KIOSKData == null) return null;
            StokTransfer objStokTransfer = new StokTransfer(m_objServis, tarih, islemzamani, cikisdepokod, girisdepokod);
            // setKIOSK runs before Kontrol, so the checks inside Kontrol can already see this
            // kiosk and its depots.
            objStokTransfer.setKIOSK(this);
            if (!objStokTransfer.Kontrol()) return null;
            return objStokTransfer;
        }

        /// <summary>
        /// Returns 0 while no KIOSKTanim is loaded. The write methods copy this value into
        /// HavuzIslem.KIOSKID, and the delete filters use it to match records.
        /// </summary>
        public long ID
        {
            get
            {
                if (m_objKIOSK == null) return 0;
                return m_objKIOSK.ID;
            }
        }

        /// <summary>
        /// Returns an empty string while no KIOSKTanim is loaded, otherwise the record's Kod.
        /// </summary>
        public string Kod
        {
            get
            {
                if (m_objKIOSK == null) return "";
                return m_objKIOSK.Kod;
            }
        }

        /// <summary>
        /// Returns an empty string while no KIOSKTanim is loaded, otherwise the record's Isim.
        /// </summary>
        public string Isim
        {
            get
            {
                if (m_objKIOSK == null) return "";
                return m_objKIOSK.Isim;
            }
        }

        /// <summary>
        /// User whose ID is matched against KullaniciID in the permission tables. It is replaced by
        /// the service user in the constructor and by KullaniciDegistir. HavuzIslem rows are
        /// stamped with m_objServis.m_objKullanici instead, so the two users can differ after a
        /// switch.
        /// </summary>
        internal MerkezKullanici m_objKullanici = null;

        /// <summary>
        /// Cari accounts this kiosk may use. The constructor fills it, CariBul searches it, and
        /// SatisYetki refuses a sale to a cari whose Kod is not in it.
        /// </summary>
        internal CariKartList m_lstCari = new CariKartList();
        /// <summary>
        /// POS definitions whose DepoID is one of the loaded depots, filled by POSYukle. The Satis
        /// and tahsilat methods resolve poskod through its indexer.
        /// </summary>
        internal POSTanimList m_lstPOSTanim = new POSTanimList();

        /// <summary>
        /// In-memory permission data. It holds GenelDepo, UretimDepo, DagitimDepo, TezgahDepo and
        /// Sistem with rows of DepoID, KullaniciID, IslemKod, HedefTip and HedefID, plus the
        /// OdemeTipTanim and PIN tables.
        /// </summary>
        DataSet KIOSKData = null;

        /// <summary>
        /// Depots resolved for m_objKullanici by DepoYukle. A field stays null when no permission
        /// row names a depot of its kind or when that depot fails to load.
        /// </summary>
        internal StokDepo m_objGenelDepo = null;
        /// <summary>
        /// Also resolved by DepoYukle, from the UretimDepo table.
        /// </summary>
        internal StokDepo m_objUretimDepo = null;
        /// <summary>
        /// Also resolved by DepoYukle, from the DagitimDepo table.
        /// </summary>
        internal StokDepo m_objDagitimDepo = null;
        /// <summary>
        /// Tezgah depot. Sales, tahsilat, avans and masraf all need it, and TezgahKasa reads the
        /// kasa from the rows for this depot.
        /// </summary>
        internal StokDepo m_objTezgahDepo = null;

        /// <summary>
        /// Rebuilds KIOSKData from m_objKIOSK.Data. The first call creates the schema and later
        /// calls only clear the rows. After that, the XML is read and its rows are copied into the
        /// matching tables with typed values. An empty Data value or unreadable XML leaves every
        /// table empty.
        /// </summary>
        void DataYukle()
        {
            // The schema is created once. Because a second call keeps the same DataSet, DepoYukle
            // and KIOSKData_Onay can rely on the table and column names defined here.
            if (KIOSKData == null)
            {
                KIOSKData = new DataSet();

                // These five tables share one column layout. DepoTip maps a depot type to one of
                // the first four names, and an unknown type gives a name that is not in the set.
                KIOSKData.Tables.Add("GenelDepo");
                KIOSKData.Tables.Add("UretimDepo");
                KIOSKData.Tables.Add("DagitimDepo");
                KIOSKData.Tables.Add("TezgahDepo");
                KIOSKData.Tables.Add("Sistem");

                // The columns are typed (long, int, string), so the casts in DepoYukle and
                // KIOSKData_Onay work, and AllowDBNull=false makes a row insert fail when a value
                // is missing.
                foreach (DataTable dt in KIOSKData.Tables)
                {
                    dt.Columns.Add("DepoID", typeof(long));
                    dt.Columns.Add("KullaniciID", typeof(long));
                    dt.Columns.Add("IslemKod", typeof(int));
                    dt.Columns.Add("HedefTip", typeof(string));
                    dt.Columns.Add("HedefID", typeof(long));
                    foreach (DataColumn dc in dt.Columns)
                        dc.AllowDBNull = false;
                    dt.AcceptChanges();
                }

                // OdemeTipTanim gets default values for Bilgi and Banka, so a row with only Kod
                // and Tip still passes the not-null rule.
                DataTable dtOdemeTipTanim = new DataTable("OdemeTipTanim");
                dtOdemeTipTanim.Columns.Add("Kod", typeof(string));
                dtOdemeTipTanim.Columns.Add("Tip", typeof(int));
                dtOdemeTipTanim.Columns.Add("Bilgi", typeof(string));
                dtOdemeTipTanim.Columns["Bilgi"].DefaultValue = "";
                dtOdemeTipTanim.Columns.Add("Banka", typeof(long));
                dtOdemeTipTanim.Columns["Banka"].DefaultValue = 0L;
                foreach (DataColumn dc in dtOdemeTipTanim.Columns)
                    dc.AllowDBNull = false;
                KIOSKData.Tables.Add(dtOdemeTipTanim);

                // PIN maps a KullaniciID to a PINKod string. This code only fills the table and
                // does not read it.
                DataTable dtPIN = new DataTable("PIN");
                dtPIN.Columns.Add("KullaniciID", typeof(long));
                dtPIN.Columns.Add("PINKod", typeof(string));
                foreach (DataColumn dc in dtPIN.Columns)
                    dc.AllowDBNull = false;
                KIOSKData.Tables.Add(dtPIN);

                // AcceptChanges marks the empty schema as unchanged, so the first import starts
                // from a clean state.
                KIOSKData.AcceptChanges();
            }
            else
            {
                // On a reload, clearing the rows keeps the column definitions. Any DataTable or
                // DataRow reference held elsewhere stays attached to the same objects.
                foreach (DataTable dt in KIOSKData.Tables)
                {
                    dt.Rows.Clear();
                    dt.AcceptChanges();
                }
            }
            
            // The first call from the constructor ends here because m_objKIOSK is still null. That
            // call only builds the schema.
            if (m_objKIOSK == null) return;
            // A kiosk with no XML Data keeps every permission table empty, so every KIOSKData_Onay
            // check fails for it.
            if (m_objKIOSK.Data == "") return;

            // The XML goes into a scratch DataSet first, so a parse error cannot leave KIOSKData
            // half filled.
            DataSet tmp = new DataSet();

            // A parse failure returns quietly with all tables already cleared. The built-in
            // OdemeTipTanim row is also missing in that case, because it is added after this
            // point.
            try
            {
                using (StringReader sr = new StringReader(m_objKIOSK.Data))
                    tmp.ReadXml(sr);
            }
            catch
            {
                return;
            }

            // A fixed row with Kod " NAKİT" and Tip 110 is added before the imported rows, so it
            // is the first row of OdemeTipTanim whenever the XML parses. The Kod starts with a
            // space as written. PersonelAvans and Masraf use the same Tip value 110 as OdemeTipi.
            DataRow dr = KIOSKData.Tables["OdemeTipTanim"].NewRow();

            dr["Kod"] = " NAKİT";
            dr["Tip"] = 110;
            dr["Bilgi"] = "";
            dr["Banka"] = 0L;
            KIOSKData.Tables["OdemeTipTanim"].Rows.Add(dr);

            // Each table in the XML is routed by its name. OdemeTipTanim and PIN have their own
            // column sets, and any other name is taken as a depot permission table.
            foreach (DataTable dt in tmp.Tables)
            {
                // Each field is converted to the target column type. Inside this loop, a missing
                // column or a value that cannot be converted throws, and nothing catches it
                // outside the parse step.
                if (dt.TableName == "OdemeTipTanim")
                {
                    foreach (DataRow _dr in dt.Rows)
                    {
                        DataRow ndr = KIOSKData.Tables[dt.TableName].NewRow();
                        ndr["Kod"] = _dr["Kod"].ToString();
                        ndr["Tip"] = Convert.ToInt32(_dr["Tip"]);
                        ndr["Bilgi"] = _dr["Bilgi"].ToString();
                        ndr["Banka"] = Convert.ToInt64(_dr["Banka"]);
                        KIOSKData.Tables[dt.TableName].Rows.Add(ndr);
                    }
                    KIOSKData.Tables[dt.TableName].AcceptChanges();
                    continue;
                }
                // PIN rows are copied as KullaniciID and PINKod pairs, and continue skips the
                // general branch below.
                if (dt.TableName == "PIN")
                {
                    foreach (DataRow _dr in dt.Rows)
                    {
                        DataRow ndr = KIOSKData.Tables[dt.TableName].NewRow();
                        ndr["KullaniciID"] = Convert.ToInt64(_dr["KullaniciID"]);
                        ndr["PINKod"] = _dr["PINKod"].ToString();
                        KIOSKData.Tables[dt.TableName].Rows.Add(ndr);
                    }
                    KIOSKData.Tables[dt.TableName].AcceptChanges();
                    continue;
                }
                // The DataTableCollection indexer returns null for an unknown name, so XML tables
                // that match no predefined table, such as AracDepo, are ignored.
                if (KIOSKData.Tables[dt.TableName] != null)
                {
                    foreach (DataRow _dr in dt.Rows)
                    {
                        DataRow ndr = KIOSKData.Tables[dt.TableName].NewRow();
                        // All five columns are copied, and DepoID, KullaniciID and HedefID become
                        // long values. The rows are only added, with no duplicate check, so
                        // repeated XML rows become repeated permission rows.
                        ndr["DepoID"] = Convert.ToInt64(_dr["DepoID"]);
                        ndr["KullaniciID"] = Convert.ToInt64(_dr["KullaniciID"]);
                        ndr["IslemKod"] = Convert.ToInt32(_dr["IslemKod"]);
                        ndr["HedefTip"] = Convert.ToString(_dr["HedefTip"]);
                        ndr["HedefID"] = Convert.ToInt64(_dr["HedefID"]);
                        KIOSKData.Tables[dt.TableName].Rows.Add(ndr);
                    }
                    KIOSKData.Tables[dt.TableName].AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Fills m_lstPOSTanim with the POS definitions of the loaded depots. The filter is built
        /// as an OR list, for example Genel 5 and Tezgah 9 give "DepoID=5 or DepoID=9". With no
        /// depot loaded the list stays empty and no query runs.
        /// </summary>
        void POSYukle(SqlConnection scn)
        {
            // The list is cleared first, so a user switch with no depots leaves no POS from the
            // earlier user.
            m_lstPOSTanim.Clear();
            string k = "";
            if (m_objGenelDepo != null)
                k = "DepoID=" + m_objGenelDepo.ID.ToString();
            if (m_objDagitimDepo != null)
            {
                if (k != "") k += " or ";
                k += "DepoID=" + m_objDagitimDepo.ID.ToString();
            }
            if (m_objTezgahDepo != null)
            {
                if (k != "") k += " or ";
                k += "DepoID=" + m_objTezgahDepo.ID.ToString();
            }
            if (m_objUretimDepo != null)
            {
                if (k != "") k += " or ";
                k += "DepoID=" + m_objUretimDepo.ID.ToString();
            }
            // Load uses the service transaction m_objTrn and no sort order.
            if (k != "")
                m_lstPOSTanim.Load(scn, m_objServis.m_objTrn, k, "");
        }

        /// <summary>
        /// Switches the active user after checking the name and password against a MerkezKullanici
        /// record. The depots and POS list are reloaded for the new user, and m_objKullanici
        /// changes only when every step reaches the end.
        /// </summary>
        public void KullaniciDegistir(string kullaniciadi, string sifre)
        {
            // Empty name or password does nothing, with no error result set. The same holds for
            // the early exits below.
            if (m_objServis == null || kullaniciadi == "" || sifre == "") return;
            // The user lookup uses a separate connection opened with Baglan(true), and that
            // connection is closed and disposed right after the lookup.
            SqlConnection scn = m_objServis.Baglan(true);
            if (scn == null) return;
            // The lookup passes a null transaction, so it does not join m_objTrn.
            MerkezKullanici tmp = new MerkezKullanici(scn, null, kullaniciadi);
            scn.Close();
            scn.Dispose();
            // A missing user (ID 0 or less) and a wrong password end the same way. The password
            // check is a plain string comparison with the stored Sifre.
            if (tmp.ID <= 0 || tmp.Sifre != sifre) return;
            // A second connection loads the depots. DepoYukle first resets all four depot fields,
            // so if it runs and later steps fail, the old depots are gone while m_objKullanici
            // still holds the old user.
            scn = m_objServis.Baglan(false);
            if (scn == null) return;
            // DepoYukle must run before POSYukle, because the POS filter is built from the depot
            // fields it sets.
            DepoYukle(scn, m_objServis.m_objTrn, tmp.ID);
            POSYukle(scn);
            m_objServis.BaglantiKapat(scn);
            // Assigned last, so every later KIOSKData_Onay check uses the new user ID.
            m_objKullanici = tmp;
        }

        /// <summary>
        /// Picks one depot of each kind for kullaniciid from the permission tables and loads it. A
        /// kind stays null when no row gives a positive DepoID or when the loaded StokDepo comes
        /// back with a different ID.
        /// </summary>
        internal void DepoYukle(SqlConnection scn, SqlTransaction trn, long kullaniciid)
        {
            // The fields are reset before any guard, so a call with a null connection, as the
            // constructor makes, clears the depots.
            m_objGenelDepo = null;
            m_objUretimDepo = null;
            m_objDagitimDepo = null;
            m_objTezgahDepo = null;

            if (scn == null || KIOSKData == null) return;
            long GenelDepoID = 0, UretimDepoID = 0, DagitimDepoID = 0, TezgahDepoID = 0;

            // Every table is scanned, but only the four depot table names take part. When several
            // rows match the same user, the last one wins: rows with DepoID 3 then 8 for the same
            // user give 8.
            foreach (DataTable dt in KIOSKData.Tables)
                foreach (DataRow dr in dt.Rows)
                {
                    // The casts work because DataYukle typed these columns as long and marked them
                    // not null.
                    if (dt.TableName == "GenelDepo" && (long)dr["KullaniciID"] == kullaniciid && (long)dr["DepoID"] > 0)
                        GenelDepoID = (long)dr["DepoID"];
                    if (dt.TableName == "UretimDepo" && (long)dr["KullaniciID"] == kullaniciid && (long)dr["DepoID"] > 0)
                        UretimDepoID = (long)dr["DepoID"];
                    if (dt.TableName == "DagitimDepo" && (long)dr["KullaniciID"] == kullaniciid && (long)dr["DepoID"] > 0)
                        DagitimDepoID = (long)dr["DepoID"];
                    if (dt.TableName == "TezgahDepo" && (long)dr["KullaniciID"] == kullaniciid && (long)dr["DepoID"] > 0)
                        TezgahDepoID = (long)dr["DepoID"];
                }

            // The four blocks below are alike. Each loads a depot by ID and keeps it only when the
            // loaded ID equals the requested one, which rules out a failed or empty load.
            StokDepo depo;

            depo = null;
            if (GenelDepoID > 0)
            {
                depo = new StokDepo();
                depo.Load(scn, trn, "ID=" + GenelDepoID.ToString());
                // A failed Load leaves depo.ID at a value other than the requested one, so the
                // field stays null with no error reported.
                if (depo.ID == GenelDepoID) m_objGenelDepo = depo;
            }

            depo = null;
            if (UretimDepoID > 0)
            {
                depo = new StokDepo();
                depo.Load(scn, trn, "ID=" + UretimDepoID.ToString());
                if (depo.ID == UretimDepoID) m_objUretimDepo = depo;
            }

            depo = null;
            if (DagitimDepoID > 0)
            {
                depo = new StokDepo();
                depo.Load(scn, trn, "ID=" + DagitimDepoID.ToString());
                if (depo.ID == DagitimDepoID) m_objDagitimDepo = depo;
            }

            depo = null;
            if (TezgahDepoID > 0)
            {
                depo = new StokDepo();
                depo.Load(scn, trn, "ID=" + TezgahDepoID.ToString());
                if (depo.ID == TezgahDepoID) m_objTezgahDepo = depo;
            }
        }

        /// <summary>
        /// Builds the kiosk from its code. Order matters: the first DataYukle builds the schema,
        /// m_objKIOSK is set, the second DataYukle reads its XML, DepoYukle uses those tables, and
        /// POSYukle uses those depots. Any failure returns early and leaves a mostly inert object.
        /// </summary>
        public KIOSK(Servis servis, string kod)
        {
            // Everything starts empty, so each early return below leaves no partial state from an
            // earlier object.
            m_objServis = null;
            m_objKIOSK = null;
            m_objKullanici = null;

            m_lstCari.Clear();
            m_lstPOSTanim.Clear();

            // With m_objKIOSK still null, this call only creates the empty schema. The second call
            // later fills it.
            DataYukle();
            // Passing a null connection makes DepoYukle only clear the four depot fields.
            DepoYukle(null, null, 0);

            // A null service or blank code leaves m_objServis null, and then every method returns
            // false or null.
            if (servis == null) return;
            if (kod.Trim() == "") return;

            // The service is stored before the lookup, so a kiosk that is not found still has a
            // service but no m_objKIOSK.
            m_objServis = servis;

            // Baglan(false) joins the service's transaction state, and m_objTrn is passed to every
            // load below.
            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return;

            KIOSKTanim tmp = new KIOSKTanim(scn, m_objServis.m_objTrn, kod);
            // A kiosk that is not found is the only branch here that sets a specific Sonuc, a
            // message with source "KIOSK".
            if (tmp.ID <= 0)
            {
                m_objServis.m_objSonuc = new Sonuc(false, "KIOSK", "KIOSK bulunamadı");
                m_objServis.BaglantiKapat(scn);
                return;
            }

            // Cari filter, first part: cari accounts linked to this kiosk through NesneBaglanti
            // rows with Modul KIOSK_Tezgah, KaynakTip KIOSK, HedefTip Cari and SayisalDeger
            // greater than 0.
            string k = "(ID in (select HedefID from NesneBaglanti where Modul='KIOSK_Tezgah' and KaynakTip='KIOSK' and HedefTip='Cari' and SayisalDeger>0 and KaynakID=" + tmp.ID.ToString() + "))";
            // Second part, joined with OR: active cari accounts whose Tip is none of 10, 20, 90 or
            // 100. Linked accounts qualify whatever their Tip or CariAktif value.
            k += " or (Tip<>10 and Tip<>20 and Tip<>90 and Tip<>100 and CariAktif=1)";

            // Sorted by Tip then Kod. This is the order in which Veri later lists them.
            m_lstCari.Load(scn, m_objServis.m_objTrn, k, "Tip,Kod");

            // m_objKIOSK is set here, after the cari list loads and before the second DataYukle,
            // which reads m_objKIOSK.Data.
            m_objKIOSK = tmp;

            DataYukle();
            // The depots are resolved for the service's current user. That user's ID must be
            // available here, because the line reads m_objKullanici.ID directly.
            DepoYukle(scn, m_objServis.m_objTrn, m_objServis.m_objKullanici.ID);
            POSYukle(scn);

            m_objServis.BaglantiKapat(scn);

            // The permission user is set last. Until this line m_objKullanici is null, and
            // KIOSKData_Onay returns false.
            m_objKullanici = m_objServis.m_objKullanici;
        }

        /// <summary>
        /// Most specific permission check. It is true when the named table has a row for depoid,
        /// the current m_objKullanici, islemkod, HedefTip and HedefID together. An unknown table
        /// name, such as AracDepo, or no loaded user gives false.
        /// </summary>
        internal bool KIOSKData_Onay(string tablo, long depoid, int islemkod, string HedefTip, long HedefID)
        {
            if (m_objServis == null) return false;
            if (m_objKIOSK == null) return false;
            if (KIOSKData == null) return false;
            if (KIOSKData.Tables[tablo] == null) return false;
            if (m_objKullanici == null) return false;
            bool a = false;
            foreach (DataRow dr in KIOSKData.Tables[tablo].Rows)
            {
                // The row must match on every field, and the first match ends the scan. An empty
                // table gives false.
                if ((long)dr["DepoID"] == depoid && (long)dr["KullaniciID"] == m_objKullanici.ID && (int)dr["IslemKod"] == islemkod && dr["HedefTip"].ToString() == HedefTip && (long)dr["HedefID"] == HedefID)
                {
                    a = true;
                    break;
                }
            }
            return a;
        }
        /// <summary>
        /// Same check without HedefID, so any target ID of the given HedefTip passes.
        /// </summary>
        internal bool KIOSKData_Onay(string tablo, long depoid, int islemkod, string HedefTip)
        {
            if (m_objServis == null) return false;
            if (m_objKIOSK == null) return false;
            if (KIOSKData == null) return false;
            if (KIOSKData.Tables[tablo] == null) return false;
            if (m_objKullanici == null) return false;
            bool a = false;
            foreach (DataRow dr in KIOSKData.Tables[tablo].Rows)
            {
                if ((long)dr["DepoID"] == depoid && (long)dr["KullaniciID"] == m_objKullanici.ID && (int)dr["IslemKod"] == islemkod && dr["HedefTip"].ToString() == HedefTip)
                {
                    a = true;
                    break;
                }
            }
            return a;
        }
        /// <summary>
        /// Loosest check, on depot, user and IslemKod only. The permission gates in this class use
        /// this overload with codes such as 1020, 1320, 1330, 4010-4040, 5120 and 5130.
        /// </summary>
        internal bool KIOSKData_Onay(string tablo, long depoid, int islemkod)
        {
            if (m_objServis == null) return false;
            if (m_objKIOSK == null) return false;
            if (KIOSKData == null) return false;
            if (KIOSKData.Tables[tablo] == null) return false;
            if (m_objKullanici == null) return false;
            bool a = false;
            foreach (DataRow dr in KIOSKData.Tables[tablo].Rows)
            {
                if ((long)dr["DepoID"] == depoid && (long)dr["KullaniciID"] == m_objKullanici.ID && (int)dr["IslemKod"] == islemkod)
                {
                    a = true;
                    break;
                }
            }
            return a;
        }

        /// <summary>
        /// Finds the kasa account of the Tezgah depot. It selects permission rows for that depot
        /// and user with IslemKod 0 and HedefTip 'Kasa', and returns the first HedefID that loads
        /// as a CariKart of Tip Kasa. Sales with tahsilat, tahsilat and odeme, avans and masraf all
        /// need a result here.
        /// </summary>
        CariKart TezgahKasa(SqlConnection scn, SqlTransaction trn)
        {
            if (m_objServis == null) return null;
            if (m_objKIOSK == null) return null;
            if (m_objTezgahDepo == null) return null;
            if (m_objKullanici == null) return null;
            if (KIOSKData == null) return null;
            // The Kontrol result must be true as well. Unlike the permission checks, this one runs
            // on every call.
            if (!m_objServis.Kontrol()) return null;
            if (m_objTezgahDepo.ID <= 0) return null;
            if (m_objKullanici.ID <= 0) return null;
            // The table name comes from the depot's Tip rather than a fixed "TezgahDepo", so a
            // depot with another Tip is looked up in that Tip's table.
            string tablo = DepoTip(m_objTezgahDepo.Tip);
            if (tablo == "") return null;
            if (KIOSKData.Tables[tablo] == null) return null;
            // This is a DataTable.Select filter run in memory on KIOSKData, not an SQL query.
            string k = "DepoID=" + m_objTezgahDepo.ID.ToString() + " and KullaniciID=" + m_objKullanici.ID.ToString();
            k += " and IslemKod=0" + " and HedefTip='" + "Kasa" + "'";
            DataRow[] drs = KIOSKData.Tables[tablo].Select(k);
            // Several kasa rows may exist. Rows whose HedefID does not load, or loads as a
            // non-Kasa account, are skipped, and the first valid one wins.
            foreach (DataRow dr in drs)
            {
                CariKart kasa = new CariKart();
                kasa.Load(scn, trn, "ID=" + dr["HedefID"].ToString());
                if (kasa.ID <= 0) continue;
                if (kasa.Tip != CariTipi.Kasa) continue;
                return kasa;
            }
            return null;
        }

        /// <summary>
        /// Decides whether the user may write or remove a sale on the Tezgah depot. The cari must
        /// be in m_lstCari, no line may have a zero price, and each kind of line present needs its
        /// own permission code. With a null kalemtablo only the depot and cari checks apply.
        /// </summary>
        bool SatisYetki(CariKart cari, bool iade, DataTable kalemtablo)
        {
            if (m_objTezgahDepo == null) return false;
            if (m_objTezgahDepo.ID <= 0) return false;
            // A null cari passes. A given cari is checked by Kod against the kiosk's list.
            if (cari != null && m_lstCari.IndexOf(cari.Kod) < 0) return false;
            bool fiyatsiz = false, tazesatis = false, bayatsatis = false;
            // The rows are read as double Fiyat and bool Bayat. StokKalemTablo.Tablo must give
            // those column types, or the casts throw.
            if (kalemtablo != null)
            {
                foreach (DataRow dr in kalemtablo.Rows)
                {
                    // One zero-priced line rejects the whole table. The loop still runs to the
                    // end, and the rejection happens after it.
                    if ((double)dr["Fiyat"] == 0) fiyatsiz = true;
                    if ((bool)dr["Bayat"]) bayatsatis = true;
                    if (!((bool)dr["Bayat"])) tazesatis = true;
                }
                // Each flag records whether at least one line of its kind is present. A table with
                // two fresh lines and one Bayat line sets both tazesatis and bayatsatis.
                if (fiyatsiz) return false;
            }
            // DepoTip gives the permission table, so an unmapped depot Tip fails here.
            string tablo = DepoTip(m_objTezgahDepo.Tip);
            if (tablo == "") return false;
            // The codes stack: a non-iade sale with fresh and Bayat lines needs both 4010 and
            // 4030, and an iade with only fresh lines needs 4020.
            bool val = true;
            if (!iade && tazesatis) val = val && KIOSKData_Onay(tablo, m_objTezgahDepo.ID, 4010);
            if (iade && tazesatis) val = val && KIOSKData_Onay(tablo, m_objTezgahDepo.ID, 4020);
            if (!iade && bayatsatis) val = val && KIOSKData_Onay(tablo, m_objTezgahDepo.ID, 4030);
            if (iade && bayatsatis) val = val && KIOSKData_Onay(tablo, m_objTezgahDepo.ID, 4040);
            return val;
        }

        /// <summary>
        /// Keeps production records in step with a Satis record. For each stock line that exactly
        /// one production plan of the selling depot makes through its Recete, it reads the current
        /// Uretilen amount, adds the line's Miktar2 (or subtracts it when sil is true), deletes the
        /// production and re-creates it with the new total. An optional stok limits the work to
        /// that stock.
        /// </summary>
        bool SatisUretim(HavuzIslem havuz, bool sil, StokKarti stok = null)
        {
            // Each non-applicable case returns true: no service, no record, an unsaved record, a
            // record with no KIOSKID, or a Kod other than "Satis". So SatisIade and Bedelsiz
            // records never change production.
            if (m_objServis == null) return true;
            if (havuz == null) return true;
            if (!m_objServis.Kontrol()) return true;
            if (havuz.ID <= 0) return true;
            if (havuz.KIOSKID <= 0) return true;
            if (havuz.Kod != "Satis") return true;

            // A separate connection is opened here. From SatisSil and SatisFisSil this runs while
            // the caller still holds its own connection and before the caller's block starts.
            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            ResultInfo sonuc;

            // The plans are keyed by the selling depot. No plans means nothing to adjust, which
            // counts as success.
            HavuzSatisUretimPlanList lstUP = new HavuzSatisUretimPlanList();
            sonuc = lstUP.Load(scn, m_objServis.m_objTrn, "SatisDepoID=" + havuz.DepoID.ToString());
            if (!sonuc.Success) { m_objServis.BaglantiKapat(scn); return false; }

            // The connection is closed on each return from here on. Load failures return false,
            // and empty lists return true.
            if (lstUP.Count <= 0) { m_objServis.BaglantiKapat(scn); return true; }

            // The stock lines of the record, loaded by IslemID.
            HavuzStokList lstH = new HavuzStokList();
            sonuc = lstH.Load(scn, m_objServis.m_objTrn, "IslemID=" + havuz.ID.ToString());
            if (!sonuc.Success) { m_objServis.BaglantiKapat(scn); return false; }
            // A record with no stock lines has nothing to adjust.
            if (lstH.Count <= 0) { m_objServis.BaglantiKapat(scn); return true; }

            // Lines with no stock, a Miktar2 of 0 or less, or a stock other than the requested one
            // are skipped.
            foreach (HavuzStok stokhavuz in lstH)
            {
                if (stokhavuz.StokID <= 0) continue;
                if (stokhavuz.Miktar2 <= 0) continue;
                if (stok != null && stokhavuz.StokID != stok.ID) continue;

                HavuzSatisUretimPlan planhavuz = null;
                Recete objRcete = null;

                // Each plan's Recete is loaded for each stock line, and a Recete load failure
                // aborts the whole method with false.
                foreach (HavuzSatisUretimPlan _planhavuz in lstUP)
                {
                    Recete _objRcete = new Recete();
                    sonuc = _objRcete.Load(scn, m_objServis.m_objTrn, "ID=" + _planhavuz.ReceteID.ToString());
                    if (!sonuc.Success) { m_objServis.BaglantiKapat(scn); return false; }
                    // The plan is used only when exactly one plan's Recete produces the stock. A
                    // second match sets planhavuz back to null and ends the scan, so an ambiguous
                    // stock is skipped.
                    if (stokhavuz.StokID == _objRcete.StokID)
                        if (planhavuz == null)
                        {
                            planhavuz = _planhavuz;
                            objRcete = _objRcete;
                        }
                        else
                        {
                            planhavuz = null;
                            break;
                        }
                }
                // From here, failures or out-of-range values skip the line with continue, and the
                // method still returns true at the end.
                if (planhavuz == null) continue;
                if (planhavuz.SatisDepoID <= 0) continue;
                if (planhavuz.UretimDepoID <= 0) continue;
                if (planhavuz.ReceteID <= 0) continue;

                // Both depots are loaded to get their Kod values, which the Uretim calls need.
                StokDepo uretimdepo = new StokDepo();
                sonuc = uretimdepo.Load(scn, m_objServis.m_objTrn, "ID=" + planhavuz.UretimDepoID.ToString());
                if (!sonuc.Success) continue;

                StokDepo satisdepo = new StokDepo();
                sonuc = satisdepo.Load(scn, m_objServis.m_objTrn, "ID=" + planhavuz.SatisDepoID.ToString());
                if (!sonuc.Success) continue;

                // A negative UretimNo or VardiyaNo in the plan means: take it from the record. For
                // example, a plan UretimNo of -1 with havuz.KayitNo 3 gives production number 3.
                int uretimno = (planhavuz.UretimNo < 0 ? (int)havuz.KayitNo : planhavuz.UretimNo);
                int vardiyano = (planhavuz.VardiyaNo < 0 ? havuz.VardiyaNo : planhavuz.VardiyaNo);

                // Allowed ranges are 0 to 50 for the production number and 0 to 4 for the shift.
                // Values outside them skip the line.
                if (uretimno < 0 || vardiyano < 0 || uretimno > 50 || vardiyano > 4) continue;

                Uretim objUretim = new Uretim(m_objServis, havuz.Tarih, uretimdepo.Kod, uretimno, vardiyano);
                // A negative Uretilen result counts as a lookup failure and skips the line.
                double uretilen = objUretim.Uretilen(satisdepo.Kod, objRcete.Kod);
                if (uretilen < 0) continue;

                // Worked example: with Uretilen 10 and Miktar2 4, a delete gives 6 and a new sale
                // gives 14.
                if (sil) uretilen -= stokhavuz.Miktar2;
                else uretilen += stokhavuz.Miktar2;

                // The existing production is deleted first. If the delete fails, the line is
                // skipped and the old production stays.
                if (!objUretim.Sil(satisdepo.Kod, objRcete.Kod)) continue;

                // Production is re-created only when the new total is positive. A delete that
                // brings the total to 0 or below leaves it removed.
                if (uretilen > 0 && !objUretim.Uret(objRcete.Kod, satisdepo.Kod, uretilen, null, null)) continue;
            }

            // Success is reported even when lines were skipped above. m_objSonuc is overwritten
            // with Tamam here.
            m_objServis.BaglantiKapat(scn);
            m_objServis.m_objSonuc = m_objServis.Tamam();
            return true;
        }

        /// <summary>
        /// Maps a depot type to its permission table name. Arac maps to AracDepo, which DataYukle
        /// never creates, so permission checks for such a depot find no table. An unknown type
        /// gives an empty string.
        /// </summary>
        internal static string DepoTip(StokDepo.DepoTipi tip)
        {
            switch (tip)
            {
                case StokDepo.DepoTipi.Genel: return "GenelDepo";
                case StokDepo.DepoTipi.UretimYeri: return "UretimDepo";
                case StokDepo.DepoTipi.DagitimYeri: return "DagitimDepo";
                case StokDepo.DepoTipi.Tezgah: return "TezgahDepo";
                case StokDepo.DepoTipi.Arac: return "AracDepo";
            }
            return "";
        }

        /// <summary>
        /// Looks a cari up in m_lstCari, not the database. A positive id is matched by ID;
        /// otherwise a non-empty kod goes through the list's Kod indexer. With a positive id that
        /// is not in the list, kod is not tried and the result is null.
        /// </summary>
        CariKart CariBul(long id, string kod)
        {
            CariKart objCari = null;
            if (id > 0)
            {
                foreach (CariKart _objCari in m_lstCari)
                    if (_objCari.ID == id)
                    {
                        objCari = _objCari;
                        break;
                    }
            }
            else if (kod != "")
                objCari = m_lstCari[kod];
            return objCari;
        }

        /// <summary>
        /// Loads a StokKarti by ID when id is positive, otherwise by Kod with single quotes
        /// doubled. It returns null on load failure, on a record with ID 0 or less, or when id is 0
        /// and kod is empty.
        /// </summary>
        StokKarti StokBul(SqlConnection scn, SqlTransaction trn, long id, string kod)
        {
            StokKarti objStok = null;
            if (id > 0)
            {
                objStok = new StokKarti();
                if (!objStok.Load(scn, trn, "ID=" + id.ToString()).Success) return null;
            }
            else if (kod != "")
            {
                objStok = new StokKarti();
                if (!objStok.Load(scn, trn, "Kod='" + kod.Replace("'", "''") + "'").Success) return null;
            }
            // A Load that succeeds but finds no row leaves ID at 0 or less. That case is turned
            // into null here.
            if (objStok != null  && objStok.ID <= 0) return null;
            return objStok;
        }

        /// <summary>
        /// Returns the loaded depot with this ID, checking Genel, Uretim, Dagitim and Tezgah in
        /// that order. Only the kiosk's own depots qualify.
        /// </summary>
        internal StokDepo KIOSKDepo(long depoid)
        {
            if (depoid <= 0) return null;
            if (m_objGenelDepo != null && m_objGenelDepo.ID == depoid) return m_objGenelDepo;
            if (m_objUretimDepo != null && m_objUretimDepo.ID == depoid) return m_objUretimDepo;
            if (m_objDagitimDepo != null && m_objDagitimDepo.ID == depoid) return m_objDagitimDepo;
            if (m_objTezgahDepo != null && m_objTezgahDepo.ID == depoid) return m_objTezgahDepo;
            return null;
        }
        /// <summary>
        /// Same lookup by Kod with the same order. A blank code gives null. Bedelsiz and
        /// BedelsizSil use their own lookup with a different order.
        /// </summary>
        internal StokDepo KIOSKDepo(string depokod)
        {
            if (depokod.Trim() == "") return null;
            if (m_objGenelDepo != null && m_objGenelDepo.Kod == depokod) return m_objGenelDepo;
            if (m_objUretimDepo != null && m_objUretimDepo.Kod == depokod) return m_objUretimDepo;
            if (m_objDagitimDepo != null && m_objDagitimDepo.Kod == depokod) return m_objDagitimDepo;
            if (m_objTezgahDepo != null && m_objTezgahDepo.Kod == depokod) return m_objTezgahDepo;
            return null;
        }

        /// <summary>
        /// Convenience overload without POS. It passes empty poskod and posfis.
        /// </summary>
        public bool Satis(DateTime tarih, DateTime islemzamani, string barkod, long cariid, string carikod, bool iade, int masano, StokKalemTablo kalemler, CariKalemTablo tahsilatlar)
        {
            return this.Satis(tarih, islemzamani, barkod, cariid, carikod, "", "", iade, masano, kalemler, tahsilatlar);
        }

        /// <summary>
        /// Writes a Satis or SatisIade record with one HavuzStok per item row and, when something
        /// is collected, HavuzCari rows against the Tezgah kasa. All writes share one block, and
        /// production is then adjusted through SatisUretim. Parameter, permission or license errors
        /// return before any connection is opened.
        /// </summary>
        public bool Satis(DateTime tarih, DateTime islemzamani, string barkod, long cariid, string carikod, string poskod, string posfis, bool iade, int masano, StokKalemTablo kalemler, CariKalemTablo tahsilatlar)
        {
            if (m_objServis == null) return false;
            // This overload needs a Tezgah depot, a non-negative table number and an item table.
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null || masano < 0 || kalemler == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // The trimmed barcode is limited to 20 characters. An empty barcode is allowed but
            // turns off the duplicate check and the tahsilat self-link below.
            string b = barkod.Trim();
            if (b.Length > 20)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // An unknown cari is not an error here. It stays null, and SatisYetki only rejects a
            // cari that was found but is not in the list.
            CariKart cari = CariBul(cariid, carikod);
            POSTanim pos = null;
            // A POS code must resolve to a loaded POS, and a POS cannot be combined with iade.
            if (poskod != "")
            {
                pos = m_lstPOSTanim[poskod];
                if (pos == null)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
                if (iade)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
            }

            // The item table must exist and have at least one row.
            DataTable tablo = kalemler.Tablo();
            if (tablo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (tablo.Rows.Count <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // A table number above 0 needs the MasaTakip license.
            if (masano > 0 && !m_objServis.LisansKontrol("MasaTakip"))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            // Permission is checked on the built item table, so zero-priced lines and the fresh
            // and Bayat codes are checked before any write.
            if (!SatisYetki(cari, iade, tablo))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // Payment rows are used only when the items total and the tahsilat total are both
            // positive. A zero-value sale ignores any tahsilat passed in, and then no kasa is
            // needed.
            double toplam = kalemler.ToplamTutar();
            DataTable tahsilat = null;
            if (toplam > 0 && tahsilatlar != null && tahsilatlar.ToplamTutar() > 0)
                tahsilat = tahsilatlar.Tablo();

            CariKart kasa = null;
            // The kasa is required only when payment rows will be written.
            if (tahsilat != null)
            {
                kasa = TezgahKasa(scn, m_objServis.m_objTrn);
                if (kasa == null)
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
            }

            // The record Kod is "SatisIade" for iade and "Satis" otherwise. The test inside the
            // barcode block is always true for these two values.
            string gurup = "Satis";
            if (iade) gurup = "SatisIade";

            if (b != "")
            {
                if (gurup == "Satis" || gurup == "SatisIade")
                {
                    // Duplicate guard: an existing KIOSK record with the same Kaynak, Kod, Barkod
                    // and Tarih blocks the write, whatever its depot or KIOSKID. Each barcode can
                    // therefore be used once per day and per Kod.
                    string k = "Kaynak='" + m_objServis.m_strKaynak + "' and Gurup='" + "KIOSK" + "' and Kod='" + gurup + "' and Barkod='" + b.Replace("'", "''") + "'";
                    k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "'";
                    HavuzIslemList bulk = new HavuzIslemList();
                    if (!bulk.Load(scn, m_objServis.m_objTrn, k, "").Success)
                    {
                        m_objServis.BaglantiKapat(scn);
                        m_objServis.m_objSonuc = m_objServis.HataParametre();
                        return false;
                    }
                    // A found duplicate is reported as a parameter error, not as success.
                    if (bulk.Count > 0)
                    {
                        m_objServis.BaglantiKapat(scn);
                        m_objServis.m_objSonuc = m_objServis.HataParametre();
                        return false;
                    }
                }
            }

            // The header is filled before the block starts. KullaniciID comes from the service
            // user, not from m_objKullanici.
            HavuzIslem h = new HavuzIslem();
            h.Kaynak = m_objServis.m_strKaynak;
            h.Gurup = "KIOSK";
            h.Kod = gurup;
            // KIOSKID is the ID property, which is greater than 0 here because the checks above
            // passed.
            h.KIOSKID = ID;
            h.DepoID = m_objTezgahDepo.ID;
            h.KullaniciID = m_objServis.m_objKullanici.ID;
            if (cari != null) h.CariID = cari.ID;
            // POS data goes into the document fields with EvrakTip "POS". The same fields are set
            // by SatisBarkodTahsilat and matched by SatisSil.
            if (pos != null)
            {
                h.POSID = pos.ID;
                h.EvrakTip = "POS";
                h.EvrakTarih = tarih.Date;
                h.EvrakSNo = posfis;
            }
            // Tarih keeps only the date and KayitZamani keeps the full time. SatisSil later
            // matches both, with KayitZamani to the second.
            h.Tarih = tarih.Date;
            h.KayitZamani = islemzamani;
            h.MasaNo = masano;
            h.Barkod = b;

            // Direction follows iade: an iade is Giris with BA Alacak, a sale is Cikis with BA
            // Borc.
            if (iade)
            {
                h.GC = "Giris";
                h.BA = "Alacak";
            }
            else
            {
                h.GC = "Cikis";
                h.BA = "Borc";
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            // Every save below uses sqltrn. A save that reports success but leaves ID at 0 or less
            // is turned into a failure, so the lines are never written without a header ID.
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            ri = h.Save(scn, sqltrn);
            if (ri.Success && h.ID <= 0) ri.Success = false;
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            // One unresolved stock or one failed line save stops the loop, and m_objSonuc gets the
            // stock error.
            if (ri.Success)
                foreach (DataRow dr in tablo.Rows)
                {
                    // StokID and StokKod are read from the row, and StokBul uses the ID first when
                    // it is positive.
                    StokKarti stok = StokBul(scn, sqltrn, (long)dr["StokID"], dr["StokKod"].ToString());
                    if (stok == null)
                    {
                        ri.Success = false;
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                        break;
                    }
                    // StokKalemTablo.HavuzData builds the HavuzStok from the header, the row and
                    // the loaded stock.
                    HavuzStok hs = StokKalemTablo.HavuzData(h, dr, stok);
                    ri = hs.Save(scn, sqltrn);
                    if (!ri.Success)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                        break;
                    }
                }

            // Payment lines follow only when every stock line was saved.
            if (ri.Success && tahsilat != null)
            {
                // With a barcode, the sale points TahsilatIslemID at its own ID. SatisSil accepts
                // that self-link, while a link to another record blocks deletion.
                // SatisBarkodTahsilat rejects any record that already has a link, so a barcoded
                // sale paid here cannot be paid again.
                if (b != "")
                {
                    h.TahsilatIslemID = h.ID;
                    ri = h.Save(scn, sqltrn);
                    if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                }

                foreach (DataRow dr in tahsilat.Rows)
                {
                    // This guard catches a failed self-link save from the step above before any
                    // HavuzCari line is written.
                    if (!ri.Success) break;
                    // KasaBanka gives the counter account for each payment row, starting from the
                    // Tezgah kasa. A null result fails the whole block.
                    CariKart karsicari = CariKalemTablo.KasaBanka(scn, sqltrn, dr, kasa);
                    if (karsicari == null)
                    {
                        ri.Success = false;
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                        break;
                    }
                    HavuzCari hc = CariKalemTablo.HavuzData(h, dr);
                    hc.KarsiCariID = karsicari.ID;
                    ri = hc.Save(scn, sqltrn);
                    if (!ri.Success)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                        break;
                    }
                }
            }
            
            // BlokBitir receives the success flag, so the outcome of all writes since BlokBaslat
            // follows ri.Success together.
            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success)
            {
                m_objServis.m_objSonuc = m_objServis.Tamam();
                // Production is adjusted only after a successful block, and its result is ignored.
                // SatisUretim may overwrite m_objSonuc with its own Tamam.
                SatisUretim(h, false);
            }
            return ri.Success;
        }

        /// <summary>
        /// Convenience overload without POS. It passes empty poskod and posfis.
        /// </summary>
        public bool SatisSil(DateTime tarih, DateTime islemzamani, string barkod, long cariid, string carikod, bool iade, int masano)
        {
            return this.SatisSil(tarih, islemzamani, barkod, cariid, carikod, "", "", iade, masano);
        }

        /// <summary>
        /// Removes one Satis or SatisIade record found by its exact identity. Production is
        /// adjusted first through SatisUretim, then the record is removed with HavuzIslemSil in one
        /// block. A record that is not found counts as success, so repeated calls are harmless.
        /// </summary>
        public bool SatisSil(DateTime tarih, DateTime islemzamani, string barkod, long cariid, string carikod, string poskod, string posfis, bool iade, int masano)
        {
            if (m_objServis == null) return false;
            // Unlike Satis, no item table is needed, and the barcode length is not limited here.
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null || masano < 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            string b = barkod.Trim();

            CariKart cari = CariBul(cariid, carikod);
            POSTanim pos = null;
            if (poskod != "")
            {
                pos = m_lstPOSTanim[poskod];
                if (pos == null)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
                if (iade)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
            }

            // The call passes no item table, so only the Tezgah depot and the cari list are
            // checked, not the fresh and Bayat codes.
            if (!SatisYetki(cari, iade, null))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            string gurup = "Satis";
            if (iade) gurup = "SatisIade";

            // The filter repeats what Satis stored: group, Kod, Kaynak, barcode and depot. The
            // values must equal the original call's arguments for the record to be found.
            string k = "Gurup='" + "KIOSK" + "' and Kod='" + gurup + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and Barkod='" + b.Replace("'", "''") + "' and DepoID=" + m_objTezgahDepo.ID.ToString();
            // MasaNo is matched only when it is positive. With 0, records of any table number
            // match.
            if (masano > 0)
                k += " and MasaNo=" + masano.ToString();
            // A cari that is not found matches CariID=0. Passing an unknown cari code therefore
            // finds only records saved without a cari.
            if (cari == null)
                k += " and CariID=0";
            else
                k += " and CariID=" + cari.ID.ToString();
            // Without a POS, only records with POSID 0 match. With a POS, its ID and the receipt
            // number must both match.
            if (pos == null)
                k += " and POSID=0";
            else
                k += " and EvrakSNo='" + posfis.Replace("'", "''") + "' and POSID=" + pos.ID.ToString();
            // SQL Server style 20 formats KayitZamani as yyyy-mm-dd hh:mi:ss, so the stored time
            // must equal islemzamani to the second. Milliseconds are ignored.
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + islemzamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            HavuzIslem havuz = new HavuzIslem();
            if (!havuz.Load(scn, m_objServis.m_objTrn, k).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // Not found counts as success, with Tamam set.
            if (havuz.ID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }

            // A record whose TahsilatIslemID points at another record was paid through
            // SatisBarkodTahsilat, and SatisBarkodTahsilatSil must run first. A self-link set by
            // Satis does not block.
            if (havuz.TahsilatIslemID > 0 && havuz.TahsilatIslemID != havuz.ID)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // SatisUretim runs outside the block below, so its production changes stay in place
            // even if the delete later fails.
            if (!SatisUretim(havuz, true))
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                return false;
            }
            
            ResultInfo ri = new ResultInfo(true, "", null);
            // Only HavuzIslemSil runs in this block. The ri.Success check is always true at this
            // point.
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            if (ri.Success)
            {
                ri.Success = m_objServis.HavuzIslemSil(scn, sqltrn, havuz);
                if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            }

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Removes a barcoded Satis record of the Tezgah depot for a date, or only the lines of one
        /// stock when stokid or stokkod is given. The record is found by barcode, depot and date
        /// alone, with no time, cari or POS match.
        /// </summary>
        public bool SatisFisSil(DateTime tarih, string barkod, long stokid=0, string stokkod="")
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // An empty barcode matches only records saved with an empty Barkod.
            string b = barkod.Trim();

            // The call has no cari and no item table, so only a valid Tezgah depot is needed. No
            // permission code is checked.
            if (!SatisYetki(null, false, null))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // When a stock was requested but cannot be found, the method returns false and leaves
            // m_objSonuc unchanged.
            StokKarti stok = StokBul(scn, m_objServis.m_objTrn, stokid, stokkod);
            if (stok == null && (stokid > 0 || stokkod != "")) { m_objServis.BaglantiKapat(scn); return false; }

            // Only Kod 'Satis' is searched, so SatisIade records are not reached here.
            string k = "Gurup='KIOSK' and Kod='Satis' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and Barkod='" + b.Replace("'", "''") + "' and DepoID=" + m_objTezgahDepo.ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslem havuz = new HavuzIslem();
            if (!havuz.Load(scn, m_objServis.m_objTrn, k).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // Not found counts as success.
            if (havuz.ID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }

            // Paid records follow the same rule as in SatisSil: a link to another tahsilat record
            // blocks removal.
            if (havuz.TahsilatIslemID > 0 && havuz.TahsilatIslemID != havuz.ID)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // With a stock given, production is adjusted only for that stock's lines. It runs
            // before the block, as in SatisSil.
            if (!SatisUretim(havuz, true, stok))
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                return false;
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            if (ri.Success)
            {
                // Without a stock the whole record goes. With one, only its HavuzStok lines are
                // deleted and the header stays, refreshed through HavuzIslemDuzenle.
                if (stok == null)
                {
                    ri.Success = m_objServis.HavuzIslemSil(scn, sqltrn, havuz);
                    if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                }
                else
                {
                    string k2 = "IslemID=" + havuz.ID.ToString();
                    // Here stok is never null and has a positive ID, so the filter is IslemID plus
                    // StokID.
                    if (stok != null) k2 += (stok.ID > 0 ? " and StokID=" + stok.ID.ToString() : " and StokKod='" + stokkod.Replace("'", "''") + "'");
                    HavuzStokList hs = new HavuzStokList();
                    // The lines are loaded inside the block. A failed load or delete stops the
                    // loop and skips HavuzIslemDuzenle.
                    ri = hs.Load(scn, sqltrn, k2);
                    foreach (HavuzStok _hs in hs)
                    {
                        if (!ri.Success) break;
                        ri = _hs.Delete(scn, sqltrn);
                    }
                    if (ri.Success) ri.Success = m_objServis.HavuzIslemDuzenle(scn, sqltrn, havuz);
                }
            }

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Writes a Bedelsiz record: stock lines with no payment, on any of the kiosk's four
        /// depots. Permission depends on the cari: code 1330 without a cari, code 1320 for a
        /// Personel or Surucu cari, and any other cari type is refused.
        /// </summary>
        public bool Bedelsiz(DateTime tarih, DateTime islemzamani, string depokod, int masano, long cariid, string carikod, bool iade, StokKalemTablo kalemler)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || kalemler == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // The depot code must be given. There is no need for a Tezgah depot here, since the
            // target depot comes from depokod.
            if (depokod == "" || m_objKIOSK.ID <= 0 || masano < 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            StokDepo depo = null;

            // Later matches overwrite earlier ones, so when depots share a code the order of
            // preference is Uretim, Genel, Dagitim, then Tezgah. KIOSKDepo uses the reverse order.
            if (m_objTezgahDepo != null && m_objTezgahDepo.Kod == depokod) depo = m_objTezgahDepo;
            if (m_objDagitimDepo != null && m_objDagitimDepo.Kod == depokod) depo = m_objDagitimDepo;
            if (m_objGenelDepo != null && m_objGenelDepo.Kod == depokod) depo = m_objGenelDepo;
            if (m_objUretimDepo != null && m_objUretimDepo.Kod == depokod) depo = m_objUretimDepo;

            if (depo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // A table number is allowed only on a Tezgah depot.
            if (masano > 0 && depo.Tip != StokDepo.DepoTipi.Tezgah)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // After CariBul, a non-empty carikod is looked up again by Kod and overrides any ID
            // match. An unknown code is an error here, while an unknown ID alone leaves cari null.
            CariKart cari = CariBul(cariid, carikod);
            if (carikod != "")
            {
                cari = m_lstCari[carikod];
                if (cari == null)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
            }

            // Worked cases: no cari checks 1330 on the depot's table; a Personel cari checks 1320;
            // a Tedarikci cari leaves val false and gets HataYetki.
            bool val = false;
            if (cari == null)
                val = KIOSKData_Onay(DepoTip(depo.Tip), depo.ID, 1330);
            else
            {
                if (cari.Tip == CariTipi.Personel || cari.Tip == CariTipi.Surucu)
                    val = KIOSKData_Onay(DepoTip(depo.Tip), depo.ID, 1320);
            }
            
            // A failed check sets HataYetki. A depot of Tip Arac also fails here, because DepoTip
            // gives a table that does not exist.
            if (!val)
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            // The item table must exist and be non-empty. Prices and Bayat flags are not checked
            // here, unlike SatisYetki in Satis.
            DataTable tablo = kalemler.Tablo();
            if (tablo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (tablo.Rows.Count <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // There is no barcode or POS, and no duplicate check, so two calls with the same time
            // create two records.
            HavuzIslem h = new HavuzIslem();
            h.Kaynak = m_objServis.m_strKaynak;
            h.Gurup = "KIOSK";
            h.Kod = "Bedelsiz";
            h.KIOSKID = ID;
            h.DepoID = depo.ID;
            // MasaNo is stored as given. BedelsizSil matches it exactly, including 0.
            h.MasaNo = masano;
            h.KullaniciID = m_objServis.m_objKullanici.ID;
            if (cari != null) h.CariID = cari.ID;
            h.Tarih = tarih.Date;
            h.KayitZamani = islemzamani;

            if (iade)
            {
                h.GC = "Giris";
                h.BA = "Alacak";
            }
            else
            {
                h.GC = "Cikis";
                h.BA = "Borc";
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            // The header and line writes follow the pattern of Satis: a header save that leaves ID
            // at 0 or less counts as failure, and the first failed line ends the loop.
            ri = h.Save(scn, sqltrn);
            if (ri.Success && h.ID <= 0) ri.Success = false;
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            if (ri.Success)
                foreach (DataRow dr in tablo.Rows)
                {
                    StokKarti stok = StokBul(scn, sqltrn, (long)dr["StokID"], dr["StokKod"].ToString());
                    if (stok == null)
                    {
                        ri.Success = false;
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                        break;
                    }
                    HavuzStok hs = StokKalemTablo.HavuzData(h, dr, stok);
                    ri = hs.Save(scn, sqltrn);
                    if (!ri.Success)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                        break;
                    }
                }

            // No SatisUretim call follows, so Bedelsiz records never change production.
            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Removes a Bedelsiz record found by depot, KIOSKID, table number, cari and time to the
        /// second. The depot and permission checks repeat those in Bedelsiz.
        /// </summary>
        public bool BedelsizSil(DateTime tarih, DateTime islemzamani, string depokod, int masano, long cariid, string carikod, bool iade)
        {
            if (m_objServis == null) return false;
            // Unlike Bedelsiz, this method also needs a loaded Tezgah depot, even when depokod
            // names another depot.
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (depokod == "" || m_objKIOSK.ID <= 0 || masano < 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            StokDepo depo = null;

            // Same order of preference as Bedelsiz, so the same depokod resolves to the same
            // depot.
            if (m_objTezgahDepo != null && m_objTezgahDepo.Kod == depokod) depo = m_objTezgahDepo;
            if (m_objDagitimDepo != null && m_objDagitimDepo.Kod == depokod) depo = m_objDagitimDepo;
            if (m_objGenelDepo != null && m_objGenelDepo.Kod == depokod) depo = m_objGenelDepo;
            if (m_objUretimDepo != null && m_objUretimDepo.Kod == depokod) depo = m_objUretimDepo;

            if (depo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            if (masano > 0 && depo.Tip != StokDepo.DepoTipi.Tezgah)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // Only CariBul is used here. When cariid is positive it decides the cari, whereas
            // Bedelsiz lets a non-empty carikod override it, so callers must pass matching
            // arguments.
            CariKart cari = CariBul(cariid, carikod);
            bool val = false;
            if (cari == null)
                val = KIOSKData_Onay(DepoTip(depo.Tip), depo.ID, 1330);
            else
            {
                if (cari.Tip == CariTipi.Personel || cari.Tip == CariTipi.Surucu)
                    val = KIOSKData_Onay(DepoTip(depo.Tip), depo.ID, 1320);
            }

            if (!val)
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // MasaNo is always part of the filter, so a record written with a table number needs
            // the same number here.
            string k = "Gurup='KIOSK' and Kod='Bedelsiz' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and DepoID=" + depo.ID.ToString() + " and KIOSKID=" + ID.ToString() + " and MasaNo=" + masano.ToString();
            if (cari == null)
                k += " and CariID=0";
            else
                k += " and CariID=" + cari.ID.ToString();
            // The time is compared to the second, as in SatisSil.
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + islemzamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            HavuzIslem havuz = new HavuzIslem();
            if (!havuz.Load(scn, m_objServis.m_objTrn, k).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // Not found counts as success.
            if (havuz.ID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }

            // A TahsilatIslemID pointing at another record blocks the removal, as in SatisSil.
            if (havuz.TahsilatIslemID > 0 && havuz.TahsilatIslemID != havuz.ID)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            // The removal runs through HavuzIslemSil inside a block.
            ri.Success = m_objServis.HavuzIslemSil(scn, sqltrn, havuz);
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Moves the Satis records of a date with any of the given barcodes onto one cari account:
        /// their Barkod is cleared and CariID set. The cari code is required and must resolve in
        /// m_lstCari. If no record matches, the call fails.
        /// </summary>
        public bool SatisBarkodAcikHesap(DateTime tarih, DateTime islemzamani, string[] barkodlar, long cariid, string carikod)
        {
            if (m_objServis == null) return false;
            // An empty carikod is refused, and the array must be non-null and non-empty.
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null || barkodlar == null || carikod == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0 || barkodlar.Length == 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            CariKart cari = CariBul(cariid, carikod);
            if (cari == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // Every barcode must be non-empty after trimming and at most 20 characters. One bad
            // entry rejects the call before any query. The filter is an OR list, for example
            // "Barkod='A1' or Barkod='B2'".
            string k = "";
            foreach (string sbarkod in barkodlar)
            {
                string barkod = sbarkod.Trim();
                if (barkod == "" || barkod.Length > 20)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
                if (k != "") k += " or ";
                k += "Barkod='" + barkod.Replace("'", "''") + "'";
            }

            // An array that passed the length check always produces a non-empty list here.
            if (k == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // The OR list is put in brackets so the AND conditions around it apply to every
            // barcode.
            k = "(" + k + ")";
            // No depot or KIOSKID condition is applied, so Satis records of other depots and
            // kiosks with the same Kaynak, date and barcode are also changed.
            string sorgu = "Kaynak='" + m_objServis.m_strKaynak + "' and Gurup='" + "KIOSK" + "' and Kod='Satis' and " + k;
            sorgu += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "'";
            // The connection opens only after all parameters have been checked.
            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            HavuzIslemList bulk = new HavuzIslemList();
            if (!bulk.Load(scn, m_objServis.m_objTrn, sorgu, "").Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // No matching record counts as a parameter error.
            if (bulk.Count <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            // After this loop the records have no barcode. The barcode-based methods, such as
            // SatisFisSil and SatisBarkodTahsilat, no longer find them.
            foreach (HavuzIslem havuz in bulk)
            {
                havuz.Barkod = "";
                havuz.CariID = cari.ID;
                ri = havuz.Save(scn, sqltrn);
                if (!ri.Success)
                {
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                    break;
                }
            }
            
            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Convenience overload without POS. The invoice serial is passed on unchanged.
        /// </summary>
        public bool SatisBarkodTahsilat(DateTime tarih, DateTime islemzamani, string[] barkodlar, CariKalemTablo tahsilatlar, string faturasno = "")
        {
            return this.SatisBarkodTahsilat(tarih, islemzamani, "", "", barkodlar, tahsilatlar, faturasno);
        }

        /// <summary>
        /// Collects payment for the barcoded Satis records of a date. It writes one
        /// SatisBarkodTahsilat header with HavuzCari rows against the Tezgah kasa, then points each
        /// Satis record at that header. Records already linked to a tahsilat, or with a cari that
        /// differs from the first record's, make the call fail before any write.
        /// </summary>
        public bool SatisBarkodTahsilat(DateTime tarih, DateTime islemzamani, string poskod, string posfis, string[] barkodlar, CariKalemTablo tahsilatlar, string faturasno="")
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null || barkodlar == null || tahsilatlar == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0 || barkodlar.Length == 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // Barcode checks and the OR filter work as in SatisBarkodAcikHesap.
            string k = "";
            foreach (string sbarkod in barkodlar)
            {
                string barkod = sbarkod.Trim();
                if (barkod == "" || barkod.Length > 20)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
                if (k != "") k += " or ";
                k += "Barkod='" + barkod.Replace("'", "''") + "'";
            }

            if (k == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            k = "(" + k + ")";

            // A POS code, when given, must resolve in m_lstPOSTanim. Unlike Satis, it is allowed
            // for any call here.
            POSTanim pos = null;
            if (poskod != "")
            {
                pos = m_lstPOSTanim[poskod];
                if (pos == null)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // The kasa is required, since every payment row is posted against it.
            CariKart kasa = TezgahKasa(scn, m_objServis.m_objTrn);
            if (kasa == null)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The payment table must exist and have rows.
            DataTable tahsilat = tahsilatlar.Tablo();
            if (tahsilat == null)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (tahsilat.Rows.Count <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // This search has no depot or KIOSKID condition either.
            string sorgu = "Kaynak='" + m_objServis.m_strKaynak + "' and Gurup='" + "KIOSK" + "' and Kod='Satis' and " + k;
            sorgu += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslemList bulk = new HavuzIslemList();
            if (!bulk.Load(scn, m_objServis.m_objTrn, sorgu, "").Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (bulk.Count <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The cari is taken from the first record. If the first has a cari, every later record
            // must carry the same one. If the first has none, cari stays null and the later
            // records are not compared.
            CariKart cari = null;
            foreach (HavuzIslem havuz in bulk)
            {
                // A record that is already linked, including a self-link made by Satis, blocks the
                // whole call.
                if (havuz.TahsilatIslemID > 0)
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }

                // The first record's cari must also be in m_lstCari. A cari outside the list
                // fails.
                if (havuz.ID == bulk.ToArray()[0].ID && havuz.CariID > 0)
                {
                    foreach (CariKart cr in m_lstCari)
                        if (cr.ID == havuz.CariID) cari = cr;
                    if (cari == null)
                    {
                        m_objServis.BaglantiKapat(scn);
                        m_objServis.m_objSonuc = m_objServis.HataParametre();
                        return false;
                    }
                }

                // Once a cari is set, a later record without one is refused.
                if (havuz.CariID <= 0 && cari != null)
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }

                // A later record with a different cari is refused as well. For example, CariIDs 7
                // and 9 fail on the second record.
                if (cari != null && havuz.CariID != cari.ID)
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
            }

            // The header has no GC, only BA Alacak, and uses the Tezgah depot and this kiosk's ID.
            HavuzIslem h = new HavuzIslem();
            h.Kaynak = m_objServis.m_strKaynak;
            h.Gurup = "KIOSK";
            h.Kod = "SatisBarkodTahsilat";
            h.KIOSKID = m_objKIOSK.ID;
            h.DepoID = m_objTezgahDepo.ID;
            h.KullaniciID = m_objServis.m_objKullanici.ID;
            h.Tarih = tarih.Date;
            h.KayitZamani = islemzamani;
            // The cari of the paid records is copied to the header, so the payment posts to the
            // same account.
            h.BA = "Alacak";
            if (cari != null) h.CariID = cari.ID;
            if (pos != null)
            {
                h.POSID = pos.ID;
                h.EvrakTip = "POS";
                h.EvrakTarih = h.Tarih;
                h.EvrakSNo = posfis;
            }

            // This list is loaded before h is saved, by the ID h has at that point, and nothing
            // later reads it.
            HavuzCariList bulk2 = new HavuzCariList();
            if (!bulk2.Load(scn, m_objServis.m_objTrn, "IslemID=" + h.ID.ToString(), "").Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                return false;
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            // Header, payment rows and record links are written in one block, so a failure at any
            // step affects them together.
            ri = h.Save(scn, sqltrn);
            if (ri.Success && h.ID <= 0) ri.Success = false;
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            // Each payment row is saved against the counter account that KasaBanka returns.
            if (ri.Success)
                foreach (DataRow dr in tahsilat.Rows)
                {
                    CariKart karsicari = CariKalemTablo.KasaBanka(scn, sqltrn, dr, kasa);
                    if (karsicari == null)
                    {
                        ri.Success = false;
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                        break;
                    }
                    HavuzCari hc = CariKalemTablo.HavuzData(h, dr);
                    hc.KarsiCariID = karsicari.ID;
                    ri = hc.Save(scn, sqltrn);
                    if (!ri.Success)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                        break;
                    }
                }

            // Each paid record gets the header's ID and POSID. An invoice serial adds EvrakTip
            // Fatura630 and the header date.
            if (ri.Success)
                foreach (HavuzIslem havuz in bulk)
                {
                    // Because of this link, SatisSil and SatisFisSil refuse these records until
                    // SatisBarkodTahsilatSil has run.
                    havuz.TahsilatIslemID = h.ID;
                    havuz.POSID = h.POSID;
                    if (faturasno != "")
                    {
                        havuz.EvrakTip = "Fatura630";
                        havuz.EvrakTarih = h.Tarih.Date;
                        havuz.EvrakSNo = faturasno;
                    }
                    ri = havuz.Save(scn, sqltrn);
                    if (!ri.Success)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                        break;
                    }
                }

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Convenience overload without POS.
        /// </summary>
        public bool SatisBarkodTahsilatSil(DateTime tarih, DateTime islemzamani, string[] barkodlar)
        {
            return this.SatisBarkodTahsilatSil(tarih, islemzamani, "", "", barkodlar);
        }

        /// <summary>
        /// Removes a SatisBarkodTahsilat header found by depot, kiosk, time to the second and POS
        /// identity, then clears the link and document fields on every record that pointed to it.
        /// Both steps run in one block.
        /// </summary>
        public bool SatisBarkodTahsilatSil(DateTime tarih, DateTime islemzamani, string poskod, string posfis, string[] barkodlar)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null || barkodlar == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0 || barkodlar.Length == 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The barcodes are checked with the same rules as in SatisBarkodTahsilat, but the
            // record is found by time and POS, not by barcode.
            string k = "";
            foreach (string sbarkod in barkodlar)
            {
                string barkod = sbarkod.Trim();
                if (barkod == "" || barkod.Length > 20)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
                if (k != "") k += " or ";
                k += "Barkod='" + barkod.Replace("'", "''") + "'";
            }

            if (k == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // A given POS code must resolve, and then the receipt number must match as well.
            POSTanim pos = null;
            if (poskod != "")
            {
                pos = m_lstPOSTanim[poskod];
                if (pos == null)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // The filter matches the values SatisBarkodTahsilat stored. For example, a call with a
            // POS looks for EvrakSNo equal to posfis and POSID equal to that POS.
            string k2 = "Gurup='" + "KIOSK" + "' and Kod='" + "SatisBarkodTahsilat" + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k2 += " and DepoID=" + m_objTezgahDepo.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k2 += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + islemzamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            if (pos == null)
                k2 += " and POSID=0";
            else
                k2 += " and EvrakSNo='" + posfis.Replace("'", "''") + "' and POSID=" + pos.ID.ToString();
            HavuzIslem havuz = new HavuzIslem();
            if (!havuz.Load(scn, m_objServis.m_objTrn, k2).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // Not found counts as success.
            if (havuz.ID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            // The header and its HavuzCari rows are removed first, then the paid records are
            // released.
            ri.Success = m_objServis.HavuzIslemSil(scn, sqltrn, havuz);
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            if (ri.Success)
            {
                // A parameterised update clears TahsilatIslemID, EvrakTip and EvrakSNo on every
                // HavuzIslem of this Kaynak that points at the removed header, whatever its Kod.
                // The records then become payable again.
                SqlCommand sqlcmd = new SqlCommand("update HavuzIslem set TahsilatIslemID=0,EvrakTip='',EvrakSNo='' where Kaynak=@Kaynak and TahsilatIslemID=@TahsilatIslemID", scn, sqltrn);
                sqlcmd.Parameters.AddWithValue("@Kaynak", m_objServis.m_strKaynak);
                sqlcmd.Parameters.AddWithValue("@TahsilatIslemID", havuz.ID);
                // A database exception turns into a failure result, so BlokBitir receives false
                // and the header removal shares the outcome.
                try
                {
                    sqlcmd.ExecuteNonQuery();
                }
                catch
                {
                    ri.Success = false;
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                }
                // The command is disposed on both paths, while the connection stays with
                // BlokBitir.
                sqlcmd.Dispose();
            }

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Shared body of Tahsilat and Odeme. It writes a header for a Tedarikci, Bayi or Cari
        /// account with HavuzCari rows against the Tezgah kasa. The flag sets Kod ("Tahsilat" or
        /// "Odeme") and BA ("Alacak" or "Borc"). No permission code is checked and there is no
        /// duplicate check.
        /// </summary>
        bool TahsilatOdeme(DateTime tarih, DateTime islemzamani, bool tahsilat, long cariid, string carikod, CariKalemTablo kalemler)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null || kalemler == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0 || carikod == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // carikod is required, but CariBul uses a positive cariid first. Other cari types are
            // refused.
            CariKart cari = CariBul(cariid, carikod);
            if (cari == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (cari.Tip != CariTipi.Tedarikci && cari.Tip != CariTipi.Bayi && cari.Tip != CariTipi.Cari)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            DataTable tablo = kalemler.Tablo();
            if (tablo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (tablo.Rows.Count <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // The kasa is required, because each row's counter account is resolved from it.
            CariKart kasa = TezgahKasa(scn, m_objServis.m_objTrn);
            if (kasa == null)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // Each call creates a new header, so two calls with the same time create two records.
            HavuzIslem h = new HavuzIslem();
            h.Kaynak = m_objServis.m_strKaynak;
            h.Gurup = "KIOSK";
            h.KullaniciID = m_objServis.m_objKullanici.ID;
            // The header's CariID is the account being paid or charged, and the kasa appears only
            // as the counter account on the lines.
            if (tahsilat)
                h.Kod = "Tahsilat";
            else
                h.Kod = "Odeme";
            h.KIOSKID = ID;
            h.DepoID = m_objTezgahDepo.ID;
            h.CariID = cari.ID;
            h.Tarih = tarih.Date;
            h.KayitZamani = islemzamani;
            if (tahsilat)
                h.BA = "Alacak";
            else
                h.BA = "Borc";

            // Header and rows are written in one block, with the same failure rules as Satis.
            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            ri = h.Save(scn, sqltrn);
            if (ri.Success && h.ID <= 0) ri.Success = false;
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            // The first row whose counter account is missing or whose save fails ends the loop,
            // and BlokBitir receives false.
            if(ri.Success)
                foreach (DataRow dr in tablo.Rows)
                {
                    CariKart karsicari = CariKalemTablo.KasaBanka(scn, sqltrn, dr, kasa);
                    if (karsicari == null)
                    {
                        ri.Success = false;
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                        break;
                    }
                    HavuzCari _h = CariKalemTablo.HavuzData(h, dr);
                    _h.KarsiCariID = karsicari.ID;
                    ri = _h.Save(scn, sqltrn);
                    if (!ri.Success)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                        break;
                    }
                }

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Removes the Tahsilat or Odeme header that matches cari, depot, kiosk and time to the
        /// second. The cari checks repeat those of TahsilatOdeme, and not found counts as success.
        /// </summary>
        bool TahsilatOdemeSil(DateTime tarih, DateTime islemzamani, bool tahsilat, long cariid, string carikod)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0 || carikod == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            CariKart cari;
            // Only cari is used below. _cari receives the same reference.
            CariKart _cari = cari = CariBul(cariid, carikod);
            if (cari == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (cari.Tip != CariTipi.Tedarikci && cari.Tip != CariTipi.Bayi && cari.Tip != CariTipi.Cari)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // Kod follows the flag, so a tahsilat is never removed through OdemeSil.
            string k = "Gurup='KIOSK' and Kaynak='" + m_objServis.m_strKaynak + "'";
            if (tahsilat)
                k += " and Kod='Tahsilat'";
            else
                k += " and Kod='Odeme'";
            k += " and DepoID=" + m_objTezgahDepo.ID.ToString() + " and CariID=" + cari.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + islemzamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            HavuzIslem havuz = new HavuzIslem();
            if (!havuz.Load(scn, m_objServis.m_objTrn, k).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // Not found counts as success, as in the other delete methods.
            if (havuz.ID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            // The removal runs through HavuzIslemSil inside a block.
            ri.Success = m_objServis.HavuzIslemSil(scn, sqltrn, havuz);
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Public entry for a tahsilat. It calls TahsilatOdeme with the flag set.
        /// </summary>
        public bool Tahsilat(DateTime tarih, DateTime islemzamani, long cariid, string carikod, CariKalemTablo kalemler)
        {
            return this.TahsilatOdeme(tarih, islemzamani, true, cariid, carikod, kalemler);
        }

        /// <summary>
        /// Public entry that removes a tahsilat, through TahsilatOdemeSil.
        /// </summary>
        public bool TahsilatSil(DateTime tarih, DateTime islemzamani, long cariid, string carikod)
        {
            return this.TahsilatOdemeSil(tarih, islemzamani, true, cariid, carikod);
        }

        /// <summary>
        /// Public entry for an odeme. It calls TahsilatOdeme with the flag cleared.
        /// </summary>
        public bool Odeme(DateTime tarih, DateTime islemzamani, long cariid, string carikod, CariKalemTablo kalemler)
        {
            return this.TahsilatOdeme(tarih, islemzamani, false, cariid, carikod, kalemler);
        }

        /// <summary>
        /// Public entry that removes an odeme, through TahsilatOdemeSil.
        /// </summary>
        public bool OdemeSil(DateTime tarih, DateTime islemzamani, long cariid, string carikod)
        {
            return this.TahsilatOdemeSil(tarih, islemzamani, false, cariid, carikod);
        }

        /// <summary>
        /// Records an amount for a Personel or Surucu account under one PersonelAvans header per
        /// kasa and time. Calling again with the same time updates the line of that account, or
        /// adds a line for a new one, instead of creating another header. Permission code 5130 is
        /// required on the Tezgah depot.
        /// </summary>
        public bool PersonelAvans(DateTime tarih, DateTime islemzamani, long personelid, string personelkod, double tutar, string aciklama)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0 || personelkod == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The permission check runs before the amount and account checks, so a user without
            // the code gets HataYetki even for bad input.
            if(!KIOSKData_Onay(DepoTip(m_objTezgahDepo.Tip), m_objTezgahDepo.ID, 5130))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            // The amount goes through Araclar.SayiYuvarla with 2 digits, and a result of 0 or less
            // is refused.
            double _tutar = Araclar.SayiYuvarla(tutar, 2);
            string _aciklama = aciklama.Trim();
            if (_tutar <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            CariKart cari;
            // The account must be in m_lstCari and of Tip Personel or Surucu.
            CariKart _cari = cari = CariBul(personelid, personelkod);
            if (cari == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // Any other account type is refused with a parameter error.
            if (cari.Tip != CariTipi.Personel && cari.Tip != CariTipi.Surucu)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // The header's CariID is the kasa, so the kasa found here decides which header is
            // found or created.
            CariKart kasa = TezgahKasa(scn, m_objServis.m_objTrn);
            if (kasa == null)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The header is keyed by kasa, depot, kiosk and time to the second. The same key used
            // again finds the existing header.
            string k = "Gurup='KIOSK' and Kod='PersonelAvans' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and DepoID=" + m_objTezgahDepo.ID.ToString() + " and CariID=" + kasa.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + islemzamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            // A header that is not found keeps its default field values. Save then creates it with
            // the fields set below.
            HavuzIslem h = new HavuzIslem();
            if (!h.Load(scn, m_objServis.m_objTrn, k).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // When EntegreDurum reports true for the header, the call is refused and nothing is
            // changed.
            if (m_objServis.EntegreDurum(scn, m_objServis.m_objTrn, h))
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            
            // Each field is set again, so a found header is re-saved with the current user and
            // values.
            h.Kaynak = m_objServis.m_strKaynak;
            h.Gurup = "KIOSK";
            h.BA = "Alacak";
            h.Kod = "PersonelAvans";
            h.KIOSKID = ID;
            h.DepoID = m_objTezgahDepo.ID;
            h.CariID = kasa.ID;
            h.Tarih = tarih.Date;
            h.KayitZamani = islemzamani;
            h.KullaniciID = m_objServis.m_objKullanici.ID;

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            // Save on a found header updates it, and a result with ID 0 or less counts as failure.
            ri = h.Save(scn, sqltrn);
            if (ri.Success && h.ID <= 0) ri.Success = false;
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            if (ri.Success)
            {
                // The existing lines are loaded by KalemNo inside the block.
                HavuzCariList _hc = new HavuzCariList();
                ri = _hc.Load(scn, sqltrn, "IslemID=" + h.ID.ToString(), "KalemNo");
                if (ri.Success)
                {
                    // Upsert keyed by account: the last line whose KarsiCariID equals the account
                    // is reused. Otherwise a new line is numbered Count+1, so with 2 lines the new
                    // one is number 3.
                    HavuzCari hc = null;
                    foreach (HavuzCari _hc2 in _hc)
                        if (_hc2.KarsiCariID == cari.ID)
                            hc = _hc2;
                    // Line numbers come from the count, not the highest KalemNo.
                    if (hc == null) hc = new HavuzCari(h.ID, _hc.Count + 1);
                    // OdemeTipi 110 is the same value DataYukle uses for the " NAKİT" row.
                    hc.OdemeTipi = 110;
                    hc.KarsiCariID = cari.ID;
                    hc.Tutar = _tutar;
                    hc.Aciklama = _aciklama;
                    hc.KullaniciID = m_objServis.m_objKullanici.ID;
                    ri = hc.Save(scn, sqltrn);
                }
                if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
            }

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Removes the whole PersonelAvans header for this kasa and time with all its lines,
        /// whichever accounts they belong to. Permission code 5130 is required.
        /// </summary>
        public bool PersonelAvansSil(DateTime tarih, DateTime islemzamani)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The permission check comes first, before any connection is opened.
            if(!KIOSKData_Onay(DepoTip(m_objTezgahDepo.Tip), m_objTezgahDepo.ID, 5130))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            CariKart kasa = TezgahKasa(scn, m_objServis.m_objTrn);
            if (kasa == null)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The key matches the one PersonelAvans used, so the same kasa and time find the same
            // header.
            string k = "Gurup='KIOSK' and Kod='PersonelAvans' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and DepoID=" + m_objTezgahDepo.ID.ToString() + " and CariID=" + kasa.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + islemzamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            HavuzIslem havuz = new HavuzIslem();
            if (!havuz.Load(scn, m_objServis.m_objTrn, k).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            if (havuz.ID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            // All lines of the header are removed together through HavuzIslemSil.
            ri.Success = m_objServis.HavuzIslemSil(scn, sqltrn, havuz);
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Overload with a masrafgun of 1.
        /// </summary>
        public bool Masraf(DateTime tarih, DateTime islemzamani, string merkezkod, string masrafkod, double tutar, string aciklama)
        {
            return this.Masraf(tarih, islemzamani, merkezkod, masrafkod, 1, tutar, aciklama);
        }

        /// <summary>
        /// Records an amount for a Masraf merkez and Masraf pair under one Masraf header per kasa
        /// and time. Calling again with the same pair updates its line, and a new pair adds a line.
        /// Permission code 5120 is required.
        /// </summary>
        public bool Masraf(DateTime tarih, DateTime islemzamani, string merkezkod, string masrafkod, int masrafgun, double tutar, string aciklama)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null || masrafgun <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0 || merkezkod == "" || masrafkod == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The permission check runs before the amount check, so an unauthorised call gets
            // HataYetki.
            if (!KIOSKData_Onay(DepoTip(m_objTezgahDepo.Tip), m_objTezgahDepo.ID, 5120))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            // The amount rule is the same as in PersonelAvans: normalised with 2 digits and
            // refused at 0 or less.
            double _tutar = Araclar.SayiYuvarla(tutar, 2);
            string _aciklama = aciklama.Trim();
            if (_tutar <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // merkezkod must name a Masraf with Merkez set, and masrafkod one without it. Swapping
            // them fails both checks.
            Masraf merkez = new Masraf(scn, m_objServis.m_objTrn, merkezkod);
            if (merkez.ID <= 0 || !merkez.Merkez)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The item code must load as a Masraf whose Merkez flag is false.
            Masraf masraf = new Masraf(scn, m_objServis.m_objTrn, masrafkod);
            if (masraf.ID <= 0 || masraf.Merkez)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The kasa decides the header's CariID and so which header is found.
            CariKart kasa = TezgahKasa(scn, m_objServis.m_objTrn);
            if (kasa == null)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The header key matches the one MasrafSil uses.
            string k = "Gurup='KIOSK' and Kod='Masraf' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and DepoID=" + m_objTezgahDepo.ID.ToString() + " and CariID=" + kasa.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + islemzamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            HavuzIslem h = new HavuzIslem();
            if (!h.Load(scn, m_objServis.m_objTrn, k).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // A header reported by EntegreDurum is left unchanged.
            if (m_objServis.EntegreDurum(scn, m_objServis.m_objTrn, h))
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            h.Kaynak = m_objServis.m_strKaynak;
            h.Gurup = "KIOSK";
            h.BA = "Alacak";
            h.Kod = "Masraf";
            h.KIOSKID = ID;
            h.DepoID = m_objTezgahDepo.ID;
            h.CariID = kasa.ID;
            h.Tarih = tarih.Date;
            h.KayitZamani = islemzamani;
            h.KullaniciID = m_objServis.m_objKullanici.ID;

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            ri = h.Save(scn, sqltrn);
            if (ri.Success && h.ID <= 0) ri.Success = false;
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            // The line update works like PersonelAvans, but is keyed by the merkez and item IDs
            // together.
            if (ri.Success)
            {
                HavuzCariList _hc = new HavuzCariList();
                ri = _hc.Load(scn, sqltrn, "IslemID=" + h.ID.ToString(), "KalemNo");
                if (ri.Success)
                {
                    // The last line matching both IDs is reused. Otherwise a new line with KalemNo
                    // Count+1 is created.
                    HavuzCari hc = null;
                    foreach (HavuzCari _hc2 in _hc)
                        if (_hc2.MasrafMerkeziID == merkez.ID && _hc2.MasrafID == masraf.ID)
                            hc = _hc2;
                    if (hc == null) hc = new HavuzCari(h.ID, _hc.Count + 1);
                    hc.OdemeTipi = 110;
                    hc.MasrafMerkeziID = merkez.ID;
                    hc.MasrafID = masraf.ID;
                    // masrafgun is stored as given. It is at least 1, because values of 0 or less
                    // were refused earlier.
                    hc.MasrafGun = masrafgun;
                    hc.Tutar = _tutar;
                    hc.Aciklama = _aciklama;
                    hc.KullaniciID = m_objServis.m_objKullanici.ID;
                    ri = hc.Save(scn, sqltrn);
                }
                if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
            }

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Removes the whole Masraf header for this kasa and time, with every merkez and item line.
        /// Permission code 5120 is required.
        /// </summary>
        public bool MasrafSil(DateTime tarih, DateTime islemzamani)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || m_objTezgahDepo.ID <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The same 5120 check as Masraf, run before any connection.
            if (!KIOSKData_Onay(DepoTip(m_objTezgahDepo.Tip), m_objTezgahDepo.ID, 5120))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            CariKart kasa = TezgahKasa(scn, m_objServis.m_objTrn);
            if (kasa == null)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The key matches the one Masraf used.
            string k = "Gurup='KIOSK' and Kod='Masraf' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and DepoID=" + m_objTezgahDepo.ID.ToString() + " and CariID=" + kasa.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + islemzamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            HavuzIslem h = new HavuzIslem();
            if (!h.Load(scn, m_objServis.m_objTrn, k).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // Not found counts as success.
            if (h.ID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);
            
            // All lines of the header are removed together.
            ri.Success = m_objServis.HavuzIslemSil(scn, sqltrn, h);
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Maps a field name to its internal code (islem true) or to its plain name (islem false),
        /// and accepts either form as input. For example, "FireTaze" and "ITC_Fire" both give
        /// "ITC_Fire" with islem true and "FireTaze" with islem false. Any other name gives an
        /// empty string.
        /// </summary>
        string DepoKontrolSahaKod(string saha, bool islem)
        {
            // The internal codes are later read by position: character 1 ('B' or 'T') and
            // character 2 ('X' or 'C').
            if (islem)
            {
                if (saha == "Bayatlayan" || saha == "IBX_Kalan")
                    return "IBX_Kalan";
                else if (saha == "KalanBayat" || saha == "IBX_KalanBayat")
                    return "IBX_KalanBayat";
                else if (saha == "KalanTaze" || saha == "ITX_Kalan")
                    return "ITX_Kalan";
                else if (saha == "FireBayat" || saha == "IBC_Fire")
                    return "IBC_Fire";
                else if (saha == "FireTaze" || saha == "ITC_Fire")
                    return "ITC_Fire";
            }
            else
            {
                // The reverse direction gives the column names that DepoKontrolTablo builds and
                // that DepoKontrol(DataTable) looks for first.
                if (saha == "Bayatlayan" || saha == "IBX_Kalan")
                    return "Bayatlayan";
                else if (saha == "KalanBayat" || saha == "IBX_KalanBayat")
                    return "KalanBayat";
                else if (saha == "KalanTaze" || saha == "ITX_Kalan")
                    return "KalanTaze";
                else if (saha == "FireBayat" || saha == "IBC_Fire")
                    return "FireBayat";
                else if (saha == "FireTaze" || saha == "ITC_Fire")
                    return "FireTaze";
            }
            // An unknown name gives an empty string, and callers treat that as a parameter error
            // or skip the column.
            return "";
        }

        /// <summary>
        /// Writes one stock count for one field into the header with Kod "KDK_" plus the internal
        /// code, one header per depot, kiosk and date. A repeated call for the same stock replaces
        /// its quantity. Permission code 1020 is needed on the chosen depot.
        /// </summary>
        bool DepoKontrol(DateTime tarih, string depokod, long stokid, string stokkod, string saha, double miktar)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // stokkod must be non-empty even when stokid is given, and miktar must be positive.
            if (m_objKIOSK.ID <= 0 || depokod == "" || stokkod == "" || miktar <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // Only the kiosk's own depots are accepted, found through KIOSKDepo.
            StokDepo depo = KIOSKDepo(depokod);
            if (depo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (depo.ID <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The code is checked against the table for the depot's Tip, so the user needs 1020 on
            // that depot.
            if (!KIOSKData_Onay(DepoTip(depo.Tip), depo.ID, 1020))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            // tslm is the internal code and tur the direction. An unknown field name fails here.
            string tslm = DepoKontrolSahaKod(saha, true), tur = "";
            if (tslm == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // Character 1 gives the Bayat flag. For example, "IBC_Fire" gives true and "ITC_Fire"
            // gives false.
            bool bayat = (tslm.Substring(1, 1) == "B");
            // Fixed cases: IBX_Kalan is Cikis, while IBX_KalanBayat and ITX_Kalan are Giris. For
            // the rest, character 2 decides, so 'C' in "IBC_Fire" and "ITC_Fire" gives Cikis.
            if (tslm == "IBX_Kalan") tur = "Cikis";
            else if (tslm == "IBX_KalanBayat" || tslm == "ITX_Kalan") tur = "Giris";
            else
            {
                // Character 2 'C' gives Cikis and 'G' gives Giris.
                if (tslm.Substring(2, 1) == "C") tur = "Cikis";
                if (tslm.Substring(2, 1) == "G") tur = "Giris";
            }
            if (tur == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // The stock must exist, and it supplies Kod, Isim and Birim for the line.
            StokKarti stok = StokBul(scn, m_objServis.m_objTrn, stokid, stokkod);
            if (stok == null)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (stok.ID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The quantity is rounded to the decimal places m_objServis.BirimOndalik gives for the
            // stock's unit, with 2 passed as the second argument. A quantity that rounds to 0 is
            // refused.
            double m = Araclar.SayiYuvarla(miktar, m_objServis.BirimOndalik(stok.Birim, 2));
            if (m <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // One header per field code, depot, kiosk and date. Counts from other times on the
            // same day go to the same header.
            string k = "Gurup='KIOSK' and Kod='KDK_" + tslm + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and DepoID=" + depo.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslem havuz = new HavuzIslem();
            if (!havuz.Load(scn, m_objServis.m_objTrn, k).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // A header reported by EntegreDurum is left unchanged.
            if (m_objServis.EntegreDurum(scn, m_objServis.m_objTrn, havuz))
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // The header fields are set again, so a found header is re-saved with the current user
            // and the direction for its code.
            havuz.Gurup = "KIOSK";
            havuz.Kod = "KDK_" + tslm;
            havuz.Kaynak = m_objServis.m_strKaynak;
            havuz.KIOSKID = ID;
            havuz.DepoID = depo.ID;
            havuz.Tarih = tarih.Date;
            havuz.GC = tur;
            // KayitZamani is the server time at the moment of the call, not a caller's time. The
            // delete methods therefore find these headers by date only.
            havuz.KayitZamani = DateTime.Now;
            havuz.KullaniciID = m_objServis.m_objKullanici.ID;

            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction sqltrn = m_objServis.BlokBaslat(scn);

            // Save must return a positive ID, otherwise the line is not written.
            ri = havuz.Save(scn, sqltrn);
            if (ri.Success && havuz.ID <= 0) ri.Success = false;
            if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();

            if (ri.Success)
            {
                // The existing lines are loaded by KalemNo inside the block.
                HavuzStokList _hs = new HavuzStokList();
                ri = _hs.Load(scn, sqltrn, "IslemID=" + havuz.ID.ToString(), "KalemNo");
                if (ri.Success)
                {
                    // Upsert keyed by StokID: the last matching line is reused, otherwise a new
                    // one gets KalemNo Count+1.
                    HavuzStok hs = null;
                    foreach (HavuzStok _hs2 in _hs)
                        if (_hs2.StokID == stok.ID)
                            hs = _hs2;
                    // New lines are numbered from the current count.
                    if (hs == null) hs = new HavuzStok(havuz.ID, _hs.Count + 1);
                    hs.StokID = stok.ID;
                    hs.Bayat = bayat;
                    hs.StokKod = stok.Kod;
                    hs.StokIsim = stok.Isim;
                    // Bayatlayan (IBX_Kalan) writes lines with Bayat false even though character 1
                    // of its code is 'B'.
                    if (tslm == "IBX_Kalan") hs.Bayat = false;
                    hs.Miktar1 = m;
                    hs.Birim1 = stok.Birim;
                    hs.Miktar2 = m;
                    hs.Birim2 = stok.Birim;
                    hs.KayitZamani = havuz.KayitZamani;
                    hs.KullaniciID = m_objServis.m_objKullanici.ID;
                    ri = hs.Save(scn, sqltrn);
                }
                if (!ri.Success) m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
            }

            m_objServis.BlokBitir(scn, sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Replaces all KDK_ records of a depot, kiosk and date with the contents of a table.
        /// Double columns whose names DepoKontrolSahaKod knows become fields. Each row's StokKod,
        /// with an optional long StokID, names the stock, and each positive quantity becomes one
        /// line. The removal and the rewrite run in one block.
        /// </summary>
        public bool DepoKontrol(DateTime tarih, string depokod, DataTable tablo)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || depokod == "" || tablo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // Only recognised double columns are collected, stored as internal codes. A "FireTaze"
            // column of another type is ignored.
            List<string> sahalar = new List<string>();
            foreach (DataColumn dc in tablo.Columns)
            {
                string tslm = DepoKontrolSahaKod(dc.ColumnName, true);
                if (tslm == "") continue;
                if (dc.DataType == typeof(double))
                    sahalar.Add(tslm);
            }

            // A StokKod column and at least one recognised field are required.
            if (tablo.Columns["StokKod"] == null || sahalar.Count <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // Only the kiosk's own depots are accepted, and the user needs code 1020 on the chosen
            // one.
            StokDepo depo = KIOSKDepo(depokod);
            if (depo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (depo.ID <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            // The same 1020 check as the single-line DepoKontrol.
            if (!KIOSKData_Onay(DepoTip(depo.Tip), depo.ID, 1020))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // Every KDK_ header of this depot, kiosk and date is loaded for removal. This method
            // does not call EntegreDurum before removing them.
            string k = "Gurup='KIOSK' and Kod like 'KDK_%' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and DepoID=" + depo.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslemList bulk0 = new HavuzIslemList();
            if (!bulk0.Load(scn, m_objServis.m_objTrn, k, "").Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // The removals and all later writes share this block, so a failure anywhere also
            // affects the removed headers.
            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction _sqltrn = m_objServis.BlokBaslat(scn);

            // The first failed removal ends the loop.
            foreach (HavuzIslem havuz in bulk0)
            {
                ri.Success = m_objServis.HavuzIslemSil(scn, _sqltrn, havuz);
                if (!ri.Success)
                {
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                    break;
                }
            }

            // The rewrite runs only if every old header was removed.
            if (ri.Success)
            {
                // A stock cache keyed by the row's StokKod, so each stock is loaded once per call.
                StokKartiList liststok = new StokKartiList();

                // Fields are handled one at a time, and within each field every table row is
                // processed.
                foreach (string sgn in sahalar)
                {
                    // The internal code is turned back into its plain name to find the column. It
                    // is never empty, because the collection step used only recognised codes.
                    string tslm = DepoKontrolSahaKod(sgn, false);
                    if (tslm == "")
                    {
                        ri.Success = false;
                        m_objServis.m_objSonuc = m_objServis.HataParametre();
                    }
                    if (!ri.Success) break;
                    // When the table has no column with the plain name, the internal-code name is
                    // used. A column "ITC_Fire" is read directly, and a column "FireTaze" is read
                    // under that name.
                    if (tablo.Columns[tslm] == null) tslm = sgn;
                    
                    // Each row is one stock for this field.
                    foreach (DataRow dr in tablo.Rows)
                    {
                        // Rows with a null StokKod, a null value in this field, or a null StokID
                        // (when that column exists) are skipped.
                        if ((tablo.Columns["StokID"] != null && dr["StokID"] == DBNull.Value) || dr["StokKod"] == DBNull.Value || dr[tslm] == DBNull.Value) continue;

                        // StokID is cast to long, so a StokID column of another type throws here.
                        long stokid = (tablo.Columns["StokID"] != null ? (long)dr["StokID"] : 0);
                        string stokkod = dr["StokKod"].ToString().Trim();

                        // Rows with no stock identity are skipped, and so are rows whose code is
                        // only spaces.
                        if (stokid == 0 && stokkod == "") continue;

                        // The cache is checked by Kod before the database. One unknown stock fails
                        // the whole call.
                        StokKarti stok = liststok[stokkod];
                        if (stok == null)
                        {
                            stok = StokBul(scn, _sqltrn, stokid, stokkod);
                            if (stok == null)
                            {
                                ri.Success = false;
                                m_objServis.m_objSonuc = m_objServis.HataParametre();
                                break;
                            }
                            if (stok.ID <= 0)
                            {
                                ri.Success = false;
                                m_objServis.m_objSonuc = m_objServis.HataParametre();
                                break;
                            }
                            // The stock is added to the cache only after it has loaded.
                            liststok.Add(stok);
                        }

                        // Rounding follows the single-line DepoKontrol, and quantities of 0 or
                        // less are skipped instead of refused.
                        double m = Araclar.SayiYuvarla((double)dr[tslm], m_objServis.BirimOndalik(stok.Birim, 2));
                        if (m <= 0) continue;

                        // Bayat and direction come from the internal code with the same rules as
                        // the single-line version, for example "ITX_Kalan" gives Giris with Bayat
                        // false.
                        bool bayat = (sgn.Substring(1, 1) == "B");
                        string tur = "";
                        if (sgn == "IBX_Kalan") tur = "Cikis";
                        else if (sgn == "IBX_KalanBayat" || sgn == "ITX_Kalan") tur = "Giris";
                        else
                        {
                            if (sgn.Substring(2, 1) == "C") tur = "Cikis";
                            if (sgn.Substring(2, 1) == "G") tur = "Giris";
                        }
                        if (tur == "")
                        {
                            ri.Success = false;
                            m_objServis.m_objSonuc = m_objServis.HataParametre();
                            break;
                        }

                        // The header is looked up again for each row. After the first row has
                        // saved it, later rows find the same header.
                        k = "Gurup='KIOSK' and Kod='KDK_" + sgn + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
                        k += " and DepoID=" + depo.ID.ToString() + " and KIOSKID=" + ID.ToString();
                        k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "'";
                        // The header is loaded inside the block, so it sees headers this call has
                        // already written.
                        HavuzIslem havuz = new HavuzIslem();
                        if (!havuz.Load(scn, _sqltrn, k).Success)
                        {
                            // A load failure ends the block with false and returns at once, not
                            // through the common exit.
                            m_objServis.BlokBitir(scn, _sqltrn, false);
                            m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                            return false;
                        }

                        // The header fields match the single-line version, and KayitZamani is
                        // again the current server time.
                        havuz.Gurup = "KIOSK";
                        havuz.Kod = "KDK_" + sgn;
                        havuz.Kaynak = m_objServis.m_strKaynak;
                        havuz.KIOSKID = ID;
                        havuz.DepoID = depo.ID;
                        havuz.Tarih = tarih.Date;
                        havuz.GC = tur;
                        havuz.KayitZamani = DateTime.Now;
                        havuz.KullaniciID = m_objServis.m_objKullanici.ID;

                        ri = havuz.Save(scn, _sqltrn);
                        if (ri.Success && havuz.ID <= 0) ri.Success = false;
                        if (!ri.Success)
                        {
                            m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                            break;
                        }

                        // The line upsert matches the single-line DepoKontrol: reuse the line with
                        // the same StokID, or add one numbered Count+1.
                        HavuzStokList _hs = new HavuzStokList();
                        ri = _hs.Load(scn, _sqltrn, "IslemID=" + havuz.ID.ToString(), "KalemNo");
                        if (ri.Success)
                        {
                            HavuzStok hs = null;
                            foreach (HavuzStok _hs2 in _hs)
                                if (_hs2.StokID == stok.ID)
                                    hs = _hs2;
                            // New lines are numbered from the current count, as in the single-line
                            // version.
                            if (hs == null) hs = new HavuzStok(havuz.ID, _hs.Count + 1);
                            hs.StokID = stok.ID;
                            hs.Bayat = bayat;
                            hs.StokKod = stok.Kod;
                            hs.StokIsim = stok.Isim;
                            if (sgn == "IBX_Kalan") hs.Bayat = false;
                            hs.Miktar1 = m;
                            hs.Birim1 = stok.Birim;
                            hs.Miktar2 = m;
                            hs.Birim2 = stok.Birim;
                            hs.KayitZamani = havuz.KayitZamani;
                            hs.KullaniciID = m_objServis.m_objKullanici.ID;
                            ri = hs.Save(scn, _sqltrn);
                        }
                        if (!ri.Success)
                        {
                            m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                            break;
                        }
                    }

                    // A failure inside the row loop also ends the field loop.
                    if (!ri.Success) break;
                }
            }

            // BlokBitir receives the combined result of the removals and the rewrite.
            m_objServis.BlokBitir(scn, _sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Removes every KDK_ record of a depot, kiosk and date. Unlike DepoKontrol(DataTable), it
        /// refuses when EntegreDurum reports any of them, before the block starts.
        /// </summary>
        public bool DepoKontrolSil(DateTime tarih, string depokod)
        {
            if (m_objServis == null) return false;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (m_objKIOSK.ID <= 0 || depokod == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            StokDepo depo = KIOSKDepo(depokod);
            if (depo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (depo.ID <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }

            if (!KIOSKData_Onay(DepoTip(depo.Tip), depo.ID, 1020))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return false;

            // The filter matches the one DepoKontrol(DataTable) uses.
            string k = "Gurup='KIOSK' and Kod like 'KDK_%' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and DepoID=" + depo.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslemList bulk0 = new HavuzIslemList();
            if (!bulk0.Load(scn, m_objServis.m_objTrn, k, "").Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // Nothing to remove counts as success.
            if (bulk0.Count <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }

            // All records are checked before any removal, so a refusal leaves every record in
            // place.
            foreach (HavuzIslem havuz in bulk0)
                if (m_objServis.EntegreDurum(scn, m_objServis.m_objTrn, havuz))
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                    return false;
                }

            // The removals run in one block, and the first failure ends the loop.
            ResultInfo ri = new ResultInfo(true, "", null);
            SqlTransaction _sqltrn = m_objServis.BlokBaslat(scn);

            foreach (HavuzIslem havuz in bulk0)
            {
                ri.Success = m_objServis.HavuzIslemSil(scn, _sqltrn, havuz);
                if (!ri.Success)
                {
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                    break;
                }
            }
            
            m_objServis.BlokBitir(scn, _sqltrn, ri.Success);
            if (ri.Success) m_objServis.m_objSonuc = m_objServis.Tamam();
            return ri.Success;
        }

        /// <summary>
        /// Builds a table of the KDK_ counts of a depot and date, one row per stock with a double
        /// column per field present, sorted by StokKod. Each call reads the database. Errors return
        /// null, and m_objSonuc is not always set on those paths.
        /// </summary>
        public DataTable DepoKontrolTablo(DateTime tarih, string depokod)
        {
            if (m_objServis == null) return null;
            if (!m_objServis.Kontrol() || m_objKIOSK == null || m_objTezgahDepo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }
            if (m_objKIOSK.ID <= 0 || depokod == "")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }

            StokDepo depo = KIOSKDepo(depokod);
            if (depo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }
            if (depo.ID <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }

            if (!KIOSKData_Onay(DepoTip(depo.Tip), depo.ID, 1020))
            {
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return null;
            }

            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null) return null;

            // Headers are sorted by Kod, and that decides the order of the field columns.
            string k = "Gurup='KIOSK' and Kod like 'KDK_%' and Kaynak='" + m_objServis.m_strKaynak + "'";
            k += " and DepoID=" + depo.ID.ToString() + " and KIOSKID=" + ID.ToString();
            k += " and Tarih='" + tarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslemList bulk0 = new HavuzIslemList();
            // A load failure returns null without setting m_objSonuc.
            if (!bulk0.Load(scn, m_objServis.m_objTrn, k, "Kod").Success)
            {
                m_objServis.BaglantiKapat(scn);
                return null;
            }

            // StokID is kept while the table is being filled, because rows are matched on it, and
            // removed before the table is returned.
            DataTable tablo = new DataTable();
            tablo.Columns.Add("StokID", typeof(long));
            tablo.Columns.Add("Entegre", typeof(bool));
            tablo.Columns.Add("StokKod", typeof(string));
            tablo.Columns.Add("StokIsim", typeof(string));
            tablo.Columns.Add("StokBirim", typeof(string));
            // One double column is added per plain field name. Headers whose codes give the same
            // name share a column.
            foreach (HavuzIslem havuz in bulk0)
            {
                // Substring(4) removes the "KDK_" prefix. For example, "KDK_ITC_Fire" gives
                // "ITC_Fire" and then the column "FireTaze".
                string tslm = DepoKontrolSahaKod(havuz.Kod.Substring(4), false);
                if (tslm != "")
                {
                    if (tablo.Columns[tslm] == null)
                        tablo.Columns.Add(tslm, typeof(double));
                }
            }
            // VeriAraclari.TabloVarsayilan is applied to the schema before any row is added, and
            // AcceptChanges marks the schema as unchanged.
            VeriAraclari.TabloVarsayilan(tablo);
            tablo.AcceptChanges();

            // The headers are read a second time to fill the rows, with the same mapping.
            foreach (HavuzIslem havuz in bulk0)
            {
                string tslm = DepoKontrolSahaKod(havuz.Kod.Substring(4), false);
                if (tslm == "") continue;
                
                HavuzStokList _hs = new HavuzStokList();
                if (!_hs.Load(scn, m_objServis.m_objTrn, "IslemID=" + havuz.ID.ToString()).Success)
                {
                    m_objServis.BaglantiKapat(scn);
                    return null;
                }

                foreach (HavuzStok hs in _hs)
                {
                    // Lines for a stock that already has a row are added to its value for this
                    // field. Miktar2 values of 3 and 2 in the same field give 5.
                    DataRow[] drs = tablo.Select("StokID=" + hs.StokID.ToString());
                    if (drs.Length > 0)
                    {
                        // Entegre becomes true once any line of the stock has a StokHareketID
                        // above 0, and a later line never sets it back to false.
                        if (hs.StokHareketID > 0) drs[0]["Entegre"] = true;
                        // The cell is cast to double before the addition, so the value set by
                        // TabloVarsayilan must be numeric.
                        drs[0][tslm] = (double)drs[0][tslm] + hs.Miktar2;
                    }
                    else
                    {
                        // The first line of a stock loads its StokKarti for the display fields. A
                        // failed load, or a missing stock, returns null.
                        StokKarti objStok = new StokKarti();
                        if (!objStok.Load(scn, m_objServis.m_objTrn, "ID=" + hs.StokID.ToString()).Success)
                        {
                            m_objServis.BaglantiKapat(scn);
                            return null;
                        }
                        if (objStok.ID <= 0)
                        {
                            m_objServis.BaglantiKapat(scn);
                            return null;
                        }
                        DataRow dr = tablo.NewRow();
                        dr["Entegre"] = (hs.StokHareketID > 0);
                        dr["StokID"] = objStok.ID;
                        dr["StokKod"] = objStok.Kod;
                        // The display name prefers POSIsim and falls back to Isim when POSIsim is
                        // empty.
                        if (objStok.POSIsim != "")
                            dr["StokIsim"] = objStok.POSIsim;
                        else
                            dr["StokIsim"] = objStok.Isim;
                        dr["StokBirim"] = objStok.Birim;
                        dr[tslm] = hs.Miktar2;
                        tablo.Rows.Add(dr);
                    }
                }
            }
            
            // The connection is closed here, after all reads.
            tablo.AcceptChanges();
            m_objServis.BaglantiKapat(scn);

            // StokID is dropped, so callers see StokKod, StokIsim, StokBirim, Entegre and the
            // field columns.
            tablo.Columns.Remove("StokID");
            tablo.AcceptChanges();
            // Sorting through DefaultView and ToTable returns a new table in StokKod order.
            DataView dw = tablo.DefaultView;
            dw.Sort = "StokKod";
            tablo = dw.ToTable();

            return tablo;
        }

        /// <summary>
        /// Wrapper for the remaining stock: bayat chooses KalanBayat, otherwise KalanTaze.
        /// </summary>
        public bool DepoKontrolKalan(DateTime tarih, string depokod, long stokid, string stokkod, bool bayat, double miktar)
        {
            if (bayat) return DepoKontrol(tarih, depokod, stokid, stokkod, "KalanBayat", miktar);
            return DepoKontrol(tarih, depokod, stokid, stokkod, "KalanTaze", miktar);
        }

        /// <summary>
        /// Wrapper for the Bayatlayan field, written as IBX_Kalan with Cikis and Bayat false.
        /// </summary>
        public bool DepoKontrolBayatlayan(DateTime tarih, string depokod, long stokid, string stokkod, double miktar)
        {
            return DepoKontrol(tarih, depokod, stokid, stokkod, "Bayatlayan", miktar);
        }

        /// <summary>
        /// Wrapper for fire: bayat chooses FireBayat, otherwise FireTaze, and both are written as
        /// Cikis.
        /// </summary>
        public bool DepoKontrolFire(DateTime tarih, string depokod, long stokid, string stokkod, bool bayat, double miktar)
        {
            if (bayat) return DepoKontrol(tarih, depokod, stokid, stokkod, "FireBayat", miktar);
            return DepoKontrol(tarih, depokod, stokid, stokkod, "FireTaze", miktar);
        }

        /// <summary>
        /// Returns a new DataSet "KIOSKVeri" with three tables: Depo, Cari and POS. It copies
        /// in-memory state and does not touch the database. Depots that are not loaded are left
        /// out, and Cari and POS follow the order of their lists.
        /// </summary>
        public DataSet Veri()
        {
            DataRow dr = null;

            // Depo lists the loaded depots in the order Genel, Uretim, Dagitim, Tezgah, with Tip
            // as the enum's name.
            DataTable tablodepo = new DataTable("Depo");
            tablodepo.Columns.Add("Tip", typeof(string));
            tablodepo.Columns.Add("Kod", typeof(string));
            tablodepo.Columns.Add("Isim", typeof(string));
            tablodepo.AcceptChanges();
            if (m_objGenelDepo != null)
            {
                dr = tablodepo.NewRow();
                dr["Tip"] = m_objGenelDepo.Tip.ToString();
                dr["Kod"] = m_objGenelDepo.Kod;
                dr["Isim"] = m_objGenelDepo.Isim;
                tablodepo.Rows.Add(dr);
            }
            if (m_objUretimDepo != null)
            {
                dr = tablodepo.NewRow();
                dr["Tip"] = m_objUretimDepo.Tip.ToString();
                dr["Kod"] = m_objUretimDepo.Kod;
                dr["Isim"] = m_objUretimDepo.Isim;
                tablodepo.Rows.Add(dr);
            }
            if (m_objDagitimDepo != null)
            {
                dr = tablodepo.NewRow();
                dr["Tip"] = m_objDagitimDepo.Tip.ToString();
                dr["Kod"] = m_objDagitimDepo.Kod;
                dr["Isim"] = m_objDagitimDepo.Isim;
                tablodepo.Rows.Add(dr);
            }
            if (m_objTezgahDepo != null)
            {
                dr = tablodepo.NewRow();
                dr["Tip"] = m_objTezgahDepo.Tip.ToString();
                dr["Kod"] = m_objTezgahDepo.Kod;
                dr["Isim"] = m_objTezgahDepo.Isim;
                tablodepo.Rows.Add(dr);
            }
            tablodepo.AcceptChanges();

            // Cari has Tip, Kod, KisaUnvan as Unvan and the KDVSekli name. The rows keep the Tip,
            // Kod order of the constructor's load.
            DataTable tablocari = new DataTable("Cari");
            tablocari.Columns.Add("Tip", typeof(string));
            tablocari.Columns.Add("Kod", typeof(string));
            tablocari.Columns.Add("Unvan", typeof(string));
            tablocari.Columns.Add("KDV", typeof(string));
            tablocari.AcceptChanges();
            foreach (CariKart cri in m_lstCari)
            {
                dr = tablocari.NewRow();
                dr["Tip"] = cri.Tip.ToString();
                dr["Kod"] = cri.Kod;
                dr["Unvan"] = cri.KisaUnvan;
                dr["KDV"] = cri.KDVSekli.ToString();
                tablocari.Rows.Add(dr);
            }
            tablocari.AcceptChanges();

            // POS copies each definition's connection fields, including KullaniciAdi and
            // KullaniciSifre, as text and the MaliBellek flag as bool.
            DataTable tablopos = new DataTable("POS");
            tablopos.Columns.Add("Kod", typeof(string));
            tablopos.Columns.Add("Isim", typeof(string));
            tablopos.Columns.Add("KisaIsim", typeof(string));
            tablopos.Columns.Add("Baglanti", typeof(string));
            tablopos.Columns.Add("Protokol", typeof(string));
            tablopos.Columns.Add("Kullanici", typeof(string));
            tablopos.Columns.Add("Sifre", typeof(string));
            tablopos.Columns.Add("MaliBellek", typeof(bool));
            tablopos.AcceptChanges();
            foreach (POSTanim posTanim in m_lstPOSTanim)
            {
                dr = tablopos.NewRow();
                dr["Kod"] = posTanim.Kod;
                dr["Isim"] = posTanim.Isim;
                dr["KisaIsim"] = posTanim.KisaIsim;
                dr["Baglanti"] = posTanim.BaglantiTip.ToString();
                dr["Protokol"] = posTanim.BaglantiProtokol;
                dr["Kullanici"] = posTanim.KullaniciAdi;
                dr["Sifre"] = posTanim.KullaniciSifre;
                dr["MaliBellek"] = posTanim.MaliBellek;
                tablopos.Rows.Add(dr);
            }
            tablopos.AcceptChanges();

            // The tables are added to a fresh set, and AcceptChanges leaves every row unchanged
            // for the caller.
            DataSet set = new DataSet("KIOSKVeri");
            set.Tables.Add(tablodepo);
            set.Tables.Add(tablocari);
            set.Tables.Add(tablopos);
            set.AcceptChanges();
            return set;
        }
    }
}
