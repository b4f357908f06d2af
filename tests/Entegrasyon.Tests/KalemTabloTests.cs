/*
 * Exercises the in-memory line tables StokKalemTablo and CariKalemTablo through their public
 * calls, and checks results by reading rows back from Tablo() by KalemNo. A line that matches an
 * existing one merges its quantity or amount into that line. Removing a line down to zero, or
 * deleting it, renumbers the lines after it. Price, discount and amount calls recompute Tutar and
 * the table total.
 */
using System.Collections.Generic;
using System.Data;
using fenbeRel;
using Xunit;

namespace Entegrasyon.Tests
{
    // Jobs 23 and 24: the line tables, which need no database.
    public class KalemTabloTests
    {
        /// <summary>
        /// Each given code becomes one line of 3 AD on both quantities, numbered 1, 2, 3 in
        /// argument order; the empty map means no unit has a decimal-places entry.
        /// </summary>
        static StokKalemTablo Tablo(params string[] stoklar)
        {
            StokKalemTablo t = new StokKalemTablo(new Dictionary<string, int>());
            foreach (string s in stoklar)
                t.Ekle("", 0, s, s + " isim", false, 3, "AD", 3, "AD", "", "", "", "");
            return t;
        }

        static DataRow Satir(StokKalemTablo t, int kalemno)
        {
            // Indexing [0] throws when no row has that number, so a missing line fails the test
            // here.
            return t.Tablo().Select("KalemNo=" + kalemno)[0];
        }

        [Fact]
        public void StokEkleBirlestirirCikarAzaltirSilYenidenNumaralar()
        {
            StokKalemTablo t = Tablo("A", "B", "C");
            Assert.Equal(1, t.Ekle("", 0, "A", "A isim", false, 2, "AD", 2, "AD", "", "", "", ""));
            Assert.Equal(3, t.Tablo().Rows.Count);
            Assert.Equal(5.0, (double)Satir(t, 1)["Miktar1"]);

            Assert.Equal(1, t.Cikar("A", false, 1, "AD", 1, "", "", "", ""));
            Assert.Equal(4.0, (double)Satir(t, 1)["Miktar2"]);
            Assert.Equal(-1, t.Cikar("X", false, 1, "AD", 1, "", "", "", ""));

            t.Sil(1);
            Assert.Equal("B", Satir(t, 1)["StokKod"]);
            Assert.Equal("C", Satir(t, 2)["StokKod"]);
            Assert.Equal(2, t.Tablo().Rows.Count);
        }

        [Fact]
        public void StokFiyatIskontoVeTutar()
        {
            StokKalemTablo t = Tablo("A", "B");
            // 3 units at 10 is 30, and 30 plus 18 percent is 35.40.
            t.Fiyat("A", false, "AD", 10, false, 18);
            Assert.Equal(35.40, (double)Satir(t, 1)["Tutar"], 2);

            // Ten percent off 30 leaves 27, and 27 × 1.18 = 31.86.
            t.Iskonto("A", false, "AD", "", "", "", "", true, 10);
            Assert.Equal(31.86, (double)Satir(t, 1)["Tutar"], 2);

            t.Fiyat("B", false, "AD", 10, false, 18);
            // Addressed by line number, a discount of 3 as an amount also leaves a net of 27, so B
            // reaches 31.86 and the table total is 63.72.
            t.Iskonto(2, false, 3);
            Assert.Equal(31.86, (double)Satir(t, 2)["Tutar"], 2);
            Assert.Equal(63.72, t.ToplamTutar(), 2);

            // Setting B's amount directly to 30 makes the total 31.86 + 30 = 61.86.
            t.TutarDuzelt("B", false, "AD", "", "", "", "", 30);
            Assert.Equal(30.0, (double)Satir(t, 2)["Tutar"], 2);
            Assert.Equal(61.86, t.ToplamTutar(), 2);
        }

        [Fact]
        public void StokHataliGirisEksiBirVerir()
        {
            StokKalemTablo t = Tablo();
            // An empty stock code or a zero quantity is refused with -1 and leaves the table
            // empty.
            Assert.Equal(-1, t.Ekle("", 0, "", "isim", false, 1, "AD", 1, "AD", "", "", "", ""));
            Assert.Equal(-1, t.Ekle("", 0, "A", "isim", false, 0, "AD", 1, "AD", "", "", "", ""));
            Assert.Empty(t.Tablo().Rows);
        }

        [Fact]
        public void CariEkleCikarSilToplam()
        {
            CariKalemTablo t = new CariKalemTablo();
            Assert.Equal(1, t.Ekle(CariKalemTablo.OdemeTipi.Nakit, 0, "KASA", "", "", "", 10));
            Assert.Equal(1, t.Ekle(CariKalemTablo.OdemeTipi.Nakit, 0, "KASA", "", "", "", 5));
            Assert.Equal(2, t.Ekle(CariKalemTablo.OdemeTipi.KrediKarti, 0, "BANKA", "", "", "", 20));
            Assert.Equal(3, t.Ekle(CariKalemTablo.OdemeTipi.AcikHesap, 0, "", "", "", "", 7));
            Assert.Equal(-1, t.Ekle(CariKalemTablo.OdemeTipi.Nakit, 0, "", "", "", "", 7));
            Assert.Equal(42.0, t.ToplamTutar(), 2);

            Assert.Equal(1, t.Cikar(CariKalemTablo.OdemeTipi.Nakit, "KASA", "", "", "", 15));
            Assert.Equal(2, t.Tablo().Rows.Count);
            Assert.Equal("BANKA", t.Tablo().Select("KalemNo=1")[0]["KasaBanka"]);

            t.Sil(1);
            Assert.Single(t.Tablo().Rows);
            Assert.Equal(7.0, t.ToplamTutar(), 2);
            Assert.Equal(1, t.KalemNo(CariKalemTablo.OdemeTipi.AcikHesap, "", "", "", ""));

            // The apostrophe in the value must still be matched when lines are merged and removed.
            // In double, 0.1 + 0.2 is not exactly 0.3, yet Cikar of 0.3 still drops the line.
            Assert.Equal(2, t.Ekle(CariKalemTablo.OdemeTipi.Nakit, 0, "KASA", "", "O'Neil", "", 0.1));
            Assert.Equal(2, t.Ekle(CariKalemTablo.OdemeTipi.Nakit, 0, "KASA", "", "O'Neil", "", 0.2));
            Assert.Equal(2, t.Cikar(CariKalemTablo.OdemeTipi.Nakit, "KASA", "", "O'Neil", "", 0.3));
            Assert.Single(t.Tablo().Rows);
        }
    }
}
