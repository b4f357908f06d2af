/*
 * Builds DataTable and DataSet views of depots and stock items from stock operation plan rows, for
 * a given operation name, operation number and day. DepoTablo lists the active depots that have
 * plan rows for the operation. StokVeri takes one depot code, picks its planned items through
 * StokListe and flattens each item with its units, barcodes and criteria into tables keyed by
 * stock code. Both run inside the Servis object's current transaction and close their connection
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace fenbeRel
{
    public class DepoStok
    {
        /// <summary>
        /// Maps a date to the plan's weekday number, Monday 1 through Sunday 7, unlike DayOfWeek,
        /// where Sunday is 0. Zero marks plan rows that apply to every day, and this method returns
        /// it only for a DayOfWeek value outside the seven named days.
        /// </summary>
        private static int TarihGun(DateTime tarih)
        {
            int intGun = 0;

            switch (tarih.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    intGun = 1;
                    break;
                case DayOfWeek.Tuesday:
                    intGun = 2;
                    break;
                case DayOfWeek.Wednesday:
                    intGun = 3;
                    break;
                case DayOfWeek.Thursday:
                    intGun = 4;
                    break;
                case DayOfWeek.Friday:
                    intGun = 5;
                    break;
                case DayOfWeek.Saturday:
                    intGun = 6;
                    break;
                case DayOfWeek.Sunday:
                    intGun = 7;
                    break;
            }

            return intGun;
        }

        /// <summary>
        /// Fills each column from the instance property of the same name, public or not, through
        /// Convert.ChangeType. A value that fails conversion is skipped silently, and its column
        /// keeps its default. Entries in veri are applied afterwards and override property values,
        /// and keys with no matching column are ignored. Column names must therefore match property
        /// names exactly, as the Stok table's IslemGurup picks up what StokListe assigns.
        /// </summary>
        private static void StokSatirEkle(string stokkod, DataTable tablo, object nesne, Dictionary<string, object> veri = null)
        {
            if (tablo == null || nesne == null) { return; }

            DataRow Satir = tablo.NewRow();
            // The caller's stock code links child rows to their item. The property loop below
            // overwrites it if nesne has a StokKod property of its own.
            if (tablo.Columns["StokKod"] != null)
            {
                Satir["StokKod"] = stokkod;
            }
            foreach (DataColumn col in tablo.Columns)
            {
                PropertyInfo inf = nesne.GetType().GetProperty(col.ColumnName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (inf != null && inf.CanRead)
                {
                    try
                    {
                        Satir[col] = Convert.ChangeType(inf.GetValue(nesne, null), col.DataType);
                    }
                    catch
                    {
                    }
                }
            }
            if (veri != null)
            {
                foreach (KeyValuePair<string, object> nv in veri)
                {
                    DataColumn col = tablo.Columns[nv.Key];
                    if (col != null)
                    {
                        try
                        {
                            Satir[col] = Convert.ChangeType(nv.Value, col.DataType);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            tablo.Rows.Add(Satir);
        }

        /// <summary>
        /// Uretim is stored in the plan as GHK_Uretim, so it is translated, and other names are
        /// only trimmed. A null tarih means today, so on a Wednesday the filter reads IslemGun=0 or
        /// IslemGun=3. Doubling quotes keeps an apostrophe in the name inside the SQL literal.
        /// </summary>
        private static StokDepoList DepoListe(SqlConnection scn, SqlTransaction trn, string islem = "Genel", int islemno = 0, DateTime? tarih = null)
        {
            StokDepoList Liste = new StokDepoList();
            string IslemStr = (islem == "Uretim" ? "GHK_Uretim" : islem.Trim());
            int islemgun = TarihGun(tarih.HasValue ? tarih.Value : DateTime.Now.Date);
            string strWhereP = "Islem='" + IslemStr.Replace("'", "''") + "' and (IslemGun=0 or IslemGun=" + islemgun.ToString() + ") and IslemNo=" + islemno;
            // ilk olarak bu islem icin planda var olan depolarin listesini aliyoruz
            Liste.Load(scn, trn, "Aktif=1 and ID in (select distinct DepoID from StokIslemPlan where " + strWhereP + ")", "Tip,Kod");
            return Liste;
        }

        /// <summary>
        /// Returns the stock cards planned for one depot. ListeTum holds every card named by a
        /// matching plan row, and ListeIslem holds those plan rows ordered by Gurup and SiraNo.
        /// </summary>
        private static StokKartiList StokListe(SqlConnection scn, SqlTransaction trn, long depoid, string islem = "Genel", int islemno = 0, DateTime? tarih = null)
        {
            StokKartiList Liste = new StokKartiList();
            string IslemStr = (islem == "Uretim" ? "GHK_Uretim" : islem.Trim());
            int islemgun = TarihGun(tarih.HasValue ? tarih.Value : DateTime.Now.Date);
            // once depoda islem listesindeki tum stoklari aliyoruz
            string strWhereP = "DepoID=" + depoid.ToString() + " and Islem='" + IslemStr.Replace("'", "''") + "' and (IslemGun=0 or IslemGun=" + islemgun.ToString() + ") and IslemNo=" + islemno;
            StokKartiList ListeTum = new StokKartiList();
            ListeTum.Load(scn, trn, "ID in (select distinct StokID from StokIslemPlan where " + strWhereP + ")", "Tip,Kod");
            // simdi de bu islemde planda belirlenen stoklarin bilgilerini aliyoruz
            StokIslemPlanList ListeIslem = new StokIslemPlanList();
            ListeIslem.Load(scn, trn, strWhereP, "Gurup,SiraNo");
            foreach (StokKarti stoktum in ListeTum)
            {
                // The day-specific plan row is tried first, then the weekly row with IslemGun 0. A
                // card for which the plan list finds neither is added at once, ahead of the
                // planned cards and without an IslemGurup.
                StokIslemPlan stok = ListeIslem[IslemStr, depoid, islemgun, islemno, stoktum.ID];
                if (stok == null)
                {
                    // eger bulamadiysak, simdi tum haftaya ayni islem olarak bakalim
                    stok = ListeIslem[IslemStr, depoid, 0, islemno, stoktum.ID];
                }
                if (stok == null)
                {
                    Liste.Add(stoktum);
                }
            }
            // son olarak bu islemde planda belirlenen stok kartlarini da ekliyoruz
            foreach (StokIslemPlan stokislem in ListeIslem)
            {
                // Plan rows are walked in Gurup, SiraNo order, which becomes the order of the
                // returned list. The matching card is found by a linear search over ListeTum by
                // ID.
                StokKarti stok = null;
                foreach (StokKarti s in ListeTum)
                {
                    if (s.ID == stokislem.StokID)
                    {
                        stok = s;
                        break;
                    }
                }
                // The Kod check stops a card from being added twice when several plan rows name
                // it.
                if (stok != null && Liste.IndexOf(stok.Kod) < 0)
                {
                    // eger bu islem icin gunun spesifik olarak belirlendiyse, devam ediyoruz
                    // ama eger haftalik ise, ve ayni gunun stokisi var ise, onu yukleme
                    bool blnVar = false;
                    // Example: a card with a weekly row in group A and a Wednesday row in group B
                    // is added on a Wednesday only through the Wednesday row, so its IslemGurup is
                    // B whichever row comes first.
                    if (stokislem.IslemGun == 0)
                    {
                        foreach (StokIslemPlan si in ListeIslem)
                        {
                            if (si.StokID == stok.ID && si.IslemGun == islemgun)
                            {
                                blnVar = true;
                                break;
                            }
                        }
                    }
                    if (!blnVar)
                    {
                        // The group is written onto the card object shared with ListeTum.
                        stok.IslemGurup = stokislem.Gurup;
                        Liste.Add(stok);
                    }
                }
            }
            return Liste;
        }

        /// <summary>
        /// Returns a Depo table with Tip, Kod and Isim columns, and with no rows when servis is
        /// null or no connection opens. The connection closes as soon as the list is loaded,
        /// because the rows are then built from memory.
        /// </summary>
        public static DataTable DepoTablo(Servis servis, string islem = "Genel", int islemno = 0, DateTime? tarih = null)
        {
            DataTable DT = new DataTable("Depo");
            DT.Columns.Add("Tip", typeof(string));
            DT.Columns.Add("Kod", typeof(string));
            DT.Columns.Add("Isim", typeof(string));
            DT.AcceptChanges();
            if (servis == null)
            {
                return DT;
            }
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
            {
                return DT;
            }
            StokDepoList Liste = DepoListe(scn, servis.m_objTrn, islem, islemno, tarih);
            servis.BaglantiKapat(scn);
            foreach (StokDepo depo in Liste)
            {
                DataRow R = DT.NewRow();
                R["Tip"] = depo.Tip.ToString();
                R["Kod"] = depo.Kod;
                R["Isim"] = depo.Isim;
                DT.Rows.Add(R);
            }
            // AcceptChanges leaves every row Unchanged, so consumers see no pending inserts.
            DT.AcceptChanges();
            return DT;
        }

        /// <summary>
        /// Returns the Stok, StokBirim, StokBarkod and StokKriter tables, with the child tables
        /// linked to Stok by StokKod. depokod is trimmed before any check, so it must not be null.
        /// An empty code, a missing servis, a failed connection or an unknown depot return a
        /// DataSet with no tables, since the tables are attached only at the end.
        /// </summary>
        public static DataSet StokVeri(Servis servis, string depokod, string islem = "Genel", int islemno = 0, DateTime? tarih = null)
        {
            DataSet DTS = new DataSet();
            DataTable DTS2 = new DataTable("Stok");
            DTS2.Columns.Add("Tip", typeof(string));
            DTS2.Columns.Add("Kod", typeof(string));
            DTS2.Columns.Add("Isim", typeof(string));
            DTS2.Columns.Add("Birim", typeof(string));
            DTS2.Columns.Add("KDVDahil", typeof(bool));
            DTS2.Columns.Add("KDVYuzde", typeof(double));
            DTS2.Columns.Add("GurupKodu", typeof(string));
            DTS2.Columns.Add("AltGurupKodu", typeof(string));
            DTS2.Columns.Add("IslemGurup", typeof(string));
            DTS2.Columns.Add("POSIsim", typeof(string));
            DTS2.Columns.Add("POSPLU", typeof(Int64));
            DTS2.Columns.Add("POSDepartman", typeof(Int32));
            DTS2.AcceptChanges();
            DataTable DTS3 = new DataTable("StokBirim");
            DTS3.Columns.Add("StokKod", typeof(string));
            DTS3.Columns.Add("Birim", typeof(string));
            DTS3.Columns.Add("Carpan", typeof(double));
            DTS3.Columns.Add("Bolen", typeof(double));
            DTS3.Columns.Add("Degisken", typeof(bool));
            DTS3.Columns.Add("Siparis", typeof(bool));
            DTS3.AcceptChanges();
            DataTable DTS4 = new DataTable("StokBarkod");
            DTS4.Columns.Add("StokKod", typeof(string));
            DTS4.Columns.Add("StokBirim", typeof(string));
            DTS4.Columns.Add("Barkod", typeof(double));
            DTS4.Columns.Add("BarkodFormat", typeof(double));
            DTS4.Columns.Add("MiktarCarpan", typeof(double));
            DTS4.Columns.Add("FiyatCarpan", typeof(double));
            DTS4.AcceptChanges();
            DataTable DTS5 = new DataTable("StokKriter");
            DTS5.Columns.Add("StokKod", typeof(string));
            DTS5.Columns.Add("KriterTip", typeof(string));
            DTS5.Columns.Add("Gurup", typeof(string));
            DTS5.Columns.Add("Kriter", typeof(string));
            DTS5.Columns.Add("FiyatYuzde", typeof(double));
            DTS5.Columns.Add("FiyatTutar", typeof(double));
            DTS5.Columns.Add("ReceteKod", typeof(string));
            DTS5.AcceptChanges();
            string strDepoKod = depokod.Trim();
            if (servis == null || strDepoKod == "")
            {
                return DTS;
            }
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
            {
                return DTS;
            }
            StokDepo objDepo = new StokDepo(scn, servis.m_objTrn, strDepoKod);
            // An ID of zero or less means no depot has this code, and this early exit must close
            // the connection itself.
            if (objDepo.ID <= 0)
            {
                servis.BaglantiKapat(scn);
                return DTS;
            }
            StokKartiList Liste = StokListe(scn, servis.m_objTrn, objDepo.ID, islem, islemno, tarih);
            foreach (StokKarti stok in Liste)
            {
                // The Stok table has no StokKod column, so the empty code passed here goes unused.
                StokSatirEkle("", DTS2, stok);
                foreach (StokBirim sb in stok.Birimler)
                {
                    StokSatirEkle(stok.Kod, DTS3, sb);
                }
                foreach (StokBarkod sb in stok.Barkodlar)
                {
                    StokSatirEkle(stok.Kod, DTS4, sb);
                }
                foreach (StokKriter sk in stok.Kriterler)
                {
                    // A recipe is loaded on the still-open connection only when ReceteID is
                    // positive; otherwise the code of a fresh, unloaded Recete is used. Passing it
                    // through veri overrides any ReceteKod property of the criterion.
                    Recete objr = new Recete();
                    if (sk.ReceteID > 0)
                    {
                        objr.Load(scn, servis.m_objTrn, "ID=" + sk.ReceteID.ToString());
                    }
                    Dictionary<string, object> veri = new Dictionary<string, object>();
                    veri.Add("ReceteKod", objr.Kod);
                    StokSatirEkle(stok.Kod, DTS5, sk, veri);
                }
            }
            DTS2.AcceptChanges();
            DTS3.AcceptChanges();
            DTS4.AcceptChanges();
            DTS5.AcceptChanges();
            // The connection stays open through the recipe loads and closes only after every row
            // is built.
            servis.BaglantiKapat(scn);
            DTS.Tables.Add(DTS2);
            DTS.Tables.Add(DTS3);
            DTS.Tables.Add(DTS4);
            DTS.Tables.Add(DTS5);
            DTS.AcceptChanges();
            return DTS;
        }
    }
}
