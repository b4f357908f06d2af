/*
 * Records a vehicle's delivery run for one dealer as pooled documents and their lines. The
 * constructor turns the vehicle, driver, route and dealer codes into records and binds them only
 * when every check passes; otherwise every operation returns false. Each operation opens a
 * connection, checks permission, and finds or creates the document identified by source, date, run
 * number, vehicle, route, dealer and POS id. It then writes inside a block opened by BlokBaslat
 * and closed by BlokBitir with the outcome. Items and cash share the POSID=0 document, and each
 * POS gets its own; BayiIrsaliye needs that POSID=0 document already created by BayiSevk or
 * BayiNakitTahsilat.
 */
using System;

namespace fenbeRel
{
    /// <summary>
    /// An instance is bound at construction to one vehicle, driver, route, dealer, date and run
    /// number; no method changes them, so another dealer or run needs a new instance.
    /// </summary>
    public class Sevkiyat
    {
        /// <summary>
        /// Written into Gurup and Kod of every document and part of each lookup key;
        /// SonDurum.StokSonDurum matches the same literal values to treat delivery lines
        /// separately, so both places must change together.
        /// </summary>
        private const string m_strGurup = "Arac";
        private const string m_strKod = "Sevkiyat";
        //
        private Servis m_objServis;
        //
        private int m_intSevkNo;
        /// <summary>
        /// Date part only; every key formats it as yyyy-MM-dd, so callers passing different times
        /// on the same day address the same documents.
        /// </summary>
        private DateTime m_dtmTarih;
        //
        private StokDepo m_objArac;
        /// <summary>
        /// Must be of type Surucu; becomes the counter account of cash collection lines.
        /// </summary>
        private CariKart m_objSurucu;
        /// <summary>
        /// Validated only in the constructor, where it must be of type Bayi and appear on the
        /// route's dealer list; its ID is part of every document key.
        /// </summary>
        private CariKart m_objBayi;
        private AracGuzergah m_objGuzergah;
        /// <summary>
        /// Accounts of the route in route order, loaded by GuzergahCariListe and used to confirm
        /// the dealer belongs to the route.
        /// </summary>
        private CariKartList m_lstGuzergahBayi;
        //
        private bool Kontrol()
        {
            // Precondition for every public method: each bound record is present with a positive
            // ID and the right type, and the run number lies from 0 to the service's
            // SevkSayiSevkiyat inclusive; with SevkSayiSevkiyat 3, runs 0 to 3 pass and 4 fails.
            if (m_objServis == null || m_objArac == null || m_objSurucu == null || m_objGuzergah == null || m_lstGuzergahBayi == null)
                return false;
            //
            if (m_objArac.ID <= 0 || m_objSurucu.ID <= 0 || m_objGuzergah.ID <= 0 || m_lstGuzergahBayi.Count <= 0)
                return false;
            //
            if (m_objArac.Tip != StokDepo.DepoTipi.Arac || m_objSurucu.Tip != CariTipi.Surucu)
                return false;
            //
            if (m_intSevkNo < 0 || m_intSevkNo > m_objServis.SevkSayiSevkiyat)
                return false;
            //
            return true;
        }

        private CariKartList GuzergahCariListe(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn, long GuzergahID, string Kosul)
        {
            // Selects the accounts listed in the route detail; an extra condition, when given, is
            // joined with and inside its own parentheses, so for route 7 with no condition the
            // filter is ID in (select CariID from AracGuzergahDetay where GuzergahID=7).
            string strKosul = "ID in (select CariID from AracGuzergahDetay where GuzergahID=" + GuzergahID.ToString() + ")";
            if (Kosul != "")
                strKosul += " and (" + Kosul + ")";
            //
            string strSiralama = "(select SiraNo from AracGuzergahDetay where CariID=CariKart.ID and GuzergahID=" + GuzergahID.ToString() + ")";
            //
            CariKartList cls = new CariKartList();
            // The ordering expression is a correlated subquery, so the list comes back in each
            // account's SiraNo on this route.
            cls.Load(scn, trn, strKosul, strSiralama);
            //
            return cls;
        }
        //
        public Sevkiyat(Servis servis, string arackod, DateTime tarih, int sevkno, string surucukod, string guzergahkod, string bayikod)
        {
            // The service field stays null until the end, so any early return leaves an unbound
            // instance whose public methods return false at once without setting m_objSonuc.
            DateTime dtmZaman = DateTime.Now;
            m_dtmTarih = dtmZaman.Date;
            //
            m_objServis = null;
            //
            m_objArac = null;
            m_objBayi = null;
            m_objGuzergah = null;
            m_lstGuzergahBayi = null;
            //
            m_dtmTarih = tarih.Date;
            m_intSevkNo = sevkno;
            //
            if (servis == null || arackod == "" || surucukod == "" || guzergahkod == "" || bayikod == "")
                return;
            //
            System.Data.SqlClient.SqlConnection scn = servis.Baglan(false);
            // A failed connection leaves the instance unbound, like any failed check below.
            if (scn == null)
                return;
            //
            StokDepo objArac = new StokDepo(scn, servis.m_objTrn, arackod);
            CariKart objSurucu = new CariKart(scn, servis.m_objTrn, surucukod);
            AracGuzergah objGuzergah = new AracGuzergah(scn, servis.m_objTrn, guzergahkod);
            CariKart objBayi = new CariKart(scn, servis.m_objTrn, bayikod);
            CariKartList lstGuzergahBayi = null;
            // The dealer list is loaded only for a found route; if it stays null, the route ID
            // check below returns first, so IndexOf is not reached on null.
            if (objGuzergah.ID > 0)
                lstGuzergahBayi = GuzergahCariListe(scn, servis.m_objTrn, objGuzergah.ID, "");
            //
            servis.BaglantiKapat(scn);
            //
            if (objArac.ID <= 0 || objSurucu.ID <= 0 || objGuzergah.ID <= 0 || objBayi.ID <= 0)
                return;
            //
            if (objArac.Tip != StokDepo.DepoTipi.Arac || objSurucu.Tip != CariTipi.Surucu)
                return;
            //
            if (objBayi.Tip != CariTipi.Bayi || lstGuzergahBayi.IndexOf(objBayi.Kod) < 0)
                return;
            //
            m_objServis = servis;
            m_objArac = objArac;
            m_objSurucu = objSurucu;
            m_objGuzergah = objGuzergah;
            m_objBayi = objBayi;
            m_lstGuzergahBayi = lstGuzergahBayi;
        }

        /// <summary>
        /// Records the delivered items as stock lines under one pooled document. The document is
        /// keyed by source, date, run number, vehicle, route and dealer, with POSID=0 so card
        /// payment documents are never taken. It returns false and sets
        /// m_objSonuc on an empty or missing item table. Items already on the document are skipped,
        /// so a repeated call adds only new stock codes.
        /// </summary>
        public bool BayiSevk(StokKalemTablo kalemler)
        {
            // With no bound service there is no m_objSonuc to set, so this returns false silently;
            // the parameter checks below do report through m_objSonuc.
            if (m_objServis == null)
                return false;
            //
            if (!Kontrol() || kalemler == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }                
            //
            System.Data.DataTable tbl = kalemler.Tablo();
            // A null table or one with no rows is a parameter error, and no document is created.
            if (tbl == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }                
            //
            if (tbl.Rows.Count <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            //
            DateTime dtmDB = DateTime.Now;
            //
            System.Data.SqlClient.SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
                return false;
            //
            if (!m_objServis.Yetki(scn, "EntSevkiyat", YetkiIslem.YeniKayit))
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }
            //
            string strKosul = "Gurup='" + Sevkiyat.m_strGurup + "' and Kod='" + Sevkiyat.m_strKod + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            strKosul += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "' and KayitNo=" + m_intSevkNo.ToString();
            strKosul += " and POSID=0 and DepoID=" + m_objArac.ID.ToString() + " and GuzergahID=" + m_objGuzergah.ID.ToString() + " and CariID=" + m_objBayi.ID.ToString();
            HavuzIslem objBelge = new HavuzIslem();
            // A successful load that matches no row leaves ID at zero or below, which the branch
            // below treats as a new document.
            if (!objBelge.Load(scn, m_objServis.m_objTrn, strKosul).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            //
            if (objBelge.ID > 0)
            {
                // Updating an existing document needs change permission; creating one needs create
                // permission.
                if (!m_objServis.Yetki(scn, "EntSevkiyat", YetkiIslem.Degistirme))
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            else
            {
                if (!m_objServis.Yetki(scn, "EntSevkiyat", YetkiIslem.YeniKayit))
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            //
            objBelge.Kaynak = m_objServis.m_strKaynak;
            objBelge.DepoID = m_objArac.ID;
            objBelge.GuzergahID = m_objGuzergah.ID;
            objBelge.CariID = m_objBayi.ID;
            objBelge.Tarih = m_dtmTarih.Date;
            objBelge.KayitZamani = dtmDB;
            objBelge.Gurup = Sevkiyat.m_strGurup;
            objBelge.Kod = Sevkiyat.m_strKod;
            objBelge.KayitNo = m_intSevkNo;
            // The same GC and BA values that SonDurum uses to decide direction: an outflow from
            // the vehicle's depot and a debit to the dealer.
            objBelge.GC = "Cikis";
            objBelge.BA = "Borc";
            //
            objBelge.KIOSKID = 0;
            objBelge.MakbuzTarih = m_dtmTarih.Date;
            objBelge.EvrakTarih = m_dtmTarih.Date;
            //
            ResultInfo objRslt = new ResultInfo(true, "", null);
            //
            System.Data.SqlClient.SqlTransaction trn = m_objServis.BlokBaslat(scn);
            //
            objRslt = objBelge.Save(scn, trn);
            // A Save that reports success but leaves no ID counts as failure, since every line
            // needs the document ID as IslemID.
            if (objRslt.Success && objBelge.ID <= 0)
                objRslt.Success = false;
            if (objRslt.Success == false)
            {
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            }
            else
            {
                // Every row is written on the same transaction, and a failure on any row breaks
                // the loop and hands false to BlokBitir for the whole call.
                foreach (System.Data.DataRow rw in tbl.Rows)
                {
                    HavuzStokList lstHavuzStok = new HavuzStokList();
                    // Reloaded for each row inside the transaction so lines saved for earlier rows
                    // are seen: with two existing lines, the first new row gets KalemNo 3 and the
                    // next 4, and a stock code repeated in the table is skipped the second time.
                    objRslt = lstHavuzStok.Load(scn, trn, "IslemID=" + objBelge.ID.ToString(), "KalemNo");
                    if (objRslt.Success == false)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                        break;
                    }

                    StokKarti objStok = new StokKarti();
                    // Quotes in the code are doubled for the SQL literal; an unknown stock code
                    // fails the whole call instead of skipping the row.
                    objRslt = objStok.Load(scn, trn, "Kod='" + rw["StokKod"].ToString().Replace("'", "''") + "'");
                    if (objStok.ID <= 0)
                        objRslt.Success = false;
                    if (objRslt.Success == false)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                        break;
                    }
                    //
                    bool blnVar = false;
                    // Matching is by stock ID only, so an item already on the document keeps its
                    // earlier quantities and prices.
                    foreach (HavuzStok objX in lstHavuzStok)
                    {
                        if (objX.StokID == objStok.ID)
                        {
                            blnVar = true;
                            break;
                        }
                    }
                    //
                    if (!blnVar)
                    {
                        HavuzStok objHavuzStok = new HavuzStok(objBelge.ID, lstHavuzStok.Count + 1);
                        //
                        objHavuzStok.StokID = objStok.ID;
                        objHavuzStok.Bayat = false;
                        objHavuzStok.StokKod = objStok.Kod;
                        objHavuzStok.StokIsim = objStok.Isim;
                        // Birim2, code and name come from the stock card; quantities, returns, VAT
                        // and prices come from the row.
                        objHavuzStok.Birim1 = rw["Birim1"].ToString();
                        objHavuzStok.Birim2 = objStok.Birim;
                        // These are unboxing casts, so the columns must hold double and bool
                        // values; DBNull or another numeric type throws InvalidCastException here.
                        objHavuzStok.Miktar1 = (double)rw["Miktar1"];
                        objHavuzStok.Miktar2 = (double)rw["Miktar2"];
                        objHavuzStok.Iade1 = (double)rw["Iade1"];
                        objHavuzStok.Iade2 = (double)rw["Iade2"];
                        objHavuzStok.KDVDahil = (bool)rw["KDVDahil"];
                        objHavuzStok.KDVYuzde = (double)rw["KDVYuzde"];
                        objHavuzStok.Fiyat = (double)rw["Fiyat"];
                        objHavuzStok.Tutar = (double)rw["Tutar"];
                        objHavuzStok.KayitZamani = dtmDB;
                        //
                        foreach (HavuzStok objX in lstHavuzStok)
                        {
                            if (objX.StokID == objHavuzStok.StokID)
                            {
                                if (objX.Birim1 != objHavuzStok.Birim1 || objX.Birim2 != objHavuzStok.Birim2 || objX.Fiyat != objHavuzStok.Fiyat)
                                {
                                    objRslt.Success = false;
                                    break;
                                }
                            }
                        }
                        if (objRslt.Success == false)
                        {
                            m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                            break;
                        }
                        //
                        objRslt = objHavuzStok.Save(scn, trn);
                        if (objRslt.Success == false)
                        {
                            m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                            break;
                        }
                    }
                }
            }
            //
            m_objServis.BlokBitir(scn, trn, objRslt.Success);
            //
            if (objRslt.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            //
            return objRslt.Success;
        }

        /// <summary>
        /// Records a cash collection on the POSID=0 delivery document, creating it if needed. A
        /// positive amount adds one account line whose counter account is the driver. A zero amount
        /// saves the document without a line, and a negative amount is a parameter error.
        /// </summary>
        public bool BayiNakitTahsilat(double tahsilat, string makbuzsno)
        {
            if (m_objServis == null)
                return false;
            //
            if (!Kontrol() || tahsilat < 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            //
            DateTime dtmDB = DateTime.Now;
            //
            System.Data.SqlClient.SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
                return false;
            //
            string strKosul = "Gurup='" + Sevkiyat.m_strGurup + "' and Kod='" + Sevkiyat.m_strKod + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            strKosul += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "' and KayitNo=" + m_intSevkNo.ToString();
            strKosul += " and POSID=0 and DepoID=" + m_objArac.ID.ToString() + " and GuzergahID=" + m_objGuzergah.ID.ToString() + " and CariID=" + m_objBayi.ID.ToString();
            HavuzIslem objBelge = new HavuzIslem();
            if (!objBelge.Load(scn, m_objServis.m_objTrn, strKosul).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            //
            if (objBelge.ID > 0)
            {
                if (!m_objServis.Yetki(scn, "EntSevkiyat", YetkiIslem.Degistirme))
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            else
            {
                if (!m_objServis.Yetki(scn, "EntSevkiyat", YetkiIslem.YeniKayit))
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            //
            objBelge.Kaynak = m_objServis.m_strKaynak;
            objBelge.DepoID = m_objArac.ID;
            objBelge.GuzergahID = m_objGuzergah.ID;
            objBelge.CariID = m_objBayi.ID;
            objBelge.Tarih = m_dtmTarih.Date;
            objBelge.KayitZamani = dtmDB;
            objBelge.Gurup = Sevkiyat.m_strGurup;
            objBelge.Kod = Sevkiyat.m_strKod;
            objBelge.KayitNo = m_intSevkNo;
            objBelge.GC = "Cikis";
            objBelge.BA = "Borc";
            //
            objBelge.KIOSKID = 0;
            objBelge.MakbuzTarih = m_dtmTarih.Date;
            objBelge.EvrakTarih = m_dtmTarih.Date;
            //
            objBelge.MakbuzSNo = "";
            // The receipt number is kept only for a positive amount; a call with zero clears any
            // number already stored on the document.
            if (tahsilat > 0)
                objBelge.MakbuzSNo = makbuzsno;
            //
            ResultInfo objRslt = new ResultInfo(true, "", null);
            //
            System.Data.SqlClient.SqlTransaction trn = m_objServis.BlokBaslat(scn);
            //
            objRslt = objBelge.Save(scn, trn);
            if (objRslt.Success && objBelge.ID <= 0)
                objRslt.Success = false;
            if (objRslt.Success == false)
            {
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            }
            else
            {
                HavuzCariList lstHavuzCari = new HavuzCariList();
                objRslt = lstHavuzCari.Load(scn, trn, "IslemID=" + objBelge.ID.ToString(), "KalemNo");
                if (objRslt.Success == false)
                {
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                }
                else if (objRslt.Success && tahsilat > 0 && lstHavuzCari.Count == 0)
                {
                    // Added only when the amount is positive and the document has no account lines
                    // yet, so KalemNo is always 1; a later call with a different amount adds
                    // nothing and still returns true, leaving the first amount in place.
                    HavuzCari objHavuzCari = new HavuzCari(objBelge.ID, lstHavuzCari.Count + 1);
                    // Payment type 110 with the driver as counter account; BayiPOSTahsilat uses
                    // 120 with the POS's bank.
                    objHavuzCari.OdemeTipi = 110;
                    objHavuzCari.KarsiCariID = m_objSurucu.ID;
                    objHavuzCari.Tutar = tahsilat;
                    //
                    objRslt = objHavuzCari.Save(scn, trn);
                    if (objRslt.Success == false)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                    }
                }
            }
            //
            m_objServis.BlokBitir(scn, trn, objRslt.Success);
            //
            if (objRslt.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            //
            return objRslt.Success;
        }

        /// <summary>
        /// Records a card collection on a document of its own, keyed like the delivery document but
        /// with POSID set to this POS, so each POS gets one document per dealer, date and run.
        /// </summary>
        public bool BayiPOSTahsilat(long posid, double tahsilat)
        {
            if (m_objServis == null)
                return false;
            //
            if (!Kontrol() || posid <= 0 || tahsilat < 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            //
            DateTime dtmDB = DateTime.Now;
            //
            System.Data.SqlClient.SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
                return false;
            //
            POSTanim objPOS = new POSTanim();
            // A failed load, an unknown POS or a POS without a bank returns false without setting
            // m_objSonuc.
            if (!objPOS.Load(scn, m_objServis.m_objTrn, "ID=" + posid.ToString()).Success)
            {
                m_objServis.BaglantiKapat(scn);
                return false;
            }
            //
            if (objPOS.ID <= 0 || objPOS.BankaID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                return false;
            }
            //
            string strKosul = "Gurup='" + Sevkiyat.m_strGurup + "' and Kod='" + Sevkiyat.m_strKod + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            strKosul += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "' and KayitNo=" + m_intSevkNo.ToString();
            // POSID comes from the loaded POS record and is written onto the document below, so a
            // new document matches this filter on the next call.
            strKosul += " and POSID= " + objPOS.ID.ToString() + " and DepoID=" + m_objArac.ID.ToString() + " and GuzergahID=" + m_objGuzergah.ID.ToString() + " and CariID=" + m_objBayi.ID.ToString();
            HavuzIslem objBelge = new HavuzIslem();
            if (!objBelge.Load(scn, m_objServis.m_objTrn, strKosul).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            //
            if (objBelge.ID > 0)
            {
                if (!m_objServis.Yetki(scn, "EntSevkiyat", YetkiIslem.Degistirme))
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            else
            {
                if (!m_objServis.Yetki(scn, "EntSevkiyat", YetkiIslem.YeniKayit))
                {
                    m_objServis.BaglantiKapat(scn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            //
            objBelge.Kaynak = m_objServis.m_strKaynak;
            objBelge.DepoID = m_objArac.ID;
            objBelge.GuzergahID = m_objGuzergah.ID;
            objBelge.CariID = m_objBayi.ID;
            objBelge.Tarih = m_dtmTarih.Date;
            objBelge.KayitZamani = dtmDB;
            objBelge.Gurup = Sevkiyat.m_strGurup;
            objBelge.Kod = Sevkiyat.m_strKod;
            objBelge.KayitNo = m_intSevkNo;
            objBelge.GC = "Cikis";
            objBelge.BA = "Borc";
            //
            objBelge.KIOSKID = 0;
            objBelge.POSID = posid;
            objBelge.MakbuzTarih = m_dtmTarih.Date;
            objBelge.EvrakTarih = m_dtmTarih.Date;
            //
            ResultInfo objRslt = new ResultInfo(true, "", null);
            //
            System.Data.SqlClient.SqlTransaction trn = m_objServis.BlokBaslat(scn);
            //
            objRslt = objBelge.Save(scn, trn);
            if (objRslt.Success && objBelge.ID <= 0)
                objRslt.Success = false;
            if (objRslt.Success == false)
            {
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            }
            else
            {
                HavuzCariList lstHavuzCari = new HavuzCariList();
                objRslt = lstHavuzCari.Load(scn, trn, "IslemID=" + objBelge.ID.ToString(), "KalemNo");
                if (objRslt.Success == false)
                {
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                }
                else if (objRslt.Success && tahsilat > 0 && lstHavuzCari.Count == 0)
                {
                    // Same once-only rule as for cash: a line is added only for a positive amount
                    // on a document with no account lines yet.
                    HavuzCari objHavuzCari = new HavuzCari(objBelge.ID, lstHavuzCari.Count + 1);
                    objHavuzCari.OdemeTipi = 120;
                    // The counter account is the POS's bank rather than the driver.
                    objHavuzCari.KarsiCariID = objPOS.BankaID;
                    objHavuzCari.Tutar = tahsilat;
                    //
                    objRslt = objHavuzCari.Save(scn, trn);
                    if (objRslt.Success == false)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonCari();
                    }
                }
            }
            //
            m_objServis.BlokBitir(scn, trn, objRslt.Success);
            //
            if (objRslt.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            //
            return objRslt.Success;
        }

        /// <summary>
        /// Sets or clears waybill data on the existing POSID=0 delivery document. Only change
        /// permission is checked, because nothing is created here. A missing document is an
        /// integration error.
        /// </summary>
        public bool BayiIrsaliye(string serino, DateTime sevk_zamani, string ettn = "")
        {
            if (m_objServis == null)
                return false;
            //
            if (!Kontrol())
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            //
            DateTime dtmZaman = DateTime.Now;
            //
            System.Data.SqlClient.SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
                return false;
            //
            if (!m_objServis.Yetki(scn, "EntSevkiyat", YetkiIslem.Degistirme))
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }
            //
            string strKosul = "Gurup='" + Sevkiyat.m_strGurup + "' and Kod='" + Sevkiyat.m_strKod + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            strKosul += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "' and KayitNo=" + m_intSevkNo.ToString();
            strKosul += " and POSID=0 and DepoID=" + m_objArac.ID.ToString() + " and GuzergahID=" + m_objGuzergah.ID.ToString() + " and CariID=" + m_objBayi.ID.ToString();
            HavuzIslem objBelge = new HavuzIslem();
            if (!objBelge.Load(scn, m_objServis.m_objTrn, strKosul).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            //
            if (objBelge.ID <= 0)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            //
            objBelge.EvrakTarih = m_dtmTarih.Date;
            // These fields are reset first, so an empty serial number clears type and number and
            // sets the actual shipment date back to the delivery date.
            objBelge.EvrakFiiliSevk = m_dtmTarih.Date;
            objBelge.EvrakTip = "";
            objBelge.EvrakSNo = "";
            //
            if (serino != "")
            {
                // With a serial number, the type becomes Irsaliye and the given shipment time is
                // stored as passed, time included, unlike the date-only fields.
                objBelge.EvrakSNo = serino;
                objBelge.EvrakTip = "Irsaliye";
                objBelge.EvrakFiiliSevk = sevk_zamani;
                objBelge.ETTN = ettn;
            }
            //
            ResultInfo objRslt = new ResultInfo(true, "", null);
            //
            System.Data.SqlClient.SqlTransaction trn = m_objServis.BlokBaslat(scn);
            //
            objRslt = objBelge.Save(scn, trn);
            if (objRslt.Success && objBelge.ID <= 0)
                objRslt.Success = false;
            if (objRslt.Success == false)
            {
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            }
            //
            m_objServis.BlokBitir(scn, trn, objRslt.Success);
            //
            if (objRslt.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            //
            return objRslt.Success;
        }

        /// <summary>
        /// Deletes the delivery document keyed as in BayiSevk. A missing document counts as
        /// success, so repeated calls are harmless; each one after it deletes one card payment
        /// document of the delivery.
        /// </summary>
        public bool BayiSevkSil()
        {
            // Needs a bound instance and delete permission; each call removes at most one
            // document.
            if (m_objServis == null)
                return false;
            //
            if (!Kontrol())
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            //
            DateTime dtmZaman = DateTime.Now;
            //
            System.Data.SqlClient.SqlConnection scn = m_objServis.Baglan(false);
            if (scn == null)
                return false;
            //
            if (!m_objServis.Yetki(scn, "EntSevkiyat", YetkiIslem.Silme))
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataYetki();
                return false;
            }
            //
            string strKosul = "Gurup='" + Sevkiyat.m_strGurup + "' and Kod='" + Sevkiyat.m_strKod + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            strKosul += " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "' and KayitNo=" + m_intSevkNo.ToString();
            // POSID is left out of the key here so the delivery document and the card payment
            // documents of this delivery all qualify.
            strKosul += " and DepoID=" + m_objArac.ID.ToString() + " and GuzergahID=" + m_objGuzergah.ID.ToString() + " and CariID=" + m_objBayi.ID.ToString();
            // The delivery document (POSID=0) is taken first; once it is gone, each further call
            // takes one card payment document of the delivery.
            strKosul += " and POSID=(select min(POSID) from HavuzIslem where " + strKosul + ")";
            // With documents at POSID 0, 5 and 9, successive calls delete 0, then 5, then 9, and a
            // fourth finds none and returns true.
            HavuzIslem objBelge = new HavuzIslem();
            if (!objBelge.Load(scn, m_objServis.m_objTrn, strKosul).Success)
            {
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            //
            if (objBelge.ID <= 0)
            {
                // Nothing left to delete counts as success, with m_objSonuc set to Tamam.
                m_objServis.BaglantiKapat(scn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }
            //
            ResultInfo objRslt = new ResultInfo(true, "", null);
            //
            System.Data.SqlClient.SqlTransaction trn = m_objServis.BlokBaslat(scn);
            //
            objRslt.Success = m_objServis.HavuzIslemSil(scn, trn, objBelge);
            // Removal of the document is done by the service's HavuzIslemSil inside the block, and
            // its boolean result becomes the outcome.
            if (objRslt.Success == false)
            {
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            }
            //
            m_objServis.BlokBitir(scn, trn, objRslt.Success);
            //
            if (objRslt.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            //
            return objRslt.Success;
        }
    }
}
