/*
 * Computes the discount, net base, VAT and gross total for one stock line from values read out of
 * a DataRow. The constructor copies the inputs into fields, and IskontoHesapla settles the
 * discount amount and percent. TutarHesapla then derives the base, VAT and total from that
 * discount, ending with VergiDuzelt so that base plus VAT equals the rounded total.
 */
using System;
using System.Data;

namespace fenbeRel
{
    ///<summary>StokKalem tablosu ile uyumlu sınıf</summary>
    public class StokKalemHesap
    {
        /// <summary>
        /// Digit counts passed to Araclar.SayiYuvarla: 2 for the final total and VAT, and 5 for the
        /// unit price and intermediate values.
        /// </summary>
        private const int m_intOndalikTutar = 2;
        private const int m_intOndalikFiyat = 5;

        private Double m_dblMiktar1 = 0.0;
        private Double m_dblMiktar2 = 0.0;
        private Double m_dblIade1 = 0.0;
        private Double m_dblIade2 = 0.0;
        private Double m_dblFiyat = 0.0;
        private Double m_dblKDVYuzde = 0.0;
        private Double m_dblIskontoTutar = 0.0;
        private Double m_dblIskontoYuzde = 0.0;
        private Double m_dblMatrahTutar = 0.0;
        private Double m_dblKDVTutar = 0.0;
        private Double m_dblTutar = 0.0;

        private Boolean m_blnHesapBirim2 = false;
        private Boolean m_blnKDVDahil = false;

        public StokKalemHesap(DataRow dr)
        {
            // A null row leaves every field at zero or false.
            if (dr == null) { return; }

            m_dblMiktar1 = GetirDbl(dr, "Miktar1");
            m_dblMiktar2 = GetirDbl(dr, "Miktar2");
            m_dblIade1 = GetirDbl(dr, "Iade1");
            m_dblIade2 = GetirDbl(dr, "Iade2");
            m_dblFiyat = GetirDbl(dr, "Fiyat");
            m_dblKDVYuzde = GetirDbl(dr, "KDVYuzde");
            m_dblIskontoTutar = GetirDbl(dr, "IskontoTutar");
            m_dblIskontoYuzde = GetirDbl(dr, "IskontoYuzde");
            m_blnHesapBirim2 = GetirBln(dr, "HesapBirim2");
            m_blnKDVDahil = GetirBln(dr, "KDVDahil");
        }

        private Double GetirDbl(DataRow dr, String kolon, Double varsayilan = 0.0)
        {
            if (dr == null) { return varsayilan; };
            if (dr[kolon] == null) { return varsayilan; }
            if (dr[kolon] == DBNull.Value) { return varsayilan; }
            try
            {
                // Unboxing needs a stored Double, so a column of another numeric type lands in the
                // catch and yields the default, as does a null or DBNull value.
                return (Double)dr[kolon];
            }
            catch { return varsayilan; }
        }
        private Boolean GetirBln(DataRow dr, String kolon, Boolean varsayilan = false)
        {
            if (dr == null) { return varsayilan; };
            if (dr[kolon] == null) { return varsayilan; }
            if (dr[kolon] == DBNull.Value) { return varsayilan; }
            try
            {
                return (Boolean)dr[kolon];
            }
            catch { return varsayilan; }
        }

        public void IskontoHesapla()
        {
            Double dblDayanak = 0.0;
            // The base is the price times the quantity of the chosen unit, taken net of VAT when
            // the price includes it. For example, price 10, Miktar1 3 and KDV 20 give 30 / 1.2 =
            // 25.
            if (m_blnHesapBirim2) { dblDayanak = (Double)(m_dblFiyat * m_dblMiktar2); } else { dblDayanak = (Double)(m_dblFiyat * m_dblMiktar1); }
            Boolean blnYoksa = (m_dblIskontoYuzde > 0.0); // Oran üzerinden hesaplanır mı
            if (m_blnKDVDahil) { dblDayanak = dblDayanak / (1.0 + m_dblKDVYuzde / 100.0); }
            // A positive percent wins and sets the amount, so 10% of 25 gives 2.5. Otherwise the
            // stored amount sets the percent, and this step is skipped when the base is zero so
            // there is no division by it.
            if (blnYoksa) { m_dblIskontoTutar = dblDayanak * m_dblIskontoYuzde / 100.0; }
            else { if (dblDayanak != 0.0) { m_dblIskontoYuzde = (Double)(m_dblIskontoTutar / dblDayanak * 100.0); } }
            m_dblIskontoTutar = Araclar.SayiYuvarla(m_dblIskontoTutar, 2);
        }

        public Double TutarHesapla()
        {
            Double dblMiktar = (Double)(m_blnHesapBirim2 ? m_dblMiktar2 : m_dblMiktar1);
            Double dblFiyat = (Double)(m_dblFiyat);
            // Kdv dahil ise hesaplama öncesi düzelt
            if (m_blnKDVDahil) { dblFiyat = (Double)(m_dblFiyat / (1.0 + m_dblKDVYuzde / 100.0)); }
            dblFiyat = Araclar.SayiYuvarla(dblFiyat, m_intOndalikFiyat);
            // Tutar hesapla
            m_dblMatrahTutar = (Double)(dblMiktar * dblFiyat - m_dblIskontoTutar);
            m_dblMatrahTutar = Araclar.SayiYuvarla(m_dblMatrahTutar, m_intOndalikFiyat);
            // KDV hesapla
            m_dblKDVTutar = (Double)(m_dblMatrahTutar * m_dblKDVYuzde / 100.0);
            m_dblKDVTutar = Araclar.SayiYuvarla(m_dblKDVTutar, m_intOndalikFiyat);
            // TOplam hesapla
            m_dblTutar = (Double)(m_dblMatrahTutar + m_dblKDVTutar);
            m_dblTutar = Araclar.SayiYuvarla(m_dblTutar, m_intOndalikTutar);
            // ondalıklardan dolayı kayıp vergiyi matraha ekle
            VergiDuzelt();
            return m_dblTutar;
        }

        public void VergiDuzelt()
        {
            m_dblKDVTutar = Araclar.SayiYuvarla(m_dblKDVTutar, m_intOndalikTutar);
            m_dblMatrahTutar = m_dblTutar - m_dblKDVTutar;
        }
    }
}
