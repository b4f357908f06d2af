// The library's example: creates both databases from db/ in a folder (a new one under the temp
// folder when none is given), adds the rows of Ornek.sql, logs in and records one kiosk sale.
using System;
using System.Data.SqlClient;
using System.IO;
using fenbeRel;

class Program
{
    /// <summary>
    /// Runs one script on the named database in the folder as a single command with no transaction;
    /// the connection closes when the using block ends, so each call starts fresh.
    /// </summary>
    static void SqlCalistir(string klasor, string veritabani, string sql)
    {
        using (SqlConnection scn = new SqlConnection("Data Source=" + klasor + ";Initial Catalog=" + veritabani))
        {
            scn.Open();
            using (SqlCommand cmd = new SqlCommand(sql, scn, null))
                cmd.ExecuteNonQuery();
        }
    }

    static void Main(string[] args)
    {
        // Without an argument the folder gets a unique name, since the "N" format writes the GUID
        // as 32 hex digits with no hyphens, so each run starts with new databases.
        string klasor = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "entegrasyon-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(klasor);
        string firma = "puma_ORNEK_2026", merkez = "pumaMerkez";
        // FileMode.CreateNew throws when the file exists, so a folder given as argument must not
        // already hold these two database files.
        foreach (string ad in new[] { merkez, firma }) new FileStream(Path.Combine(klasor, ad + ".db"), FileMode.CreateNew).Dispose();
        // The text before the "-- firma" marker holds the central rows and the text after it the
        // firm rows; without the marker ornek[1] throws IndexOutOfRangeException.
        string[] ornek = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Ornek.sql")).Split("-- firma");
        // The schema script comes first in the same command so its tables exist before the sample
        // rows are inserted.
        SqlCalistir(klasor, merkez, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db", "Merkez.sql")) + ornek[0]);
        SqlCalistir(klasor, firma, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db", "Firma.sql")) + ornek[1]);

        Servis servis = new Servis("Data Source=" + klasor, "ORNEK", 2026, "kasiyer", "1234", "ORNEK");
        Console.WriteLine("Giris: " + servis.Sonuc.Tamam + " " + servis.Sonuc.HataKodu);
        Console.WriteLine("EKMEK mevcut once: " + SonDurum.StokSonDurum(servis, "TEZGAH", "EKMEK").Mevcut);

        KIOSK kiosk = new KIOSK(servis, "K1");
        StokKalemTablo kalemler = new StokKalemTablo(servis.Ondalik);
        kalemler.Ekle("", 0, "EKMEK", "Ekmek", false, 3, "AD", 3, "AD", "", "", "", "");
        kalemler.Ekle("", 0, "SIMIT", "Simit", false, 2, "AD", 2, "AD", "", "", "", "");
        kalemler.Fiyat("EKMEK", false, "AD", 10, true, 1);
        kalemler.Fiyat("SIMIT", false, "AD", 15, true, 1);
        CariKalemTablo odemeler = new CariKalemTablo();
        // One cash line carries the whole item total, so the payments equal the sale amount.
        odemeler.Ekle(CariKalemTablo.OdemeTipi.Nakit, 0, "KASA", "", "", "", kalemler.ToplamTutar());
        // Drops the fraction of a second from the current time, e.g. 12:00:05.734 becomes
        // 12:00:05.
        DateTime zaman = DateTime.Now.AddTicks(-(DateTime.Now.Ticks % TimeSpan.TicksPerSecond));
        bool tamam = kiosk.Satis(zaman.Date, zaman, "", 0, "", false, 0, kalemler, odemeler);
        // Satis gives only true or false; the error code and message are read from servis.Sonuc.
        Console.WriteLine("Satis: " + tamam + " " + servis.Sonuc.HataKodu + " " + servis.Sonuc.HataMesaj);

        using (SqlConnection scn = new SqlConnection("Data Source=" + klasor + ";Initial Catalog=" + firma))
        {
            scn.Open();
            SqlDataReader dr = new SqlCommand("select * from HavuzIslem", scn, null).ExecuteReader();
            while (dr.Read())
                Console.WriteLine("HavuzIslem " + dr["ID"] + " " + dr["Gurup"] + "/" + dr["Kod"] + " depo " + dr["DepoID"] + " " + dr["GC"] + " " + dr["KayitZamani"]);
            // The reader is closed before the next command because the same connection runs it.
            dr.Close();
            dr = new SqlCommand("select * from HavuzStok", scn, null).ExecuteReader();
            while (dr.Read())
                Console.WriteLine("HavuzStok " + dr["IslemID"] + "/" + dr["KalemNo"] + " " + dr["StokKod"] + " " + dr["Miktar2"] + " " + dr["Birim2"] + " x " + dr["Fiyat"] + " = " + dr["Tutar"]);
            dr.Close();
        }
        Console.WriteLine("EKMEK mevcut sonra: " + SonDurum.StokSonDurum(servis, "TEZGAH", "EKMEK").Mevcut);
        Console.WriteLine("Klasor: " + klasor);
    }
}
