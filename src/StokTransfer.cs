/*
 * Records and deletes stock movements between two depots. Each movement is stored as one header
 * row (HavuzIslem) plus item rows (HavuzStok), for dispatch waybills, plain transfers and
 * shipments that involve a vehicle depot. The constructor resolves both depot codes once and keeps
 * the service, date and process time. setKIOSK may then bind a kiosk; this picks the kiosk's own
 * depot among the two and replaces the user permission check with kiosk approvals. Each public
 * method validates through Kontrol, checks permission, opens a connection from Servis and writes
 * inside one BlokBaslat/BlokBitir block, reporting its outcome both as the return value and in the
 * service's m_objSonuc. Delete methods rebuild a filter from the stored values to find the header
 * written by the matching save, so they need an instance built with the same arguments.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// An instance is tied to one ordered pair of depots and one date and process time, and all of
    /// its operations act on that pair.
    /// </summary>
    public class StokTransfer
    {
        /// <summary>
        /// Stays null unless the constructor resolves both depots. While it is null, every public
        /// method returns false without setting m_objSonuc, because there is no service to report
        /// to.
        /// </summary>
        private Servis m_objServis;

        /// <summary>
        /// Set only through setKIOSK. When present, kiosk approvals take the place of Servis.Yetki
        /// checks, and headers carry Gurup "KIOSK" and the kiosk's ID instead of KIOSKID 0.
        /// </summary>
        private KIOSK m_objKIOSK;

        /// <summary>
        /// Business date written to headers as Tarih. Delete filters compare it formatted as
        /// yyyy-MM-dd.
        /// </summary>
        private DateTime m_dtmTarih;

        /// <summary>
        /// Written to headers as KayitZamani. Delete filters other than AracSevkSil compare it to
        /// the second, so a delete finds a header only when built with the same value down to the
        /// second.
        /// </summary>
        private DateTime m_dtmIslemZamani;

        /// <summary>
        /// Name returned by KIOSK.DepoTip for the kiosk depot's type. It stays empty when no kiosk
        /// is set or none of the kiosk's depots matches either side.
        /// </summary>
        private string m_strKIOSKTablo;

        /// <summary>
        /// Refers to the same object as m_objCikisDepo or m_objGirisDepo, whichever matched a kiosk
        /// depot. Methods compare its ID with the two sides to decide which way the movement is
        /// booked.
        /// </summary>
        private StokDepo m_objKIOSKDepo;

        private StokDepo m_objCikisDepo;

        private StokDepo m_objGirisDepo;

        /// <summary>
        /// Returns true only when the service and both depots are loaded, Servis.Kontrol passes,
        /// both depot IDs are positive and they differ. With a kiosk set, a kiosk depot with a
        /// positive ID and a non-empty table name are also required, so a kiosk whose depots match
        /// neither side makes every operation fail with HataParametre.
        /// </summary>
        internal Boolean Kontrol()
        {
            if (m_objServis == null || m_objCikisDepo == null || m_objGirisDepo == null)
                return false;
            if (!m_objServis.Kontrol() || m_objCikisDepo.ID <= 0 || m_objGirisDepo.ID <= 0 || m_objCikisDepo.ID == m_objGirisDepo.ID)
                return false;
            if (m_objKIOSK != null)
            {
                if (m_strKIOSKTablo == "" || m_objKIOSKDepo == null)
                    return false;
                if (m_objKIOSKDepo.ID <= 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the kiosk's m_objGenelDepo, m_objUretimDepo, m_objDagitimDepo and m_objTezgahDepo
        /// in that order and stops at the first one whose ID equals the exit or entry depot.
        /// Example: if m_objGenelDepo matches neither side and m_objUretimDepo has the entry
        /// depot's ID, the entry depot becomes the kiosk depot and its Tip gives the table name.
        /// </summary>
        private void KIOSKDepo()
        {
            // Both values are reset first, so a null kiosk or a kiosk with no match leaves them
            // empty rather than holding a previous result.
            m_strKIOSKTablo = "";
            m_objKIOSKDepo = null;
            // Depots are null when the constructor failed; the kiosk then stays assigned, but
            // Kontrol rejects the object.
            if (m_objKIOSK == null || m_objCikisDepo == null || m_objGirisDepo == null)
                return;
            if (m_objKIOSK.m_objGenelDepo != null)
            {
                if (m_objKIOSK.m_objGenelDepo.ID == m_objCikisDepo.ID)
                    m_objKIOSKDepo = m_objCikisDepo;
                if (m_objKIOSK.m_objGenelDepo.ID == m_objGirisDepo.ID)
                    m_objKIOSKDepo = m_objGirisDepo;
                if (m_objKIOSKDepo != null)
                {
                    m_strKIOSKTablo = KIOSK.DepoTip(m_objKIOSKDepo.Tip);
                    return;
                }
            }
            if (m_objKIOSK.m_objUretimDepo != null)
            {
                if (m_objKIOSK.m_objUretimDepo.ID == m_objCikisDepo.ID)
                    m_objKIOSKDepo = m_objCikisDepo;
                if (m_objKIOSK.m_objUretimDepo.ID == m_objGirisDepo.ID)
                    m_objKIOSKDepo = m_objGirisDepo;
                if (m_objKIOSKDepo != null)
                {
                    m_strKIOSKTablo = KIOSK.DepoTip(m_objKIOSKDepo.Tip);
                    return;
                }
            }
            if (m_objKIOSK.m_objDagitimDepo != null)
            {
                if (m_objKIOSK.m_objDagitimDepo.ID == m_objCikisDepo.ID)
                    m_objKIOSKDepo = m_objCikisDepo;
                if (m_objKIOSK.m_objDagitimDepo.ID == m_objGirisDepo.ID)
                    m_objKIOSKDepo = m_objGirisDepo;
                if (m_objKIOSKDepo != null)
                {
                    m_strKIOSKTablo = KIOSK.DepoTip(m_objKIOSKDepo.Tip);
                    return;
                }
            }
            if (m_objKIOSK.m_objTezgahDepo != null)
            {
                if (m_objKIOSK.m_objTezgahDepo.ID == m_objCikisDepo.ID)
                    m_objKIOSKDepo = m_objCikisDepo;
                if (m_objKIOSK.m_objTezgahDepo.ID == m_objGirisDepo.ID)
                    m_objKIOSKDepo = m_objGirisDepo;
                if (m_objKIOSKDepo != null)
                {
                    m_strKIOSKTablo = KIOSK.DepoTip(m_objKIOSKDepo.Tip);
                    return;
                }
            }
        }

        /// <summary>
        /// Call after construction, because the kiosk depot is derived from the depots already
        /// loaded. Calling it again recomputes the match.
        /// </summary>
        internal void setKIOSK(KIOSK kiosk)
        {
            m_objKIOSK = kiosk;
            KIOSKDepo();
        }

        /// <summary>
        /// tarih and islemzamani are stored as given, replacing the Now defaults. Both depot codes
        /// are loaded through a short-lived connection, and the service and depots are kept only if
        /// both load with positive IDs; otherwise the object stays unusable.
        /// </summary>
        public StokTransfer(Servis servis,DateTime tarih,DateTime islemzamani,String cikisdepokod,String girisdepokod)
        {
            m_dtmTarih = DateTime.Now.Date;
            m_dtmIslemZamani = DateTime.Now;
            m_strKIOSKTablo = "";
            m_objServis = null;
            m_objKIOSK = null;
            m_dtmTarih = tarih;
            m_dtmIslemZamani = islemzamani;
            m_strKIOSKTablo = "";
            m_objKIOSKDepo = null;
            m_objCikisDepo = null;
            m_objGirisDepo = null;
            // A null service or an empty code leaves m_objServis null, which every public method
            // treats as silent failure.
            if (servis == null || cikisdepokod == "" || girisdepokod == "")
                return;
            SqlConnection cnn = servis.Baglan(false);
            if (cnn == null)
                return;
            StokDepo objCikisDepo = new StokDepo(cnn, servis.m_objTrn, cikisdepokod);
            StokDepo objGirisDepo = new StokDepo(cnn, servis.m_objTrn, girisdepokod);
            // The connection is closed before the ID checks, so neither the success path nor the
            // failure path leaves it open.
            servis.BaglantiKapat(cnn);
            if (objCikisDepo.ID <= 0 || objGirisDepo.ID <= 0)
                return;
            m_objServis = servis;
            m_objCikisDepo = objCikisDepo;
            m_objGirisDepo = objGirisDepo;
        }

        /// <summary>
        /// Writes one HavuzStok line per row of kalemtablo under the saved header, each pointing to
        /// karsidepoid as the other depot. The stock card is found by the row's StokKod, with
        /// single quotes doubled for the SQL literal. An unknown code or a failed save stops the
        /// loop and that result is returned, leaving the outcome of the block to the caller. An
        /// empty table returns the initial success.
        /// </summary>
        private ResultInfo HavuzStokKayit(SqlConnection scn, SqlTransaction trn, HavuzIslem havuz, Int64 karsidepoid, DataTable kalemtablo)
        {
            ResultInfo result = new ResultInfo(true, "", null);
            foreach (DataRow row in kalemtablo.Rows)
            {
                StokKarti objKarti = new StokKarti();
                result = objKarti.Load(scn, trn, "Kod='" + row["StokKod"].ToString().Replace("'", "''") + "'");
                // A load that succeeds but finds no card still counts as a failure.
                if (objKarti.ID <= 0)
                    result.Success = false;
                if (!result.Success)
                    break;
                // StokKalemTablo.HavuzData builds the line from the header, the row and the card;
                // only KarsiDepoID is set here.
                HavuzStok objStok = StokKalemTablo.HavuzData(havuz, row, objKarti);
                objStok.KarsiDepoID = karsidepoid;
                result = objStok.Save(scn, trn);
                if (!result.Success)
                    break;
            }
            return result;
        }

        // Public functions

        public Boolean SevkIrsaliyesi(String serino,StokKalemTablo kalemler)
        {
            // Without a service there is no m_objSonuc to write to, so the method fails without a
            // result object.
            if (m_objServis == null)
                return false;
            if (!Kontrol() || kalemler == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // An empty serial skips normalisation and is stored empty. A non-empty serial that
            // IrsFatSeriNo turns into "" is a parameter error.
            String strSeriNo = serino;
            if (strSeriNo != "")
            {
                strSeriNo = VeriAraclari.IrsFatSeriNo(strSeriNo);
                if (strSeriNo == "")
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
            }
            // A 12-character serial whose last nine characters are zeros is cut to its first
            // three; for example, "ABC000000000" becomes "ABC".
            if (strSeriNo.EndsWith("000000000") && strSeriNo.Length == 12)
                strSeriNo = strSeriNo.Substring(0, 3);
            // A null or empty item table is rejected before any connection is opened.
            DataTable kalemTablo = kalemler.Tablo();
            if (kalemTablo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (kalemTablo.Rows.Count <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // The defaults describe an outgoing movement booked on the exit depot.
            String stokgiriscikis = "Cikis";
            String borcalacak = "Borc";
            StokDepo objCikisDepo = m_objCikisDepo;
            StokDepo objGirisDepo = m_objGirisDepo;
            // With a kiosk, the header depot is always the kiosk's own depot. If that is the entry
            // depot, exit and entry swap and the movement is booked as Giris/Alacak instead.
            if (m_objKIOSK != null)
            {
                if (m_objKIOSKDepo.ID == m_objGirisDepo.ID)
                {
                    objCikisDepo = m_objGirisDepo;
                    objGirisDepo = m_objCikisDepo;
                    stokgiriscikis = "Giris";
                    borcalacak = "Alacak";
                }
                // Approval 1230 is checked against the kiosk depot before connecting, and a
                // refusal is reported as HataYetki.
                if (!m_objKIOSK.KIOSKData_Onay(m_strKIOSKTablo, m_objKIOSKDepo.ID, 1230))
                {
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            SqlConnection cnn = m_objServis.Baglan(false);
            if (cnn == null)
                return false;
            // Only the path without a kiosk checks the user permission EntIrsaliye690 for a new
            // record. The connection is closed on refusal.
            if (m_objKIOSK == null)
            {
                if (!m_objServis.Yetki(cnn, "EntIrsaliye690", YetkiIslem.YeniKayit))
                {
                    m_objServis.BaglantiKapat(cnn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            // The header uses Kod IrsaliyeSevk, document type Irsaliye690 and the normalised
            // serial; SevkIrsaliyesiSil searches on these same values.
            HavuzIslem objHavuz = new HavuzIslem();
            objHavuz.Kaynak = m_objServis.m_strKaynak;
            objHavuz.Tarih = m_dtmTarih.Date;
            objHavuz.KayitZamani = m_dtmIslemZamani;
            objHavuz.Gurup = "StokTransfer";
            objHavuz.Kod = "IrsaliyeSevk";
            objHavuz.DepoID = objCikisDepo.ID;
            objHavuz.EvrakTip = "Irsaliye690";
            objHavuz.EvrakTarih = m_dtmTarih.Date;
            objHavuz.EvrakSNo = strSeriNo;
            objHavuz.GC = stokgiriscikis;
            objHavuz.BA = borcalacak;
            if (m_objKIOSK != null)
            {
                objHavuz.Gurup = "KIOSK";
                objHavuz.KIOSKID = m_objKIOSK.ID;
            }
            ResultInfo result = new ResultInfo(true, "", null);
            // Header and lines are saved in one block. A header that saves but has no positive ID
            // is treated as a failure, so no lines are written without a parent.
            SqlTransaction trn = m_objServis.BlokBaslat(cnn);
            result = objHavuz.Save(cnn, trn);
            if (result.Success)
            {
                if (objHavuz.ID <= 0)
                    result.Success = false;
            }
            if (!result.Success)
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            else
            {
                // After any swap, the lines point to the depot on the other side through
                // KarsiDepoID.
                result = HavuzStokKayit(cnn, trn, objHavuz, objGirisDepo.ID, kalemTablo);
                if (!result.Success)
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
            }
            // BlokBitir receives the final flag. Any error result set above is kept, and Tamam is
            // set only on success.
            m_objServis.BlokBitir(cnn, trn, result.Success);
            if (result.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            return result.Success;
        }

        public Boolean SevkIrsaliyesiSil(String serino)
        {
            if (m_objServis == null)
                return false;
            if (!Kontrol())
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // HavuzEvrakSNo returns "!" for an unusable serial. Its result holds only letters,
            // digits, spaces, '_' and '-', so it is quoted into the filter as it is.
            String strSeriNo = VeriAraclari.HavuzEvrakSNo(serino, true);
            if (strSeriNo == "!")
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // Only the exit side is needed, because the filter matches the header's DepoID, which
            // the save set to the kiosk depot whenever a kiosk is bound.
            StokDepo objCikisDepo = m_objCikisDepo;
            if (m_objKIOSK != null)
            {
                if (m_objKIOSKDepo.ID == m_objGirisDepo.ID)
                {
                    objCikisDepo = m_objGirisDepo;
                }
                if (!m_objKIOSK.KIOSKData_Onay(m_strKIOSKTablo, m_objKIOSKDepo.ID, 1230))
                {
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            SqlConnection cnn = m_objServis.Baglan(false);
            if (cnn == null)
                return false;
            // Without a kiosk, the user must hold EntIrsaliye690 with delete permission.
            if (m_objKIOSK == null)
            {
                if (!m_objServis.Yetki(cnn, "EntIrsaliye690", YetkiIslem.Silme))
                {
                    m_objServis.BaglantiKapat(cnn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            String strGurup = "StokTransfer";
            if (m_objKIOSK != null)
                strGurup = "KIOSK";
            // The filter repeats each value SevkIrsaliyesi wrote. This includes KIOSKID 0 for
            // headers without a kiosk, and KayitZamani formatted by SQL style 20 (yyyy-mm-dd
            // hh:mi:ss) so it matches to the second.
            String whr = "Gurup='" + strGurup + "' and Kod='IrsaliyeSevk' and Kaynak='" + m_objServis.m_strKaynak + "'";
            whr = whr + " and DepoID=" + objCikisDepo.ID.ToString() + " and EvrakTip='Irsaliye690' and EvrakSNo='" + strSeriNo + "'";
            if (m_objKIOSK == null)
                whr = whr + " and KIOSKID=0";
            else
                whr = whr + " and KIOSKID=" + m_objKIOSK.ID.ToString();
            whr = whr + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + m_dtmIslemZamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            HavuzIslem objHavuz = new HavuzIslem();
            // Load runs with the service's m_objTrn before any block is started, and a failed
            // query is reported as HataEntegrasyon.
            if (!objHavuz.Load(cnn, m_objServis.m_objTrn, whr).Success)
            {
                m_objServis.BaglantiKapat(cnn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            // When no header matches, the result is success, so deleting the same waybill twice
            // returns true both times.
            if (objHavuz.ID <= 0)
            {
                m_objServis.BaglantiKapat(cnn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }
            ResultInfo result = new ResultInfo(true, "", null);
            SqlTransaction trn = m_objServis.BlokBaslat(cnn);
            // HavuzIslemSil removes the found header inside a block, and its Boolean becomes the
            // result.
            result.Success = m_objServis.HavuzIslemSil(cnn, trn, objHavuz);
            if (!result.Success)
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            m_objServis.BlokBitir(cnn, trn, result.Success);
            if (result.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            return result.Success;
        }

        public Boolean Transfer(Int64 partino,StokKalemTablo kalemler)
        {
            if (m_objServis == null)
                return false;
            // partino 0 is accepted and only negatives are rejected. The value becomes the
            // header's KayitNo.
            if (!Kontrol() || partino < 0 || kalemler == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            DataTable kalemTablo = kalemler.Tablo();
            if (kalemTablo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (kalemTablo.Rows.Count <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // The direction is chosen the same way as in SevkIrsaliyesi: a kiosk at the entry
            // depot swaps the sides and books Giris/Alacak.
            String stokgiriscikis = "Cikis";
            String borcalacak = "Borc";
            StokDepo objCikisDepo = m_objCikisDepo;
            StokDepo objGirisDepo = m_objGirisDepo;
            if (m_objKIOSK != null)
            {
                if (m_objKIOSKDepo.ID == m_objGirisDepo.ID)
                {
                    objCikisDepo = m_objGirisDepo;
                    objGirisDepo = m_objCikisDepo;
                    stokgiriscikis = "Giris";
                    borcalacak = "Alacak";
                }
                // Both depots' types must map to a kiosk table name. An empty name for either side
                // is a parameter error.
                String strCikisKIOSKTablo = KIOSK.DepoTip(objCikisDepo.Tip);
                String strGirisKIOSKTablo = KIOSK.DepoTip(objGirisDepo.Tip);
                if (strCikisKIOSKTablo == "" || strGirisKIOSKTablo == "")
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
                // Only one clause can apply, because the kiosk depot is either the entry or the
                // exit. Entry needs approval 1110 and exit needs 1210, both checked with exit and
                // entry as they are after the swap. If neither is granted, the result is
                // HataYetki.
                if (!(m_objKIOSKDepo.ID == m_objGirisDepo.ID && m_objKIOSK.KIOSKData_Onay(strCikisKIOSKTablo, objCikisDepo.ID, 1110, strGirisKIOSKTablo, objGirisDepo.ID)) &&
                    !(m_objKIOSKDepo.ID == m_objCikisDepo.ID && m_objKIOSK.KIOSKData_Onay(strCikisKIOSKTablo, objCikisDepo.ID, 1210, strGirisKIOSKTablo, objGirisDepo.ID)))
                {
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            SqlConnection cnn = m_objServis.Baglan(false);
            if (cnn == null)
                return false;
            if (m_objKIOSK == null)
            {
                // Without a kiosk, the user must hold EntStokTransfer for a new record.
                if (!m_objServis.Yetki(cnn, "EntStokTransfer", YetkiIslem.YeniKayit))
                {
                    m_objServis.BaglantiKapat(cnn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            HavuzIslem objHavuz = new HavuzIslem();
            objHavuz.Kaynak = m_objServis.m_strKaynak;
            // Unlike SevkIrsaliyesi, this header records the service user's ID and carries no
            // document type or serial.
            objHavuz.KullaniciID = m_objServis.m_objKullanici.ID;
            objHavuz.Tarih = m_dtmTarih.Date;
            objHavuz.KayitZamani = m_dtmIslemZamani;
            objHavuz.Gurup = "StokTransfer";
            objHavuz.Kod = "Transfer";
            objHavuz.KayitNo = partino;
            objHavuz.DepoID = objCikisDepo.ID;
            objHavuz.GC = stokgiriscikis;
            objHavuz.BA = borcalacak;
            if (m_objKIOSK != null)
            {
                objHavuz.Gurup = "KIOSK";
                objHavuz.KIOSKID = m_objKIOSK.ID;
            }
            ResultInfo result = new ResultInfo(true, "", null);
            SqlTransaction trn = m_objServis.BlokBaslat(cnn);
            result = objHavuz.Save(cnn, trn);
            if (result.Success)
            {
                if (objHavuz.ID <= 0)
                    result.Success = false;
            }
            if (!result.Success)
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            else
            {
                // Lines are written by the shared helper with the other depot as KarsiDepoID.
                result = HavuzStokKayit(cnn, trn, objHavuz, objGirisDepo.ID, kalemTablo);
                if (!result.Success)
                    m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
            }
            m_objServis.BlokBitir(cnn, trn, result.Success);
            if (result.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            return result.Success;
        }

        public Boolean TransferSil(Int64 partino)
        {
            if (m_objServis == null)
                return false;
            if (!Kontrol())
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // Transfers where either depot has type Arac are rejected here, before any approval is
            // checked.
            if (partino < 0 || m_objCikisDepo.Tip == StokDepo.DepoTipi.Arac || m_objGirisDepo.Tip == StokDepo.DepoTipi.Arac)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            StokDepo objCikisDepo = m_objCikisDepo;
            StokDepo objGirisDepo = m_objGirisDepo;
            // The swap and the 1110/1210 approvals are the same as in Transfer, so a kiosk that
            // could save a transfer can find and delete it.
            if (m_objKIOSK != null)
            {
                if (m_objKIOSKDepo.ID == m_objGirisDepo.ID)
                {
                    objCikisDepo = m_objGirisDepo;
                    objGirisDepo = m_objCikisDepo;
                }
                String strCikisKIOSKTablo = KIOSK.DepoTip(objCikisDepo.Tip);
                String strGirisKIOSKTablo = KIOSK.DepoTip(objGirisDepo.Tip);
                if (strCikisKIOSKTablo == "" || strGirisKIOSKTablo == "")
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
                if (!(m_objKIOSKDepo.ID == m_objGirisDepo.ID && m_objKIOSK.KIOSKData_Onay(
                    strCikisKIOSKTablo, objCikisDepo.ID, 1110,
                    strGirisKIOSKTablo, objGirisDepo.ID)) &&
                    !(m_objKIOSKDepo.ID == m_objCikisDepo.ID && m_objKIOSK.KIOSKData_Onay(
                    strCikisKIOSKTablo, objCikisDepo.ID, 1210,
                    strGirisKIOSKTablo, objGirisDepo.ID)))
                {
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            SqlConnection cnn = m_objServis.Baglan(false);
            if (cnn == null)
                return false;
            if (m_objKIOSK == null)
            {
                if (!m_objServis.Yetki(cnn, "EntStokTransfer", YetkiIslem.Silme))
                {
                    m_objServis.BaglantiKapat(cnn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            String strGurup = "StokTransfer";
            if (m_objKIOSK != null)
                strGurup = "KIOSK";
            // The filter uses Kod Transfer and KayitNo equal to partino, together with the header
            // depot, kiosk, date and process time to the second.
            String whr = "Gurup='" + strGurup + "' and Kod='Transfer' and Kaynak='" + m_objServis.m_strKaynak + "'";
            whr = whr + " and DepoID=" + objCikisDepo.ID.ToString() + " and KayitNo=" + partino.ToString();
            if (m_objKIOSK == null)
                whr = whr + " and KIOSKID=0";
            else
                whr = whr + " and KIOSKID=" + m_objKIOSK.ID.ToString();
            whr = whr + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "' and convert(varchar,KayitZamani,20)='" + m_dtmIslemZamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            HavuzIslem objHavuz = new HavuzIslem();
            if (!objHavuz.Load(cnn, m_objServis.m_objTrn, whr).Success)
            {
                m_objServis.BaglantiKapat(cnn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            if (objHavuz.ID <= 0)
            {
                m_objServis.BaglantiKapat(cnn);
                m_objServis.m_objSonuc = m_objServis.Tamam();
                return true;
            }
            ResultInfo result = new ResultInfo(true, "", null);
            SqlTransaction trn = m_objServis.BlokBaslat(cnn);
            result.Success = m_objServis.HavuzIslemSil(cnn, trn, objHavuz);
            if (!result.Success)
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            m_objServis.BlokBitir(cnn, trn, result.Success);
            if (result.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            return result.Success;
        }

        public Boolean AracSevk(Int32 sevkno, StokKalemTablo kalemler)
        {
            if (m_objServis == null)
                return false;
            if (!Kontrol() || kalemler == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // sevkno must lie between 0 and SevkSayiAracSevk inclusive; for example, with a limit
            // of 3, the values 0 to 3 pass and 4 fails.
            if (sevkno < 0 || sevkno > m_objServis.SevkSayiAracSevk)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            DataTable kalemTablo = kalemler.Tablo();
            if (kalemTablo == null)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            if (kalemTablo.Rows.Count <= 0)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            StokDepo objCikisDepo = m_objCikisDepo;
            StokDepo objGirisDepo = m_objGirisDepo;
            // Exactly one of the two depots must have type Arac; two vehicle depots or none is a
            // parameter error.
            if (objCikisDepo.Tip == StokDepo.DepoTipi.Arac && objGirisDepo.Tip == StokDepo.DepoTipi.Arac)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false; // Two acg depot
            }
            if (objCikisDepo.Tip != StokDepo.DepoTipi.Arac && objGirisDepo.Tip != StokDepo.DepoTipi.Arac)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false; // None is acg depot
            }
            // After this swap the exit is always the non-vehicle depot and the entry is the
            // vehicle, so the header is always booked as Cikis/Borc.
            if (objCikisDepo.Tip == StokDepo.DepoTipi.Arac)
            {
                // From acg to somewhere else
                objCikisDepo = m_objGirisDepo; // Select somewehere else as exit depot
                objGirisDepo = m_objCikisDepo; // And acg as entrance
            }
            // Only DagitimYeri and Tezgah exits are accepted.
            if (objCikisDepo.Tip != StokDepo.DepoTipi.DagitimYeri && objCikisDepo.Tip != StokDepo.DepoTipi.Tezgah)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false; // The exit must be a depot type of Ding,Tez
            }
            SqlConnection cnn;
            String strGurup = "StokTransfer";
            String strKod = "AracSevk";
            // With a kiosk, its depot must be the exit after the swap. It then needs approval 3010
            // for a DagitimYeri exit or 3050 for a Tezgah exit, and kiosk stays false for any
            // other case.
            if (m_objKIOSK != null)
            {
                // KIOSK onay
                if (m_objKIOSKDepo.ID != objCikisDepo.ID)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false; // KIOSK Depo exit depotunda değil
                }
                String strCikisKIOSKTablo = KIOSK.DepoTip(objCikisDepo.Tip);
                String strGirisKIOSKTablo = KIOSK.DepoTip(objGirisDepo.Tip);
                if (strCikisKIOSKTablo == "" || strGirisKIOSKTablo == "")
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
                Boolean kiosk = false;
                if (objCikisDepo.Tip == StokDepo.DepoTipi.DagitimYeri)
                    kiosk = m_objKIOSK.KIOSKData_Onay(strCikisKIOSKTablo, objCikisDepo.ID, 3010, strGirisKIOSKTablo, objGirisDepo.ID);
                if (objCikisDepo.Tip == StokDepo.DepoTipi.Tezgah)
                    kiosk = m_objKIOSK.KIOSKData_Onay(strCikisKIOSKTablo, objCikisDepo.ID, 3050, strGirisKIOSKTablo, objGirisDepo.ID);
                if (!kiosk)
                {
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            cnn = m_objServis.Baglan(false);
            if (cnn == null) return false;
            // Without a kiosk, the user must hold EntAracSevk for a new record; this is checked
            // after connecting.
            if (m_objKIOSK == null)
            {
                if (!m_objServis.Yetki(cnn, "EntAracSevk", YetkiIslem.YeniKayit))
                {
                    m_objServis.BaglantiKapat(cnn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }

            if (m_objKIOSK != null)
                strGurup = "KIOSK";
            // The filter looks for an earlier header of the same shipment. It must match group,
            // code, source, exit depot, date, number, kiosk and KayitZamani to the second, and
            // have at least one line whose KarsiDepoID is the vehicle.
            String whr = "Gurup='" + strGurup + "' and Kod='" + strKod + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            whr = whr + " and DepoID=" + objCikisDepo.ID.ToString() + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "' and KayitNo=" + sevkno.ToString();
            whr = whr + " and exists (select top 1 * from HavuzStok where HavuzIslem.ID=HavuzStok.IslemID and KarsiDepoID=" + objGirisDepo.ID.ToString() + ")";
            whr = whr + " and convert(varchar,KayitZamani,20)='" + m_dtmIslemZamani.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            if (m_objKIOSK == null)
                whr = whr + " and KIOSKID=0";
            else
                whr = whr + " and KIOSKID=" + m_objKIOSK.ID.ToString();
            HavuzIslem objHavuz = new HavuzIslem();
            // A header found by this query is updated and new lines are appended to it. When none
            // matches, the same fields fill an object without a positive ID, and the ID check
            // after Save decides whether the block succeeds.
            if (!objHavuz.Load(cnn, m_objServis.m_objTrn, whr).Success)
            {
                m_objServis.BaglantiKapat(cnn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            // Every header field is assigned, so a loaded header takes this call's user, process
            // time and kiosk.
            objHavuz.Kaynak = m_objServis.m_strKaynak;
            objHavuz.DepoID = objCikisDepo.ID;
            objHavuz.KullaniciID = m_objServis.m_objKullanici.ID; // Kim günceleldi belli olsun
            objHavuz.Tarih = m_dtmTarih.Date;
            objHavuz.KayitZamani = m_dtmIslemZamani;
            objHavuz.Gurup = strGurup;
            objHavuz.Kod = strKod;
            objHavuz.KayitNo = sevkno;
            objHavuz.GC = "Cikis";
            objHavuz.BA = "Borc";
            objHavuz.KIOSKID = 0;
            if (m_objKIOSK != null)
                objHavuz.KIOSKID = m_objKIOSK.ID;
            ResultInfo result = new ResultInfo(true, "", null);
            SqlTransaction trn = m_objServis.BlokBaslat(cnn);
            result = objHavuz.Save(cnn, trn);
            if (result.Success)
            {
                if (objHavuz.ID <= 0)
                    result.Success = false;
            }
            if (!result.Success)
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            else
            {
                // Line numbers continue after the existing lines. The list for this header is
                // reloaded through the same transaction on each row, so with two stored lines,
                // three rows get KalemNo 3, 4 and 5.
                for (Int32 i = 0; i < kalemTablo.Rows.Count; i++)
                {
                    DataRow row = kalemTablo.Rows[i];
                    HavuzStokList objList = new HavuzStokList();
                    result = objList.Load(cnn, trn, "IslemID=" + objHavuz.ID.ToString(), "KalemNo");
                    if (!result.Success)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                        break;
                    }
                    // Bayat must hold a Boolean, and Miktar1, Miktar2, Iade1 and Iade2 must hold a
                    // Double. These unboxing casts throw InvalidCastException on any other value,
                    // DBNull included.
                    Boolean bayat = (Boolean)row["Bayat"];
                    StokKarti objKarti = new StokKarti();
                    // The stock card is looked up by the row's StokKod with quotes doubled; an
                    // unknown code stops the loop with HataEntegrasyonStok.
                    result = objKarti.Load(cnn, trn, "Kod='" + row["StokKod"].ToString().Replace("'", "''") + "'");
                    if (objKarti.ID <= 0)
                        result.Success = false;
                    if (!result.Success)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                        break;
                    }
                    HavuzStok objStok = new HavuzStok(objHavuz.ID, (Int32)objList.Count + 1);
                    objStok.KarsiDepoID = objGirisDepo.ID;
                    objStok.StokID = objKarti.ID;
                    objStok.Bayat = bayat;
                    objStok.StokKod = objKarti.Kod;
                    objStok.StokIsim = objKarti.Isim;
                    objStok.Birim1 = row["Birim1"].ToString();
                    // Birim1 comes from the row, and Birim2 comes from the stock card's Birim.
                    objStok.Birim2 = objKarti.Birim;
                    objStok.Miktar1 = (Double)row["Miktar1"];
                    objStok.Miktar2 = (Double)row["Miktar2"];
                    objStok.Iade1 = (Double)row["Iade1"];
                    objStok.Iade2 = (Double)row["Iade2"];
                    objStok.KayitZamani = m_dtmIslemZamani;
                    objStok.KullaniciID = m_objServis.m_objKullanici.ID;
                    result = objStok.Save(cnn, trn);
                    if (!result.Success)
                    {
                        m_objServis.m_objSonuc = m_objServis.HataEntegrasyonStok();
                        break;
                    }
                }
            }
            // The first failing row breaks the loop, and BlokBitir receives that failure for the
            // whole block.
            m_objServis.BlokBitir(cnn, trn, result.Success);
            if (result.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            return result.Success;
        }

        public Boolean AracSevkSil(Int32 sevkno)
        {
            if (m_objServis == null)
                return false;
            if (!Kontrol())
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // The same 0 to SevkSayiAracSevk range applies as when saving.
            if (sevkno < 0 || sevkno > m_objServis.SevkSayiAracSevk)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false;
            }
            // The vehicle checks and the swap are the same as in AracSevk, so exit and entry here
            // match the values the save stored.
            StokDepo objCikisDepo = m_objCikisDepo;
            StokDepo objGirisDepo = m_objGirisDepo;
            if (objCikisDepo.Tip == StokDepo.DepoTipi.Arac && objGirisDepo.Tip == StokDepo.DepoTipi.Arac)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false; // Two acg depot
            }
            if (objCikisDepo.Tip != StokDepo.DepoTipi.Arac && objGirisDepo.Tip != StokDepo.DepoTipi.Arac)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false; // None is acg depot
            }
            if (objCikisDepo.Tip == StokDepo.DepoTipi.Arac)
            {
                // From acg to somewhere else
                objCikisDepo = m_objGirisDepo; // Select somewehere else as exit depot
                objGirisDepo = m_objCikisDepo; // And acg as entrance
            }
            if (objCikisDepo.Tip != StokDepo.DepoTipi.DagitimYeri && objCikisDepo.Tip != StokDepo.DepoTipi.Tezgah)
            {
                m_objServis.m_objSonuc = m_objServis.HataParametre();
                return false; // The exit must be a depot type of Ding,Tez
            }
            if (m_objKIOSK != null)
            {
                // KIOSK onay
                if (m_objKIOSKDepo.ID != objCikisDepo.ID)
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false; // KIOSK Depo exit depotunda değil
                }
                String strCikisKIOSKTablo = KIOSK.DepoTip(objCikisDepo.Tip);
                String strGirisKIOSKTablo = KIOSK.DepoTip(objGirisDepo.Tip);
                if (strCikisKIOSKTablo == "" || strGirisKIOSKTablo == "")
                {
                    m_objServis.m_objSonuc = m_objServis.HataParametre();
                    return false;
                }
                // The delete uses the approvals checked when the shipment was saved: 3010 for a
                // distribution point and 3050 for a counter.
                if (!(objCikisDepo.Tip == StokDepo.DepoTipi.DagitimYeri && m_objKIOSK.KIOSKData_Onay(
                    strCikisKIOSKTablo, objCikisDepo.ID, 3010,
                    strGirisKIOSKTablo, objGirisDepo.ID)) &&
                    !(objCikisDepo.Tip == StokDepo.DepoTipi.Tezgah && m_objKIOSK.KIOSKData_Onay(
                    strCikisKIOSKTablo, objCikisDepo.ID, 3050,
                    strGirisKIOSKTablo, objGirisDepo.ID)))
                {
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            SqlConnection cnn = m_objServis.Baglan(false);
            if (cnn == null)
                return false;
            // Without a kiosk, the user must hold EntAracSevk with delete permission.
            if (m_objKIOSK == null)
            {
                if (!m_objServis.Yetki(cnn, "EntAracSevk", YetkiIslem.Silme))
                {
                    m_objServis.BaglantiKapat(cnn);
                    m_objServis.m_objSonuc = m_objServis.HataYetki();
                    return false;
                }
            }
            String strGurup = "StokTransfer";
            String strKod = "AracSevk";
            if (m_objKIOSK != null)
                strGurup = "KIOSK";
            // This filter has no KayitZamani condition. It matches by source, exit depot, date,
            // shipment number, vehicle and kiosk.
            String whr = "Gurup='" + strGurup + "' and Kod='" + strKod + "' and Kaynak='" + m_objServis.m_strKaynak + "'";
            whr = whr + " and DepoID=" + objCikisDepo.ID.ToString() + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd") + "' and KayitNo=" + sevkno.ToString();
            // The vehicle is recognised through any line whose KarsiDepoID is the entry depot
            // after the swap.
            whr = whr + " and exists (select top 1 * from HavuzStok where HavuzIslem.ID=HavuzStok.IslemID and KarsiDepoID=" + objGirisDepo.ID.ToString() + ")";
            if (m_objKIOSK == null)
                whr = whr + " and KIOSKID=0";
            else
                whr = whr + " and KIOSKID=" + m_objKIOSK.ID.ToString();
            HavuzIslem objHavuz = new HavuzIslem();
            if (!objHavuz.Load(cnn, m_objServis.m_objTrn, whr).Success)
            {
                m_objServis.BaglantiKapat(cnn);
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
                return false;
            }
            if (objHavuz.ID <= 0)
            {
                m_objServis.BaglantiKapat(cnn);
                m_objServis.m_objSonuc = m_objServis.Tamam(); // Zaten yok, başkasının verisi zarar görmesin
                return true;
            }
            ResultInfo result = new ResultInfo(true, "", null);
            SqlTransaction trn = m_objServis.BlokBaslat(cnn);
            // HavuzIslemSil removes the found header inside a block, and its Boolean decides
            // between HataEntegrasyon and Tamam.
            result.Success = m_objServis.HavuzIslemSil(cnn, trn, objHavuz);
            if (!result.Success)
                m_objServis.m_objSonuc = m_objServis.HataEntegrasyon();
            m_objServis.BlokBitir(cnn, trn, result.Success);
            if (result.Success)
                m_objServis.m_objSonuc = m_objServis.Tamam();
            return result.Success;
        }

    }
}
