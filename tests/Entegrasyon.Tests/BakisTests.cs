/*
 * Each test builds fresh databases with Kur, seeds extra rows into the firm database, logs in with
 * Giris, and checks what SonDurum, CariStok and DepoStok read back. The seed covers a second
 * dealer, a route, stored stock and account totals, list and last prices, a stock plan and a
 * barcode. Each balance test starts from a seeded stored total and adds one KIOSK or Sevkiyat
 * record written in the test, so every expected figure is a seeded number changed by one
 * operation. xUnit builds a new instance per test, so the constructor's seed and Dispose's
 * teardown bracket every test.
 */
using System;
using System.Data;
using fenbeRel;
using Xunit;

namespace Entegrasyon.Tests
{
    // SonDurum, CariStok and DepoStok, jobs 18 to 22 of jobs.md.
    public class BakisTests : IDisposable
    {
        readonly Veritabani db = new Veritabani();
        readonly Servis servis;
        static readonly DateTime Tarih = new DateTime(2026, 6, 15);
        static readonly DateTime Zaman = new DateTime(2026, 6, 15, 11, 0, 0);

        public BakisTests()
        {
            db.Kur();
            // The StokDurum row gives EKMEK (StokID 1) at TEZGAH (DepoID 1) a stored 100 in. The
            // CariDurum row gives MUSTERI (CariID 3) 500 owed and 100 paid in TL. The price rows
            // carry 3 for MUSTERI and 1 for TEZGAH in the fourth value.
            db.Sql(Veritabani.FirmaDB, @"
insert into CariKart (Kod, Tip, KisaUnvan, CariAktif) values ('BAYI2', 20, 'Bayi iki', 1);
insert into KullaniciYetki (KullaniciID, MenuKodu, YeniKayit, Silme) values (1, 'EntSevkiyat', 1, 1);
insert into AracGuzergah (Kod, Isim, DinamikSevkiyat) values ('G1', 'Guzergah', 0);
insert into AracGuzergahDetay (GuzergahID, SiraNo, Bolge, CariID, Mesafe) values (1, 2, '', 6, 0);
insert into AracGuzergahDetay (GuzergahID, SiraNo, Bolge, CariID, Mesafe) values (1, 1, '', 7, 0);
insert into StokDurum (StokID, DepoID, BayatStok, Tarih, ToplamGiris, ToplamCikis) values (1, 1, 0, '2026-06-01', 100, 0);
insert into CariDurum (CariID, ParaBirimi, Tarih, ToplamBorc, ToplamAlacak, ToplamRiskBorc, ToplamRiskAlacak) values (3, 'TL', '2026-06-01', 500, 100, 0, 0);
insert into StokFiyat values (620, 0, 0, 3, 1, 0, 'AD', '2026-01-01', '2026-12-31', 'TL', 12, 0, 0, 0, 0);
insert into StokFiyat values (620, 0, 0, 3, 2, 0, 'AD', '2025-01-01', '2025-12-31', 'TL', 8, 0, 0, 0, 0);
insert into StokFiyat values (620, 0, 0, 3, 3, 0, 'KG', '2026-01-01', '2026-12-31', 'TL', 0, 0, 0, 0, 0);
insert into StokFiyat values (620, 0, 0, 1, 1, 0, 'AD', '2026-01-01', '2026-12-31', 'TL', 11, 0, 0, 0, 0);
insert into StokSonFiyat values (620, 0, 0, 3, 1, 0, 'AD', 'TL', '2026-05-01', 13, 0, 0, 0, 0);
insert into StokSonFiyat values (620, 0, 0, 3, 2, 0, 'AD', 'TL', '2026-04-01', 9, 0, 0, 0, 0);
insert into StokSonFiyat values (620, 0, 0, 1, 2, 0, 'AD', 'TL', '2026-04-01', 7, 0, 0, 0, 0);
insert into StokIslemPlan values ('Genel', 1, 0, 0, 1, 'Firin', 1);
insert into StokBarkod values (1, 'AD', '8690001', 0, '', 1, 1);");
            servis = db.Giris();
        }

        public void Dispose()
        {
            db.Dispose();
        }

        [Fact]
        public void StokSonDurumSatisVeSevkiyatiBirKezSayar()
        {
            KIOSK kiosk = new KIOSK(servis, "K1");
            Assert.True(kiosk.Satis(Tarih, Zaman, "", 0, "", false, 0, Veritabani.Kalem(servis, "EKMEK", 3, 10), null));
            // The default call adds the KIOSK sale of 3 to the stored total: 100 − 3 = 97. With
            // both extra arguments false, only the stored 100 is returned and the sale is left
            // out.
            Assert.Equal(97.0, SonDurum.StokSonDurum(servis, "TEZGAH", "EKMEK").Mevcut);
            Assert.Equal(100.0, SonDurum.StokSonDurum(servis, "TEZGAH", "EKMEK", false, false).Mevcut);

            Sevkiyat sevkiyat = new Sevkiyat(servis, "ARAC", Tarih, 1, "SURUCU", "G1", "BAYI");
            Assert.True(sevkiyat.BayiSevk(Veritabani.Kalem(servis, "EKMEK", 10, 10)));
            SonDurum.StokSonDurumData arac = SonDurum.StokSonDurum(servis, "ARAC", "EKMEK");
            // ARAC has no stored total, so shipping 10 of EKMEK to BAYI leaves it at 0 − 10 = −10.
            // The reported date is the shipment's date.
            Assert.Equal(-10.0, arac.Mevcut);
            Assert.Equal(Tarih, arac.Tarih);
        }

        [Fact]
        public void CariSonDurumTahsilatiEkler()
        {
            KIOSK kiosk = new KIOSK(servis, "K1");
            CariKalemTablo odeme = new CariKalemTablo();
            odeme.Ekle(CariKalemTablo.OdemeTipi.Nakit, 0, "KASA", "", "", "", 40);
            Assert.True(kiosk.Tahsilat(Tarih, Zaman, 0, "MUSTERI", odeme));
            SonDurum.CariSonDurumData cari = SonDurum.CariSonDurum(servis, "MUSTERI");
            // The 40 cash collection raises MUSTERI's paid total from the seeded 100 to 140, while
            // the debit stays at 500. The call with TL and false gives the stored 100 without it,
            // and the cash account KASA shows the same 40 as debit.
            Assert.Equal(500.0, cari.ToplamBorc);
            Assert.Equal(140.0, cari.ToplamAlacak);
            Assert.Equal(Tarih, cari.Tarih);
            Assert.Equal(100.0, SonDurum.CariSonDurum(servis, "MUSTERI", "TL", false).ToplamAlacak);
            Assert.Equal(40.0, SonDurum.CariSonDurum(servis, "KASA").ToplamBorc);
        }

        [Fact]
        public void GuzergahVeCariTablolari()
        {
            Assert.True(servis.Baslat(true));
            DataTable guzergah = CariStok.GuzergahTablo(servis);
            servis.Bitir(true);
            Assert.Equal("G1", guzergah.Rows[0]["Kod"]);
            DataTable bayiler = CariStok.GuzergahBayiTablo(servis, "G1");
            // The route details store CariID 7 at place 1 and CariID 6 at place 2, so the dealers
            // come back in place order: BAYI2 first, then BAYI.
            Assert.Equal(new[] { "BAYI2", "BAYI" }, new[] { bayiler.Rows[0]["Kod"], bayiler.Rows[1]["Kod"] });

            // The last argument changes how the text is matched. 'MUS' finds MUSTERI with 0 and 1
            // but nothing with 2, while 'TERI', the ending of MUSTERI, is found with 2 together
            // with 'Cari'.
            Assert.Equal("MUSTERI", CariStok.CariBul(servis, "MUS", "", 0).Rows[0]["Kod"]);
            Assert.Equal(1, CariStok.CariBul(servis, "MUS", "", 1).Rows.Count);
            Assert.Equal(0, CariStok.CariBul(servis, "MUS", "", 2).Rows.Count);
            Assert.Equal(1, CariStok.CariBul(servis, "TERI", "Cari", 2).Rows.Count);
            // 'BAYI' with 'Bayi' finds both dealers, BAYI and the seeded BAYI2.
            Assert.Equal(2, CariStok.CariBul(servis, "BAYI", "Bayi").Rows.Count);
            // A quote in the search text must give an empty table, not a SQL error.
            Assert.Empty(CariStok.CariBul(servis, "B'", "").Rows);
        }

        [Fact]
        public void FiyatTablolari()
        {
            // Only the EKMEK row at 12 comes back for the test day. The row whose range ended the
            // year before is not listed, and neither is the KG row priced 0.
            DataTable cari = CariStok.CariFiyatTablo(servis, "MUSTERI", Tarih);
            Assert.Single(cari.Rows);
            Assert.Equal("EKMEK", cari.Rows[0]["StokKod"]);
            Assert.Equal(12.0, cari.Rows[0]["Fiyat"]);

            // The last-price table reads the StokSonFiyat rows, 13 for EKMEK and 9 for SIMIT, not
            // the list price 12.
            DataTable son = CariStok.CariSonFiyatTablo(servis, "MUSTERI");
            Assert.Equal(13.0, son.Select("StokKod='EKMEK'")[0]["Fiyat"]);
            Assert.Equal(9.0, son.Select("StokKod='SIMIT'")[0]["Fiyat"]);

            // The depot list price 11 and the depot last price 7 come from the seeded rows that
            // carry 1 where the customer rows carry 3. Only one depot last-price row is returned.
            Assert.Equal(11.0, CariStok.DepoFiyatTablo(servis, "TEZGAH", Tarih).Rows[0]["Fiyat"]);
            DataTable depoSon = CariStok.DepoSonFiyatTablo(servis, "TEZGAH");
            Assert.Single(depoSon.Rows);
            Assert.Equal(7.0, depoSon.Rows[0]["Fiyat"]);
        }

        [Fact]
        public void DepoVeStokVerisi()
        {
            // Everything asserted here comes from the 'Genel' StokIslemPlan row and the StokBarkod
            // row seeded above. IslemGurup is that plan row's 'Firin', and the barcode seeded as
            // text comes back as the double 8690001.0.
            Assert.Equal("TEZGAH", DepoStok.DepoTablo(servis, "Genel", 0, Tarih).Rows[0]["Kod"]);
            DataSet veri = DepoStok.StokVeri(servis, "TEZGAH", "Genel", 0, Tarih);
            DataRow stok = veri.Tables["Stok"].Rows[0];
            Assert.Equal("EKMEK", stok["Kod"]);
            Assert.Equal("Ekmek", stok["Isim"]);
            Assert.Equal("Urun", stok["Tip"]);
            Assert.Equal("Firin", stok["IslemGurup"]);
            Assert.Equal("AD", veri.Tables["StokBirim"].Rows[0]["Birim"]);
            Assert.Equal(8690001.0, veri.Tables["StokBarkod"].Rows[0]["Barkod"]);
        }
    }
}
