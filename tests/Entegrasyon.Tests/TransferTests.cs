/*
 * Saves and deletes stock transfers, waybill dispatches, vehicle dispatches and dealer shipments
 * through StokTransfer, KIOSK and Sevkiyat. After each save it inspects the rows written into
 * HavuzIslem, HavuzStok and HavuzCari, and each save is followed by its delete. Bos() returning
 * zero shows that a delete removed every pool row the save made. Depot and account IDs in the
 * conditions follow insert order in Veritabani.Kur: TEZGAH 1, GENEL 2, URETIM 3, DAGITIM 4, ARAC
 * 5, and cari SURUCU 5, BAYI 6.
 */
using System;
using fenbeRel;
using Xunit;

namespace Entegrasyon.Tests
{
    // StokTransfer and Sevkiyat jobs 13 to 16 of jobs.md.
    public class TransferTests : IDisposable
    {
        readonly Veritabani db = new Veritabani();
        readonly Servis servis;
        static readonly DateTime Tarih = new DateTime(2026, 6, 15);
        static readonly DateTime Zaman = new DateTime(2026, 6, 15, 9, 0, 0);

        public TransferTests()
        {
            db.Kur();
            // User 1 gets new, change and delete rights on the four menus these jobs check, and
            // route G1 gets one stop at cari 6, the dealer.
            db.Sql(Veritabani.FirmaDB, @"
insert into KullaniciYetki (KullaniciID, MenuKodu, YeniKayit, Degistirme, Silme) values (1, 'EntIrsaliye690', 1, 1, 1);
insert into KullaniciYetki (KullaniciID, MenuKodu, YeniKayit, Degistirme, Silme) values (1, 'EntStokTransfer', 1, 1, 1);
insert into KullaniciYetki (KullaniciID, MenuKodu, YeniKayit, Degistirme, Silme) values (1, 'EntAracSevk', 1, 1, 1);
insert into KullaniciYetki (KullaniciID, MenuKodu, YeniKayit, Degistirme, Silme) values (1, 'EntSevkiyat', 1, 1, 1);
insert into AracGuzergah (Kod, Isim, DinamikSevkiyat) values ('G1', 'Guzergah', 0);
insert into AracGuzergahDetay (GuzergahID, SiraNo, Bolge, CariID, Mesafe) values (1, 1, '', 6, 0);");
            servis = db.Giris();
        }

        public void Dispose()
        {
            db.Dispose();
        }

        StokKalemTablo Kalem(string stok, double miktar)
        {
            // Builds one line of the stock at price 10 per AD through the shared helper.
            return Veritabani.Kalem(servis, stok, miktar, 10);
        }

        StokTransfer Transfer(string cikis, string giris, bool kiosk)
        {
            // With kiosk set, the transfer comes from kiosk K1, whose Data grants user 1 the depot
            // permissions; otherwise it is built directly on the service.
            if (kiosk) return new KIOSK(servis, "K1").StokTransfer(Tarih, Zaman, cikis, giris);
            return new StokTransfer(servis, Tarih, Zaman, cikis, giris);
        }

        long Bos()
        {
            // Sums the rows of all three pool tables; zero means nothing was left behind.
            return db.Say("HavuzIslem") + db.Say("HavuzStok") + db.Say("HavuzCari");
        }

        [Fact]
        public void SevkIrsaliyesiKaydedilirVeSilinir()
        {
            Assert.True(Transfer("GENEL", "DAGITIM", false).SevkIrsaliyesi("ABC123", Kalem("EKMEK", 5)), servis.Sonuc.HataMesaj);
            // The serial ABC123 is stored as its letters followed by its digits padded to nine,
            // giving ABC000000123. The record sits on the sending depot GENEL as Cikis, with
            // DAGITIM as the counter depot.
            Assert.Equal(1L, db.Say("HavuzIslem", "Gurup='StokTransfer' and Kod='IrsaliyeSevk' and EvrakTip='Irsaliye690' and EvrakSNo='ABC000000123' and DepoID=2 and GC='Cikis' and KIOSKID=0"));
            Assert.Equal(1L, db.Say("HavuzStok", "StokKod='EKMEK' and KarsiDepoID=4 and Miktar2=5"));
            Assert.True(Transfer("GENEL", "DAGITIM", false).SevkIrsaliyesiSil("ABC123"));
            Assert.Equal(0L, Bos());

            Assert.True(Transfer("DAGITIM", "TEZGAH", true).SevkIrsaliyesi("X7", Kalem("EKMEK", 5)), servis.Sonuc.HataMesaj);
            // Through the kiosk, the record sits on the kiosk's depot TEZGAH as the receiving
            // side. X7 becomes X, two spaces, then 000000007.
            Assert.Equal(1L, db.Say("HavuzIslem", "Gurup='KIOSK' and KIOSKID=1 and DepoID=1 and GC='Giris' and BA='Alacak' and EvrakSNo='X  000000007'"));
            Assert.True(Transfer("DAGITIM", "TEZGAH", true).SevkIrsaliyesiSil("X7"));
            Assert.Equal(0L, Bos());
        }

        [Fact]
        public void TransferKaydedilirVeSilinir()
        {
            Assert.True(Transfer("GENEL", "DAGITIM", false).Transfer(7, Kalem("SIMIT", 3)), servis.Sonuc.HataMesaj);
            Assert.Equal(1L, db.Say("HavuzIslem", "Gurup='StokTransfer' and Kod='Transfer' and KayitNo=7 and DepoID=2 and KullaniciID=1"));
            Assert.Equal(1L, db.Say("HavuzStok", "StokKod='SIMIT' and KarsiDepoID=4"));
            Assert.True(Transfer("GENEL", "DAGITIM", false).TransferSil(7));
            Assert.Equal(0L, Bos());

            Assert.True(Transfer("TEZGAH", "DAGITIM", true).Transfer(8, Kalem("SIMIT", 3)), servis.Sonuc.HataMesaj);
            // From the kiosk, TEZGAH is the sending depot, so this record is Cikis.
            Assert.Equal(1L, db.Say("HavuzIslem", "Gurup='KIOSK' and Kod='Transfer' and KayitNo=8 and DepoID=1 and GC='Cikis'"));
            Assert.True(Transfer("TEZGAH", "DAGITIM", true).TransferSil(8));
            Assert.Equal(0L, Bos());
        }

        [Fact]
        public void AracSevkKaydedilirVeSilinir()
        {
            Assert.True(Transfer("ARAC", "DAGITIM", false).AracSevk(1, Kalem("EKMEK", 20)), servis.Sonuc.HataMesaj);
            // The record is on DAGITIM, with the vehicle depot ARAC as counter depot, even though
            // the goods leave ARAC.
            Assert.Equal(1L, db.Say("HavuzIslem", "Gurup='StokTransfer' and Kod='AracSevk' and KayitNo=1 and DepoID=4"));
            Assert.Equal(1L, db.Say("HavuzStok", "StokKod='EKMEK' and KarsiDepoID=5 and Miktar2=20"));
            // A second vehicle depot (ID 6, same driver) lets record number 1 exist for two
            // vehicles at once. Deleting it for ARAC2 leaves the ARAC record's single stock line
            // untouched.
            db.Sql(Veritabani.FirmaDB, "insert into StokDepo (Kod, Tip, Isim, CariID, Aktif) values ('ARAC2', 30, 'Arac 2', 5, 1);");
            Assert.True(Transfer("DAGITIM", "ARAC2", false).AracSevk(1, Kalem("SIMIT", 5)), servis.Sonuc.HataMesaj);
            Assert.True(Transfer("DAGITIM", "ARAC2", false).AracSevkSil(1));
            Assert.Equal(1L, db.Say("HavuzStok", "StokKod='EKMEK' and KarsiDepoID=5"));
            Assert.Equal(1L, db.Say("HavuzStok"));
            // Naming the depots in the opposite order still deletes the record saved from ARAC to
            // DAGITIM.
            Assert.True(Transfer("DAGITIM", "ARAC", false).AracSevkSil(1));
            Assert.Equal(0L, Bos());

            Assert.True(Transfer("TEZGAH", "ARAC", true).AracSevk(2, Kalem("EKMEK", 20)), servis.Sonuc.HataMesaj);
            Assert.Equal(1L, db.Say("HavuzIslem", "Gurup='KIOSK' and Kod='AracSevk' and KIOSKID=1 and DepoID=1"));
            Assert.True(Transfer("TEZGAH", "ARAC", true).AracSevkSil(2));
            Assert.Equal(0L, Bos());
        }

        [Fact]
        public void TransferKurallari()
        {
            Servis sef = db.Giris("sef", "5678");
            // The second user has no KullaniciYetki rows, so the save is refused with Yetki.
            Assert.False(new StokTransfer(sef, Tarih, Zaman, "GENEL", "DAGITIM").Transfer(1, Kalem("EKMEK", 1)));
            Assert.Equal("Yetki", sef.Sonuc.HataKodu);

            // A vehicle dispatch between two non-vehicle depots, or one with record number 11, is
            // refused with Parametre.
            Assert.False(Transfer("GENEL", "DAGITIM", false).AracSevk(1, Kalem("EKMEK", 1)));
            Assert.Equal("Parametre", servis.Sonuc.HataKodu);
            Assert.False(Transfer("DAGITIM", "ARAC", false).AracSevk(11, Kalem("EKMEK", 1)));
            Assert.Equal("Parametre", servis.Sonuc.HataKodu);

            StokKalemTablo kalemler = Kalem("EKMEK", 1);
            // An unknown stock code fails the whole save with EntegrasyonStok, and Bos() shows
            // that no partial rows remain.
            kalemler.Ekle("", 0, "YOK", "Yok", false, 1, "AD", 1, "AD", "", "", "", "");
            Assert.False(Transfer("DAGITIM", "ARAC", false).AracSevk(1, kalemler));
            Assert.Equal("EntegrasyonStok", servis.Sonuc.HataKodu);
            Assert.False(Transfer("GENEL", "DAGITIM", false).Transfer(1, kalemler));
            Assert.Equal("EntegrasyonStok", servis.Sonuc.HataKodu);
            Assert.Equal(0L, Bos());
        }

        [Fact]
        public void BayiSevkiyatiKaydedilirVeSilinir()
        {
            // The POS collection can be added before any stock, but issuing the waybill before
            // BayiSevk fails with Entegrasyon.
            Sevkiyat sevkiyat = new Sevkiyat(servis, "ARAC", Tarih, 1, "SURUCU", "G1", "BAYI");
            Assert.True(sevkiyat.BayiPOSTahsilat(1, 40));
            Assert.False(sevkiyat.BayiIrsaliye("A1", Zaman));
            Assert.Equal("Entegrasyon", servis.Sonuc.HataKodu);

            Assert.True(sevkiyat.BayiSevk(Kalem("EKMEK", 10)), servis.Sonuc.HataMesaj);
            Assert.True(sevkiyat.BayiNakitTahsilat(60, "M-1"));
            Assert.True(sevkiyat.BayiIrsaliye("A1", Zaman, "ETTN-1"));
            // Cash and waybill data land on the shipment record, which has POSID 0, depot ARAC,
            // route 1 and the dealer.
            Assert.Equal(1L, db.Say("HavuzIslem", "Gurup='Arac' and Kod='Sevkiyat' and POSID=0 and DepoID=5 and GuzergahID=1 and CariID=6 and MakbuzSNo='M-1' and EvrakTip='Irsaliye' and EvrakSNo='A1' and ETTN='ETTN-1'"));
            Assert.Equal(1L, db.Say("HavuzStok", "StokKod='EKMEK' and Miktar2=10"));
            // Cash is booked against the driver (cari 5) and the POS amount against BANKA (cari
            // 2), the bank of POS1.
            Assert.Equal(1L, db.Say("HavuzCari", "OdemeTipi=110 and KarsiCariID=5 and Tutar=60"));
            Assert.Equal(1L, db.Say("HavuzCari", "OdemeTipi=120 and KarsiCariID=2 and Tutar=40"));

            // After the first delete, a record with POSID 1 is still there; a second call leaves
            // all the pools empty.
            Assert.True(sevkiyat.BayiSevkSil());
            Assert.Equal(1L, db.Say("HavuzIslem", "POSID=1"));
            Assert.True(sevkiyat.BayiSevkSil());
            Assert.Equal(0L, Bos());
        }
    }
}
