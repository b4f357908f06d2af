/*
 * Keeps a document's line items in a private DataTable and offers operations to add, reduce,
 * delete, reprice, discount and total them. Most public methods trim their text inputs and then
 * find a row in one of two ways: directly by its KalemNo, or by a key of StokKod, Bayat, Birim1,
 * Aciklama, Kriterler, Marka and Kodlar that KalemNo(...) turns into a DataTable.Select filter.
 * Each change to quantity, price, VAT or discount ends with KalemHesap, which recomputes the row's
 * Tutar, and then AcceptChanges, so the table holds no pending row states. KalemNo values stay a
 * dense 1..N sequence: new rows take Count+1, and Sil renumbers the rows after a removed one.
 * Quantities pass through Araclar.SayiYuvarla with a per-unit decimal count looked up in the
 * dictionary given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// Stok Kalem Tablosu Sınıfı (Fatura, İrsaliye, Teklif, Depo Fişi)
    /// </summary>
    public class StokKalemTablo
    {

        /// <summary>
        /// The working line table. KalemTablo creates it during construction and reuses it
        /// afterwards, and Tablo only hands out copies of it.
        /// </summary>
        private DataTable m_datKalem;
        /// <summary>
        /// The first call builds the schema; later calls only clear the rows. This keeps the
        /// columns, and whatever TabloVarsayilan applied to them, across Temizle. The final
        /// AcceptChanges leaves the table with no added or deleted row states.
        /// </summary>
        private void KalemTablo()
        {
            if (m_datKalem == null)
            {
                m_datKalem = new DataTable();
                m_datKalem.Columns.Add("KalemNo", typeof(Int32));
                m_datKalem.Columns.Add("Barkod", typeof(String));
                m_datKalem.Columns.Add("StokID", typeof(Int64));
                m_datKalem.Columns.Add("StokKod", typeof(String));
                m_datKalem.Columns.Add("StokIsim", typeof(String));
                m_datKalem.Columns.Add("Bayat", typeof(Boolean));
                m_datKalem.Columns.Add("Miktar1", typeof(Double));
                m_datKalem.Columns.Add("Iade1", typeof(Double));
                m_datKalem.Columns.Add("Birim1", typeof(String));
                m_datKalem.Columns.Add("Miktar2", typeof(Double));
                m_datKalem.Columns.Add("Iade2", typeof(Double));
                m_datKalem.Columns.Add("Birim2", typeof(String));
                m_datKalem.Columns.Add("HesapBirim2", typeof(Boolean));
                m_datKalem.Columns.Add("Fiyat", typeof(Double));
                m_datKalem.Columns.Add("KDVDahil", typeof(Boolean));
                m_datKalem.Columns.Add("KDVYuzde", typeof(Double));
                m_datKalem.Columns.Add("IskontoYuzde", typeof(Double));
                m_datKalem.Columns.Add("IskontoTutar", typeof(Double));
                m_datKalem.Columns.Add("Tutar", typeof(Double));
                m_datKalem.Columns.Add("Aciklama", typeof(String));
                m_datKalem.Columns.Add("Marka", typeof(String));
                m_datKalem.Columns.Add("Kodlar", typeof(String));
                m_datKalem.Columns.Add("Kriterler", typeof(String));
                VeriAraclari.TabloVarsayilan(m_datKalem);
            }
            else
            {
                m_datKalem.Rows.Clear();
            }
            m_datKalem.AcceptChanges();
        }

        /// <summary>
        /// Maps a unit name, as stored in Birim1 or Birim2, to its decimal count. The empty initial
        /// dictionary is replaced by the constructor argument, which may be null.
        /// </summary>
        private Dictionary<string, Int32> m_dicBirimOndalik = new Dictionary<string, int>();
        public StokKalemTablo(Dictionary<string, Int32> ondalik)
        {
            KalemTablo();
            // The caller's dictionary is stored by reference, not copied, so later changes the
            // caller makes to it affect the rounding done here.
            m_dicBirimOndalik = ondalik;
        }

        /// <summary>
        /// Birim ondalık basamak sayısını verir.
        /// </summary>
        public Int32 BirimOndalik(string birim, Int32 varsayilan = 2)
        {
            // Returns varsayilan when there is no dictionary or the unit is not a key. For
            // example, with {"KG": 3}, BirimOndalik("KG") gives 3 and BirimOndalik("ADET") gives
            // 2.
            if (m_dicBirimOndalik == null) return varsayilan;
            if (m_dicBirimOndalik.ContainsKey(birim) == false) return varsayilan;
            return m_dicBirimOndalik[birim];
        }

        /// <summary>
        /// Kalem tablosunu oluşturur veya tüm kalemleri temizler.
        /// </summary>
        public void Temizle()
        {
            KalemTablo();
        }

        /// <summary>
        /// Kalem tablosu dondurur.
        /// </summary>
        public DataTable Tablo()
        {
            if (m_datKalem == null) return null;
            // A copy is returned so callers can read or bind the rows without touching the working
            // table; edits made to the copy do not flow back.
            return m_datKalem.Copy();
        }

        /// <summary>
        /// Tüm kalemlerin Tutar toplamını verir.
        /// </summary>
        public Double ToplamTutar()
        {
            // Sums the Tutar column as KalemHesap or TutarDuzelt last left it. For example, rows
            // with Tutar 10.5 and 4.25 give 14.75, and an empty table gives 0.
            if (m_datKalem == null) return 0;
            if (m_datKalem.Rows.Count <= 0) return 0;
            Double tutar = 0;
            foreach (DataRow dr in m_datKalem.Rows)
            {
                tutar = tutar + (Double)dr["Tutar"];
            }
            return tutar;
        }

        /// <summary>
        /// Wraps the row in a StokKalemHesap, runs IskontoHesapla before TutarHesapla, and stores
        /// TutarHesapla's result in Tutar. Callers run this before AcceptChanges so the new Tutar
        /// is committed along with the inputs that produced it.
        /// </summary>
        internal static void KalemHesap(DataRow dr)
        {
            StokKalemHesap ktl = new StokKalemHesap(dr);
            ktl.IskontoHesapla();
            dr["Tutar"] = ktl.TutarHesapla();
        }

        private static string FiltreDegeri(string deger)
        {
            // Doubles each single quote so a value can sit inside '...' in a Select filter. For
            // example, O'NEIL becomes O''NEIL, and a quote in user text cannot end the literal
            // early.
            return deger.Replace("'", "''");
        }

        /// <summary>
        /// Returns null when havuz is null, havuz.ID is 0 or less, or dr is null. StokKod and
        /// StokIsim come from the row. When a StokKarti with ID &gt; 0 is passed, its ID, Kod and
        /// Isim override them, and StokID is only set in that case. KullaniciID and KayitZamani
        /// come from havuz.
        /// </summary>
        internal static HavuzStok HavuzData(HavuzIslem havuz, DataRow dr, StokKarti stok)
        {
            if (havuz == null) return null;
            if (havuz.ID <= 0) return null;
            if (dr == null) return null;
            HavuzStok hvz = new HavuzStok(havuz.ID, (Int32)dr["KalemNo"]);
            hvz.StokKod = dr["StokKod"].ToString();
            hvz.StokIsim = dr["StokIsim"].ToString();
            if ((stok != null) && (stok.ID > 0))
            {
                hvz.StokID = stok.ID;
                hvz.StokKod = stok.Kod;
                hvz.StokIsim = stok.Isim;
            }
            hvz.Barkod = dr["Barkod"].ToString();
            hvz.KullaniciID = havuz.KullaniciID;
            hvz.Bayat = (bool)dr["Bayat"];
            hvz.HesapBirim2 = (bool)dr["HesapBirim2"];
            hvz.Miktar1 = (Double)dr["Miktar1"];
            hvz.Miktar2 = (Double)dr["Miktar2"];
            hvz.Iade1 = (Double)dr["Iade1"];
            hvz.Iade2 = (Double)dr["Iade2"];
            hvz.Birim1 = dr["Birim1"].ToString();
            hvz.Birim2 = dr["Birim2"].ToString();
            hvz.KDVDahil = (bool)dr["KDVDahil"];
            hvz.KDVYuzde = (Double)dr["KDVYuzde"];
            hvz.IskontoYuzde = (Double)dr["IskontoYuzde"];
            hvz.IskontoTutar = (Double)dr["IskontoTutar"];
            hvz.Fiyat = (Double)dr["Fiyat"];
            hvz.Tutar = (Double)dr["Tutar"];
            hvz.Aciklama = dr["Aciklama"].ToString();
            hvz.Marka = dr["Marka"].ToString();
            hvz.KayitZamani = havuz.KayitZamani;
            Int32 k;
            string s;
            // Kodlar is split on commas. Trimmed, non-empty entries fill Kod1..Kod4 in order,
            // blanks are skipped without using up a slot, and the loop stops after the fourth. For
            // example, "A, ,B" gives Kod1=A and Kod2=B.
            string[] dizi1 = dr["Kodlar"].ToString().Split(',');
            k = 1;
            foreach (String dizii in dizi1)
            {
                s = dizii.Trim();
                if (s != "")
                {
                    if (k == 1) hvz.Kod1 = s;
                    if (k == 2) hvz.Kod2 = s;
                    if (k == 3) hvz.Kod3 = s;
                    if (k == 4) hvz.Kod4 = s;
                    k += 1;
                    if (k > 4) break;
                }
            }

            // Kriterler fills StokKriter1..StokKriter10 by the same rule. For example, "x,y" sets
            // StokKriter1=x and StokKriter2=y and leaves the other eight unchanged.
            string[] dizi2 = dr["Kriterler"].ToString().Split(',');
            k = 1;
            foreach (String dizii in dizi2)
            {
                s = dizii.Trim();
                if (s != "")
                {
                    if (k == 1) hvz.StokKriter1 = s;
                    if (k == 2) hvz.StokKriter2 = s;
                    if (k == 3) hvz.StokKriter3 = s;
                    if (k == 4) hvz.StokKriter4 = s;
                    if (k == 5) hvz.StokKriter5 = s;
                    if (k == 6) hvz.StokKriter6 = s;
                    if (k == 7) hvz.StokKriter7 = s;
                    if (k == 8) hvz.StokKriter8 = s;
                    if (k == 9) hvz.StokKriter9 = s;
                    if (k == 10) hvz.StokKriter10 = s;
                    k += 1;
                    if (k > 10) break;
                }
            }
            return hvz;
        }


        /// <summary>
        /// Belirtilen tanımla göre eğer kalem listede varsa KalemNo sini verir. Eğer kalem listede yoksa -1 döndürür.
        /// </summary>
        public Int32 KalemNo(string stokkod, bool bayat, string birim1,
                string aciklama, string kriterler, string marka, string kodlar)
        {
            // Matches on all seven key fields by exact equality after trimming, so "A,B" and "A,
            // B" in Kriterler count as different lines. Returns the first match's KalemNo, or -1
            // when nothing matches or when stokkod or birim1 is blank. Every argument is trimmed,
            // so none may be null.
            if (m_datKalem == null) return -1;
            string a_stokkod = stokkod.Trim();
            string a_birim = birim1.Trim();
            string a_aciklama = aciklama.Trim();
            string a_kriter = kriterler.Trim();
            string a_marka = marka.Trim();
            string a_kodlar = kodlar.Trim();

            if (a_stokkod == "") return -1;
            if (a_birim == "") return -1;

            // Each value goes through FiltreDegeri before it is put in quotes, and Bayat is
            // compared as 1 or 0 in the Select expression syntax.
            string filtre = "StokKod='" + FiltreDegeri(a_stokkod) + "' and Birim1='" + FiltreDegeri(a_birim) + "' and Aciklama='" + FiltreDegeri(a_aciklama) + "'";
            filtre = filtre + " and Kriterler='" + FiltreDegeri(a_kriter) + "' and Marka='" + FiltreDegeri(a_marka) + "' and Kodlar='" + FiltreDegeri(a_kodlar) + "'";
            if (bayat == true) filtre = filtre + " and Bayat=1"; else filtre = filtre + " and Bayat=0";
            DataRow[] dra = m_datKalem.Select(filtre);
            if (dra.Length == 0) return -1;
            return (Int32)dra[0]["KalemNo"];
        }

        /// <summary>
        /// Koda göre kalem ekler ve eklenen kalemin KalemNo'su verir.
        /// Önemli: Eğer stok daha önce eklenmemişse mevcut dizinin son satırına, aksi halde ilgili stoğun bulunduğu satıra miktarın toplamını ekler.
        /// </summary>
        public Int32 Ekle(string barkod, Int64 stokid, string stokkod, string stokisim,
                bool bayat, Double miktar1, string birim1, Double miktar2, string birim2,
                string aciklama, string kriterler, string marka, string kodlar)
        {
            // Same as the full overload with iade=false, so the amounts go to Miktar1 and Miktar2.
            return Ekle(barkod, stokid, stokkod, stokisim, bayat, false, miktar1, birim1,
                miktar2, birim2, aciklama, kriterler, marka, kodlar);
        }

        /// <summary>
        /// Returns -1 and leaves the table unchanged when any limit fails. The limits are: barkod
        /// up to 20 characters, aciklama up to 50, marka up to 20, at most 10 kriter entries and 4
        /// kod entries of up to 20 characters each, stokkod non-blank and up to 20, and both units
        /// non-blank and up to 5. Entry lengths are measured before each entry is trimmed.
        /// </summary>
        public Int32 Ekle(string barkod, Int64 stokid, string stokkod, string stokisim,
                bool bayat, bool iade, Double miktar1, string birim1, Double miktar2, string birim2,
                string aciklama, string kriterler, string marka, string kodlar)
        {
            if (m_datKalem == null) return -1;
            string a_barkod, a_stokkod, a_stokisim, a_birim1, a_birim2, a_aciklama, a_kriter, a_marka, a_kodlar;
            a_barkod = barkod.Trim();
            a_stokkod = stokkod.Trim();
            a_stokisim = stokisim.Trim();
            a_birim1 = birim1.Trim();
            a_birim2 = birim2.Trim();
            a_aciklama = aciklama.Trim();
            a_kriter = kriterler.Trim();
            a_marka = marka.Trim();
            a_kodlar = kodlar.Trim();
            if ((a_barkod.Length > 20) || (a_aciklama.Length > 50) || (a_marka.Length > 20)) return -1;
            string[] dizi = a_kriter.Split(',');
            if (dizi.Length > 10) return -1;
            foreach (String dizii in dizi)
            {
                if (dizii.Length > 20) return -1;
            }
            string[] dzkd = a_kodlar.Split(',');
            if (dzkd.Length > 4) return -1;
            foreach (string kdi in dzkd)
            {
                if (kdi.Length > 20) return -1;
            }
            // Each quantity passes through SayiYuvarla with its own unit's decimal count. The
            // positivity check that follows tests those results, not the raw arguments.
            Double miktar_1 = Araclar.SayiYuvarla(miktar1, BirimOndalik(a_birim1, 2));
            Double miktar_2 = Araclar.SayiYuvarla(miktar2, BirimOndalik(a_birim2, 2));
            if (a_stokkod == "") return -1;
            if (a_stokkod.Length > 20) return -1;
            if (a_birim1 == "") return -1;
            if (a_birim1.Length > 5) return -1;
            if (a_birim2 == "") return -1;
            if (a_birim2.Length > 5) return -1;
            if ((miktar_1 <= 0) || (miktar_2 <= 0)) return -1;

            // When a matching line exists, the amounts are added to it and its number is returned.
            // The barkod, stokid, stokisim and birim2 of this call are not written to that row,
            // and birim2 is not part of the match key.
            Int32 knox = KalemNo(a_stokkod, bayat, a_birim1, a_aciklama, a_kriter, a_marka, a_kodlar);
            if (knox > 0)
            {
                Ekle(knox, iade, miktar_1, miktar_2);
            }
            else
            {
                // Because numbers stay dense, Count+1 is the next free number; with three rows the
                // new row gets 4. Only the Iade pair or the Miktar pair is set, depending on iade.
                // Tutar is computed before the row joins the table.
                knox = m_datKalem.Rows.Count + 1;
                DataRow dc = m_datKalem.NewRow();
                dc["KalemNo"] = knox;
                dc["Barkod"] = a_barkod;
                dc["StokID"] = stokid;
                dc["StokKod"] = a_stokkod;
                dc["StokIsim"] = a_stokisim;
                if (iade == true)
                {
                    dc["Iade1"] = miktar_1;
                    dc["Iade2"] = miktar_2;
                }
                else
                {
                    dc["Miktar1"] = miktar_1;
                    dc["Miktar2"] = miktar_2;
                }
                dc["Birim1"] = a_birim1;
                dc["Birim2"] = a_birim2;
                dc["Bayat"] = bayat;
                dc["Aciklama"] = a_aciklama;
                dc["Kriterler"] = a_kriter;
                dc["Kodlar"] = a_kodlar;
                dc["Marka"] = a_marka;
                KalemHesap(dc);
                m_datKalem.Rows.Add(dc);
                m_datKalem.AcceptChanges();
            }
            return knox;
        }

        /// <summary>
        /// Belirtilen kalemin miktarını arttırır.
        /// </summary>
        public void Ekle(Int32 kalemno, Double miktar1, Double miktar2)
        {
            Ekle(kalemno, false, miktar1, miktar2);
        }
        /// <summary>
        /// Finds the row by number and passes the amounts through SayiYuvarla with that row's own
        /// Birim1 and Birim2 decimals. It returns without change when the row is missing or either
        /// result is 0 or less. Otherwise it adds to the Iade pair or the Miktar pair and
        /// recomputes Tutar.
        /// </summary>
        public void Ekle(Int32 kalemno, bool iade, Double miktar1, Double miktar2)
        {
            if (m_datKalem == null) return;
            if (kalemno <= 0) return;

            DataRow[] dra = m_datKalem.Select("KalemNo=" + kalemno.ToString());
            if (dra.Length == 0) return;
            DataRow dr = dra[0];
            Double miktar_1 = Araclar.SayiYuvarla(miktar1, BirimOndalik(dr["Birim1"].ToString(), 2));
            Double miktar_2 = Araclar.SayiYuvarla(miktar2, BirimOndalik(dr["Birim2"].ToString(), 2));
            if ((miktar_1 <= 0) || (miktar_2 <= 0)) return;
            if (iade == true)
            {
                dr["Iade1"] = (Double)dr["Iade1"] + miktar_1;
                dr["Iade2"] = (Double)dr["Iade2"] + miktar_2;
            }
            else
            {
                dr["Miktar1"] = (Double)dr["Miktar1"] + miktar_1;
                dr["Miktar2"] = (Double)dr["Miktar2"] + miktar_2;
            }

            KalemHesap(dr);
            dr.AcceptChanges();
        }

        /// <summary>
        /// Belirtilen kalemden miktarı azaltır. Eğer kalem bulunamıyorsa -1 döndürür. Cikar metodunda kalem bulunamadıgında kalem oluşturmaz.
        /// </summary>
        public Int32 Cikar(string stokkod, bool bayat, Double miktar1, string birim1, Double miktar2,
                string aciklama, string kriterler, string marka, string kodlar)
        {
            return Cikar(stokkod, bayat, false, miktar1, birim1, miktar2, aciklama, kriterler, marka, kodlar);
        }
        /// <summary>
        /// Never creates a line. It returns -1 for blank keys, non-positive amounts or no match.
        /// Here only miktar1 goes through SayiYuvarla; miktar2 is checked raw and is processed with
        /// Birim2's decimals inside the kalemno overload. The line number is returned once a match
        /// is found, whatever that overload then does with the amounts.
        /// </summary>
        public Int32 Cikar(string stokkod, bool bayat, bool iade, Double miktar1, string birim1, Double miktar2,
            string aciklama, string kriterler, string marka, string kodlar)
        {
            if (m_datKalem == null) return -1;

            string a_stokkod = stokkod.Trim();
            string a_birim = birim1.Trim();
            string a_aciklama = aciklama.Trim();
            string a_kriter = kriterler.Trim();
            string a_marka = marka.Trim();
            string a_kodlar = kodlar.Trim();
            Double miktar_1 = Araclar.SayiYuvarla(miktar1, BirimOndalik(a_birim, 2));
            if (a_stokkod == "") return -1;
            if (a_birim == "") return -1;
            if ((miktar_1 <= 0) || (miktar2 <= 0)) return -1;
            Int32 knox = KalemNo(a_stokkod, bayat, a_birim, a_aciklama, a_kriter, a_marka, a_kodlar);
            if (knox <= 0) return -1;

            Cikar(knox, iade, miktar_1, miktar2);
            return knox;
        }

        /// <summary>
        /// Belirtilen kalemNo'dan miktarı azaltır.
        /// </summary>
        public void Cikar(Int32 kalemno, Double miktar1, Double miktar2)
        {
            Cikar(kalemno, false, miktar1, miktar2);
        }
        /// <summary>
        /// Mirrors the adding overload but subtracts. No lower bound is checked, so Miktar1 of 5
        /// minus 8 becomes -3. The row stays in the table at zero or below; only Sil removes rows.
        /// </summary>
        public void Cikar(Int32 kalemno, bool iade, Double miktar1, Double miktar2)
        {
            if (m_datKalem == null) return;
            if (kalemno <= 0) return;

            DataRow[] dra = m_datKalem.Select("KalemNo=" + kalemno.ToString());
            if (dra.Length == 0) return;
            DataRow dr = dra[0];
            Double miktar_1 = Araclar.SayiYuvarla(miktar1, BirimOndalik(dr["Birim1"].ToString(), 2));
            Double miktar_2 = Araclar.SayiYuvarla(miktar2, BirimOndalik(dr["Birim2"].ToString(), 2));
            if ((miktar_1 <= 0) || (miktar_2 <= 0)) return;
            if (iade == true)
            {
                dr["Iade1"] = (Double)dr["Iade1"] - miktar_1;
                dr["Iade2"] = (Double)dr["Iade2"] - miktar_2;
            }
            else
            {
                dr["Miktar1"] = (Double)dr["Miktar1"] - miktar_1;
                dr["Miktar2"] = (Double)dr["Miktar2"] - miktar_2;
            }
            KalemHesap(dr);
            dr.AcceptChanges();
        }

        /// <summary>
        /// Belirtilen tanımla göre varsa kaleminin silinmesini sağlar. Eğer kalem listede yoksa bir şey yapmaz.
        /// </summary>
        public void Sil(string stokkod, bool bayat, string birim1,
                        string aciklama, string kriterler, string marka, string kodlar)
        {
            // Needs the same trimmed seven-field key as KalemNo and does nothing for blank keys or
            // no match. Otherwise it deletes by number, which renumbers the lines that follow.
            if (m_datKalem == null) return;
            string a_stokkod = stokkod.Trim();
            string a_birim = birim1.Trim();
            string a_aciklama = aciklama.Trim();
            string a_kriter = kriterler.Trim();
            string a_marka = marka.Trim();
            string a_kodlar = kodlar.Trim();

            if (a_stokkod == "") return;
            if (a_birim == "") return;

            Int32 knox = KalemNo(a_stokkod, bayat, a_birim, a_aciklama, a_kriter, a_marka, a_kodlar);
            if (knox <= 0) return;

            Sil(knox);
        }

        /// <summary>
        /// Belirtilen kalemNo'lu kalemin silinmesini sağlar.
        /// </summary>
        public void Sil(Int32 kalemno)
        {
            // Removes the matching rows and then moves every later row down by one, keeping
            // numbers dense. Deleting 2 from 1,2,3,4 leaves 1,2,3, where old 3 is now 2 and old 4
            // is now 3. Any KalemNo a caller saved for a later line then refers to a different
            // line.
            if (m_datKalem == null) return;
            if (kalemno <= 0) return;

            DataRow[] dra = m_datKalem.Select("KalemNo=" + kalemno.ToString());
            if (dra.Length == 0) return;
            foreach (DataRow dr in dra)
            {
                m_datKalem.Rows.Remove(dr);
            }
            // Runs after the removal so the deleted row is not selected again, and only rows
            // numbered above it are shifted.
            dra = m_datKalem.Select("KalemNo>" + kalemno.ToString());
            foreach (DataRow dr in dra)
            {
                dr["KalemNo"] = (Int32)dr["KalemNo"] - 1;
            }

            m_datKalem.AcceptChanges();
        }

        /// <summary>
        /// Belirtilen tanımla göre varsa kaleminin fiyatını ve KDV'sini (Fiyatlar) günceller. Eğer kalem listede yoksa bir şey yapmaz.
        /// </summary>
        public void Fiyat(string stokkod, bool bayat, string birim,
                            Double fiyat, bool kdvdahil, Double kdvyuzde)
        {
            // Filters only on StokKod and Bayat, then updates every row whose Birim1 or Birim2
            // equals birim, so several lines that differ in aciklama or marka can change together.
            // Price goes through SayiYuvarla with 5 decimals and VAT with 2, and negative results
            // are rejected.
            if (m_datKalem == null) return;
            string a_stokkod = stokkod.Trim();
            string a_birim = birim.Trim();
            Double a_fiyat = Araclar.SayiYuvarla(fiyat, 5);
            Double a_kdvyuzde = Araclar.SayiYuvarla(kdvyuzde, 2);

            if (a_stokkod == "") return;
            if (a_birim == "") return;
            if (a_fiyat < 0) return;
            if (a_kdvyuzde < 0) return;

            string filtre = "StokKod='" + FiltreDegeri(a_stokkod) + "'";
            if (bayat == true) filtre = filtre + " and Bayat=1"; else filtre = filtre + " and Bayat=0";
            DataRow[] dra = m_datKalem.Select(filtre);
            if (dra.Length == 0) return;

            foreach (DataRow dr in dra)
            {
                string birim1 = dr["Birim1"].ToString();
                string birim2 = dr["Birim2"].ToString();
                if ((a_birim == birim1) || (a_birim == birim2))
                {
                    // HesapBirim2 is true only when the price is given in Birim2 and the two units
                    // differ. With Birim1 KOLI and Birim2 ADET, a price for ADET sets it to true;
                    // if both units are ADET, it stays false.
                    dr["HesapBirim2"] = ((a_birim == birim2) && (birim1 != birim2));
                    dr["Fiyat"] = a_fiyat;
                    dr["KDVDahil"] = kdvdahil;
                    dr["KDVYuzde"] = a_kdvyuzde;
                    KalemHesap(dr);
                    dr.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Belirtilen tanımla göre varsa kaleminin iskonto oranı ve tutarını (İskonto) değiştirir. Eğer kalem listede yoksa bir şey yapmaz.
        /// </summary>
        public void Iskonto(string stokkod, bool bayat, string birim1,
                        string aciklama, string kriterler, string marka, string kodlar,
                        bool yuzde, Double iskonto)
        {
            // Finds the line by the full seven-field key and returns without change for blank
            // keys, a negative rounded discount or no match.
            if (m_datKalem == null) return;
            string a_stokkod = stokkod.Trim();
            string a_birim = birim1.Trim();
            string a_aciklama = aciklama.Trim();
            string a_kriter = kriterler.Trim();
            string a_marka = marka.Trim();
            string a_kodlar = kodlar.Trim();
            Double a_iskonto = Araclar.SayiYuvarla(iskonto, 2);

            if (a_stokkod == "") return;
            if (a_birim == "") return;
            if (a_iskonto < 0) return;

            Int32 knox = KalemNo(a_stokkod, bayat, a_birim, a_aciklama, a_kriter, a_marka, a_kodlar);
            if (knox <= 0) return;

            Iskonto(knox, yuzde, a_iskonto);
        }

        /// <summary>
        /// Belirtilen kalemNo'lu kaleminin iskonto oranı ve tutarını (İskonto) değiştirir.
        /// </summary>
        public void Iskonto(Int32 kalemno, bool yuzde, Double iskonto)
        {
            // Percentage and amount discounts exclude each other: setting one zeroes the other.
            // For example, yuzde=true with 10 gives IskontoYuzde 10 and IskontoTutar 0. No upper
            // limit is checked, and an unknown number leaves the loop empty.
            if (m_datKalem == null) return;
            if (kalemno <= 0) return;
            Double a_iskonto = Araclar.SayiYuvarla(iskonto, 2);
            if (a_iskonto < 0) return;

            DataRow[] dra = m_datKalem.Select("KalemNo=" + kalemno.ToString());
            foreach (DataRow dr in dra)
            {
                if (yuzde == true)
                {
                    dr["IskontoYuzde"] = a_iskonto;
                    dr["IskontoTutar"] = 0d;
                }
                else
                {
                    dr["IskontoYuzde"] = 0d;
                    dr["IskontoTutar"] = a_iskonto;
                }
                KalemHesap(dr);
                dr.AcceptChanges();
            }
        }

        /// <summary>
        /// Belirtilen tanımla göre varsa kaleminin ToplamTutarini düzeltir. Eğer kalem listede yoksa bir şey yapmaz.
        /// </summary>
        public void TutarDuzelt(string stokkod, bool bayat, string birim1,
                        string aciklama, string kriterler, string marka, string kodlar,
                        Double tutar)
        {
            // Finds the line by the full seven-field key. It returns for blank keys, a negative
            // value after two-decimal SayiYuvarla, or no match.
            if (m_datKalem == null) return;
            string a_stokkod = stokkod.Trim();
            string a_birim = birim1.Trim();
            string a_aciklama = aciklama.Trim();
            string a_kriter = kriterler.Trim();
            string a_marka = marka.Trim();
            string a_kodlar = kodlar.Trim();
            Double a_tutar = Araclar.SayiYuvarla(tutar, 2);

            if (a_stokkod == "") return;
            if (a_birim == "") return;
            if (a_tutar < 0) return;

            Int32 knox = KalemNo(a_stokkod, bayat, a_birim, a_aciklama, a_kriter, a_marka, a_kodlar);
            if (knox <= 0) return;

            TutarDuzelt(knox, a_tutar);
        }

        /// <summary>
        /// Belirtilen kalemNo'lu kaleminin ToplamTutari düzeltir.
        /// </summary>
        public void TutarDuzelt(Int32 kalemno, Double tutar)
        {
            // Writes Tutar directly without KalemHesap, so ToplamTutar uses this value. It lasts
            // only until the next quantity, price or discount change on the row, which
            // recalculates Tutar and overwrites it.
            if (m_datKalem == null) return;
            if (kalemno <= 0) return;
            Double a_tutar = Araclar.SayiYuvarla(tutar, 2);
            if (a_tutar < 0) return;

            DataRow[] dra = m_datKalem.Select("KalemNo=" + kalemno.ToString());
            foreach (DataRow dr in dra)
            {
                dr["Tutar"] = a_tutar;
                dr.AcceptChanges();
            }
        }

    }


}
