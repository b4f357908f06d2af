-- The rows that one kiosk sale needs. Central database first: user "kasiyer", password "1234",
-- stored encrypted as MerkezKullanici reads it.
insert into TMK00000 (TMK07692, TMK01560) values ('kasiyer', 'UGnuCPLIUeBbskahaF79qw==');
-- firma
insert into Parametre (Modul, Kod, SayisalDeger) values ('Stok', 'Birim.AD', 0);
insert into CariKart (Kod, Tip, KisaUnvan, CariAktif) values ('KASA', 70, 'Tezgah kasası', 1);
insert into StokDepo (Kod, Tip, Isim, CariID, Aktif, Rapor) values ('TEZGAH', 20, 'Tezgah', 1, 1, 1);
insert into StokKarti (Kod, Tip, Isim, Birim, KDVYuzde, KDVDahil) values ('EKMEK', 30, 'Ekmek', 'AD', 1, 1);
insert into StokKarti (Kod, Tip, Isim, Birim, KDVYuzde, KDVDahil) values ('SIMIT', 30, 'Simit', 'AD', 1, 1);
insert into StokDurum (StokID, DepoID, BayatStok, Tarih, ToplamGiris, ToplamCikis) values (1, 1, 0, '2026-01-01', 100, 0);
insert into KIOSKTanim (Kod, Isim, Data) values ('K1', 'Kiosk 1', '<KIOSK>
<TezgahDepo><DepoID>1</DepoID><KullaniciID>1</KullaniciID><IslemKod>4010</IslemKod><HedefTip/><HedefID>0</HedefID></TezgahDepo>
<TezgahDepo><DepoID>1</DepoID><KullaniciID>1</KullaniciID><IslemKod>0</IslemKod><HedefTip>Kasa</HedefTip><HedefID>1</HedefID></TezgahDepo>
</KIOSK>');
