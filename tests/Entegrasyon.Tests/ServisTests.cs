/*
 * Checks that Servis can be built from a login, failing with a distinct HataKodu for each kind of
 * bad input. It also checks that Servis can instead attach to a caller's open SqlConnection and
 * transaction and then serve a KIOSK. Each test gets its own Veritabani with one user plus the
 * extra Parametre and KIOSKTanim rows.
 */
using System.Data;
using System.Data.SqlClient;
using fenbeRel;
using Xunit;

namespace Entegrasyon.Tests
{
    // Servis jobs 1 and 3: log in, and attach to a host's open connection.
    public class ServisTests : System.IDisposable
    {
        readonly Veritabani db = new Veritabani();
        readonly long kullaniciID;

        public ServisTests()
        {
            // The user's ID is kept for the PUMA call, which takes an ID rather than a name and
            // password.
            kullaniciID = db.Kullanici("kasiyer", "1234");
            // The Birim.KG parameter with value 3 is what servis.Ondalik["KG"] reads back in the
            // login test.
            db.Sql(Veritabani.FirmaDB, "insert into Parametre (Modul, Kod, SayisalDeger) values ('Stok', 'Birim.KG', 3);" +
                "insert into KIOSKTanim (Kod, Isim, Data) values ('K1', 'Kiosk', '');");
        }

        public void Dispose()
        {
            db.Dispose();
        }

        [Fact]
        public void GirisFirmaYilVeOndalikVerir()
        {
            Servis servis = db.Giris();
            Assert.True(servis.Sonuc.Tamam);
            Assert.Equal(Veritabani.Firma, servis.Firma);
            Assert.Equal(Veritabani.Yil, servis.Yil);
            Assert.Equal(3, servis.Ondalik["KG"]);
        }

        [Fact]
        public void HataliGirisReddedilir()
        {
            // A wrong password or unknown name gives Kullanici, while the admin name and an empty
            // password give Parametre. A missing folder, or a year with no database, gives MSSQL,
            // and the failed login must not create that year's file.
            Assert.Equal("Kullanici", db.Giris("kasiyer", "yanlis").Sonuc.HataKodu);
            Assert.Equal("Kullanici", db.Giris("yok", "1234").Sonuc.HataKodu);
            Assert.Equal("Parametre", db.Giris("admin", "1234").Sonuc.HataKodu);
            Assert.Equal("Parametre", db.Giris("kasiyer", "").Sonuc.HataKodu);
            Assert.Equal("MSSQL", new Servis("Data Source=" + db.Klasor + "/yok", "TEST", 2026, "kasiyer", "1234", "TEST").Sonuc.HataKodu);
            Assert.Equal("MSSQL", new Servis("Data Source=" + db.Klasor, "TEST", 2031, "kasiyer", "1234", "TEST").Sonuc.HataKodu);
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(db.Klasor, "puma_TEST_2031.db")));
        }

        [Fact]
        public void AcikBaglantiyaBaglanirKIOSKAcar()
        {
            using (SqlConnection scn = new SqlConnection(db.Baglanti(Veritabani.FirmaDB)))
            {
                scn.Open();
                SqlTransaction trn = scn.BeginTransaction();
                // Built with empty arguments; PUMA then supplies the open connection, the
                // transaction, both connection strings and the user ID.
                Servis servis = new Servis("", "", 0, "", "", "");
                servis.PUMA(scn, trn, db.Baglanti(Veritabani.FirmaDB), db.Baglanti(Veritabani.MerkezDB), kullaniciID, "TEST");
                Assert.True(servis.Sonuc.Tamam);
                Assert.Equal(Veritabani.Firma, servis.Firma);
                Assert.Equal(Veritabani.Yil, servis.Yil);
                Assert.True(servis.Baslat(false));

                KIOSK kiosk = new KIOSK(servis, "K1");
                Assert.Equal("Kiosk", kiosk.Isim);
                Assert.True(kiosk.ID > 0);
                // The host's connection must still be open after Servis and KIOSK have used it,
                // and the rollback then discards everything they did.
                Assert.Equal(ConnectionState.Open, scn.State);
                trn.Rollback();
            }
        }
    }
}
