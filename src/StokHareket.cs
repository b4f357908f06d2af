using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// The enum values are grouped by hundreds: 1xx stock adjustments, 2xx production, 3xx vehicle
    /// dispatch, 4xx dispatch, 5xx entry and exit, 6xx trade and transfer, 7xx packaging, 900
    /// other.
    /// </summary>
    class StokHareket
    {
        /// <summary>
        /// Stok İşlem Tipleri
        /// </summary>
        internal enum StokIslemTipi
        {
            /// <summary>
            /// Devir
            /// </summary>
            Devir = 110,
            /// <summary>
            /// Sayım Farkı
            /// </summary>
            SayimFarki = 120,
            /// <summary>
            /// Kullanım
            /// </summary>
            Kullanim = 130,

            /// <summary>
            /// Üretim
            /// </summary>
            Uretim = 210,
            /// <summary>
            /// Üretim Fire
            /// </summary>
            UretimFire = 220,

            /// <summary>
            /// Araç Sevkiyat
            /// </summary>
            AracSevk = 310,
            /// <summary>
            /// Araç Sevkiyat İade
            /// </summary>
            AracSevkIade = 320,
            /// <summary>
            /// Araç Sevkiyat Bayat
            /// </summary>
            AracSevkBayat = 330,
            /// <summary>
            /// Araç Sevkiyat İade Bayat
            /// </summary>
            AracSevkIadeBayat = 340,

            /// <summary>
            /// Sevkiyat
            /// </summary>
            Sevkiyat = 410,
            /// <summary>
            /// Sevkiyat İade
            /// </summary>
            SevkiyatIade = 420,
            /// <summary>
            /// Sevkiyat Bayat
            /// </summary>
            SevkiyatBayat = 430,

            /// <summary>
            /// Giriş
            /// </summary>
            GHK = 500,
            /// <summary>
            /// Çıkış
            /// </summary>
            KDK = 510,

            /// <summary>
            /// Alış
            /// </summary>
            Alis = 610,
            /// <summary>
            /// Satış
            /// </summary>
            Satis = 620,
            /// <summary>
            /// Alış İade
            /// </summary>
            AlisIade = 630,
            /// <summary>
            /// Satış İade
            /// </summary>
            SatisIade = 640,
            /// <summary>
            /// Ödünç Alma
            /// </summary>
            OduncAlma = 650,
            /// <summary>
            /// Ödünç Verme
            /// </summary>
            OduncVerme = 660,
            /// <summary>
            /// Hibe
            /// </summary>
            Hibe = 670,
            /// <summary>
            /// Fire
            /// </summary>
            Fire = 680,

            /// <summary>
            /// Transfer
            /// </summary>
            Transfer = 690,

            /// <summary>
            /// Paketleme
            /// </summary>
            Paketleme = 700,

            /// <summary>
            /// Diğer
            /// </summary>
            Diger = 900
        }
    }
}
