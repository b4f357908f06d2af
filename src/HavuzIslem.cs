/*
 * Maps one HavuzIslem header row onto private fields and reads, writes and deletes it on a
 * connection and transaction the caller passes. Load fills the object from the first row of a
 * caller's where clause. Save looks up the row by ID. When no row exists it inserts one, and if
 * the object's ID was 0 it then reads the generated identity so the object holds the new row's ID;
 * when a row exists it updates it. Delete removes the row with the object's ID. Only SqlException
 * is caught and returned in a failed ResultInfo with the step name.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// Header of one record in the pool (table HavuzIslem) that the ERP posts later. ID is the identity;
    /// Save matches the row by ID, so a loaded or saved object is updated, and a new one is inserted.
    /// </summary>
    internal class HavuzIslem
    {
        /// <summary>
        /// 0 marks an object not yet stored; the ID constructor, Load and Save after an insert are
        /// the only places that set it, as the property has no setter.
        /// </summary>
        private long m_lngID;
        private string m_strKaynak;
        private string m_strGurup;
        private string m_strKod;
        private long m_lngKayitNo;
        private int m_intVardiyaNo;
        private DateTime m_datTarih;
        private DateTime m_datKayitZamani;
        private long m_lngDepoID;
        private long m_lngGuzergahID;
        private long m_lngKullaniciID;
        private long m_lngCariID;
        private long m_lngKIOSKID;
        private long m_lngPOSID;
        private long m_lngTahsilatIslemID;
        private int m_intMasaNo;
        private string m_strBarkod;
        private string m_strGC;
        private string m_strBA;
        private long m_lngEvrakID;
        private bool m_blnIstatistik;
        private string m_strEvrakTip;
        private DateTime m_datEvrakTarih;
        private string m_strEvrakSNo;
        private DateTime m_datEvrakFiiliSevk;
        private string m_strETTN;
        private DateTime m_datMakbuzTarih;
        private string m_strMakbuzSNo;

        internal long ID { get { return m_lngID; } }
        internal string Kaynak { get { return m_strKaynak; } set { m_strKaynak = value; } }
        internal string Gurup { get { return m_strGurup; } set { m_strGurup = value; } }
        internal string Kod { get { return m_strKod; } set { m_strKod = value; } }
        internal long KayitNo { get { return m_lngKayitNo; } set { m_lngKayitNo = value; } }
        internal int VardiyaNo { get { return m_intVardiyaNo; } set { m_intVardiyaNo = value; } }
        internal DateTime Tarih { get { return m_datTarih; } set { m_datTarih = value; } }
        internal DateTime KayitZamani { get { return m_datKayitZamani; } set { m_datKayitZamani = value; } }
        internal long DepoID { get { return m_lngDepoID; } set { m_lngDepoID = value; } }
        internal long GuzergahID { get { return m_lngGuzergahID; } set { m_lngGuzergahID = value; } }
        internal long KullaniciID { get { return m_lngKullaniciID; } set { m_lngKullaniciID = value; } }
        internal long CariID { get { return m_lngCariID; } set { m_lngCariID = value; } }
        internal long KIOSKID { get { return m_lngKIOSKID; } set { m_lngKIOSKID = value; } }
        internal long POSID { get { return m_lngPOSID; } set { m_lngPOSID = value; } }
        internal long TahsilatIslemID { get { return m_lngTahsilatIslemID; } set { m_lngTahsilatIslemID = value; } }
        internal int MasaNo { get { return m_intMasaNo; } set { m_intMasaNo = value; } }
        internal string Barkod { get { return m_strBarkod; } set { m_strBarkod = value; } }
        internal string GC { get { return m_strGC; } set { m_strGC = value; } }
        internal string BA { get { return m_strBA; } set { m_strBA = value; } }
        internal long EvrakID { get { return m_lngEvrakID; } set { m_lngEvrakID = value; } }
        internal bool Istatistik { get { return m_blnIstatistik; } set { m_blnIstatistik = value; } }
        internal string EvrakTip { get { return m_strEvrakTip; } set { m_strEvrakTip = value; } }
        internal DateTime EvrakTarih { get { return m_datEvrakTarih; } set { m_datEvrakTarih = value; } }
        internal string EvrakSNo { get { return m_strEvrakSNo; } set { m_strEvrakSNo = value; } }
        internal DateTime EvrakFiiliSevk { get { return m_datEvrakFiiliSevk; } set { m_datEvrakFiiliSevk = value; } }
        internal string ETTN { get { return m_strETTN; } set { m_strETTN = value; } }
        internal DateTime MakbuzTarih { get { return m_datMakbuzTarih; } set { m_datMakbuzTarih = value; } }
        internal string MakbuzSNo { get { return m_strMakbuzSNo; } set { m_strMakbuzSNo = value; } }

        private void Init()
        {
            m_lngID = 0;
            m_strKaynak = "";
            m_strGurup = "";
            m_strKod = "";
            m_lngKayitNo = 0;
            m_intVardiyaNo = 0;
            // Every date field starts at the current time instead of null, so a header saved
            // without setting them stores the construction time in Tarih, KayitZamani, EvrakTarih,
            // EvrakFiiliSevk and MakbuzTarih.
            m_datTarih = DateTime.Now;
            m_datKayitZamani = DateTime.Now;
            m_lngDepoID = 0;
            m_lngGuzergahID = 0;
            m_lngKullaniciID = 0;
            m_lngCariID = 0;
            m_lngKIOSKID = 0;
            m_lngPOSID = 0;
            m_lngTahsilatIslemID = 0;
            m_intMasaNo = 0;
            m_strBarkod = "";
            m_strGC = "";
            m_strBA = "";
            m_lngEvrakID = 0;
            m_blnIstatistik = false;
            m_strEvrakTip = "";
            m_datEvrakTarih = DateTime.Now;
            m_strEvrakSNo = "";
            m_datEvrakFiiliSevk = DateTime.Now;
            m_strETTN = "";
            m_datMakbuzTarih = DateTime.Now;
            m_strMakbuzSNo = "";
        }

        internal HavuzIslem()
        {
            Init();
        }

        /// <summary>
        /// HavuzIslemList uses this constructor to build an object for a stored row before copying
        /// the other columns in; the other fields keep the defaults from Init until set.
        /// </summary>
        internal HavuzIslem(long ID)
        {
            Init();
            m_lngID = ID;
        }

        /// <summary>
        /// SqlWhere is placed into the statement as written, and an empty string reads the whole
        /// table; only the first row returned is used, and Data.NotFound leaves every field as it
        /// was.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strData = "";
            string strSql = "select * from HavuzIslem";
            if (SqlWhere != "")
            {
                strSql = strSql + " where " + SqlWhere;
            }
            strSql = strSql + ";";

            SqlCommand cmd = new SqlCommand(strSql, scn, trn);
            SqlDataReader dr;
            try
            {
                dr = cmd.ExecuteReader();
            }
            catch (SqlException exSQL)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", exSQL);
            }

            if (dr.Read())
            {
                strData = "Data.Found";
                // Columns holding DBNull keep the current field value; the casts expect Int64,
                // Int32, Boolean and DateTime values, and any other type throws
                // InvalidCastException here.
                if (dr["ID"] != DBNull.Value) { m_lngID = (long)dr["ID"]; }
                if (dr["Kaynak"] != DBNull.Value) { m_strKaynak = dr["Kaynak"].ToString(); }
                if (dr["Gurup"] != DBNull.Value) { m_strGurup = dr["Gurup"].ToString(); }
                if (dr["Kod"] != DBNull.Value) { m_strKod = dr["Kod"].ToString(); }
                if (dr["KayitNo"] != DBNull.Value) { m_lngKayitNo = (long)dr["KayitNo"]; }
                if (dr["VardiyaNo"] != DBNull.Value) { m_intVardiyaNo = (int)dr["VardiyaNo"]; }
                if (dr["Tarih"] != DBNull.Value) { m_datTarih = (DateTime)dr["Tarih"]; }
                if (dr["KayitZamani"] != DBNull.Value) { m_datKayitZamani = (DateTime)dr["KayitZamani"]; }
                if (dr["DepoID"] != DBNull.Value) { m_lngDepoID = (long)dr["DepoID"]; }
                if (dr["GuzergahID"] != DBNull.Value) { m_lngGuzergahID = (long)dr["GuzergahID"]; }
                if (dr["KullaniciID"] != DBNull.Value) { m_lngKullaniciID = (long)dr["KullaniciID"]; }
                if (dr["CariID"] != DBNull.Value) { m_lngCariID = (long)dr["CariID"]; }
                if (dr["KIOSKID"] != DBNull.Value) { m_lngKIOSKID = (long)dr["KIOSKID"]; }
                if (dr["POSID"] != DBNull.Value) { m_lngPOSID = (long)dr["POSID"]; }
                if (dr["TahsilatIslemID"] != DBNull.Value) { m_lngTahsilatIslemID = (long)dr["TahsilatIslemID"]; }
                if (dr["MasaNo"] != DBNull.Value) { m_intMasaNo = (int)dr["MasaNo"]; }
                if (dr["Barkod"] != DBNull.Value) { m_strBarkod = dr["Barkod"].ToString(); }
                if (dr["GC"] != DBNull.Value) { m_strGC = dr["GC"].ToString(); }
                if (dr["BA"] != DBNull.Value) { m_strBA = dr["BA"].ToString(); }
                if (dr["EvrakID"] != DBNull.Value) { m_lngEvrakID = (long)dr["EvrakID"]; }
                if (dr["Istatistik"] != DBNull.Value) { m_blnIstatistik = (bool)dr["Istatistik"]; }
                if (dr["EvrakTip"] != DBNull.Value) { m_strEvrakTip = dr["EvrakTip"].ToString(); }
                if (dr["EvrakTarih"] != DBNull.Value) { m_datEvrakTarih = (DateTime)dr["EvrakTarih"]; }
                if (dr["EvrakSNo"] != DBNull.Value) { m_strEvrakSNo = dr["EvrakSNo"].ToString(); }
                if (dr["EvrakFiiliSevk"] != DBNull.Value) { m_datEvrakFiiliSevk = (DateTime)dr["EvrakFiiliSevk"]; }
                if (dr["ETTN"] != DBNull.Value) { m_strETTN = dr["ETTN"].ToString(); }
                if (dr["MakbuzTarih"] != DBNull.Value) { m_datMakbuzTarih = (DateTime)dr["MakbuzTarih"]; }
                if (dr["MakbuzSNo"] != DBNull.Value) { m_strMakbuzSNo = dr["MakbuzSNo"].ToString(); }
            }
            else
            {
                strData = "Data.NotFound";
            }
            dr.Close();
            dr.Dispose();
            cmd.Dispose();

            // Data.Found and Data.NotFound are both successes; only the text tells them apart.
            return new ResultInfo(true, strData, null);
        }

        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            string strProcess = "";
            bool blnUpdate = false;

            // For a new object this selects ID=0; no matching row leads to an insert, and a
            // matching row leads to an update.
            SqlDataAdapter adp = new SqlDataAdapter("select * from HavuzIslem where " + "ID=" + m_lngID.ToString(), scn);
            // The builder generates the insert and update commands from this select; the select,
            // insert and update commands each get trn, because a command on a connection with an
            // open transaction must carry it.
            SqlCommandBuilder cmb = new SqlCommandBuilder(adp);
            adp.SelectCommand.Transaction = trn;
            DataTable dt = new DataTable();

            try
            {
                adp.Fill(dt);
            }
            catch (SqlException exSQL)
            {
                dt.Dispose();
                cmb.Dispose();
                adp.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", exSQL);
            }

            DataRow dr;
            if (dt.Rows.Count <= 0)
            {
                strProcess = "DB.SqlInsert";
                adp.InsertCommand = cmb.GetInsertCommand();
                adp.InsertCommand.Transaction = trn;
                dr = dt.NewRow();
            }
            else
            {
                strProcess = "DB.SqlUpdate";
                blnUpdate = true;
                adp.UpdateCommand = cmb.GetUpdateCommand();
                adp.UpdateCommand.Transaction = trn;
                dr = dt.Rows[0];
            }

            // ID is not written: on insert the database generates it, and on update the row keeps
            // the ID it was found by.
            dr["Kaynak"] = m_strKaynak;
            dr["Gurup"] = m_strGurup;
            dr["Kod"] = m_strKod;
            dr["KayitNo"] = m_lngKayitNo;
            dr["VardiyaNo"] = m_intVardiyaNo;
            dr["Tarih"] = m_datTarih;
            dr["KayitZamani"] = m_datKayitZamani;
            dr["DepoID"] = m_lngDepoID;
            dr["GuzergahID"] = m_lngGuzergahID;
            dr["KullaniciID"] = m_lngKullaniciID;
            dr["CariID"] = m_lngCariID;
            dr["KIOSKID"] = m_lngKIOSKID;
            dr["POSID"] = m_lngPOSID;
            dr["TahsilatIslemID"] = m_lngTahsilatIslemID;
            dr["MasaNo"] = m_intMasaNo;
            dr["Barkod"] = m_strBarkod;
            dr["GC"] = m_strGC;
            dr["BA"] = m_strBA;
            dr["EvrakID"] = m_lngEvrakID;
            dr["Istatistik"] = m_blnIstatistik;
            dr["EvrakTip"] = m_strEvrakTip;
            dr["EvrakTarih"] = m_datEvrakTarih;
            dr["EvrakSNo"] = m_strEvrakSNo;
            dr["EvrakFiiliSevk"] = m_datEvrakFiiliSevk;
            dr["ETTN"] = m_strETTN;
            dr["MakbuzTarih"] = m_datMakbuzTarih;
            dr["MakbuzSNo"] = m_strMakbuzSNo;
            // Only a new row is added to the table, which marks it Added for adp.Update; the
            // loaded row was changed in place and is Modified.
            if (!blnUpdate)
            {
                dt.Rows.Add(dr);
            }

            try
            {
                adp.Update(dt);
                // AcceptChanges runs only after Update succeeds; a failure returns DB.SqlInsert or
                // DB.SqlUpdate with the exception.
                dt.AcceptChanges();
            }
            catch (SqlException exSQL)
            {
                dt.Dispose();
                cmb.Dispose();
                adp.Dispose();
                return new ResultInfo(false, strProcess, exSQL);
            }

            dt.Dispose();
            cmb.Dispose();
            adp.Dispose();

            // objID stays null when no identity is read, so the check below then keeps the ID the
            // object already had.
            object objID = null;
            // The identity is read only when the object's ID is 0, in the same transaction right
            // after the insert. If the object was built with a nonzero ID that had no row, Save
            // inserts a new row but the object keeps the given ID.
            if (m_lngID == 0)
            {
                // @@IDENTITY returns the last identity value made on this connection, e.g. 17
                // after the insert; that value becomes the object's ID, so the next Save updates
                // row 17 instead of inserting again.
                SqlCommand cmd = new SqlCommand("select @@IDENTITY", scn, trn);
                try
                {
                    objID = cmd.ExecuteScalar();
                }
                catch (SqlException exSQL)
                {
                    cmd.Dispose();
                    return new ResultInfo(false, "0 ID", exSQL);
                }
                cmd.Dispose();
            }

            // Convert.ToInt64 accepts whatever numeric type the scalar comes back as, while a
            // direct (long) cast of a boxed value works only when the value is already Int64.
            if (objID != null && objID != DBNull.Value)
            {
                m_lngID = Convert.ToInt64(objID);
            }

            // A still-zero ID returns the failure "0 ID" even though the insert already ran inside
            // the transaction, so the caller decides whether to roll it back.
            if (m_lngID == 0)
            {
                return new ResultInfo(false, "0 ID", null);
            }

            return new ResultInfo(true, strProcess, null);
        }

        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            // A missing ID still returns success, since the affected row count is not checked.
            SqlCommand cmd = new SqlCommand("delete from HavuzIslem where " + "ID=" + m_lngID.ToString(), scn, trn);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (SqlException exSQL)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", exSQL);
            }
            cmd.Dispose();
            return new ResultInfo(true, "DB.SqlDelete", null);
        }
    }
}
