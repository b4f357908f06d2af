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
        public readonly string Klasor = Path.Combine(Path.GetTempPath(), "entegrasyon-test-" + Guid.NewGuid().ToString("N"));

        public Veritabani()
        {
            Directory.CreateDirectory(Klasor);
            Sql(MerkezDB, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db", "Merkez.sql")));
            Sql(FirmaDB, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db", "Firma.sql")));
        }

        public string Baglanti(string db)
        {
            return "Data Source=" + Klasor + ";Initial Catalog=" + db;
        }

        public void Sql(string db, string sql)
        {
            using (SqlConnection scn = new SqlConnection(Baglanti(db)))
            {
                scn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, scn, null))
                    cmd.ExecuteNonQuery();
            }
        }

        public object Deger(string sql)
        {
            using (SqlConnection scn = new SqlConnection(Baglanti(FirmaDB)))
            {
                scn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, scn, null))
                    return cmd.ExecuteScalar();
            }
        }

        public long Say(string tablo, string kosul = "1=1")
        {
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
                return new MerkezKullanici(scn, null, ad).ID;
            }
        }

        public Servis Giris(string ad = "kasiyer", string sifre = "1234")
        {
            return new Servis("Data Source=" + Klasor, Firma, Yil, ad, sifre, "TEST");
        }

        public void Dispose()
        {
            try { Directory.Delete(Klasor, true); } catch (IOException) { }
        }
    }
}
