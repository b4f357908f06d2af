/*
 * Builds a throwaway pair of databases for each test. A fresh temp folder holds one file per
 * catalog, and the Merkez and Firma schema scripts found beside the test binaries are run into
 * them. Helpers then run SQL, count rows and log in. Kur adds the shared fixture of users,
 * accounts, depots, stock cards, expenses, POS and kiosk, whose insert order fixes the IDs the
 * tests' conditions use. Dispose removes the folder.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using fenbeRel;

namespace Entegrasyon.Tests
{
    // Both databases built from db/ in a fresh folder, with the rows a test adds.
    public sealed class Veritabani : IDisposable
    {
        public const string Firma = "TEST";
        public const int Yil = 2026;
        public const string FirmaDB = "puma_TEST_2026";
        public const string MerkezDB = "pumaMerkez";
        /// <summary>
        /// A new GUID per instance keeps tests from sharing files.
        /// </summary>
        public readonly string Klasor = Path.Combine(Path.GetTempPath(), "entegrasyon-test-" + Guid.NewGuid().ToString("N"));

        public Veritabani()
        {
            Directory.CreateDirectory(Klasor);
            // CreateNew throws if the file already exists; each empty file is in place before its
            // schema script runs.
            foreach (string ad in new[] { MerkezDB, FirmaDB }) new FileStream(Path.Combine(Klasor, ad + ".db"), FileMode.CreateNew).Dispose();
            Sql(MerkezDB, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db", "Merkez.sql")));
            Sql(FirmaDB, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db", "Firma.sql")));
        }

        public string Baglanti(string db)
        {
            // The folder is the data source and the catalog selects the database; Giris passes
            // only the folder, leaving Servis to pick the catalog from firm and year.
            return "Data Source=" + Klasor + ";Initial Catalog=" + db;
        }

        public void Sql(string db, string sql)
        {
            // Each call opens and closes its own connection and runs the whole batch with no
            // transaction.
            using (SqlConnection scn = new SqlConnection(Baglanti(db)))
            {
                scn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, scn, null))
                    cmd.ExecuteNonQuery();
            }
        }

        public object Deger(string sql)
        {
            // Always reads from the firm database, so every query helper here targets FirmaDB.
            using (SqlConnection scn = new SqlConnection(Baglanti(FirmaDB)))
            {
                scn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, scn, null))
                    return cmd.ExecuteScalar();
            }
        }

        public long Say(string tablo, string kosul = "1=1")
        {
            // The condition is pasted into the SQL as written; the default 1=1 counts every row.
            return Convert.ToInt64(Deger("select count(*) from " + tablo + " where " + kosul));
        }

        // The user is stored as the library stores it, password encrypted; returns its ID.
        public long Kullanici(string ad, string sifre)
        {
            using (SqlConnection scn = new SqlConnection(Baglanti(MerkezDB)))
            {
                scn.Open();
                MerkezKullanici k = new MerkezKullanici(0, ad);
                k.Sifre = sifre;
                k.Save(scn, null);
                // Reading the user back by name returns the ID that the save assigned.
                return new MerkezKullanici(scn, null, ad).ID;
            }
        }

        // The common world of the job tests: two users, accounts, depots of every kind, stock
        // cards, expenses, a POS and kiosk K1, whose Data grants user 1 what the jobs need.
        public static readonly string[] Izinler =
        {
            "TezgahDepo,1,4010,,0", "TezgahDepo,1,4030,,0", "TezgahDepo,1,1330,,0", "TezgahDepo,1,1320,,0",
            "TezgahDepo,1,5130,,0", "TezgahDepo,1,5120,,0", "TezgahDepo,1,1020,,0", "TezgahDepo,1,0,Kasa,1",
            "TezgahDepo,1,1230,,0", "TezgahDepo,1,1210,DagitimDepo,4", "TezgahDepo,1,3050,AracDepo,5",
            "GenelDepo,2,1330,,0"
        };

        /// <summary>
        /// Each permission string needs five comma fields: element name, DepoID, IslemKod, HedefTip
        /// and HedefID, with the user ID placed after DepoID; fewer fields throw
        /// IndexOutOfRangeException. For example, TezgahDepo,1,1210,DagitimDepo,4 becomes a
        /// TezgahDepo element with DepoID 1, IslemKod 1210, HedefTip DagitimDepo and HedefID 4.
        /// Values are not escaped.
        /// </summary>
        public static string KIOSKData(long kullaniciid, params string[] izinler)
        {
            string xml = "<KIOSK>";
            foreach (string izin in izinler)
            {
                string[] p = izin.Split(',');
                xml += "<" + p[0] + "><DepoID>" + p[1] + "</DepoID><KullaniciID>" + kullaniciid + "</KullaniciID><IslemKod>" + p[2] +
                    "</IslemKod><HedefTip>" + p[3] + "</HedefTip><HedefID>" + p[4] + "</HedefID></" + p[0] + ">";
            }
            return xml + "</KIOSK>";
        }

        public void Kur()
        {
            // The kiosk Data below grants rights to user IDs 1 and 2, and the job tests check
            // KullaniciID 1 for kasiyer, so these two logins must be created in this order.
            Kullanici("kasiyer", "1234");
            Kullanici("sef", "5678");
            // Insert order fixes the IDs used elsewhere: cari KASA 1 to BAYI 6, depots TEZGAH 1 to
            // ARAC 5, and stocks EKMEK 1, SIMIT 2, UN 3. The kiosk Data joins two KIOSKData
            // results into one KIOSK element by dropping the first one's closing tag and the
            // second one's opening tag, so user 2 gets a single GenelDepo permission.
            Sql(FirmaDB, @"
insert into CariKart (Kod, Tip, KisaUnvan, CariAktif) values ('KASA', 70, 'Kasa', 1);
insert into CariKart (Kod, Tip, KisaUnvan, CariAktif) values ('BANKA', 80, 'Banka', 1);
insert into CariKart (Kod, Tip, KisaUnvan, CariAktif) values ('MUSTERI', 100, 'Musteri', 1);
insert into CariKart (Kod, Tip, KisaUnvan, CariAktif) values ('PERSONEL', 90, 'Personel', 1);
insert into CariKart (Kod, Tip, KisaUnvan, CariAktif) values ('SURUCU', 50, 'Surucu', 1);
insert into CariKart (Kod, Tip, KisaUnvan, CariAktif) values ('BAYI', 20, 'Bayi', 1);
insert into NesneBaglanti (Modul, KaynakTip, KaynakID, HedefTip, HedefID, SayisalDeger) values ('KIOSK_Tezgah', 'KIOSK', 1, 'Cari', 3, 1);
insert into NesneBaglanti (Modul, KaynakTip, KaynakID, HedefTip, HedefID, SayisalDeger) values ('KIOSK_Tezgah', 'KIOSK', 1, 'Cari', 4, 1);
insert into NesneBaglanti (Modul, KaynakTip, KaynakID, HedefTip, HedefID, SayisalDeger) values ('KIOSK_Tezgah', 'KIOSK', 1, 'Cari', 6, 1);
insert into StokDepo (Kod, Tip, Isim, CariID, Aktif) values ('TEZGAH', 20, 'Tezgah', 1, 1);
insert into StokDepo (Kod, Tip, Isim, CariID, Aktif) values ('GENEL', 0, 'Genel', 0, 1);
insert into StokDepo (Kod, Tip, Isim, CariID, Aktif) values ('URETIM', 10, 'Uretim', 0, 1);
insert into StokDepo (Kod, Tip, Isim, CariID, Aktif) values ('DAGITIM', 15, 'Dagitim', 0, 1);
insert into StokDepo (Kod, Tip, Isim, CariID, Aktif) values ('ARAC', 30, 'Arac', 5, 1);
insert into StokKarti (Kod, Tip, Isim, Birim, KDVYuzde, KDVDahil) values ('EKMEK', 30, 'Ekmek', 'AD', 1, 1);
insert into StokKarti (Kod, Tip, Isim, Birim, KDVYuzde, KDVDahil) values ('SIMIT', 30, 'Simit', 'AD', 1, 1);
insert into StokKarti (Kod, Tip, Isim, Birim, KDVYuzde, KDVDahil) values ('UN', 10, 'Un', 'KG', 1, 1);
insert into Masraf (Kod, Isim, Merkez, Fonksiyon) values ('MERKEZ', 'Merkez', 1, 0);
insert into Masraf (Kod, Isim, Merkez, Fonksiyon) values ('YAKIT', 'Yakit', 0, 0);
insert into POSTanim (Kod, Isim, DepoID, BankaID, BaglantiTip, MaliBellek, YazarKasa) values ('POS1', 'POS', 1, 2, 0, 0, 0);
insert into KIOSKTanim (Kod, Isim, Data) values ('K1', 'Kiosk 1', '" + KIOSKData(1, Izinler).Replace("</KIOSK>", "") +
                KIOSKData(2, "GenelDepo,2,1020,,0").Replace("<KIOSK>", "") + "');");
        }

        public Servis Giris(string ad = "kasiyer", string sifre = "1234")
        {
            // With no names given, this logs in as kasiyer, the user the job tests grant rights
            // to.
            return new Servis("Data Source=" + Klasor, Firma, Yil, ad, sifre, "TEST");
        }

        public static StokKalemTablo Kalem(Servis servis, string stok, double miktar, double fiyat)
        {
            // Takes the service's unit decimal map, unlike the line-table tests, which build
            // tables with an empty map.
            StokKalemTablo t = new StokKalemTablo(servis.Ondalik);
            t.Ekle("", 0, stok, stok, false, miktar, "AD", miktar, "AD", "", "", "", "");
            t.Fiyat(stok, false, "AD", fiyat, true, 1);
            return t;
        }

        // How many handles this process holds on the folder's database files: a connection left
        // open keeps one.
        public int AcikDosya()
        {
            int n = 0;
            // Reads /proc/self/fd, so it works only where that Linux directory exists; each entry
            // there is a link to a file this process has open.
            foreach (string fd in Directory.GetFiles("/proc/self/fd"))
            {
                // An entry that is not a link gives a null LinkTarget and counts as no match, and
                // an IOException while reading an entry just skips it.
                try { if ((new FileInfo(fd).LinkTarget ?? "").StartsWith(Klasor)) n++; } catch (IOException) { }
            }
            return n;
        }

        public void Dispose()
        {
            // An IOException leaves the folder behind instead of failing the test.
            try { Directory.Delete(Klasor, true); } catch (IOException) { }
        }
    }
}
