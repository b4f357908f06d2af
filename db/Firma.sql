-- Company database: cards, definitions, the pool (HavuzIslem, HavuzStok, HavuzCari), the posted
-- totals and the views that the library reads.
create table Parametre (
    Modul nvarchar(50) not null,
    Kod nvarchar(100) not null,
    Baslik nvarchar(200),
    VeriTipi nvarchar(20),
    MetinDeger nvarchar(500),
    SayisalDeger float,
    TarihSaatDeger datetime,
    primary key (Modul, Kod)
);

create table NesneKayit (
    KayitTip nvarchar(50) not null,
    NesneTip nvarchar(50) not null,
    NesneID bigint not null,
    KayitZamani datetime,
    KayitIslem int,
    primary key (KayitTip, NesneTip, NesneID)
);

create table KullaniciYetki (
    KullaniciID bigint not null,
    MenuKodu nvarchar(50) not null,
    Okuma bit,
    YeniKayit bit,
    Degistirme bit,
    Silme bit,
    OkumaGecmis bit,
    YeniKayitGecmis bit,
    DegistirmeGecmis bit,
    SilmeGecmis bit,
    primary key (KullaniciID, MenuKodu)
);

create table AracGuzergah (
    ID bigint identity(1,1) primary key,
    Kod nvarchar(50) not null unique,
    Isim nvarchar(100),
    DinamikSevkiyat bit
);

create table AracGuzergahDetay (
    GuzergahID bigint not null,
    SiraNo int not null,
    Bolge nvarchar(50),
    CariID bigint,
    Mesafe float,
    primary key (GuzergahID, SiraNo),
    unique (GuzergahID, CariID)
);

create table CariKart (
    ID bigint identity(1,1) primary key,
    Kod nvarchar(50) not null unique,
    Tip int,
    KisaUnvan nvarchar(100),
    ResmiUnvan nvarchar(250),
    Isim nvarchar(50),
    Soyad nvarchar(50),
    VergiDairesi nvarchar(50),
    VergiNo nvarchar(20),
    TCKimlikNo nvarchar(20),
    Yetkili nvarchar(100),
    Adres nvarchar(250),
    Ilce nvarchar(50),
    Il nvarchar(50),
    PostaKodu nvarchar(10),
    UlkeKodu nvarchar(5),
    Telefon nvarchar(30),
    Faks nvarchar(30),
    GSM nvarchar(30),
    EPosta nvarchar(100),
    Bolge nvarchar(50),
    KrediLimiti float,
    RiskLimiti float,
    VadeGun int,
    OdemeGun int,
    OzelKod1 nvarchar(50),
    OzelKod2 nvarchar(50),
    OzelKod3 nvarchar(50),
    OzelKod4 nvarchar(50),
    OzelKod5 nvarchar(50),
    KDVSekli int,
    MHKAlici nvarchar(50),
    MHKSatici nvarchar(50),
    CariAktif bit,
    CariRapor bit,
    EFatura int,
    EFaturaAlias nvarchar(100),
    EIrsaliye int,
    EIrsaliyeAlias nvarchar(100),
    CevreselParametre nvarchar(max),
    Siparis bit,
    HizmetNo nvarchar(50)
);

create table StokDepo (
    ID bigint identity(1,1) primary key,
    Kod nvarchar(50) not null unique,
    Tip int,
    Isim nvarchar(100),
    CariID bigint,
    Aktif bit,
    Rapor bit
);

create table StokKarti (
    ID bigint identity(1,1) primary key,
    StokGurupID bigint,
    StokAltGurupID bigint,
    Kod nvarchar(50) not null unique,
    Tip int,
    Isim nvarchar(100),
    Birim nvarchar(10),
    KDVYuzde float,
    KDVDahil bit,
    StokAlis bit,
    StokSatis bit,
    StokRapor bit,
    StokSevk bit,
    StokSevkAktif bit,
    StokSevkIade bit,
    Istatistik bit,
    OzelKod1 nvarchar(50),
    OzelKod2 nvarchar(50),
    OzelKod3 nvarchar(50),
    OzelKod4 nvarchar(50),
    OzelKod5 nvarchar(50),
    POSIsim nvarchar(50),
    POSDepartman int,
    POSPLU bigint,
    MHKAlis nvarchar(50),
    MHKSatis nvarchar(50),
    MHKSatisIade nvarchar(50),
    MHKAlisIade nvarchar(50),
    MaliyetGurupID bigint
);

create table StokGurupTanim (
    ID bigint identity(1,1) primary key,
    GurupID bigint not null,
    Kod nvarchar(50) not null,
    Isim nvarchar(100),
    SiraNo int,
    POSIsim nvarchar(50),
    unique (GurupID, Kod)
);

create table StokBirim (
    StokID bigint not null,
    Birim nvarchar(10) not null,
    Carpan float,
    Bolen float,
    Degisken bit,
    Siparis bit,
    primary key (StokID, Birim)
);

create table StokBarkod (
    StokID bigint not null,
    StokBirim nvarchar(10) not null,
    Barkod nvarchar(50) not null,
    BarkodTip int,
    BarkodFormat nvarchar(50),
    MiktarCarpan float,
    FiyatCarpan float,
    primary key (StokID, StokBirim, Barkod)
);

create table StokKriter (
    StokID bigint not null,
    KriterTip nvarchar(20) not null,
    GurupNo int not null,
    KriterNo int not null,
    Gurup nvarchar(50),
    Kriter nvarchar(50),
    FiyatYuzde float,
    FiyatTutar float,
    ReceteID bigint,
    primary key (StokID, KriterTip, GurupNo, KriterNo)
);

create table StokFiyat (
    IslemTipi int not null,
    ListeNo int not null,
    VadeGun int not null,
    CariID bigint not null,
    StokID bigint not null,
    BayatStok bit not null,
    StokBirim nvarchar(10) not null,
    Baslangic datetime not null,
    Bitis datetime not null,
    ParaBirimi nvarchar(10) not null,
    Fiyat float,
    AltLimit float,
    UstLimit float,
    IskontoYuzde float,
    IskontoTutar float,
    primary key (IslemTipi, ListeNo, VadeGun, CariID, StokID, BayatStok, StokBirim, Baslangic, Bitis, ParaBirimi)
);

create table StokSonFiyat (
    IslemTipi int not null,
    ListeNo int not null,
    VadeGun int not null,
    CariID bigint not null,
    StokID bigint not null,
    BayatStok bit not null,
    StokBirim nvarchar(10) not null,
    ParaBirimi nvarchar(10) not null,
    Tarih datetime,
    Fiyat float,
    AltLimit float,
    UstLimit float,
    IskontoYuzde float,
    IskontoTutar float,
    primary key (IslemTipi, ListeNo, VadeGun, CariID, StokID, BayatStok, StokBirim, ParaBirimi)
);

create table StokIslemPlan (
    Islem nvarchar(50) not null,
    DepoID bigint not null,
    IslemGun int not null,
    IslemNo int not null,
    StokID bigint not null,
    Gurup nvarchar(50),
    SiraNo bigint,
    primary key (Islem, DepoID, IslemGun, IslemNo, StokID)
);

create table Recete (
    ID bigint identity(1,1) primary key,
    Kod nvarchar(50) unique,
    Isim nvarchar(100),
    StokID bigint,
    Miktar float,
    Seviye int,
    ReceteAktif bit
);

create table ReceteDetay (
    ReceteID bigint not null,
    StokID bigint not null,
    BayatStok bit not null,
    Birim nvarchar(10),
    Miktar float,
    FireMiktar float,
    FireYuzde float,
    AlternatifStok bit,
    primary key (ReceteID, StokID, BayatStok)
);

create table Masraf (
    ID bigint identity(1,1) primary key,
    Kod nvarchar(50) unique,
    Isim nvarchar(100),
    Merkez bit,
    MHK nvarchar(50),
    Fonksiyon int
);

create table POSTanim (
    ID bigint identity(1,1) primary key,
    Kod nvarchar(50) unique,
    Isim nvarchar(100),
    KisaIsim nvarchar(50),
    DepoID bigint,
    BankaID bigint,
    Modul nvarchar(50),
    VeriYolu nvarchar(100),
    BaglantiTip int,
    BaglantiProtokol nvarchar(50),
    Marka nvarchar(50),
    Model nvarchar(50),
    SeriNo nvarchar(50),
    CihazMarka nvarchar(50),
    CihazModel nvarchar(50),
    CihazSeriNo nvarchar(50),
    CihazIP nvarchar(50),
    TerminalNo nvarchar(50),
    Versiyon nvarchar(50),
    KullaniciAdi nvarchar(50),
    KullaniciSifre nvarchar(100),
    MaliBellek bit,
    YazarKasa bit,
    YazarKasaID bigint
);

create table KIOSKTanim (
    ID bigint identity(1,1) primary key,
    Kod nvarchar(50) unique,
    Isim nvarchar(100),
    Data nvarchar(max)
);

create table NesneBaglanti (
    Modul nvarchar(50),
    KaynakTip nvarchar(50),
    KaynakID bigint,
    HedefTip nvarchar(50),
    HedefID bigint,
    SayisalDeger float
);

create table HavuzIslem (
    ID bigint identity(1,1) primary key,
    Kaynak nvarchar(50),
    Gurup nvarchar(50),
    Kod nvarchar(50),
    KayitNo bigint,
    VardiyaNo int,
    Tarih datetime,
    KayitZamani datetime,
    DepoID bigint,
    GuzergahID bigint,
    KullaniciID bigint,
    CariID bigint not null default 0,
    KIOSKID bigint not null default 0,
    POSID bigint not null default 0,
    TahsilatIslemID bigint not null default 0,
    MasaNo int not null default 0,
    Barkod nvarchar(20) not null default '',
    GC nvarchar(10),
    BA nvarchar(10),
    EvrakID bigint,
    Istatistik bit,
    EvrakTip nvarchar(20),
    EvrakTarih datetime,
    EvrakSNo nvarchar(50),
    EvrakFiiliSevk datetime,
    ETTN nvarchar(50),
    MakbuzTarih datetime,
    MakbuzSNo nvarchar(50)
);

create table HavuzStok (
    IslemID bigint not null,
    KalemNo int not null,
    StokID bigint,
    StokKod nvarchar(50),
    StokIsim nvarchar(100),
    Barkod nvarchar(20),
    Bayat bit,
    HesapBirim2 bit,
    Miktar1 float,
    Iade1 float,
    Miktar2 float,
    Iade2 float,
    Birim1 nvarchar(10),
    Birim2 nvarchar(10),
    Fiyat float,
    KDVDahil bit,
    KDVYuzde float,
    IskontoYuzde float,
    IskontoTutar float,
    Tutar float,
    Aciklama nvarchar(50),
    Marka nvarchar(20),
    Kod1 nvarchar(20),
    Kod2 nvarchar(20),
    Kod3 nvarchar(20),
    Kod4 nvarchar(20),
    StokKriter1 nvarchar(20),
    StokKriter2 nvarchar(20),
    StokKriter3 nvarchar(20),
    StokKriter4 nvarchar(20),
    StokKriter5 nvarchar(20),
    StokKriter6 nvarchar(20),
    StokKriter7 nvarchar(20),
    StokKriter8 nvarchar(20),
    StokKriter9 nvarchar(20),
    StokKriter10 nvarchar(20),
    KarsiDepoID bigint,
    ReceteID bigint,
    StokHareketID bigint not null default 0,
    StokHareketIadeID bigint not null default 0,
    KullaniciID bigint,
    KayitZamani datetime,
    primary key (IslemID, KalemNo)
);

create table HavuzCari (
    IslemID bigint not null,
    KalemNo int not null,
    OdemeTipi int,
    OdemeBilgi nvarchar(100),
    Tutar float,
    Aciklama nvarchar(255),
    Kod1 nvarchar(20),
    Kod2 nvarchar(20),
    Kod3 nvarchar(20),
    Kod4 nvarchar(20),
    KarsiCariID bigint,
    MasrafMerkeziID bigint,
    MasrafID bigint,
    MasrafGun int,
    CariHareketID bigint not null default 0,
    KullaniciID bigint,
    KayitZamani datetime,
    primary key (IslemID, KalemNo)
);

create table HavuzSatisUretimPlan (
    SatisDepoID bigint not null,
    UretimDepoID bigint not null,
    ReceteID bigint not null,
    UretimNo int,
    VardiyaNo int,
    primary key (SatisDepoID, UretimDepoID, ReceteID)
);

-- Posted totals and posted records, written by the rest of the ERP.
create table StokDurum (
    StokID bigint not null,
    DepoID bigint not null,
    BayatStok bit not null,
    Tarih datetime,
    ToplamGiris float,
    ToplamCikis float
);

create table CariDurum (
    CariID bigint not null,
    ParaBirimi nvarchar(10) not null,
    Tarih datetime,
    ToplamBorc float,
    ToplamAlacak float,
    ToplamRiskBorc float,
    ToplamRiskAlacak float
);

create table IrsaliyeFatura (IslemID bigint, CariID bigint, POSID bigint);
create table CariEvrak (IslemID bigint, CariID bigint);
create table CariHareket (IslemID bigint, CariID bigint, KarsiCariID bigint, POSID bigint, KIOSKID bigint, MasrafMerkeziID bigint, MasrafID bigint);
create table StokHareket (IslemID bigint, StokID bigint, DepoID bigint, KarsiDepoID bigint, POSID bigint, KIOSKID bigint, MasrafMerkeziID bigint, MasrafID bigint);
create table EvrakKalem (IslemID bigint, CariID bigint, StokID bigint, DepoID bigint);
go

create view StokSonDurumView as
select StokDurum.StokID, StokKarti.Kod as StokKod, StokKarti.Tip as StokTip, StokKarti.Isim as StokIsim,
       StokKarti.Birim as StokBirim, StokDurum.BayatStok, StokDurum.DepoID, StokDepo.Kod as DepoKod,
       StokDepo.Tip as DepoTip, StokDepo.Isim as DepoIsim, StokDurum.Tarih, StokDurum.ToplamGiris, StokDurum.ToplamCikis
from StokDurum
join StokKarti on StokKarti.ID = StokDurum.StokID
join StokDepo on StokDepo.ID = StokDurum.DepoID;
go

create view CariSonDurumView as
select CariDurum.CariID, CariKart.Kod as CariKod, CariKart.Tip as CariTip, CariKart.KisaUnvan as CariKisaUnvan,
       CariDurum.Tarih, CariDurum.ParaBirimi, CariDurum.ToplamBorc, CariDurum.ToplamAlacak,
       CariDurum.ToplamRiskBorc, CariDurum.ToplamRiskAlacak
from CariDurum
join CariKart on CariKart.ID = CariDurum.CariID;
go

create view HavuzStokView as
select HavuzStok.StokHareketID, HavuzStok.StokHareketIadeID, HavuzStok.StokID, HavuzStok.KarsiDepoID,
       HavuzStok.Bayat, HavuzStok.Miktar2, HavuzStok.Iade2,
       HavuzIslem.DepoID, HavuzIslem.Tarih, HavuzIslem.Gurup, HavuzIslem.Kod, HavuzIslem.GC
from HavuzStok
join HavuzIslem on HavuzIslem.ID = HavuzStok.IslemID;
go

create view HavuzCariView as
select HavuzCari.CariHareketID, HavuzCari.KarsiCariID, HavuzCari.Tutar,
       HavuzIslem.CariID, HavuzIslem.Tarih, HavuzIslem.BA, 'TL' as ParaBirimi
from HavuzCari
join HavuzIslem on HavuzIslem.ID = HavuzCari.IslemID;
go
