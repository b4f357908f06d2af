/*
 * Records a production run, meaning one date, production number and shift at one
 * production-location store, as pool headers (HavuzIslem) with stock lines (HavuzStok). Uret
 * scales a recipe into ingredient needs through the static GerekenTablo. It writes a "Uret" entry
 * header for the product, then "Harca" and "HarcaFire" exit headers for ingredients and waste
 * through HarcananKayit, all between BlokBaslat and BlokBitir. Sil removes the whole run or only
 * one store and recipe, and Uretilen sums what was produced. Each public method reports its
 * outcome in the shared m_objServis.m_objSonuc. Each one returns a failure value at once when the
 * constructor left m_objServis null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Data;

namespace fenbeRel
{
    public class Uretim
    #region Class_Uretim
    {
        /// <summary>
        /// Supplies connections, the shared transaction, permission checks and the result slot. It
        /// stays null unless the constructor resolved a valid production location.
        /// </summary>
        private Servis m_objServis;
        /// <summary>
        /// Set only when the given code resolves to a store with ID above zero and type UretimYeri.
        /// Every header filter and header write uses its ID as DepoID.
        /// </summary>
        private StokDepo m_objUretimYeri;

        //Üretim Fiş/Evrak Tarihi
        private DateTime m_dtmTarih;

        //Üretim Sıra No
        //01 ile 50 arasında Üretim Operatörleri için ayrılmıştır
        private int m_intUretimNo;

        //Üretim Yapılan Vardiya
        //01 ile 04 arasında kullanılabilir
        private int m_intVardiyaNo;

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted filter literal, for example a'b
        /// becomes a''b. Null becomes an empty string.
        /// </summary>
        private static string Tirnak(string metin)
        {
            if (metin == null)
                return "";
            return metin.Replace("'", "''");
        }

        /// <summary>
        /// Returns true only when the service and location are both set, the service's own Kontrol
        /// passes, the location has ID above zero and type UretimYeri, and the number and shift are
        /// in range. HarcananKayit, Uret, both Sil overloads and Uretilen call it before any
        /// database work.
        /// </summary>
        internal bool Kontrol()
        #region Method_Kontrol
        {
            if (m_objServis == null ||
                m_objUretimYeri == null)
                return false;
            if (!m_objServis.Kontrol() ||
                m_objUretimYeri.ID <= 0 ||
                m_objUretimYeri.Tip != StokDepo.DepoTipi.UretimYeri)
                return false;
            if (m_intUretimNo < 0 || m_intUretimNo > 50)
                return false;
            if (m_intVardiyaNo < 0 || m_intVardiyaNo > 4)
                return false;
            return true;
        }
        #endregion
        /// <summary>
        /// Date, number and shift are always stored. The service and location are stored only after
        /// the location code loads as an UretimYeri store on a connection that is closed again
        /// right away. On any failure the object keeps a null service, and later calls return
        /// false, null or -1 without setting a result.
        /// </summary>
        public Uretim(Servis servis, DateTime tarih, string uretimyerikod, int uretimno, int vardiyano)
        #region Constructor_Uretim
        {
            DateTime dtm = DateTime.Now;
            m_dtmTarih = dtm.Date;
            m_objServis = null;
            m_dtmTarih = tarih;
            m_objUretimYeri = null;
            m_intUretimNo = uretimno;
            m_intVardiyaNo = vardiyano;
            if (servis == null || uretimyerikod == null)
                return;
            if (!servis.Kontrol())
                return;
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return;
            StokDepo dp = new StokDepo(scn, servis.m_objTrn, uretimyerikod);
            servis.BaglantiKapat(scn);
            // A missing store or a store of another type leaves m_objServis null, which disables
            // the object.
            if (dp.ID <= 0 || dp.Tip != StokDepo.DepoTipi.UretimYeri)
                return;
            m_objServis = servis;
            m_objUretimYeri = dp;
        }
        #endregion

        /// <summary>
        /// Builds one row per (StokKod, Bayat) pair holding the ingredient quantity and waste
        /// needed to produce miktar of the recipe. It returns null on missing arguments, a failed
        /// load, or a recipe line whose stock card does not load. A recipe with no lines yields an
        /// empty table with the columns, which callers treat as success.
        /// </summary>
        internal static DataTable GerekenTablo(SqlConnection scn, SqlTransaction trn, Servis servis, Recete recete, double miktar, bool alternatif)
        #region Method_GerekenTablo
        {
            if (scn == null ||
                servis == null ||
                recete == null ||
                miktar <= 0.0)
                return null;
            DataTable tbl = new DataTable();
            tbl.Columns.Add("Bayat", typeof(bool));
            tbl.Columns.Add("StokKod");
            tbl.Columns.Add("StokBirim");
            tbl.Columns.Add("Gereken", typeof(double));
            tbl.Columns.Add("GerekenFire", typeof(double));
            // The defaults make Gereken and GerekenFire start at 0.0 and forbid nulls. That is why
            // the cast-and-add further down works on a freshly created row.
            VeriAraclari.TabloVarsayilan(tbl);
            tbl.AcceptChanges();
            ReceteDetayList lst = new ReceteDetayList();
            ResultInfo rs = lst.Load(scn, trn, "ReceteID=" + recete.ID.ToString(), "");
            if (!rs.Success)
                return null;
            // An empty recipe returns the empty table, not null.
            if (lst.Count <= 0)
                return tbl;
            double gmno = 0.0;
            double frno = 0.0;
            foreach (ReceteDetay rcetbgr in lst)
            #region Bileşen_Taraması
            {
                StokKarti stk = new StokKarti();
                rs = stk.Load(scn, trn, "ID=" + rcetbgr.StokID.ToString());
                if (!rs.Success)
                    return null;
                if (stk.ID <= 0 ||
                    stk.ID != rcetbgr.StokID)
                    return null;

                // Lines flagged AlternatifStok count only when alternatif is true. Uret always
                // passes false.
                if (!rcetbgr.AlternatifStok || alternatif)
                {
                    // The same stock listed twice with the same Bayat flag is summed into one row.
                    // Fresh and stale use of one stock give two separate rows.
                    string flt = "StokKod='" + stk.Kod.Replace("'", "''") + "'";
                    if (rcetbgr.BayatStok)
                        flt += " and Bayat=1";
                    else
                        flt += " and Bayat=0";
                    DataRow[] rows = tbl.Select(flt);
                    DataRow row = null;
                    bool eklenecek = rows.Length == 0;
                    if (eklenecek)
                    {
                        row = tbl.NewRow();
                        row["Bayat"] = rcetbgr.BayatStok;
                        row["StokKod"] = stk.Kod;
                        row["StokBirim"] = stk.Birim;
                    }
                    else
                        row = rows[0];

                    // frno is reset for every line, and gmno is overwritten. Neither carries over
                    // between recipe lines.
                    frno = 0.0;
                    // The line is scaled by miktar over the recipe yield. Example: yield 10, line
                    // Miktar 2, producing 25 gives 2 × 2.5 = 5. With FireMiktar 0.4 and FireYuzde
                    // 10, waste is 0.4 × 2.5 + 5 × 10/100 = 1.5. The divisor is never checked
                    // here; the public overload and Uret reject a recipe Miktar of zero or less
                    // first.
                    gmno = rcetbgr.Miktar * (miktar / recete.Miktar);
                    if (rcetbgr.FireMiktar != 0.0)
                        frno += rcetbgr.FireMiktar * (miktar / recete.Miktar);
                    if (rcetbgr.FireYuzde != 0.0)
                        frno += gmno * rcetbgr.FireYuzde / 100.0;

                    // When the recipe line uses a different unit from the stock card, both figures
                    // are multiplied by Carpan/Bolen taken from the stock's unit entry for the
                    // recipe unit. For example, Carpan 1000 and Bolen 1 turn 2 into 2000.
                    if (stk.Birim != rcetbgr.Birim)
                    {
                        StokBirim stkbrm = stk.Birimler[stk.ID, rcetbgr.Birim];
                        // With no unit entry, or a zero factor, the quantities stay as computed,
                        // with no conversion.
                        if (stkbrm != null &&
                            stkbrm.Carpan != 0 &&
                            stkbrm.Bolen != 0)
                        #region Birim_Dönüşüm
                        {
                            gmno = gmno * (stkbrm.Carpan / stkbrm.Bolen);
                            frno = frno * (stkbrm.Carpan / stkbrm.Bolen);
                        }
                        #endregion
                    }

                    // Rounding happens per line, before accumulation, using the stock unit's
                    // decimals from BirimOndalik. A summed row is therefore the sum of rounded
                    // parts.
                    gmno = Araclar.SayiYuvarla(gmno,
                                               servis.BirimOndalik(stk.Birim, 2));
                    frno = Araclar.SayiYuvarla(frno,
                                               servis.BirimOndalik(stk.Birim, 2));
                    row["Gereken"] = (double)row["Gereken"] + gmno;
                    row["GerekenFire"] = (double)row["GerekenFire"] + frno;
                    // New rows are added once. Rows that already exist were edited in place and
                    // are marked unchanged.
                    if (eklenecek)
                        tbl.Rows.Add(row);
                    else
                        row.AcceptChanges();
                }
            }
            #endregion
            return tbl;
        }
        #endregion
        /// <summary>
        /// Convenience overload that takes the service's connection and current transaction and
        /// closes the connection afterwards unless a session holds it.
        /// </summary>
        public DataTable GerekenTablo(string recetekod, double miktar, bool alternatif)
        #region Method_GerekenTablo
        {
            // With no service there is nowhere to record a result, so null comes back with nothing
            // set.
            if (m_objServis == null)
                return null;
            if (!m_objServis.Kontrol() ||
                recetekod == "" ||
                miktar <= 0.0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }

            // The connection is opened here and closed right after the call. The current service
            // transaction is passed through.
            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
                return null;
            DataTable tbl = GerekenTablo(scn,
                                         m_objServis.m_objTrn,
                                         recetekod,
                                         miktar,
                                         alternatif);
            m_objServis.BaglantiKapat(scn);
            return tbl;
        }
        #endregion
        /// <summary>
        /// Resolves the recipe by code and loads the product's stock card for its unit. It rounds
        /// miktar to that unit's decimals and delegates to the static builder. Bad input sets
        /// HataParametre, a null table sets the "ReceteHesap" result, and success sets Tamam. The
        /// caller's connection is left open.
        /// </summary>
        public DataTable GerekenTablo(SqlConnection scn, SqlTransaction trn, string recetekod, double miktar, bool alternatif)
        #region Method_GerekenTablo
        {
            if (m_objServis == null)
                return null;
            if (!m_objServis.Kontrol() ||
                scn == null ||
                recetekod == "" ||
                miktar <= 0.0)
            #region Kontrol
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }
            #endregion
            Recete rct = new Recete(scn, trn, recetekod);
            if (rct.ID <= 0 || rct.Miktar <= 0.0)
            #region Reçete_Kontrol
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }
            #endregion
            StokKarti stk = new StokKarti();
            ResultInfo rs = stk.Load(scn, trn, "ID=" + rct.StokID.ToString());
            if (!rs.Success)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }
            if (stk.ID <= 0 ||
                rct.StokID != stk.ID)
            #region StokKart_Kontrol
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }
            #endregion
            // A request that rounds to zero, such as 0.001 at two decimals, is rejected as a
            // parameter error.
            double mkt = Araclar.SayiYuvarla(miktar,
                                             m_objServis.BirimOndalik(stk.Birim, 2));
            if (mkt <= 0.0)
            #region Miktar_Kontrol
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return null;
            }
            #endregion

            Sonuc snc = new Sonuc(false,
                                  "ReceteHesap",
                                  "Gereken hesaplama hatası");
            DataTable tbl = GerekenTablo(scn, trn, m_objServis, rct, mkt, alternatif);
            if (tbl == null)
            {
                m_objServis.m_objSonuc = snc;
                return null;
            }
            m_objServis.m_objSonuc = m_objServis.Tamam();
            return tbl;
        }
        #endregion

        /// <summary>
        /// Writes one consumption line. It loads or fills the run's single "Harca" or "HarcaFire"
        /// header, marks it Cikis and saves it, then finds or appends the line for this recipe,
        /// stock, Bayat flag and destination store. Calling it again for the same key overwrites
        /// the quantity rather than adding to it.
        /// </summary>
        private bool HarcananKayit(SqlConnection scn, SqlTransaction trn, long depoid, long receteid, StokKarti stok, bool bayat, double harcanan, bool fire)
        #region Method_HarcananKayit
        {
            if (m_objServis == null)
                return false;
            if (!Kontrol() ||
                scn == null ||
                depoid <= 0 ||
                stok == null ||
                harcanan <= 0.0)
                return false;
            // A stock card that did not load, such as an unknown code from Uret, fails here and
            // aborts Uret's loop.
            if (stok.ID <= 0)
                return false;

            double mktbrm1 = Araclar.SayiYuvarla(harcanan,
                                                 m_objServis.BirimOndalik(stok.Birim, 2));
            if (mktbrm1 <= 0.0)
                return false;

            string kod = "Harca";
            if (fire)
                kod = "HarcaFire";
            // The header key is group, kind, source, location, production number, shift and date.
            // It matches the key that Sil and Uret use.
            string flt = "Gurup='Uretim' and Kod='" + kod + "'";
            flt += " and Kaynak='" + Tirnak(m_objServis.m_strKaynak) + "'";
            flt += " and DepoID=" + m_objUretimYeri.ID.ToString();
            flt += " and KayitNo=" + m_intUretimNo.ToString();
            flt += " and VardiyaNo=" + m_intVardiyaNo.ToString();
            flt += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslem isl = new HavuzIslem();
            ResultInfo rs = isl.Load(scn, trn, flt);
            if (!rs.Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }

            // The fields are set whether or not the load matched, so one save either refreshes the
            // found header or stores a new one. The lines below are then keyed by isl.ID.
            isl.Gurup = "Uretim";
            isl.Kod = kod;
            isl.Kaynak = m_objServis.m_strKaynak;
            isl.DepoID = m_objUretimYeri.ID;
            isl.Tarih = m_dtmTarih.Date;
            DateTime dtm = DateTime.Now;
            // Only the calendar date is kept as the record time.
            isl.KayitZamani = dtm.Date;
            isl.KayitNo = m_intUretimNo;
            isl.VardiyaNo = m_intVardiyaNo;
            isl.GC = "Cikis";
            isl.KullaniciID = m_objServis.m_objKullanici.ID;
            rs = isl.Save(scn, trn);
            if (!rs.Success)
                return false;

            HavuzStokList lst1 = new HavuzStokList();
            rs = lst1.Load(scn,
                           trn,
                           "IslemID=" + isl.ID.ToString(),
                           "KalemNo");
            if (!rs.Success)
                return false;
            HavuzStok hvz = null;
            foreach (HavuzStok hvz1 in lst1)
            {
                // The loop keeps the last matching line if more than one matches.
                if (hvz1.ReceteID == receteid &&
                    hvz1.StokID == stok.ID &&
                    hvz1.Bayat == bayat &&
                    hvz1.KarsiDepoID == depoid)
                        hvz = hvz1;
            }
            if (hvz == null)
                hvz = new HavuzStok(isl.ID, lst1.Count + 1);
            hvz.ReceteID = receteid;
            hvz.KarsiDepoID = depoid;
            hvz.KullaniciID = m_objServis.m_objKullanici.ID;
            hvz.StokID = stok.ID;
            hvz.Bayat = bayat;
            // Both quantity pairs hold the same rounded figure in the stock card's own unit.
            hvz.Miktar1 = mktbrm1;
            hvz.Birim1 = stok.Birim;
            hvz.Miktar2 = mktbrm1;
            hvz.Birim2 = stok.Birim;
            rs = hvz.Save(scn, trn);
            return rs.Success;
        }
        #endregion
        /// <summary>
        /// Posts a production run. It checks permission, recipe, product card, quantity and
        /// destination store (DagitimYeri or Tezgah), then computes needs and overrides them with
        /// the caller's actual consumption. It refuses when another source already recorded this
        /// run or when its own earlier record is integrated. It then writes the product line and
        /// the consumption lines in one block. Calling it again for the same run, store and recipe
        /// overwrites the quantities.
        /// </summary>
        public bool Uret(string recetekod, string depokod, double miktar, StokKalemTablo harcanan, StokKalemTablo harcananfire)
        #region Method_Uret
        {
            if (m_objServis == null)
                return false;
            if (!Kontrol() ||
                recetekod == "" || depokod == "" ||
                miktar <= 0.0)
            #region Kontrol
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            #endregion
            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
            #region Baglan_Kontrol
            {
                return false;
            }
            #endregion
            // Production needs the YeniKayit right on EntUretim. A refusal closes the connection
            // and sets HataYetki.
            if (!m_objServis.Yetki(scn, "EntUretim", YetkiIslem.YeniKayit))
            #region Yetki_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }
            #endregion
            Recete rct = new Recete(scn, m_objServis.m_objTrn, recetekod);
            if (rct.ID <= 0 || rct.Miktar <= 0.0)
            #region Reçete_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            #endregion
            StokKarti stk = new StokKarti();
            ResultInfo rs = stk.Load(scn, m_objServis.m_objTrn, "ID=" + rct.StokID.ToString());
            if (!rs.Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (stk.ID <= 0 ||
                rct.StokID != stk.ID)
            #region StokKart_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            #endregion
            double mkt = Araclar.SayiYuvarla(miktar,
                                             m_objServis.BirimOndalik(stk.Birim, 2));
            if (mkt <= 0.0)
            #region Miktar_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            #endregion
            // The destination must be a DagitimYeri or Tezgah store. It becomes KarsiDepoID on
            // every line written below.
            StokDepo dst = new StokDepo(scn, m_objServis.m_objTrn, depokod);
            if (dst.ID <= 0 ||
                (dst.Tip != StokDepo.DepoTipi.DagitimYeri &&
                dst.Tip != StokDepo.DepoTipi.Tezgah))
            #region Depo_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            #endregion
            Sonuc snc = new Sonuc(false,
                                  "ReceteHesap",
                                  "Gereken hesaplama hatası");
            #region Gereken_Hesap
            // mkt is already rounded to the product unit, so rounding again inside the overload
            // leaves it unchanged. The Tamam that the overload sets is replaced later by the
            // outcome of Uret.
            DataTable tbln = GerekenTablo(scn, m_objServis.m_objTrn, recetekod, mkt, false);
            if (tbln == null)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = snc;
                return false;
            }
            DataTable tblh = null;
            DataTable tblf = null;
            // Each StokKalemTablo given by the caller is turned into a table. Its Miktar2 totals
            // per (StokKod, Bayat) replace the recipe figures.
            if (harcanan != null)
                tblh = harcanan.Tablo();
            if (harcananfire != null)
                tblf = harcananfire.Tablo();
            foreach (DataRow row in tbln.Rows)
            {
                string flt = "StokKod='" + row["StokKod"].ToString() + "'";
                if ((bool)row["Bayat"])
                    flt += " and Bayat=1";
                else
                    flt += " and Bayat=0";
                if (tblh != null)
                {
                    double dblh = 0.0;
                    DataRow[] rows = tblh.Select(flt);
                    foreach (DataRow rowt in rows)
                        dblh += (double)rowt["Miktar2"];
                    // Only a positive total replaces the computed figure. Example: recipe needs 5,
                    // and the caller lists 2 and 1.5 for the same stock and flag, so Gereken
                    // becomes 3.5. Stocks the caller lists that are not in the recipe are ignored,
                    // because the loop runs over recipe rows only.
                    if (dblh > 0.0)
                    {
                        row["Gereken"] = dblh;
                        row.AcceptChanges();
                    }
                }
                if (tblf != null)
                {
                    double dblf = 0.0;
                    DataRow[] rows = tblf.Select(flt);
                    foreach (DataRow rowt in rows)
                        dblf += (double)rowt["Miktar2"];
                    if (dblf > 0.0)
                    {
                        row["GerekenFire"] = dblf;
                        row.AcceptChanges();
                    }
                }
            }
            #endregion
            #region Onceki_Kayitlar
            // The key has no Kaynak yet. The first load adds Kaynak<>own, so any header found
            // means another source already owns this run and the call is refused.
            string flti = "Gurup='Uretim' and Kod='Uret' and DepoID=";
            flti += m_objUretimYeri.ID.ToString();
            flti += " and KayitNo=" + m_intUretimNo.ToString();
            flti += " and VardiyaNo=" + m_intVardiyaNo.ToString();
            flti += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslem isli = new HavuzIslem();
            rs = isli.Load(scn, m_objServis.m_objTrn, flti + " and Kaynak<>'" + Tirnak(m_objServis.m_strKaynak) + "'");
            if (!rs.Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            if (isli.ID > 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            isli = new HavuzIslem();
            // The second load finds this source's own earlier "Uret" header, if any. When
            // EntegreDurum reports it, the run may not be changed. Otherwise isli is reused, so an
            // existing header is updated in place.
            flti += " and Kaynak='" + Tirnak(m_objServis.m_strKaynak) + "'";
            rs = isli.Load(scn, m_objServis.m_objTrn, flti);
            if (!rs.Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            if (m_objServis.EntegreDurum(scn, m_objServis.m_objTrn, isli))
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            #endregion

            isli.Gurup = "Uretim";
            isli.Kod = "Uret";
            isli.Kaynak = m_objServis.m_strKaynak;
            isli.DepoID = m_objUretimYeri.ID;
            isli.Tarih = m_dtmTarih.Date;
            DateTime dtm = DateTime.Now;
            isli.KayitZamani = dtm.Date;
            isli.KayitNo = m_intUretimNo;
            isli.VardiyaNo = m_intVardiyaNo;
            // The product header is an entry (Giris), while the consumption headers written by
            // HarcananKayit are exits (Cikis).
            isli.GC = "Giris";
            isli.KullaniciID = m_objServis.m_objKullanici.ID;

            ResultInfo rsc = new ResultInfo(true, "", null);
            // Writes from here on use trn. No path returns before BlokBitir, because failures only
            // skip steps or break loops.
            SqlTransaction trn = m_objServis.BlokBaslat(scn);
            rsc = isli.Save(scn, trn);
            if (rsc.Success)
            #region Günlük_Üretim
            {
                // A save that reports success but leaves no ID counts as failure, since the
                // product line needs isli.ID.
                if (isli.ID <= 0)
                    rsc.Success = false;
            }
            #endregion
            if (!rsc.Success)
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            else
            #region Üretim_Stok
            {
                HavuzStokList lsti = new HavuzStokList();
                rsc = lsti.Load(scn,
                                trn,
                                "IslemID=" + isli.ID.ToString(),
                                "KalemNo");
                if (rsc.Success)
                {
                    HavuzStok hvz = null;
                    // The product line is matched by recipe, stock and destination store. Its
                    // quantity is overwritten with mkt, and Bayat is always false.
                    foreach (HavuzStok hvzt in lsti)
                    {
                        if (hvzt.ReceteID == rct.ID &&
                            hvzt.StokID == stk.ID &&
                            hvzt.KarsiDepoID == dst.ID)
                                hvz = hvzt;
                    }
                    if (hvz == null)
                        hvz = new HavuzStok(isli.ID, lsti.Count + 1);
                    hvz.ReceteID = rct.ID;
                    hvz.KarsiDepoID = dst.ID;
                    hvz.KullaniciID = m_objServis.m_objKullanici.ID;
                    hvz.StokID = stk.ID;
                    hvz.Bayat = false;
                    hvz.Miktar1 = mkt;
                    hvz.Birim1 = stk.Birim;
                    hvz.Miktar2 = mkt;
                    hvz.Birim2 = stk.Birim;
                    rsc = hvz.Save(scn, trn);
                }
                if (!rsc.Success)
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
            }
            #endregion

            #region Harcanan_Stok
            // Consumption is written only after the product line succeeds. Each row is rounded
            // again to its stock unit, and zero figures are skipped, so a row may produce a Harca
            // line, a HarcaFire line, both or neither.
            if (rsc.Success && tbln.Rows.Count > 0)
            {
                StokKalemTablo tblstktmp = new StokKalemTablo(m_objServis.Ondalik);
                foreach (DataRow rowt in tbln.Rows)
                {
                    bool bayat = (bool)rowt["Bayat"];
                    double hrcn = Araclar.SayiYuvarla((double)rowt["Gereken"],
                                                      m_objServis.BirimOndalik(rowt["StokBirim"].ToString(), 2));
                    double frcn = Araclar.SayiYuvarla((double)rowt["GerekenFire"],
                                                      m_objServis.BirimOndalik(rowt["StokBirim"].ToString(), 2));

                    // Loaded by code inside the block. A card that does not resolve makes
                    // HarcananKayit return false.
                    StokKarti stkh = new StokKarti(scn, trn, rowt["StokKod"].ToString());
                    if (hrcn > 0.0)
                    {
                        // Each ingredient is written under its own stock card and the recipe,
                        // linked to the destination store. Waste goes under its own header kind.
                        rsc.Success = HarcananKayit(scn, trn, dst.ID, rct.ID, stkh, bayat, hrcn, false);
                        if (!rsc.Success)
                        {
                            m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                            break;
                        }
                    }
                    if (frcn > 0.0)
                    {
                        rsc.Success = HarcananKayit(scn, trn, dst.ID, rct.ID, stkh, bayat, frcn, true);
                        if (!rsc.Success)
                        {
                            m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                            break;
                        }
                    }
                }
            }
            #endregion
            // The block is closed with the overall outcome. Tamam is set only on success;
            // otherwise the error set earlier in the run stays.
            m_objServis.BlokBitir(scn, trn, rsc.Success);
            if (rsc.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            return rsc.Success;
        }
        #endregion
        /// <summary>
        /// Deletes every header of any kind ("Uret", "Harca", "HarcaFire") for this run's source,
        /// location, number, shift and date, one by one through HavuzIslemSil inside one block. The
        /// first failure stops the loop.
        /// </summary>
        public bool Sil()
        #region Method_Sil
        {
            if (m_objServis == null)
                return false;
            if (!Kontrol())
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
            #region Baglan_Kontrol
            {
                return false;
            }
            #endregion
            if (!m_objServis.Yetki(scn, "EntUretim", YetkiIslem.Silme))
            #region Yetki_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }
            #endregion
            #region Günlük_Üretim
            string flt = "Gurup='Uretim'";
            flt += " and Kaynak='" + Tirnak(m_objServis.m_strKaynak) + "'";
            flt += " and DepoID=" + m_objUretimYeri.ID.ToString();
            flt += " and KayitNo=" + m_intUretimNo.ToString();
            flt += " and VardiyaNo=" + m_intVardiyaNo.ToString();
            flt += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslemList isllst = new HavuzIslemList();
            ResultInfo rs = isllst.Load(scn, m_objServis.m_objTrn, flt, "");
            if (!rs.Success)
            #region Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            #endregion
            // No headers gives a Tamam result but a false return. Callers must read m_objSonuc to
            // tell "nothing to delete" from a failure.
            if (isllst.Count <= 0)
            #region Bos_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return false;
            }
            #endregion
            #endregion

            ResultInfo rsc = new ResultInfo(true, "", null);
            SqlTransaction trn = m_objServis.BlokBaslat(scn);
            foreach (HavuzIslem isl in isllst)
            #region Silme
            {
                rsc.Success = m_objServis.HavuzIslemSil(scn, trn, isl);
                if (!rsc.Success)
                    break;
            }
            #endregion
            if (!rsc.Success)
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            m_objServis.BlokBitir(scn, trn, rsc.Success);
            if (rsc.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            return rsc.Success;
        }
        #endregion
        /// <summary>
        /// Removes, from every header of this run, only the lines for one destination store and
        /// recipe. After each delete it renumbers the remaining lines, and it drops a header once
        /// it has no lines left. Recipe validity (Miktar above zero) is required even though only
        /// its ID is used.
        /// </summary>
        public bool Sil(string depokod, string recetekod)
        #region Method_Sil
        {
            if (m_objServis == null)
                return false;
            if (!Kontrol() ||
                recetekod == "" || depokod == "")
            #region Kontrol
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            #endregion
            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
            #region Baglan_Kontrol
            {
                return false;
            }
            #endregion
            if (!m_objServis.Yetki(scn, "EntUretim", YetkiIslem.Silme))
            #region Yetki_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }
            #endregion
            StokDepo dst = new StokDepo(scn, m_objServis.m_objTrn, depokod);
            if (dst.ID <= 0 ||
                (dst.Tip != StokDepo.DepoTipi.DagitimYeri &&
                dst.Tip != StokDepo.DepoTipi.Tezgah))
            #region Depo_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            #endregion
            Recete rct = new Recete(scn, m_objServis.m_objTrn, recetekod);
            if (rct.ID <= 0 || rct.Miktar <= 0.0)
            #region Reçete_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            #endregion

            #region Günlük_Üretim
            string flt = "Gurup='Uretim'";
            flt += " and Kaynak='" + Tirnak(m_objServis.m_strKaynak) + "'";
            flt += " and DepoID=" + m_objUretimYeri.ID.ToString();
            flt += " and KayitNo=" + m_intUretimNo.ToString();
            flt += " and VardiyaNo=" + m_intVardiyaNo.ToString();
            flt += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslemList isllst = new HavuzIslemList();
            ResultInfo rs = isllst.Load(scn, m_objServis.m_objTrn, flt, "");
            if (!rs.Success)
            #region Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            #endregion
            // As in Sil(), an empty run returns false with a Tamam result.
            if (isllst.Count <= 0)
            #region Bos_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return false;
            }
            #endregion
            #endregion

            ResultInfo rsc = new ResultInfo(true, "", null);
            SqlTransaction trn = m_objServis.BlokBaslat(scn);
            foreach (HavuzIslem isl in isllst)
            {
                HavuzStokList stklst = new HavuzStokList();
                rsc = stklst.Load(scn,
                                  trn,
                                  "IslemID=" + isl.ID.ToString() +
                                  " and KarsiDepoID=" + dst.ID.ToString() +
                                  " and ReceteID=" + rct.ID.ToString(),
                                  "KalemNo desc");
                if (!rsc.Success)
                    break;
                foreach (HavuzStok hvz in stklst)
                {
                    rsc = hvz.Delete(scn, trn);
                    if (!rsc.Success)
                        break;
                    // Renumbering runs after each delete. The lines are taken from the highest
                    // KalemNo down, so the ones still to delete keep their numbers.
                    SqlCommand cmd1 = new SqlCommand("update HavuzStok set KalemNo=KalemNo-1 " +
                                                     "where IslemID=" + isl.ID.ToString() +
                                                     " and KalemNo>" + hvz.KalemNo.ToString(),
                                                     scn,
                                                     trn);
                    try
                    {
                        cmd1.ExecuteNonQuery();
                    }
                    catch
                    {
                        rsc.Success = false;
                    }
                    cmd1.Dispose();
                    if (!rsc.Success)
                        break;
                }
                if (!rsc.Success)
                    break;
                // All lines are reloaded with no store or recipe filter. The header is deleted
                // only when nothing from any store or recipe remains.
                rsc = stklst.Load(scn,
                                  trn,
                                  "IslemID=" + isl.ID.ToString(),
                                  "");
                if (!rsc.Success)
                    break;
                if (stklst.Count <= 0)
                {
                    rsc = isl.Delete(scn, trn);
                }
                if (!rsc.Success)
                    break;
            }
            // Any failure in the loop reports HataEntegrasyonStok before the block is closed with
            // the outcome.
            if (!rsc.Success)
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
            m_objServis.BlokBitir(scn, trn, rsc.Success);
            if (rsc.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            return rsc.Success;
        }
        #endregion
        /// <summary>
        /// Returns the total quantity this run produced of one recipe into one destination store,
        /// summing Miktar2 of matching lines under its "Uret" headers. It returns -1 on any failure
        /// and also when no "Uret" header exists, with a Tamam result in that case. It requires
        /// YeniKayit on EntUretim.
        /// </summary>
        public double Uretilen(string depokod, string recetekod)
        #region Method_Yapilan
        {
            if (m_objServis == null)
                return -1.0;
            if (!Kontrol() ||
                recetekod == "" || depokod == "")
            #region Kontrol
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return -1.0;
            }
            #endregion
            SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
            #region Baglan_Kontrol
            {
                return -1.0;
            }
            #endregion
            if (!m_objServis.Yetki(scn, "EntUretim", YetkiIslem.YeniKayit))
            #region Yetki_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return -1.0;
            }
            #endregion
            StokDepo dst = new StokDepo(scn, m_objServis.m_objTrn, depokod);
            if (dst.ID <= 0 ||
                (dst.Tip != StokDepo.DepoTipi.DagitimYeri &&
                dst.Tip != StokDepo.DepoTipi.Tezgah))
            #region Depo_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return -1.0;
            }
            #endregion
            Recete rct = new Recete(scn, m_objServis.m_objTrn, recetekod);
            if (rct.ID <= 0 || rct.Miktar <= 0.0)
            #region Reçete_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return -1.0;
            }
            #endregion

            #region Üretilen
            string flt = "Gurup='Uretim' and Kod='Uret'";
            flt += " and Kaynak='" + Tirnak(m_objServis.m_strKaynak) + "'";
            flt += " and DepoID=" + m_objUretimYeri.ID.ToString();
            flt += " and KayitNo=" + m_intUretimNo.ToString();
            flt += " and VardiyaNo=" + m_intVardiyaNo.ToString();
            flt += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "'";
            HavuzIslemList isllst = new HavuzIslemList();
            ResultInfo rs = isllst.Load(scn, m_objServis.m_objTrn, flt, "");
            if (!rs.Success)
            #region Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return -1.0;
            }
            #endregion
            // -1 with a Tamam result means the run has no production record at all.
            if (isllst.Count <= 0)
            #region Bos_Kontrol
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return -1.0;
            }
            #endregion

            // A header with no matching lines adds nothing, so 0 means the run exists but this
            // store and recipe were not produced.
            double dbl = 0.0;
            ResultInfo rsc = new ResultInfo(true, "", null);
            foreach (HavuzIslem isl in isllst)
            {
                HavuzStokList lsts = new HavuzStokList();
                rsc = lsts.Load(scn,
                                m_objServis.m_objTrn,
                                "IslemID=" + isl.ID.ToString() +
                                " and KarsiDepoID=" + dst.ID.ToString() +
                                " and ReceteID=" + rct.ID.ToString(),
                                "");
                if (!rsc.Success)
                    break;
                // Miktar2 is in the product's stock unit, as written by Uret.
                foreach (HavuzStok hvz in lsts)
                    dbl += hvz.Miktar2;
            }
            // Closed on every path after the header load, before the result is chosen.
            m_objServis.BaglantiKapat(scn);
            if (!rsc.Success)
            {
                m_objServis.m_objSonuc = new Sonuc(false, "", "");
                return -1.0;
            }
            #endregion
            m_objServis.m_objSonuc = m_objServis.Tamam();
            return dbl;
        }
        #endregion
    }
    #endregion
}
