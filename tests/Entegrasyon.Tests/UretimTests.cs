/*
 * Runs production through Uretim for recipe R1 and checks the requirement table and the pool
 * records for what is produced, consumed and wasted. It also checks the rules that refuse a save.
 * The recipe makes 10 of stock 1 (EKMEK) from 2 KG of stock 3 (UN), with 4 percent waste, and 1 AD
 * of stock 2 (SIMIT). The Uretim object is bound to depot URETIM with two trailing 1s, which the
 * pool record shows as KayitNo 1 and VardiyaNo 1.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using fenbeRel;
using Xunit;

namespace Entegrasyon.Tests
{
    // Uretim, job 17 of jobs.md.
    public class UretimTests : IDisposable
    {
        readonly Veritabani db = new Veritabani();
        readonly Servis servis;
        readonly Uretim uretim;
        static readonly DateTime Tarih = new DateTime(2026, 6, 15);

        public UretimTests()
        {
            db.Kur();
            // Grants user 1 the new and delete rights on EntUretim and defines recipe R1 with its
            // two ingredient rows.
            db.Sql(Veritabani.FirmaDB, @"
insert into KullaniciYetki (KullaniciID, MenuKodu, YeniKayit, Silme) values (1, 'EntUretim', 1, 1);
insert into Recete (Kod, Isim, StokID, Miktar, Seviye, ReceteAktif) values ('R1', 'Ekmek', 1, 10, 0, 1);
insert into ReceteDetay (ReceteID, StokID, BayatStok, Birim, Miktar, FireMiktar, FireYuzde, AlternatifStok) values (1, 3, 0, 'KG', 2, 0, 4, 0);
insert into ReceteDetay (ReceteID, StokID, BayatStok, Birim, Miktar, FireMiktar, FireYuzde, AlternatifStok) values (1, 2, 0, 'AD', 1, 0, 0, 0);");
            servis = db.Giris();
            uretim = new Uretim(servis, Tarih, "URETIM", 1, 1);
        }

        public void Dispose()
        {
            db.Dispose();
        }

        /// <summary>
        /// Sums Miktar2 for one stock ID over the production records of one Kod, such as Uret,
        /// Harca or HarcaFire.
        /// </summary>
        double Miktar(string kod, long stokid)
        {
            return Convert.ToDouble(db.Deger("select sum(Miktar2) from HavuzStok where StokID=" + stokid +
                " and IslemID in (select ID from HavuzIslem where Gurup='Uretim' and Kod='" + kod + "')"));
        }

        [Fact]
        public void GerekenTabloReceteyiOlcekler()
        {
            // Asking for 25 against a recipe yield of 10 scales everything by 2.5. UN needs 2 ×
            // 2.5 = 5, with 4 percent of that (0.2) as waste, and SIMIT needs 1 × 2.5 = 2.5.
            DataTable tablo = uretim.GerekenTablo("R1", 25, false);
            DataRow un = tablo.Select("StokKod='UN'")[0];
            Assert.Equal(5.0, (double)un["Gereken"]);
            Assert.Equal(0.2, (double)un["GerekenFire"]);
            Assert.Equal(2.5, (double)tablo.Select("StokKod='SIMIT'")[0]["Gereken"]);

            using (SqlConnection scn = new SqlConnection(db.Baglanti(Veritabani.FirmaDB)))
            {
                scn.Open();
                SqlTransaction trn = scn.BeginTransaction();
                // This overload takes the caller's connection and transaction and reads the same
                // two ingredient rows.
                Assert.Equal(2, uretim.GerekenTablo(scn, trn, "R1", 25, false).Rows.Count);
                trn.Rollback();
            }
        }

        [Fact]
        public void UretHarcananlariKendiKartlarinaYazarVeSilinir()
        {
            // The production runs between Baslat(true) and Bitir(true) on the service.
            Assert.True(servis.Baslat(true));
            Assert.NotNull(uretim.GerekenTablo("R1", 25, false));
            Assert.True(uretim.Uret("R1", "DAGITIM", 25, null, null), servis.Sonuc.HataMesaj);
            servis.Bitir(true);
            Assert.Equal(25.0, Miktar("Uret", 1));
            Assert.Equal(5.0, Miktar("Harca", 3));
            Assert.Equal(2.5, Miktar("Harca", 2));
            Assert.Equal(0.2, Miktar("HarcaFire", 3));
            // The produced record is a Giris on URETIM (ID 3). Both consumed lines carry DAGITIM
            // (ID 4) as counter depot, along with the recipe ID.
            Assert.Equal(1L, db.Say("HavuzIslem", "Kod='Uret' and DepoID=3 and KayitNo=1 and VardiyaNo=1 and GC='Giris'"));
            Assert.Equal(2L, db.Say("HavuzStok", "KarsiDepoID=4 and ReceteID=1 and IslemID in (select ID from HavuzIslem where Kod='Harca')"));
            Assert.Equal(25.0, uretim.Uretilen("DAGITIM", "R1"));

            // Explicit consumed and waste tables replace the computed figures, so UN's consumption
            // becomes 6 and its waste 0.5.
            StokKalemTablo harcanan = new StokKalemTablo(servis.Ondalik);
            harcanan.Ekle("", 0, "UN", "Un", false, 6, "KG", 6, "KG", "", "", "", "");
            StokKalemTablo fire = new StokKalemTablo(servis.Ondalik);
            fire.Ekle("", 0, "UN", "Un", false, 0.5, "KG", 0.5, "KG", "", "", "", "");
            Assert.True(uretim.Uret("R1", "DAGITIM", 25, harcanan, fire), servis.Sonuc.HataMesaj);
            Assert.Equal(6.0, Miktar("Harca", 3));
            Assert.Equal(0.5, Miktar("HarcaFire", 3));
            // Producing again for the same depot and recipe replaces the earlier record, so the
            // produced total stays 25 rather than 50.
            Assert.Equal(25.0, uretim.Uretilen("DAGITIM", "R1"));

            Assert.True(uretim.Uret("R1", "TEZGAH", 5, null, null));
            // Deleting by depot and recipe removes only DAGITIM's records; TEZGAH's 5 remain until
            // Sil() with no arguments clears the rest.
            Assert.True(uretim.Sil("DAGITIM", "R1"));
            Assert.Equal(0L, db.Say("HavuzStok", "KarsiDepoID=4"));
            Assert.Equal(5.0, uretim.Uretilen("TEZGAH", "R1"));
            Assert.True(uretim.Sil());
            Assert.Equal(0L, db.Say("HavuzIslem") + db.Say("HavuzStok"));
        }

        [Fact]
        public void UretimKurallari()
        {
            Servis sef = db.Giris("sef", "5678");
            // The second user lacks the EntUretim right.
            Assert.False(new Uretim(sef, Tarih, "URETIM", 1, 1).Uret("R1", "DAGITIM", 10, null, null));
            Assert.Equal("Yetki", sef.Sonuc.HataKodu);

            // Bound to GENEL instead of URETIM, saving fails, GerekenTablo gives null, Uretilen
            // gives -1, and nothing is written.
            Uretim genel = new Uretim(servis, Tarih, "GENEL", 1, 1);
            Assert.False(genel.Uret("R1", "DAGITIM", 10, null, null));
            Assert.Null(genel.GerekenTablo("R1", 10, false));
            Assert.Equal(-1.0, genel.Uretilen("DAGITIM", "R1"));
            Assert.Equal(0L, db.Say("HavuzIslem"));
        }
    }
}
