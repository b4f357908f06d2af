/*
 * Keeps one change entry in the NesneKayit table for each combination of KayitTip, NesneTip and
 * NesneID, with a time and a KayitIslemTipi value. KIOSKTanim builds one after its Save and
 * Delete, sets KayitIslem and KayitZamani, and calls Save in the same transaction. Save updates
 * the entry when that key exists and inserts it otherwise. As a result, only the latest operation
 * and time are kept per key. Load and Delete select and remove by the same three-part key.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace fenbeRel
{
    internal class NesneKayit
    {
        // Member Variables 
        string m_strKayitTip;
        string m_strNesneTip;
        long m_lngNesneID;
        DateTime m_dtmKayitZamani;
        KayitIslemTipi m_objKayitIslem;

        /// <summary>
        /// Save stores these numbers in KayitIslem and Load casts them back, so 0, 1 and 2 must
        /// keep their meaning.
        /// </summary>
        internal enum KayitIslemTipi
        {
            Yeni = 0, Degisti = 1, Silindi = 2,
        }

        //Properties 
        internal string KayitTip
        {
            get { return m_strKayitTip; }
        }

        internal string NesneTip
        {
            get { return m_strNesneTip; }
        }

        internal long NesneID
        {
            get { return m_lngNesneID; }
        }

        internal DateTime KayitZamani
        {
            get { return m_dtmKayitZamani; }
            set { m_dtmKayitZamani = value; }
        }
        internal KayitIslemTipi KayitIslem
        {
            get { return m_objKayitIslem; }
            set { m_objKayitIslem = value; }
        }


        // Member Methods 
        private void Init()
        {
            m_strKayitTip = "";
            m_strNesneTip = "";
            m_lngNesneID = 0;
            // The entry defaults to the current time and Yeni until a caller sets KayitZamani and
            // KayitIslem.
            m_dtmKayitZamani = DateTime.Now;
            m_objKayitIslem = KayitIslemTipi.Yeni;
        }

        internal NesneKayit()
        {
            Init();
        }

        internal NesneKayit(string KayitTip, string NesneTip, long NesneID)
        {
            Init();
            m_strKayitTip = KayitTip;
            m_strNesneTip = NesneTip;
            m_lngNesneID = NesneID;
        }

        internal NesneKayit(SqlConnection scn, SqlTransaction trn, string KayitTip, string NesneTip, long NesneID)
        {
            Init();
            m_strKayitTip = KayitTip;
            m_strNesneTip = NesneTip;
            m_lngNesneID = NesneID;

            // KayitTip and NesneTip are quote-doubled into literals. NesneID, a long, is formatted
            // as a bare number.
            Load(scn, trn, "KayitTip='" + m_strKayitTip.ToString().Replace("'", "''") + "' and NesneTip='" + m_strNesneTip.ToString().Replace("'", "''") + "' and NesneID=" + m_lngNesneID.ToString());
        }

        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strData = "";
            string strSql = "select * from NesneKayit";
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

            // Only the first matching row is read, and columns that hold NULL leave their fields
            // unchanged.
            if (dr.Read())
            {
                strData = "Data.Found";
                if (dr["KayitTip"] != DBNull.Value) { m_strKayitTip = dr["KayitTip"].ToString(); }
                if (dr["NesneTip"] != DBNull.Value) { m_strNesneTip = dr["NesneTip"].ToString(); }
                // (long) needs NesneID as bigint. Unboxing to KayitIslemTipi needs KayitIslem as
                // int, the enum's underlying type; otherwise InvalidCastException is thrown.
                if (dr["NesneID"] != DBNull.Value) { m_lngNesneID = (long)dr["NesneID"]; }
                if (dr["KayitZamani"] != DBNull.Value) { m_dtmKayitZamani = (DateTime)dr["KayitZamani"]; }
                if (dr["KayitIslem"] != DBNull.Value) { m_objKayitIslem = (KayitIslemTipi)dr["KayitIslem"]; }
            }
            else
            {
                // No matching entry still returns success, marked Data.NotFound.
                strData = "Data.NotFound";
            }
            dr.Close();
            dr.Dispose();
            cmd.Dispose();

            return new ResultInfo(true, strData, null);
        }

        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            string strProcess = "";

            bool blnUpdate = false;

            // KayitTip and NesneTip are passed as parameters, while NesneID is formatted into the
            // text. If several rows match, only the first is updated.
            SqlDataAdapter adp = new SqlDataAdapter("select * from NesneKayit where KayitTip=@KayitTip and NesneTip=@NesneTip and NesneID=" + m_lngNesneID.ToString(), scn);
            adp.SelectCommand.Parameters.AddWithValue("@KayitTip", m_strKayitTip);
            adp.SelectCommand.Parameters.AddWithValue("@NesneTip", m_strNesneTip);
            SqlCommandBuilder cmb = new SqlCommandBuilder(adp);
            // trn is set on the select and, below, on the generated command, as SqlClient requires
            // for commands under a pending transaction.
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

            dr["KayitTip"] = m_strKayitTip;
            dr["NesneTip"] = m_strNesneTip;
            dr["NesneID"] = m_lngNesneID;
            dr["KayitZamani"] = m_dtmKayitZamani;
            dr["KayitIslem"] = m_objKayitIslem;
            // Only a NewRow row is added; the fetched row is already in the table and becomes
            // Modified.
            if (!blnUpdate)
            {
                dt.Rows.Add(dr);
            }

            try
            {
                adp.Update(dt);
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
            return new ResultInfo(true, strProcess, null);
        }

        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            // Always returns 0.
            return 0;
        }

        /// <summary>
        /// Returns success with the number of deleted entries as text, for example "0" when the key
        /// has no entry.
        /// </summary>
        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            int intResult = 0;
            SqlCommand cmd = new SqlCommand("delete from NesneKayit where KayitTip=@KayitTip and NesneTip=@NesneTip and NesneID=" + m_lngNesneID.ToString(), scn, trn);
            cmd.Parameters.AddWithValue("@KayitTip", m_strKayitTip);
            cmd.Parameters.AddWithValue("@NesneTip", m_strNesneTip);
            try
            {
                intResult = cmd.ExecuteNonQuery();
            }
            catch (SqlException exSQL)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", exSQL);
            }

            cmd.Dispose();
            return new ResultInfo(true, intResult.ToString(), null);
        }
    }
}
