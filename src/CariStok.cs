/*
 * Builds DataTable views of accounts, routes and price lists for an account or a warehouse, for
 * callers that work with tables rather than entity objects. Each public method creates its empty
 * schema first, so callers get the columns even when the input is rejected or no connection is
 * returned. It then gets a connection from servis.Baglan(false), loads entity lists with filter
 * and order strings under servis.m_objTrn, hands the connection to servis.BaglantiKapat, and only
 * then fills the table in memory. The four price methods route each price through a
 * CariFiyatTabloDoldur overload, which merges prices that share a key so the last one in load
 * order wins. They then drop rows whose price is 0 or less. KDVDahil and KDVYuzde derive the tax
 * columns from the account's KDVSekli, falling back to the stock card.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace fenbeRel
{
    /// <summary>
    /// Cari kartına göre detay bilgilerin derlenmesi ve sunulması
    /// </summary>
    public class CariStok
    {
        /// <summary>
        /// Tam olarak şu alanları içeren bir tablo yapısı üretir
        /// Tip(string), Kod(string), Unvan(string), KDV(string)
        /// </summary>
        private static DataTable CariTabloBos()
        {
            // Used by the account searches and the route account list, so an empty result still
            // has these four columns.
            DataTable tablo = new DataTable("Cari");
            tablo.Columns.Add("Tip", typeof(string));
            tablo.Columns.Add("Kod", typeof(string));
            tablo.Columns.Add("Unvan", typeof(string));
            tablo.Columns.Add("KDV", typeof(string));
            tablo.AcceptChanges();
            return tablo;
        }
        /// <summary>
        /// CariTabloBos metodunun ürettiği tablolar için veri doldurur.
        /// </summary>
        private static void CariTabloDoldur(DataTable tablo, CariKartList liste)
        {
            // Adds one row per account in list order. Tip and KDV hold enum names as text, and
            // Unvan comes from KisaUnvan.
            foreach (CariKart cari in liste)
            {
                DataRow row = tablo.NewRow();
                row["Tip"] = cari.Tip.ToString();
                row["Kod"] = cari.Kod;
                row["Unvan"] = cari.KisaUnvan;
                row["KDV"] = cari.KDVSekli.ToString();
                tablo.Rows.Add(row);
            }
            tablo.AcceptChanges();
        }
        /// <summary>
        /// Tam olarak şu alanları içeren bir tablo yapısı üretir
        /// StokTip(string), StokKod(string), StokIsim(string), StokBirim(string),KDVDahil(bool),KDVYuzde(double), 
        /// Tarih(DateTime), IslemTipi(string), ParaBirimi(string), VadeGun(int), Bayat(bool),
        /// Fiyat(double), IskontoYuzde(double), IskontoTutar(double)
        /// </summary>
        private static DataTable CariFiyatTabloBos()
        {
            // Shared by all four price methods. CariFiyatTabloDoldur keeps at most one row per
            // stock code, unit, transaction type, term days, currency and Bayat flag.
            DataTable tablo = new DataTable("Fiyat");
            tablo.Columns.Add("StokTip", typeof(string));
            tablo.Columns.Add("StokKod", typeof(string));
            tablo.Columns.Add("StokIsim", typeof(string));
            tablo.Columns.Add("StokBirim", typeof(string));
            tablo.Columns.Add("KDVDahil", typeof(bool));
            tablo.Columns.Add("KDVYuzde", typeof(double));
            tablo.Columns.Add("Tarih", typeof(DateTime));
            tablo.Columns.Add("IslemTipi", typeof(string));
            tablo.Columns.Add("ParaBirimi", typeof(string));
            tablo.Columns.Add("VadeGun", typeof(int));
            tablo.Columns.Add("Bayat", typeof(bool));
            tablo.Columns.Add("Fiyat", typeof(double));
            tablo.Columns.Add("IskontoYuzde", typeof(double));
            tablo.Columns.Add("IskontoTutar", typeof(double));
            tablo.AcceptChanges();
            return tablo;
        }
        /// <summary>
        /// Cari kart ve stok kart bilgisine göre hangi vergili olarak hesap yapılacağını gösterir
        /// </summary>
        private static bool KDVDahil(CariKart cari, StokKarti stok, bool Varsayilan)
        {
            // The account's KDVSekli decides first. Haric gives false and Dahil gives true,
            // whatever the stock card says. Yok defers to the stock card, and any other value,
            // Muaf included, gives the default. A missing account also defers to the stock card.
            // For example, a Yok account with a stock card whose KDVDahil is true gives true.
            if (cari == null && stok == null)
                return Varsayilan;
            if (cari == null)
                return stok.KDVDahil;
            switch (cari.KDVSekli)
            {
                case CariKart.CariKDVSekli.Yok:
                    if (stok == null)
                        return Varsayilan;
                    return stok.KDVDahil;
                case CariKart.CariKDVSekli.Haric:
                    return false;
                case CariKart.CariKDVSekli.Dahil:
                    return true;
                default:
                    return Varsayilan;
            }
        }
        /// <summary>
        /// Cari kart ve stok kart bilgisine göre hangi KDV yüzdenin üzerinden hesap yapılacağını gösterir
        /// </summary>
        private static double KDVYuzde(CariKart cari, StokKarti stok)
        {
            // A Muaf account gives 0 for every stock, and a missing account uses the stock's rate.
            // Any other account also uses the stock's rate, so a non-null account needs a non-null
            // stock here.
            if (cari == null && stok == null)
                return 0;
            if (cari == null)
                return stok.KDVYuzde;
            if (cari.KDVSekli == CariKart.CariKDVSekli.Muaf)
                return 0;
            return stok.KDVYuzde;
        }
        /// <summary>
        /// Sunucudan istenilen bilgileri tabloya da dolduran işlev
        /// </summary>
        private static void CariFiyatTabloDoldur(DataTable tablo, CariKart cari, StokKarti stok, StokFiyat sf)
        {
            // stok is not checked for null, so callers must pass a loaded stock card. The account
            // and stock must both have positive IDs that equal the price's CariID and StokID,
            // otherwise the price is skipped.
            if (tablo == null || cari == null || sf == null)
                return;
            if (cari.ID <= 0 || stok.ID <= 0 || cari.ID != sf.CariID || stok.ID != sf.StokID)
                return;
            // The key covers stock code, unit, transaction type, term days, currency and the Bayat
            // flag. Two prices that differ only in dates or amounts share one row.
            string filter = "StokKod='" + stok.Kod.Replace("'", "''") + "' and StokBirim='" + sf.StokBirim.Replace("'", "''") + "' and IslemTipi='" + sf.IslemTipi + "'";
            filter += " and VadeGun=" + sf.VadeGun + " and ParaBirimi='" + sf.ParaBirimi.Replace("'", "''") + "'";
            if (sf.BayatStok)
                filter += " and Bayat=1";
            else
                filter += " and Bayat=0";
            DataRow[] rows = tablo.Select(filter);
            // On a key match only Tarih, Fiyat and the two discount fields are overwritten. The
            // callers load prices ordered by date, so a later price replaces an earlier one. The
            // KDV columns keep the values set when the row was first added.
            if (rows.Length > 0)
            {
                rows[0]["Tarih"] = sf.Baslangic.Date;
                rows[0]["Fiyat"] = sf.Fiyat;
                rows[0]["IskontoYuzde"] = sf.IskontoYuzde;
                rows[0]["IskontoTutar"] = sf.IskontoTutar;
            }
            else
            {
                DataRow row = tablo.NewRow();
                row["StokTip"] = stok.Tip.ToString();
                row["StokKod"] = stok.Kod;
                row["StokIsim"] = stok.Isim;
                row["StokBirim"] = sf.StokBirim;
                // The tax columns are computed once per key, with false as the default when
                // neither the account nor the stock decides.
                row["KDVDahil"] = KDVDahil(cari, stok, false);
                row["KDVYuzde"] = KDVYuzde(cari, stok);
                row["Tarih"] = sf.Baslangic.Date;
                row["IslemTipi"] = sf.IslemTipi;
                row["ParaBirimi"] = sf.ParaBirimi;
                row["VadeGun"] = sf.VadeGun;
                row["Bayat"] = sf.BayatStok;
                row["Fiyat"] = sf.Fiyat;
                row["IskontoYuzde"] = sf.IskontoYuzde;
                row["IskontoTutar"] = sf.IskontoTutar;
                tablo.Rows.Add(row);
            }
        }
        /// <summary>
        /// Sunucudan istenilen bilgileri tabloya da dolduran işlev
        /// </summary>
        private static void CariFiyatTabloDoldur(DataTable tablo, CariKart cari, StokKarti stok, StokSonFiyat sf)
        {
            // Same merge as the StokFiyat overload, except that Tarih comes from the price's own
            // Tarih instead of Baslangic. Rows are added without AcceptChanges; the callers accept
            // after the loop.
            if (tablo == null || cari == null || sf == null)
                return;
            if (cari.ID <= 0 || stok.ID <= 0 || cari.ID != sf.CariID || stok.ID != sf.StokID)
                return;
            string filter = "StokKod='" + stok.Kod.Replace("'", "''") + "' and StokBirim='" + sf.StokBirim.Replace("'", "''") + "' and IslemTipi='" + sf.IslemTipi + "'";
            filter += " and VadeGun=" + sf.VadeGun + " and ParaBirimi='" + sf.ParaBirimi.Replace("'", "''") + "'";
            if (sf.BayatStok)
                filter += " and Bayat=1";
            else
                filter += " and Bayat=0";
            DataRow[] rows = tablo.Select(filter);
            if (rows.Length > 0)
            {
                rows[0]["Tarih"] = sf.Tarih.Date;
                rows[0]["Fiyat"] = sf.Fiyat;
                rows[0]["IskontoYuzde"] = sf.IskontoYuzde;
                rows[0]["IskontoTutar"] = sf.IskontoTutar;
            }
            else
            {
                DataRow row = tablo.NewRow();
                row["StokTip"] = stok.Tip.ToString();
                row["StokKod"] = stok.Kod;
                row["StokIsim"] = stok.Isim;
                row["StokBirim"] = sf.StokBirim;
                row["KDVDahil"] = KDVDahil(cari, stok, false);
                row["KDVYuzde"] = KDVYuzde(cari, stok);
                row["Tarih"] = sf.Tarih.Date;
                row["IslemTipi"] = sf.IslemTipi;
                row["ParaBirimi"] = sf.ParaBirimi;
                row["VadeGun"] = sf.VadeGun;
                row["Bayat"] = sf.BayatStok;
                row["Fiyat"] = sf.Fiyat;
                row["IskontoYuzde"] = sf.IskontoYuzde;
                row["IskontoTutar"] = sf.IskontoTutar;
                tablo.Rows.Add(row);
            }
        }
        /// <summary>
        /// Güzergah Kod, Güzergah Adı olarak tablo üretir
        /// </summary>
        public static DataTable GuzergahTablo(Servis servis)
        {
            // Lists every route as Kod and Isim. A null servis or a null connection gives the
            // empty two-column table.
            DataTable tablo = new DataTable("Guzergah");
            tablo.Columns.Add("Kod", typeof(string));
            tablo.Columns.Add("Isim", typeof(string));
            tablo.AcceptChanges();
            if (servis == null)
                return tablo;
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return tablo;
            AracGuzergahList liste = new AracGuzergahList();
            // Passes an empty filter and Kod as the order argument, as the other Load calls here
            // do, and closes before filling the table.
            liste.Load(scn, servis.m_objTrn, "","Kod");
            servis.BaglantiKapat(scn);
            foreach (AracGuzergah guzergah in liste)
            {
                DataRow row = tablo.NewRow();
                row["Kod"] = guzergah.Kod;
                row["Isim"] = guzergah.Isim;
                tablo.Rows.Add(row);
            }
            tablo.AcceptChanges();
            return tablo;
        }
        /// <summary>
        /// Güzergahtaki Cari Kartlarını üretir
        /// </summary>
        public static DataTable GuzergahBayiTablo(Servis servis, string guzergahkod)
        {
            DataTable tablo = CariTabloBos();
            // guzergahkod is trimmed first, so it must not be null. A blank code gives the empty
            // account table.
            string _guzergahkod = guzergahkod.Trim();
            if (servis == null || _guzergahkod == "")
                return tablo;
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return tablo;
            CariKartList liste = new CariKartList();
            AracGuzergah arac = new AracGuzergah(scn, servis.m_objTrn, _guzergahkod);
            // An unknown route code leaves the list empty, so the result is the empty table after
            // the connection is closed.
            if (arac.ID > 0)
            {
                // Only active accounts linked to this route in AracGuzergahDetay are loaded.
                string filtre = "CariAktif=1 and ID in (select CariID from AracGuzergahDetay where GuzergahID=" + arac.ID + ")";
                // The order is a correlated subquery, so accounts come back in their SiraNo order
                // on this route instead of by code.
                string sirala = "(select SiraNo from AracGuzergahDetay where CariID=CariKart.ID and GuzergahID=" + arac.ID + ")";
                liste.Load(scn, servis.m_objTrn, filtre, sirala);
            }
            servis.BaglantiKapat(scn);
            CariTabloDoldur(tablo, liste);
            return tablo;
        }
        /// <summary>
        /// Cari kartını anahtar kelime ile arar.
        /// filtretip için anlamı 0-İçinde, 1-Başlayan, 2-Biten
        /// </summary>
        public static DataTable CariBul(Servis servis, string filtre, string caritip = "", int filtretip = 0, string filtresaha = "Kod,KisaUnvan")
        {
            DataTable tablo = CariTabloBos();
            // filtre, filtresaha and the parts of caritip are all checked before any connection is
            // requested. Any invalid part returns the empty table rather than a partial search.
            if (servis == null || filtre.Trim() == "" || filtresaha.Trim() == "")
                return tablo;
            if (filtretip < 0 || filtretip > 2)
                return tablo;
            // filtre goes into the LIKE patterns without escaping, so only word characters, dots,
            // hyphens and spaces are accepted. The untrimmed text is used, so surrounding spaces
            // become part of the pattern.
            Regex kural = new Regex(@"^[\w.\- ]+$");
            if (!kural.IsMatch(filtre))
                return tablo;
            List<string> alanlar = new List<string>() { "Kod", "KisaUnvan", "OzelKod1", "OzelKod2", "OzelKod3", "OzelKod4", "OzelKod5" };
            string f = "CariAktif=1";
            // Each comma part must be exactly Tedarikci, Bayi or Cari, after trimming, and becomes
            // Tip 10, 20 or 100. Any other part, including an empty one from a trailing comma,
            // returns the empty table.
            if (caritip != "")
            {
                string[] ctip = caritip.Split(new char[] { ',' });
                string t = "";
                foreach (string item in ctip)
                {
                    if (t != "")
                        t += " or ";
                    string _item = item.Trim();
                    if (_item == "Tedarikci")
                        t += "Tip=10";
                    else
                        if (_item == "Bayi")
                        t += "Tip=20";
                    else
                        if (_item == "Cari")
                        t += "Tip=100";
                    else
                        return tablo;
                }
                // The OR list is wrapped in parentheses when there is more than one part, so it
                // binds under the "and". For example, "Bayi,Cari" gives "CariAktif=1 and (Tip=20
                // or Tip=100)".
                f += " and ";
                if (ctip.Length > 1)
                    f += "(";
                f += t;
                if (ctip.Length > 1)
                    f += ")";
            }
            string[] filtreler = filtresaha.Split(new char[] { ',' });
            if (filtreler.Length == 0)
                return tablo;
            string ff = "";
            foreach (string item in filtreler)
            {
                if (ff != "")
                    ff += " or ";
                string s = item.Trim();
                // Only fields on this list can be searched, so no other column name can reach the
                // filter.
                if (alanlar.IndexOf(s) < 0)
                    return tablo;
                // 0 matches anywhere, 1 matches the start and 2 matches the end. For example,
                // filtre "ab" with type 1 and the default fields gives "(Kod like 'ab%' or
                // KisaUnvan like 'ab%')".
                switch (filtretip)
                {
                    case 0:
                        ff += s + " like '%" + filtre + "%'";
                        break;
                    case 1:
                        ff += s + " like '" + filtre + "%'";
                        break;
                    case 2:
                        ff += s + " like '%" + filtre + "'";
                        break;
                    default:
                        return tablo;
                }
            }
            f += " and ";
            if (filtreler.Length > 1)
                f += "(";
            f += ff;
            if (filtreler.Length > 1)
                f += ")";
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return tablo;
            CariKartList liste = new CariKartList();
            // Results are ordered by account type, then by code.
            liste.Load(scn, servis.m_objTrn, f, "Tip,Kod");
            servis.BaglantiKapat(scn);
            CariTabloDoldur(tablo, liste);
            return tablo;
        }
        /// <summary>
        /// Cari Kart Tablo şeklinde fiyat bilgilerini üretir
        /// </summary>
        public static DataTable CariFiyatTablo(Servis servis, string carikod, DateTime tarih)
        {
            // The account code is trimmed, so it must not be null. An unknown account leaves both
            // lists empty, and the result is the empty price table.
            DataTable tablo = CariFiyatTabloBos();
            string ckod = carikod.Trim();
            if (servis == null || ckod == "")
                return tablo;
            StokKartiList sklSk = new StokKartiList();
            StokFiyatList sklSf = new StokFiyatList();
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return tablo;
            CariKart cari = new CariKart(scn, servis.m_objTrn, ckod);
            if (cari.ID > 0)
            {
                // The date is compared by day only, and both ends are inclusive: a price is in
                // force when Baslangic is on or before the day and Bitis is on or after it.
                string t = tarih.ToString("yyyy-MM-dd");
                string filter = "CariID=" + cari.ID + " and Baslangic<='" + t + "' and Bitis>='" + t + "'";
                // Ordering by Baslangic, then Bitis, decides which of two prices with the same key
                // survives the merge: the one that starts later wins.
                sklSf.Load(scn, servis.m_objTrn, filter, "Baslangic,Bitis");
                if (sklSf.Count > 0)
                {
                    // Only stock cards that have a price in force for this account are loaded,
                    // using the same condition as a subquery, sorted by code.
                    string filtreSk = "ID in (select StokID from StokFiyat where " + filter + ")";
                    string siralaSk = "Kod";
                    sklSk.Load(scn, servis.m_objTrn, filtreSk, siralaSk);
                }
            }
            // The connection is handed back before the merge, which works only on the loaded
            // lists.
            servis.BaglantiKapat(scn);
            // Stocks are visited in code order, and each stock's prices in load order, so rows are
            // added in stock code order. Prices whose stock card was not loaded are skipped.
            foreach (StokKarti sk in sklSk)
            {
                foreach (StokFiyat sf in sklSf)
                {
                    if (sf.StokID == sk.ID)
                        CariFiyatTabloDoldur(tablo, cari, sk, sf);
                }
            }
            tablo.AcceptChanges();
            // Removal happens after merging, so a zero price that replaces an earlier positive one
            // removes the whole row. For example, 12.50 followed by a later 0 for the same key
            // leaves no row.
            DataRow[] hatali_kayitlar = tablo.Select("Fiyat<=0");
            foreach (DataRow row in hatali_kayitlar)
                tablo.Rows.Remove(row);
            tablo.AcceptChanges();
            return tablo;
        }
        /// <summary>
        /// Cari Kart son fiyat tablo şeklinde fiyat bilgilerini üretir
        /// </summary>
        public static DataTable CariSonFiyatTablo(Servis servis, string carikod)
        {
            // Same flow as CariFiyatTablo, but it reads StokSonFiyat records for the account with
            // no date range.
            DataTable tablo = CariFiyatTabloBos();
            string ckod = carikod.Trim();
            if (servis == null || ckod == "")
                return tablo;
            StokKartiList sklSk = new StokKartiList();
            StokSonFiyatList sklSsf = new StokSonFiyatList();
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return tablo;
            CariKart cari = new CariKart(scn, servis.m_objTrn, ckod);
            if (cari.ID > 0)
            {
                // With no date condition, every price of the account is a candidate. The Tarih
                // order lets the latest price win for each key.
                string filter = "CariID=" + cari.ID;
                sklSsf.Load(scn, servis.m_objTrn, filter, "Tarih");
                if (sklSsf.Count > 0)
                {
                    // Loads the stock cards that have any StokSonFiyat record for this account,
                    // sorted by code.
                    string filtreSk = "ID in (select StokID from StokSonFiyat where " + filter + ")";
                    string siralaSk = "Kod";
                    sklSk.Load(scn, servis.m_objTrn, filtreSk, siralaSk);
                }
            }
            servis.BaglantiKapat(scn);
            // A StokSonFiyat that comes later in Tarih order overwrites an earlier one with the
            // same key, so each key keeps its latest price.
            foreach (StokKarti sk in sklSk)
            {
                foreach (StokSonFiyat ssf in sklSsf)
                {
                    if (ssf.StokID == sk.ID)
                        CariFiyatTabloDoldur(tablo, cari, sk, ssf);
                }
            }
            tablo.AcceptChanges();
            // Rows whose price ends up at 0 or less are dropped after the merge, so a latest price
            // of 0 removes the key from the result.
            DataRow[] hatali_kayitlar = tablo.Select("Fiyat<=0");
            foreach (DataRow row in hatali_kayitlar)
                tablo.Rows.Remove(row);
            tablo.AcceptChanges();
            return tablo;
        }
        /// <summary>
        /// Depo Kart Tablo şeklinde fiyat bilgilerini üretir
        /// </summary>
        public static DataTable DepoFiyatTablo(Servis servis, string depokod, DateTime tarih)
        {
            // The warehouse is found by its trimmed code, and its prices are those of the account
            // it points to through CariID. Apart from that, the steps match CariFiyatTablo.
            DataTable tablo = CariFiyatTabloBos();
            string dkod = depokod.Trim();
            if (servis == null || dkod == "")
                return tablo;
            StokKartiList sklSk = new StokKartiList();
            StokFiyatList sklSf = new StokFiyatList();
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return tablo;
            StokDepo depo = new StokDepo(scn, servis.m_objTrn, dkod);
            CariKart cari = new CariKart();
            // Prices are read only when the warehouse has a positive CariID and that account loads
            // with a positive ID. Otherwise the table stays empty.
            if (depo.CariID > 0)
                cari.Load(scn, servis.m_objTrn, "ID=" + depo.CariID);
            if (cari.ID > 0)
            {
                string t = tarih.ToString("yyyy-MM-dd");
                // The same inclusive day range as CariFiyatTablo, applied to the warehouse's
                // account.
                string filter = "CariID=" + cari.ID + " and Baslangic<='" + t + "' and Bitis>='" + t + "'";
                sklSf.Load(scn, servis.m_objTrn, filter, "Baslangic,Bitis");
                if (sklSf.Count > 0)
                {
                    string filtreSk = "ID in (select StokID from StokFiyat where " + filter + ")";
                    string siralaSk = "Kod";
                    sklSk.Load(scn, servis.m_objTrn, filtreSk, siralaSk);
                }
            }
            servis.BaglantiKapat(scn);
            // Each stock is merged with the prices that carry its ID, and rows with the same key
            // collapse to the latest start date.
            foreach (StokKarti sk in sklSk)
            {
                foreach (StokFiyat sf in sklSf)
                {
                    if (sf.StokID == sk.ID)
                        CariFiyatTabloDoldur(tablo, cari, sk, sf);
                }
            }
            tablo.AcceptChanges();
            // Nonpositive prices are removed after the merge, as in the other price tables.
            DataRow[] hatali_kayitlar = tablo.Select("Fiyat<=0");
            foreach (DataRow row in hatali_kayitlar)
                tablo.Rows.Remove(row);
            tablo.AcceptChanges();
            return tablo;
        }
        /// <summary>
        /// Depo Kart Son fiyat Tablo şeklinde fiyat bilgilerini üretir
        /// </summary>
        public static DataTable DepoSonFiyatTablo(Servis servis, string depokod)
        {
            DataTable tablo = CariFiyatTabloBos();
            string dkod = depokod.Trim();
            if (servis == null || dkod == "")
                return tablo;
            StokKartiList sklSk = new StokKartiList();
            StokSonFiyatList sklSsf = new StokSonFiyatList();
            SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return tablo;
            // Same as DepoFiyatTablo, but without a date limit, so the latest price by Tarih wins
            // for each key.
            StokDepo depo = new StokDepo(scn, servis.m_objTrn, dkod);
            // The account is loaded only through the warehouse's CariID. A warehouse without one
            // gives the empty table.
            CariKart cari = new CariKart();
            if (depo.CariID > 0)
                cari.Load(scn, servis.m_objTrn, "ID=" + depo.CariID);
            if (cari.ID > 0)
            {
                // Every StokSonFiyat of the account qualifies, and the Tarih order lets the latest
                // price win for each key.
                string filter = "CariID=" + cari.ID + "";
                sklSsf.Load(scn, servis.m_objTrn, filter, "Tarih");
                if (sklSsf.Count > 0)
                {
                    string filtreSk = "ID in (select StokID from StokSonFiyat where " + filter + ")";
                    string siralaSk = "Kod";
                    sklSk.Load(scn, servis.m_objTrn, filtreSk, siralaSk);
                }
            }
            servis.BaglantiKapat(scn);
            // Stocks in code order are matched with their StokSonFiyat records in date order
            // before the nonpositive prices are removed.
            foreach (StokKarti sk in sklSk)
            {
                foreach (StokSonFiyat ssf in sklSsf)
                {
                    if (ssf.StokID == sk.ID)
                        CariFiyatTabloDoldur(tablo, cari, sk, ssf);
                }
            }
            tablo.AcceptChanges();
            DataRow[] hatali_kayitlar = tablo.Select("Fiyat<=0");
            foreach (DataRow row in hatali_kayitlar)
                tablo.Rows.Remove(row);
            tablo.AcceptChanges();
            return tablo;
        }
    }
}
