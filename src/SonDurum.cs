/*
 * Reports the current standing of an account in one currency and of a stock item in one depot. It
 * adds summary view totals to pool rows that carry no movement ID yet. Both static methods open a
 * connection through the service, resolve codes to records, sum into a result object, close the
 * connection and return it. Blank codes, a failed connection, a failed load or an exception while
 * reading pool rows give null. The result date is the latest date seen, and when none was seen the
 * year 1900 default is replaced by today.
 */
using System;

namespace fenbeRel
{
    public class SonDurum
    {
        /// <summary>
        /// Totals for one account; Bakiye and RiskBakiye are computed on each read, so debt 150 and
        /// credit 40 give a balance of 110.
        /// </summary>
        public class CariSonDurumData
        {
            public DateTime Tarih { get; set; }
            //
            public double KrediLimit { get; set; }
            public double ToplamBorc { get; set; }
            public double ToplamAlacak { get; set; }
            public double RiskLimit { get; set; }
            public double ToplamRiskBorc { get; set; }
            public double ToplamRiskAlacak { get; set; }
            //
            public double Bakiye
            {
                get
                {
                    return ToplamBorc - ToplamAlacak;
                }
            }
            public double RiskBakiye
            {
                get
                {
                    return ToplamRiskBorc - ToplamRiskAlacak;
                }
            }
            //
            public CariSonDurumData()
            {
                // Totals start at zero and Tarih at year 1900, the marker the static methods
                // replace with today when no record supplied a date.
                KrediLimit = 0;
                RiskLimit = 0;
                ToplamBorc = 0;
                ToplamAlacak = 0;
                ToplamRiskBorc = 0;
                ToplamRiskAlacak = 0;
                //
                Tarih = new DateTime(1900, 1, 1, 0, 0, 0);
            }
        }

        /// <summary>
        /// Quantity of one stock item in one depot; Mevcut is incoming minus outgoing, so 20 in and
        /// 12 out give 8.
        /// </summary>
        public class StokSonDurumData
        {
            public DateTime Tarih { get; set; }
            //
            public double ToplamGiris { get; set; }
            public double ToplamCikis { get; set; }
            //
            public double Mevcut
            {
                get
                {
                    return ToplamGiris - ToplamCikis;
                }
            }
            //
            public StokSonDurumData()
            {
                // Same zero totals and year 1900 marker as the account data.
                ToplamGiris = 0;
                ToplamCikis = 0;
                //
                Tarih = new DateTime(1900, 1, 1, 0, 0, 0);
            }
        }
        
        /// <summary>
        /// Adds the account's summary view row for the currency to its unlinked pool rows, then
        /// copies limits from the account card for TL.
        /// </summary>
        public static CariSonDurumData CariSonDurum(Servis servis, string carikod, string parabirim = "TL", bool havuz = true)
        {
            // Both inputs are trimmed, and a blank code or currency after trimming gives null
            // before any connection is opened.
            string strCariKod = carikod.Trim();
            string strParaBirimi = parabirim.Trim();
            //
            if (servis == null || strCariKod == "" || strParaBirimi == "")
                return null;
            //
            CariSonDurumData objRslt = new CariSonDurumData();
            System.Data.SqlClient.SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return null;
            //
            CariKart objCari = new CariKart(scn, servis.m_objTrn, strCariKod);
            // An unknown account skips all loading, so the call returns zero totals dated today
            // rather than null.
            if (objCari.ID > 0)
            {
                CariSonDurumView objCariSonDurum = new CariSonDurumView();
                // Quotes in the currency are doubled for the SQL literal; a failed load closes the
                // connection and returns null.
                if (!objCariSonDurum.Load(scn, servis.m_objTrn, "CariID=" + objCari.ID.ToString() + " and ParaBirimi='" + strParaBirimi.Replace("'", "''") + "'").Success)
                {
                    servis.BaglantiKapat(scn);
                    return null;
                }
                //
                if (objCariSonDurum.CariID == objCari.ID && objCariSonDurum.ParaBirimi == strParaBirimi)
                {
                    // The view row is used only when it matches both account and currency, so a
                    // load that found nothing leaves the totals at zero.
                    objRslt.Tarih = objCariSonDurum.Tarih.Date;
                    objRslt.ToplamBorc = objCariSonDurum.ToplamBorc;
                    objRslt.ToplamAlacak = objCariSonDurum.ToplamAlacak;
                    objRslt.ToplamRiskBorc = objCariSonDurum.ToplamRiskBorc;
                    objRslt.ToplamRiskAlacak = objCariSonDurum.ToplamRiskAlacak;
                }
                //
                if (havuz)
                {
                    // Only pool rows without a CariHareketID are added; the currency is passed as
                    // a parameter, and the account may be either the main or the counter party.
                    string strSQL = "select * from HavuzCariView where CariHareketID=0 and ParaBirimi=@ParaBirimi";
                    strSQL += " and (CariID=" + objCari.ID.ToString() + " or KarsiCariID=" + objCari.ID.ToString() + ")";
                    //
                    System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strSQL, scn, servis.m_objTrn);
                    cmd.Parameters.AddWithValue("@ParaBirimi", strParaBirimi);
                    try
                    {
                        System.Data.SqlClient.SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            // A row with no date keeps the running date, so it cannot move it.
                            DateTime Tarih = objRslt.Tarih;
                            if (!Convert.IsDBNull(dr["Tarih"]))
                                Tarih = (DateTime)dr["Tarih"];
                            //
                            long intCariID = 0;
                            // The casts expect bigint IDs, a string side and a float amount; any
                            // exception while reading, a failed cast included, is caught below and
                            // makes the whole result null.
                            if (!Convert.IsDBNull(dr["CariID"]))
                                intCariID = (long)dr["CariID"];
                            //
                            long intKarsiCariID = 0;
                            if (!Convert.IsDBNull(dr["KarsiCariID"]))
                                intKarsiCariID = (long)dr["KarsiCariID"];
                            //
                            string strBA = "";
                            if (!Convert.IsDBNull(dr["BA"]))
                                strBA = (string)dr["BA"];
                            //
                            double intTutar = 0;
                            // As main party a row counts on its own side; as counter party the
                            // sides swap, so a row with KarsiCariID equal to this account, BA
                            // Alacak and Tutar 50 adds 50 to ToplamBorc.
                            if (!Convert.IsDBNull(dr["Tutar"]))
                                intTutar = (double)dr["Tutar"];
                            //
                            if (Tarih.Date > objRslt.Tarih.Date)
                                objRslt.Tarih = Tarih.Date;
                            //
                            if (objCari.ID == intCariID && strBA == "Borc")
                                objRslt.ToplamBorc += intTutar;
                            //
                            if (objCari.ID == intCariID && strBA == "Alacak")
                                objRslt.ToplamAlacak += intTutar;
                            //
                            if (objCari.ID == intKarsiCariID && strBA == "Alacak")
                                objRslt.ToplamBorc += intTutar;
                            //
                            if (objCari.ID == intKarsiCariID && strBA == "Borc")
                                objRslt.ToplamAlacak += intTutar;
                        }
                        dr.Close();
                    }
                    catch 
                    {
                        objRslt = null;
                    }
                    cmd.Dispose();
                }
            }
            //
            servis.BaglantiKapat(scn);
            //
            if (objRslt != null)
            {
                // Year 1900 means neither the view nor a pool row supplied a date, so today is
                // reported.
                if (objRslt.Tarih.Year == 1900)
                    objRslt.Tarih = System.DateTime.Now.Date;
                //
                if (strParaBirimi == "TL")
                {
                    // Limits are copied only for TL; other currencies report limits of 0.
                    objRslt.KrediLimit = objCari.KrediLimiti;
                    objRslt.RiskLimit = objCari.RiskLimiti;
                }
            }
            //
            return objRslt;
        }

        public static StokSonDurumData StokSonDurum(Servis servis, string depokod, string stokkod, bool bayat = false, bool havuz = true)
        {
            // Codes are trimmed; a blank code, an unknown depot or an unknown stock item gives
            // null.
            string strStokKod = stokkod.Trim();
            string strDepoKod = depokod.Trim();
            //
            if (servis == null || strStokKod == "" || strDepoKod == "")
                return null;
            //
            StokSonDurumData objRslt = new StokSonDurumData();
            System.Data.SqlClient.SqlConnection scn = servis.Baglan(false);
            if (scn == null)
                return null;
            //
            StokDepo objDepo = new StokDepo(scn, servis.m_objTrn, strDepoKod);
            if (objDepo.ID <= 0)
            {
                servis.BaglantiKapat(scn);
                return null;
            }
            //
            StokKarti objStok = new StokKarti(scn, servis.m_objTrn, strStokKod);
            if (objStok.ID <= 0)
            {
                servis.BaglantiKapat(scn);
                return null;
            }
            //
            string strSQL = "StokID=" + objStok.ID.ToString() + " and StokBirim='" + objStok.Birim + "'";
            strSQL += (bayat ? " and BayatStok=1" : " and BayatStok=0");
            if (objDepo != null)
                strSQL += " and DepoID=" + objDepo.ID.ToString();
            //
            StokSonDurumViewList lstStokSonDurum = new StokSonDurumViewList();
            if (!lstStokSonDurum.Load(scn, servis.m_objTrn, strSQL, "").Success)
            {
                servis.BaglantiKapat(scn);
                return null;
            }
            //
            foreach (StokSonDurumView objStokSonDurum in lstStokSonDurum)
            {
                // Every matching summary row is summed, and the latest of their dates is kept.
                if (objStokSonDurum.Tarih.Date > objRslt.Tarih.Date)
                    objRslt.Tarih = objStokSonDurum.Tarih.Date;
                objRslt.ToplamGiris += objStokSonDurum.ToplamGiris;
                objRslt.ToplamCikis += objStokSonDurum.ToplamCikis;
            }
            //
            if (havuz)
            {
                // Pool rows count only with no stock movement ID and no return movement ID, for
                // this item, with the depot on either side; unit and stale flag are not filtered
                // here, and the loop handles staleness.
                string strSQLH = "select * from HavuzStokView where StokHareketID=0 and StokHareketIadeID=0 and StokID=" + objStok.ID.ToString();
                strSQLH += " and (DepoID=" + objDepo.ID.ToString() + " or KarsiDepoID=" + objDepo.ID.ToString() + ")";
                //
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strSQLH, scn, servis.m_objTrn);
                try
                {
                    System.Data.SqlClient.SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        DateTime Tarih = objRslt.Tarih;
                        if (!Convert.IsDBNull(dr["Tarih"]))
                            Tarih = (DateTime)dr["Tarih"];
                        //
                        string strGurup = "";
                        if (!Convert.IsDBNull(dr["Gurup"]))
                            strGurup = (string)dr["Gurup"];
                        //
                        string strKod = "";
                        if (!Convert.IsDBNull(dr["Kod"]))
                            strKod = (string)dr["Kod"];
                        //
                        bool bayatStok = false;
                        if (!Convert.IsDBNull(dr["Bayat"]))
                            bayatStok = (bool)dr["Bayat"];
                        //
                        long intDepoID = 0;
                        if (!Convert.IsDBNull(dr["DepoID"]))
                            intDepoID = (long)dr["DepoID"];
                        //
                        long intKarsiDepoID = 0;
                        if (!Convert.IsDBNull(dr["KarsiDepoID"]))
                            intKarsiDepoID = (long)dr["KarsiDepoID"];
                        //
                        string strGC = "";
                        if (!Convert.IsDBNull(dr["GC"]))
                            strGC = (string)dr["GC"];
                        //
                        double dblMiktar2 = 0;
                        // Other rows add their net quantity Miktar2 minus Iade2. With this depot
                        // as the counter depot the direction swaps, so a transfer of 10 with 2
                        // returned, written as Cikis with this depot as KarsiDepoID, adds 8
                        // incoming.
                        if (!Convert.IsDBNull(dr["Miktar2"]))
                            dblMiktar2 = (double)dr["Miktar2"];
                        //
                        double dblIade2 = 0;
                        if (!Convert.IsDBNull(dr["Iade2"]))
                            dblIade2 = (double)dr["Iade2"];
                        //
                        if (strGurup == "Arac" && strKod == "Sevkiyat")
                        {
                            // Delivery rows, matched on the literals Sevkiyat writes, skip the
                            // depot-side and stale tests: the normal query counts Miktar2 as
                            // outgoing and the stale query counts Iade2 as incoming, so a line
                            // with Miktar2 12 and Iade2 3 gives outgoing 12 or incoming 3.
                            if (bayat)
                                objRslt.ToplamGiris += dblIade2;
                            else
                                objRslt.ToplamCikis += dblMiktar2;
                            if (Tarih.Date > objRslt.Tarih.Date)
                                objRslt.Tarih = Tarih.Date;
                            continue;
                        }
                        else
                        {
                            // Rows other than deliveries count only when their Bayat flag equals
                            // the requested one.
                            if (bayatStok != bayat)
                                continue;
                        }
                        //
                        if (Tarih.Date > objRslt.Tarih.Date)
                            objRslt.Tarih = Tarih.Date;
                        //
                        if (objDepo.ID == intDepoID && strGC == "Giris")
                            objRslt.ToplamGiris += (dblMiktar2 - dblIade2);
                        //
                        if (objDepo.ID == intDepoID && strGC == "Cikis")
                            objRslt.ToplamCikis += (dblMiktar2 - dblIade2);
                        //
                        if (objDepo.ID == intKarsiDepoID && strGC == "Cikis")
                            objRslt.ToplamGiris += (dblMiktar2 - dblIade2);
                        //
                        if (objDepo.ID == intKarsiDepoID && strGC == "Giris")
                            objRslt.ToplamCikis += (dblMiktar2 - dblIade2);
                    }
                    dr.Close();
                }
                catch 
                {
                    // Any exception while reading makes the whole result null; the connection is
                    // still closed below.
                    objRslt = null;
                }
                cmd.Dispose();
            }
            //
            servis.BaglantiKapat(scn);
            //
            if (objRslt != null)
            {
                // Year 1900 means no summary or pool row supplied a date, so today is reported.
                if (objRslt.Tarih.Year == 1900)
                    objRslt.Tarih = System.DateTime.Now.Date;
            }
            //
            return objRslt;
        }
    }
}
