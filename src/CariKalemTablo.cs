/*
 * Keeps an in-memory table of payment lines for building orders in bulk; each line has a 1-based
 * KalemNo, an OdemeTipi, a cash or bank account code and ID, payment info, a description, up to
 * four codes and an amount. Ekle and Cikar look a line up by exact match of its type and trimmed
 * text fields, then either change that line's amount or add a new line. Sil removes a line and
 * shifts the numbers above it down, so KalemNo always runs from 1 to the row count, which Ekle
 * relies on when it numbers a new line. Callers read the lines through Tablo or ToplamTutar. The
 * static HavuzData and KasaBanka turn one row into a HavuzCari record or into the CariKart that
 * fits its payment type. The constructor and Temizle share KalemTablo to reset the table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace fenbeRel
{
    /// <summary>
    /// Toplu olarak cari kartlarından sipariş oluştururken kullanılan
    /// tablo yapısı. Özellikle ödeme tiplerine göre sipariş üretmek için
    /// kullanılıyor.
    /// </summary>
    public class CariKalemTablo
    {
        /// <summary>
        /// Gerçekleştirilebilecek ödeme tipi
        /// </summary>
        public enum OdemeTipi
        {
            /// <summary>
            /// These integers are what the OdemeTip column and HavuzCari.OdemeTipi carry, and
            /// KasaBanka casts the column back to this enum. Changing a value therefore changes how
            /// stored rows are read. AcikHesap (0) is the one type that Ekle requires to have no
            /// account code, and KasaBanka never resolves an account for it.
            /// </summary>
            AcikHesap = 0,
            Nakit = 110,
            KrediKarti = 120,
            Havale = 130,
            EFT = 140,
            YemekKuponu = 410,
            YemekCeki = 420,
            YemekKarti = 430
        }
        /// <summary>
        /// Holds the payment lines. Every edit in this class ends with AcceptChanges, so the rows
        /// never carry pending changes.
        /// </summary>
        private DataTable m_datKalem;

        /// <summary>
        /// Başlangıç için kullanılan ortak nesne yaratma işlemi
        /// </summary>
        private void KalemTablo()
        {
            // The schema is built only on the first call. Later calls just drop the rows, so the
            // same DataTable object and its columns carry over across Temizle.
            if (m_datKalem == null)
            {
                m_datKalem = new DataTable();
                m_datKalem.Columns.Add("KalemNo", typeof(int));
                m_datKalem.Columns.Add("KasaBankaID", typeof(long));
                m_datKalem.Columns.Add("KasaBanka", typeof(string));
                m_datKalem.Columns.Add("Tutar", typeof(double));
                m_datKalem.Columns.Add("OdemeTip", typeof(int));
                m_datKalem.Columns.Add("OdemeBilgi", typeof(string));
                m_datKalem.Columns.Add("Aciklama", typeof(string));
                m_datKalem.Columns.Add("Kodlar", typeof(string));
                VeriAraclari.TabloVarsayilan(m_datKalem);
            }
            else
                m_datKalem.Rows.Clear();
            m_datKalem.AcceptChanges();
        }

        /// <summary>
        /// Kullanılabilir bir tablo yapısı üretir.
        /// </summary>
        public CariKalemTablo()
        {
            KalemTablo();
        }

        /// <summary>
        /// Tabloyu boşaltmak için kullanılır
        /// </summary>
        public void Temizle()
        {
            KalemTablo();
        }

        /// <summary>
        /// Tabloyu ham halde geri gönderir.
        /// </summary>
        public DataTable Tablo()
        {
            // Callers get a DataTable.Copy, so editing the returned table does not change the
            // lines held here.
            if (m_datKalem == null)
                return null;
            return m_datKalem.Copy();
        }

        /// <summary>
        /// Tablodaki tutarların toplamını geri gönderir.
        /// </summary>
        public double ToplamTutar()
        {
            if (m_datKalem == null)
                return 0;
            // An empty table gives 0. Otherwise the Tutar values are summed without rounding the
            // sum; each Tutar was already rounded when it was written. For example, lines of 10.25
            // and 4.75 give 15.
            if (m_datKalem.Rows.Count <= 0)
                return 0;
            double tutar = 0;
            foreach (DataRow row in m_datKalem.Rows)
                tutar += (double)row["Tutar"];
            return tutar;

        }

        /// <summary>
        /// Tablodaki bilgiden havuz bilgisi üretmek için kullanılır.
        /// </summary>
        internal static HavuzCari HavuzData(HavuzIslem havuz, DataRow dr)
        {
            // Returns null for a null pool, a pool ID of 0 or less, or a null row. Otherwise the
            // HavuzCari is keyed by the pool ID and the row's KalemNo. It takes the payment fields
            // from the row and KayitZamani and KullaniciID from the pool.
            if (havuz == null)
                return null;
            if (havuz.ID <= 0 || dr == null)
                return null;
            HavuzCari h = new HavuzCari(havuz.ID, (int)dr["KalemNo"]);
            h.OdemeTipi = (int)dr["OdemeTip"];
            h.OdemeBilgi = dr["OdemeBilgi"].ToString();
            h.Tutar = (double)dr["Tutar"];
            h.Aciklama = dr["Aciklama"].ToString();
            h.KayitZamani = havuz.KayitZamani;
            h.KullaniciID = havuz.KullaniciID;
            // Non-empty comma parts of Kodlar fill Kod1 to Kod4 in order, and blank parts do not
            // use up a slot. For example, "A, ,B,C,D,E" sets Kod1=A, Kod2=B, Kod3=C and Kod4=D,
            // and E is dropped once four slots are filled.
            int i = 1;
            foreach (string item in dr["Kodlar"].ToString().Split(new char[] { ',' }))
            {
                string c = item.Trim();
                if (c == "")
                    continue;
                switch (i)
                {
                    case 1:
                        h.Kod1 = c;
                        break;
                    case 2:
                        h.Kod2 = c;
                        break;
                    case 3:
                        h.Kod3 = c;
                        break;
                    case 4:
                        h.Kod4 = c;
                        break;
                }
                i++;
                if (i > 4)
                    break;
            }
            return h;
        }

        /// <summary>
        /// Ödeme biçimi tipine göre kasa banka belirlemek için yazıldı
        /// </summary>
        internal static CariKart KasaBanka(SqlConnection scn, SqlTransaction trn, DataRow dr, CariKart varsayilan)
        {
            // A null connection or row returns the given default without any type check. Every
            // other path returns either an account whose Tip fits the row's payment type, or null.
            if (scn == null || dr == null)
                return varsayilan;
            CariKart kasabanka = null;
            long id = (long)dr["KasaBankaID"];
            string kod = dr["KasaBanka"].ToString();
            OdemeTipi tip = (OdemeTipi)dr["OdemeTip"];
            // An open-account line never has a cash or bank account, whatever the row or the
            // default holds.
            if (tip == OdemeTipi.AcikHesap)
                return null;
            // An empty code with ID 0 uses the default. Otherwise a positive ID wins over the
            // code; for example, ID 7 with code "K1" loads by "ID=7" and ignores "K1". A lookup
            // that yields ID 0 or less gives null.
            if (kod == "" && id == 0)
                kasabanka = varsayilan;
            else
                if (id > 0)
            {
                kasabanka = new CariKart();
                kasabanka.Load(scn, trn, "ID=" + id);
                if (kasabanka.ID <= 0)
                    return null;
            }
            else
            {
                kasabanka = new CariKart(scn, trn, kod);
                if (kasabanka.ID <= 0)
                    return null;
            }
            // Reached with null only when the default was chosen and is itself null.
            if (kasabanka == null)
                return null;
            // Card, transfer and EFT payments need an account of type Banka. Cash and the three
            // meal payment types need an account of type Kasa. A mismatch gives null.
            switch (tip)
            {
                case OdemeTipi.KrediKarti:
                case OdemeTipi.Havale:
                case OdemeTipi.EFT:
                    if (kasabanka.Tip != CariTipi.Banka)
                        return null;
                    break;
                case OdemeTipi.Nakit:
                case OdemeTipi.YemekKuponu:
                case OdemeTipi.YemekCeki:
                case OdemeTipi.YemekKarti:
                    if (kasabanka.Tip != CariTipi.Kasa)
                        return null;
                    break;
                // Any OdemeTip value not listed above, including an integer that is not in the
                // enum, gives null.
                default:
                    return null;
            }
            return kasabanka;
        }

        /// <summary>
        /// Toplu işlem sırasında kullanılan ödeme biçimi tablosundaki kalem numarısını bulmak için
        /// kullanılır. Bu yordam hiçbir şekilde kayıt yaratmayan yordamdır. Sadece istenilen bir kalem varsa
        /// ve aranılan satırın tüm alanları birebir aynı ise o zaman kalem numarası üretilerek geri gönderilir.
        /// </summary>
        public int KalemNo(OdemeTipi tip, string kasabanka, string odemebilgi, string aciklama, string kodlar)
        {
            // Each text argument is trimmed, so none may be null. The method returns the KalemNo
            // of the first row that matches the type and all four trimmed texts, or -1.
            // KasaBankaID plays no part in the match.
            if (m_datKalem == null)
                return -1;
            string oacikhesap = kasabanka.Trim();
            string oodemebilgi = odemebilgi.Trim();
            string oaciklama = aciklama.Trim();
            string okodlar = kodlar.Trim();
            // Every field must match exactly after trimming, so lines that differ only in
            // description or codes stay separate. Single quotes are doubled inside the filter.
            string filter = "OdemeTip=" + (int)tip + " and OdemeBilgi='" + oodemebilgi.Replace("'", "''") + "'";
            filter += " and KasaBanka='" + oacikhesap.Replace("'", "''") + "' and Aciklama='" + oaciklama.Replace("'", "''") + "' and Kodlar='" + okodlar.Replace("'", "''") + "'";
            DataRow[] rows = m_datKalem.Select(filter);
            if (rows.Length > 0)
                return (int)rows[0]["KalemNo"];
            return -1;
        }

        /// <summary>
        /// Tabloya ödeme tip bilgisi ekler hatalı parametreler halinde -1 kalem numarası geri döner.
        /// </summary>
        public int Ekle(OdemeTipi tip, long kasabankaid, string kasabanka, string odemebilgi, string aciklama, string kodlar, double tutar)
        {
            // Rejects the line and returns -1 when the rounded amount is 0 or less, when the
            // account code does not fit the type, or when the codes break the limits. On success
            // it returns the number of the new or merged line.
            if (m_datKalem == null)
                return -1;
            string oacikhesap = kasabanka.Trim();
            string oodemebilgi = odemebilgi.Trim();
            string oaciklama = aciklama.Trim();
            string okodlar = kodlar.Trim();
            // All later checks and the stored value use the amount returned by
            // Araclar.SayiYuvarla(tutar, 2), not the raw argument.
            double otutar = Araclar.SayiYuvarla(tutar, 2);
            if (otutar <= 0)
                return -1;
            // An open-account line must have an empty account code, and every other type must have
            // one.
            if (tip == OdemeTipi.AcikHesap && oacikhesap != "")
                return -1;
            if (tip != OdemeTipi.AcikHesap && oacikhesap == "")
                return -1;
            // Kodlar may have at most four comma parts, and each untrimmed part may be at most 20
            // characters, spaces included. An empty Kodlar splits into one empty part and passes.
            string[] lkodlar = okodlar.Split(new char[] { ',' });
            if (lkodlar.Length > 4)
                return -1;
            foreach (string kod in lkodlar)
                if (kod.Length > 20)
                    return -1;
            if (otutar <= 0)
                return -1;
            // A matching line only grows by this amount. The kasabankaid passed in this call is
            // not stored, so the matching line keeps its existing KasaBankaID.
            int nolar = KalemNo(tip, oacikhesap, oodemebilgi, oaciklama, okodlar);
            if (nolar > 0)
                Ekle(nolar, otutar);
            else
            {
                nolar = m_datKalem.Rows.Count + 1;
                DataRow row = m_datKalem.NewRow();
                row["KalemNo"] = nolar;
                row["OdemeTip"] = (int)tip;
                row["KasaBankaID"] = kasabankaid;
                row["KasaBanka"] = oacikhesap;
                row["OdemeBilgi"] = oodemebilgi;
                row["Tutar"] = otutar;
                row["Aciklama"] = oaciklama;
                row["Kodlar"] = okodlar;
                m_datKalem.Rows.Add(row);
                m_datKalem.AcceptChanges();
            }
            return nolar;
        }

        /// <summary>
        /// Belirtilen kalem numarasının tutarına ekleme yapar.
        /// </summary>
        public void Ekle(int kalemno, double tutar)
        {
            if (m_datKalem == null)
                return;
            // A number of 0 or less, a rounded amount of 0 or less, or a number that matches no
            // row leaves the table unchanged.
            if (kalemno <= 0)
                return;
            double otutar = Araclar.SayiYuvarla(tutar, 2);
            if (otutar <= 0)
                return;
            DataRow[] rows = m_datKalem.Select("KalemNo=" + kalemno);
            foreach (DataRow row in rows)
            {
                // The new total is rounded again, so adding 0.10 to 0.20 stores a two-place value
                // instead of a floating-point remainder.
                row["Tutar"] = Araclar.SayiYuvarla((double)row["Tutar"] + otutar, 2);
                row.AcceptChanges();
            }
        }

        /// <summary>
        /// Tabloya ödeme tip bilgisi toplamdan çıkartır hatalı parametreler halinde -1 kalem numarası geri döner.
        /// </summary>
        public int Cikar(OdemeTipi tip, string kasabanka, string odemebilgi, string aciklama, string kodlar, double tutar)
        {
            // Applies the same code limits as Ekle but does not check the account code against the
            // type, because it only acts on a line that already matches exactly. It returns -1
            // when nothing matches.
            if (m_datKalem == null)
                return -1;
            string oacikhesap = kasabanka.Trim();
            string oodemebilgi = odemebilgi.Trim();
            string oaciklama = aciklama.Trim();
            string okodlar = kodlar.Trim();
            double otutar = Araclar.SayiYuvarla(tutar, 2);
            if (otutar <= 0)
                return -1;
            string[] lkodlar = okodlar.Split(new char[] { ',' });
            if (lkodlar.Length > 4)
                return -1;
            foreach (string kod in lkodlar)
                if (kod.Length > 20)
                    return -1;
            if (otutar <= 0)
                return -1;
            int nolar = KalemNo(tip, oacikhesap, oodemebilgi, oaciklama, okodlar);
            if (nolar <= 0)
                return -1;
            // The returned number names a line that may no longer exist. If the subtraction
            // empties the line, Sil removes it and renumbers the lines above it.
            Cikar(nolar, otutar);
            return nolar;
        }

        /// <summary>
        /// Belirtilen kalem numarasının tutarından çıkartır, tutar sıfıra inerse kalemi siler.
        /// </summary>
        public void Cikar(int kalemno, double tutar)
        {
            if (m_datKalem == null)
                return;
            if (kalemno <= 0)
                return;
            // A rounded amount of 0 or less, or an unknown number, is ignored.
            double dTutar = Araclar.SayiYuvarla(tutar, 2);
            if (dTutar <= 0)
                return;
            DataRow[] rows = m_datKalem.Select("KalemNo=" + kalemno);
            if (rows.Length == 0)
                return;
            DataRow row = rows[0];
            // For example, 100.00 minus 30.25 keeps the line at 69.75. Removing 30 from 20 gives
            // -10, and the line is deleted instead of going negative.
            row["Tutar"] = Araclar.SayiYuvarla((double)row["Tutar"] - dTutar, 2);
            if ((double)row["Tutar"] <= 0)
                Sil(kalemno);
            else
                row.AcceptChanges();
        }

        /// <summary>
        /// Tabloyu belirlenen ödeme tipine göre bilgilerden bulup siler.
        /// </summary>
        public void Sil(OdemeTipi tip, string kasabanka, string odemebilgi, string aciklama, string kodlar)
        {
            if (m_datKalem == null)
                return;
            // Finds the line by the same exact match as KalemNo, then deletes it by number. A line
            // that does not match is ignored.
            string oacikhesap = kasabanka.Trim();
            string oodemebilgi = odemebilgi.Trim();
            string oaciklama = aciklama.Trim();
            string okodlar = kodlar.Trim();
            int nolar = KalemNo(tip, oacikhesap, oodemebilgi, oaciklama, okodlar);
            if (nolar <= 0)
                return;
            Sil(nolar);
        }

        /// <summary>
        /// Tabloyu belirlenen ödeme tip numarasına göre bilgilerden bulup siler.
        /// </summary>
        public void Sil(int kalemno)
        {
            if (m_datKalem == null)
                return;
            if (kalemno <= 0)
                return;
            // A number that matches no row returns before renumbering, so the numbers are only
            // shifted after a real removal.
            DataRow[] rows = m_datKalem.Select("KalemNo=" + kalemno);
            if (rows.Length == 0)
                return;
            foreach (DataRow row in rows)
                m_datKalem.Rows.Remove(row);
            // Each line above the removed one moves down by one. This keeps KalemNo equal to its
            // position, which Ekle needs to number new lines.
            DataRow[] satirlar = m_datKalem.Select("KalemNo>" + kalemno);
            foreach (DataRow row in satirlar)
                row["KalemNo"] = (int)row["KalemNo"] - 1;
            m_datKalem.AcceptChanges();
        }
    }
}
