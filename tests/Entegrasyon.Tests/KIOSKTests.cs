/*
 * Runs the KIOSK operations on freshly built databases through the kiosk K1. Each test writes a
 * record, counts the resulting rows in HavuzIslem, HavuzStok and HavuzCari with Say and Deger,
 * then deletes through the matching Sil call and expects those tables empty again. The ids in the
 * assertions follow the seeded data: KASA 1, BANKA 2, MUSTERI 3, PERSONEL 4, BAYI 6, the kiosk's
 * depot 1 and GENEL 2. A false result is explained by servis.Sonuc, whose HataKodu and HataMesaj
 * are checked or shown on failure. Session handling is tested through Baslat, Bitir and Surdur.
 */
using System;
using System.Data;
using fenbeRel;
using Xunit;

namespace Entegrasyon.Tests
{
    // KIOSK jobs 4 to 12 of jobs.md, each recorded and deleted on databases built from db/.
    public class KIOSKTests : IDisposable
    {
        readonly Veritabani db = new Veritabani();
        readonly Servis servis;
        readonly KIOSK kiosk;
        static readonly DateTime Tarih = new DateTime(2026, 6, 15);
        static readonly DateTime Zaman = new DateTime(2026, 6, 15, 10, 30, 15);

        public KIOSKTests()
        {
            db.Kur();
            servis = db.Giris();
            kiosk = new KIOSK(servis, "K1");
        }

        public void Dispose()
        {
            db.Dispose();
        }

        StokKalemTablo Kalem(string stok, double miktar, double fiyat)
        {
            return Veritabani.Kalem(servis, stok, miktar, fiyat);
        }

        /// <summary>
        /// Builds a one-line payment table from the payment type, account code and amount; the
        /// remaining fields are 0 or empty.
        /// </summary>
        static CariKalemTablo Odeme(CariKalemTablo.OdemeTipi tip, string hesap, double tutar)
        {
            CariKalemTablo t = new CariKalemTablo();
            t.Ekle(tip, 0, hesap, "", "", "", tutar);
            return t;
        }

        /// <summary>
        /// Gives the ID of the pool record with that Kod, or 0 when Deger gives null. The tests
        /// that call it write only one record with the Kod asked for.
        /// </summary>
        long Islem(string kod)
        {
            object id = db.Deger("select ID from HavuzIslem where Kod='" + kod + "'");
            return id == null ? 0 : Convert.ToInt64(id);
        }

        [Fact]
        public void KIOSKAcilirKullaniciDegisirVeriVerir()
        {
            Assert.Equal("K1", kiosk.Kod);
            Assert.Equal("Kiosk 1", kiosk.Isim);
            DataSet veri = kiosk.Veri();
            Assert.Equal("KIOSKVeri", veri.DataSetName);
            Assert.Equal(2, veri.Tables["Depo"].Rows.Count);
            // Veri lists K1's depots, accounts and POS devices for the user now logged in. The
            // account codes are compared in table order.
            Assert.Equal(new[] { "BAYI", "SURUCU", "KASA", "BANKA", "PERSONEL", "MUSTERI" }, Kodlar(veri.Tables["Cari"]));
            Assert.Equal("POS1", veri.Tables["POS"].Rows[0]["Kod"]);

            // A wrong password keeps the current user, so the depot list stays at two. The right
            // password switches to 'sef', who sees only GENEL.
            kiosk.KullaniciDegistir("sef", "yanlis");
            Assert.Equal(2, kiosk.Veri().Tables["Depo"].Rows.Count);
            kiosk.KullaniciDegistir("sef", "5678");
            Assert.Equal(new[] { "GENEL" }, Kodlar(kiosk.Veri().Tables["Depo"]));

            // An unknown kiosk code does not throw; the constructor leaves HataKodu 'KIOSK' on the
            // service result instead.
            new KIOSK(servis, "YOK");
            Assert.Equal("KIOSK", servis.Sonuc.HataKodu);
        }

        /// <summary>
        /// Returns the Kod column of the rows in table order, so the comparisons above also check
        /// the order.
        /// </summary>
        static string[] Kodlar(DataTable t)
        {
            string[] kodlar = new string[t.Rows.Count];
            for (int i = 0; i < kodlar.Length; i++) kodlar[i] = t.Rows[i]["Kod"].ToString();
            return kodlar;
        }

        [Fact]
        public void SatisPOSIleKaydedilirVeSilinir()
        {
            StokKalemTablo kalemler = Kalem("EKMEK", 3, 10);
            kalemler.Ekle("", 0, "SIMIT", "Simit", false, 2, "AD", 2, "AD", "", "", "", "");
            kalemler.Fiyat("SIMIT", false, "AD", 15, true, 1);
            // The two lines total 3 × 10 + 2 × 15 = 60, which the one credit-card payment to BANKA
            // covers exactly.
            Assert.True(kiosk.Satis(Tarih, Zaman, "", 0, "", "POS1", "F-1", false, 0, kalemler,
                Odeme(CariKalemTablo.OdemeTipi.KrediKarti, "BANKA", 60)), servis.Sonuc.HataMesaj);
            Assert.True(servis.Sonuc.Tamam);

            long id = Islem("Satis");
            // The sale is one outgoing (Cikis) debit (Borc) record carrying depot 1, kiosk 1, POS
            // 1 and document F-1. Its payment row is stored as OdemeTipi 120 against BANKA (2).
            Assert.Equal(1L, db.Say("HavuzIslem", "ID=" + id + " and Gurup='KIOSK' and DepoID=1 and KIOSKID=1 and POSID=1 and EvrakTip='POS' and EvrakSNo='F-1' and GC='Cikis' and BA='Borc'"));
            Assert.Equal(Tarih, Convert.ToDateTime(db.Deger("select EvrakTarih from HavuzIslem where ID=" + id)));
            Assert.Equal(60.0, Convert.ToDouble(db.Deger("select sum(Tutar) from HavuzStok where IslemID=" + id)));
            Assert.Equal(1L, db.Say("HavuzCari", "IslemID=" + id + " and OdemeTipi=120 and KarsiCariID=2 and Tutar=60"));

            // Deleting with the same date, time, POS and document number removes the record
            // together with its stock and payment rows.
            Assert.True(kiosk.SatisSil(Tarih, Zaman, "", 0, "", "POS1", "F-1", false, 0));
            Assert.Equal(0L, db.Say("HavuzIslem") + db.Say("HavuzStok") + db.Say("HavuzCari"));
        }

        [Fact]
        public void SatisFisSilBirStokuVeyaTumFisiSiler()
        {
            StokKalemTablo kalemler = Kalem("EKMEK", 3, 10);
            kalemler.Ekle("", 0, "SIMIT", "Simit", false, 2, "AD", 2, "AD", "", "", "", "");
            kalemler.Fiyat("SIMIT", false, "AD", 15, true, 1);
            Assert.True(kiosk.Satis(Tarih, Zaman, "FIS1", 0, "", false, 0, kalemler, null));

            // Deleting one stock from FIS1 leaves only the SIMIT line, at KalemNo 1. Deleting
            // without a stock removes the rest, and naming a stock that is not on the slip returns
            // false.
            Assert.True(kiosk.SatisFisSil(Tarih, "FIS1", 0, "EKMEK"));
            Assert.Equal(1L, db.Say("HavuzStok", "KalemNo=1 and StokKod='SIMIT'"));
            Assert.Equal(1L, db.Say("HavuzStok"));

            Assert.True(kiosk.SatisFisSil(Tarih, "FIS1"));
            Assert.Equal(0L, db.Say("HavuzIslem") + db.Say("HavuzStok"));
            Assert.False(kiosk.SatisFisSil(Tarih, "FIS1", 0, "YOK"));
            // AcikDosya must be back to 0, even after the failing delete.
            Assert.Equal(0, db.AcikDosya());
        }

        [Fact]
        public void BedelsizGenelDepodanKaydedilirVeSilinir()
        {
            // A free issue from GENEL (depot 2) writes one outgoing record with 2 of EKMEK and no
            // HavuzCari row, since no payment is given.
            Assert.True(kiosk.Bedelsiz(Tarih, Zaman, "GENEL", 0, 0, "", false, Kalem("EKMEK", 2, 0)), servis.Sonuc.HataMesaj);
            Assert.Equal(1L, db.Say("HavuzIslem", "Kod='Bedelsiz' and DepoID=2 and GC='Cikis'"));
            Assert.Equal(1L, db.Say("HavuzStok", "StokKod='EKMEK' and Miktar2=2"));
            Assert.Equal(0L, db.Say("HavuzCari"));

            Assert.True(kiosk.BedelsizSil(Tarih, Zaman, "GENEL", 0, 0, "", false), servis.Sonuc.HataKodu);
            Assert.Equal(0L, db.Say("HavuzIslem") + db.Say("HavuzStok"));
        }

        [Fact]
        public void BarkodluSatisAcikHesabaAktarilir()
        {
            // The barcode sale B1 has no account. SatisBarkodAcikHesap moves it to MUSTERI (CariID
            // 3) and clears its barcode.
            Assert.True(kiosk.Satis(Tarih, Zaman, "B1", 0, "", false, 0, Kalem("EKMEK", 1, 10), null));
            Assert.True(kiosk.SatisBarkodAcikHesap(Tarih, Zaman, new[] { "B1" }, 0, "MUSTERI"));
            Assert.Equal(1L, db.Say("HavuzIslem", "Kod='Satis' and CariID=3 and Barkod=''"));
        }

        [Fact]
        public void BarkodTahsilatiKaydedilirVeGeriAlinir()
        {
            Assert.True(kiosk.Satis(Tarih, Zaman, "T1", 0, "MUSTERI", false, 0, Kalem("EKMEK", 1, 10), null));
            // The second sale is made one second later, so the two sales differ in time. Their 10
            // + 15 = 25 is then collected in cash to KASA for both barcodes in one call.
            Assert.True(kiosk.Satis(Tarih, Zaman.AddSeconds(1), "T2", 0, "MUSTERI", false, 0, Kalem("SIMIT", 1, 15), null));
            DateTime zaman = Zaman.AddMinutes(5);
            Assert.True(kiosk.SatisBarkodTahsilat(Tarih, zaman, new[] { "T1", "T2" }, Odeme(CariKalemTablo.OdemeTipi.Nakit, "KASA", 25)), servis.Sonuc.HataMesaj);
            long id = Islem("SatisBarkodTahsilat");
            // The collection is a credit (Alacak) record on MUSTERI with one 25 payment row
            // against KASA (1). Both sales point to it through TahsilatIslemID.
            Assert.Equal(1L, db.Say("HavuzIslem", "ID=" + id + " and CariID=3 and BA='Alacak'"));
            Assert.Equal(1L, db.Say("HavuzCari", "IslemID=" + id + " and Tutar=25 and KarsiCariID=1"));
            Assert.Equal(2L, db.Say("HavuzIslem", "Kod='Satis' and TahsilatIslemID=" + id));

            // Undoing the collection removes it and its payment row and sets TahsilatIslemID of
            // both sales back to 0; the sales themselves stay.
            Assert.True(kiosk.SatisBarkodTahsilatSil(Tarih, zaman, new[] { "T1", "T2" }));
            Assert.Equal(0L, db.Say("HavuzIslem", "Kod='SatisBarkodTahsilat'") + db.Say("HavuzCari"));
            Assert.Equal(2L, db.Say("HavuzIslem", "Kod='Satis' and TahsilatIslemID=0"));
        }

        [Fact]
        public void TahsilatVeOdemeKaydedilirVeSilinir()
        {
            Assert.True(kiosk.Tahsilat(Tarih, Zaman, 0, "MUSTERI", Odeme(CariKalemTablo.OdemeTipi.Nakit, "KASA", 40)), servis.Sonuc.HataMesaj);
            Assert.True(kiosk.Odeme(Tarih, Zaman, 0, "BAYI", Odeme(CariKalemTablo.OdemeTipi.Havale, "BANKA", 70)), servis.Sonuc.HataMesaj);
            // A collection from MUSTERI is a credit (Alacak) on CariID 3, and a payment to BAYI is
            // a debit (Borc) on CariID 6. Cash is stored as OdemeTipi 110 against KASA and
            // transfer as 130 against BANKA.
            Assert.Equal(1L, db.Say("HavuzIslem", "Kod='Tahsilat' and CariID=3 and BA='Alacak'"));
            Assert.Equal(1L, db.Say("HavuzIslem", "Kod='Odeme' and CariID=6 and BA='Borc'"));
            Assert.Equal(1L, db.Say("HavuzCari", "Tutar=40 and OdemeTipi=110 and KarsiCariID=1"));
            Assert.Equal(1L, db.Say("HavuzCari", "Tutar=70 and OdemeTipi=130 and KarsiCariID=2"));

            Assert.True(kiosk.TahsilatSil(Tarih, Zaman, 0, "MUSTERI"));
            Assert.True(kiosk.OdemeSil(Tarih, Zaman, 0, "BAYI"));
            Assert.Equal(0L, db.Say("HavuzIslem") + db.Say("HavuzCari"));
        }

        [Fact]
        public void PersonelAvansVeMasrafKaydedilirVeSilinir()
        {
            Assert.True(kiosk.PersonelAvans(Tarih, Zaman, 0, "PERSONEL", 50, "avans"), servis.Sonuc.HataMesaj);
            // The advance record is kept on KASA (CariID 1) with PERSONEL (4) as the counter
            // account. The expense to MERKEZ for YAKIT is stored with cost centre 1, expense 2 and
            // MasrafGun 1.
            Assert.Equal(1L, db.Say("HavuzIslem", "Kod='PersonelAvans' and CariID=1"));
            Assert.Equal(1L, db.Say("HavuzCari", "OdemeTipi=110 and KarsiCariID=4 and Tutar=50"));
            Assert.True(kiosk.Masraf(Tarih, Zaman, "MERKEZ", "YAKIT", 30, "yakit"), servis.Sonuc.HataMesaj);
            Assert.Equal(1L, db.Say("HavuzCari", "MasrafMerkeziID=1 and MasrafID=2 and MasrafGun=1 and Tutar=30"));

            // These deletes are given only the date and time to find their records.
            Assert.True(kiosk.PersonelAvansSil(Tarih, Zaman));
            Assert.True(kiosk.MasrafSil(Tarih, Zaman));
            Assert.Equal(0L, db.Say("HavuzIslem") + db.Say("HavuzCari"));
        }

        [Fact]
        public void DepoKontrolKaydedilirOkunurVeSilinir()
        {
            Assert.True(kiosk.DepoKontrolKalan(Tarih, "TEZGAH", 0, "EKMEK", false, 4), servis.Sonuc.HataMesaj);
            Assert.True(kiosk.DepoKontrolFire(Tarih, "TEZGAH", 0, "EKMEK", true, 1));
            // The remaining-stock call with false is stored as KDK_ITX_Kalan, incoming. The fire
            // call with true is stored as KDK_IBC_Fire, outgoing.
            Assert.Equal(1L, db.Say("HavuzIslem", "Kod='KDK_ITX_Kalan' and GC='Giris'"));
            Assert.Equal(1L, db.Say("HavuzIslem", "Kod='KDK_IBC_Fire' and GC='Cikis'"));

            DataTable tablo = new DataTable();
            tablo.Columns.Add("StokID", typeof(long));
            tablo.Columns.Add("StokKod", typeof(string));
            tablo.Columns.Add("Bayatlayan", typeof(double));
            tablo.Columns.Add("KalanTaze", typeof(double));
            tablo.Rows.Add(0L, "SIMIT", 2.0, 5.0);
            Assert.True(kiosk.DepoKontrol(Tarih, "TEZGAH", tablo), servis.Sonuc.HataMesaj);
            // Writing a whole table for TEZGAH on the same day removes the earlier KDK_IBC_Fire
            // record.
            Assert.Equal(0L, db.Say("HavuzIslem", "Kod='KDK_IBC_Fire'"));

            DataTable okunan = kiosk.DepoKontrolTablo(Tarih, "TEZGAH");
            DataRow simit = okunan.Select("StokKod='SIMIT'")[0];
            // Reading back gives the SIMIT row's Bayatlayan 2 and KalanTaze 5 as written.
            Assert.Equal(2.0, (double)simit["Bayatlayan"]);
            Assert.Equal(5.0, (double)simit["KalanTaze"]);
            // A column named IBX_Kalan is written under the record code KDK_IBX_Kalan. The 2 in
            // that column becomes a SIMIT line with Miktar2 2.
            okunan.Columns["Bayatlayan"].ColumnName = "IBX_Kalan";
            Assert.True(kiosk.DepoKontrol(Tarih, "TEZGAH", okunan), servis.Sonuc.HataMesaj);
            Assert.Equal(1L, db.Say("HavuzStok", "StokKod='SIMIT' and Miktar2=2 and IslemID=(select ID from HavuzIslem where Kod='KDK_IBX_Kalan')"));

            Assert.True(kiosk.DepoKontrolSil(Tarih, "TEZGAH"));
            Assert.Equal(0L, db.Say("HavuzIslem") + db.Say("HavuzStok"));
        }
    
        [Fact]
        public void SatisKurallari()
        {
            // Three sales the logged-in user may not make each fail with HataKodu Yetki: the call
            // with 1 in place of 0, a line priced 0, and the call with true. None of them writes a
            // record.
            Assert.False(kiosk.Satis(Tarih, Zaman, "", 0, "", false, 1, Kalem("EKMEK", 1, 10), null));
            Assert.Equal("Yetki", servis.Sonuc.HataKodu);
            Assert.False(kiosk.Satis(Tarih, Zaman, "", 0, "", false, 0, Kalem("EKMEK", 1, 0), null));
            Assert.Equal("Yetki", servis.Sonuc.HataKodu);
            Assert.False(kiosk.Satis(Tarih, Zaman, "", 0, "", true, 0, Kalem("EKMEK", 1, 10), null));
            Assert.Equal("Yetki", servis.Sonuc.HataKodu);
            Assert.Equal(0L, db.Say("HavuzIslem"));
        }

        [Fact]
        public void OturumlarBirlikteOnaylanirVeyaGeriAlinir()
        {
            // After Baslat(true) the calls share one transaction. Bitir(false) undoes both the
            // sale and the collection, and Bitir(true) keeps the single sale.
            Assert.True(servis.Baslat(true));
            Assert.True(kiosk.Satis(Tarih, Zaman, "", 0, "", false, 0, Kalem("EKMEK", 1, 10), null));
            Assert.True(kiosk.Tahsilat(Tarih, Zaman, 0, "MUSTERI", Odeme(CariKalemTablo.OdemeTipi.Nakit, "KASA", 40)));
            servis.Bitir(false);
            Assert.Equal(0L, db.Say("HavuzIslem"));

            Assert.True(servis.Baslat(true));
            Assert.True(kiosk.Satis(Tarih, Zaman, "", 0, "", false, 0, Kalem("EKMEK", 1, 10), null));
            servis.Bitir(true);
            Assert.Equal(1L, db.Say("HavuzIslem"));

            // After Baslat(false) each call is kept as it runs, so Bitir(false) undoes nothing and
            // the count reaches 3.
            Assert.True(servis.Baslat(false));
            Assert.True(kiosk.Satis(Tarih, Zaman.AddSeconds(1), "", 0, "", false, 0, Kalem("SIMIT", 1, 10), null));
            Assert.True(kiosk.Tahsilat(Tarih, Zaman, 0, "MUSTERI", Odeme(CariKalemTablo.OdemeTipi.Nakit, "KASA", 40)));
            servis.Bitir(false);
            Assert.Equal(3L, db.Say("HavuzIslem"));

            // Surdur hands the service the caller's own open connection and transaction. The
            // delete stays inside that transaction, so Say still counts 3 before it ends.
            // Bitir(false) then ends it without commit, and all 3 rows remain.
            using (System.Data.SqlClient.SqlConnection scn = new System.Data.SqlClient.SqlConnection(db.Baglanti(Veritabani.FirmaDB)))
            {
                scn.Open();
                Assert.True(servis.Surdur(scn, scn.BeginTransaction()));
                Assert.True(kiosk.SatisSil(Tarih, Zaman, "", 0, "", false, 0));
                Assert.Equal(3L, db.Say("HavuzIslem"));
                servis.Bitir(false);
            }
            Assert.Equal(3L, db.Say("HavuzIslem"));
        }

        [Fact]
        public void PlanliTezgahSatisiUretimiDegistirir()
        {
            // The seed lets user 1 record production and plans that sales at depot 1 change
            // production at depot 3 with recipe 1, which is R-EKMEK for StokID 1.
            db.Sql(Veritabani.FirmaDB, @"
insert into KullaniciYetki (KullaniciID, MenuKodu, YeniKayit, Silme) values (1, 'EntUretim', 1, 1);
insert into Recete (Kod, Isim, StokID, Miktar, Seviye, ReceteAktif) values ('R-EKMEK', 'Ekmek', 1, 1, 0, 1);
insert into HavuzSatisUretimPlan (SatisDepoID, UretimDepoID, ReceteID, UretimNo, VardiyaNo) values (1, 3, 1, 0, 0);");
            Uretim uretim = new Uretim(servis, Tarih, "URETIM", 0, 0);
            Assert.True(uretim.Uret("R-EKMEK", "TEZGAH", 10, null, null), servis.Sonuc.HataMesaj);
            Assert.Equal(10.0, uretim.Uretilen("TEZGAH", "R-EKMEK"));

            // Selling 3 EKMEK at TEZGAH raises the produced amount from 10 to 13, and deleting the
            // sale brings it back to 10.
            Assert.True(kiosk.Satis(Tarih, Zaman, "", 0, "", false, 0, Kalem("EKMEK", 3, 10), null));
            Assert.Equal(13.0, uretim.Uretilen("TEZGAH", "R-EKMEK"));
            Assert.True(kiosk.SatisSil(Tarih, Zaman, "", 0, "", false, 0));
            Assert.Equal(10.0, uretim.Uretilen("TEZGAH", "R-EKMEK"));
            Assert.Equal(0, db.AcikDosya());
        }
    }
}
