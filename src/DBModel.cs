/*
 * Declares three internal enums with explicit numeric codes; the member names of YetkiIslem double
 * as property names that YetkiKontrol.Yetki looks up by reflection on KullaniciYetki.
 */
using System.Data.SqlClient;

namespace fenbeRel
{ 
    internal enum CariTipi 
    {
        Tedarikci = 10,
        Bayi = 20,
        UretimMerkezi = 30,
        DagitimMerkezi = 33,
        Tezgah = 40,
        Surucu = 50,
        Kasa = 70,
        Banka = 80,
        Personel = 90,
        Cari = 100
    }
    internal enum StokTipi 
    {
        Hammadde = 10,
        AraUrun = 20, 
        Urun = 30,
        Stok = 40,
        Paket = 50,
        Ambalaj = 60,
        Demirbas = 70,
        Genel = 90,
    }
    /// <summary>
    /// Renaming a member breaks the reflection lookup in Yetki, which then denies access.
    /// </summary>
    internal enum YetkiIslem
    {
        Okuma = 00,
        YeniKayit = 01,
        Degistirme = 02,
        Silme = 03
    }
}
