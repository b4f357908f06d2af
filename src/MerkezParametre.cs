/*
 * Holds one TMP00000 row in memory: a text, a number and a date-time value, plus Baslik and
 * VeriTipi, keyed by the pair TMP01607 and TMP00597. The constructors fill these key columns from
 * Modul and Kod. Load reads the first row that matches a where clause. Save upserts by the key
 * pair and Delete removes by it, both on a connection and transaction the caller supplies. Modul
 * and Kod have no setters, so the key can change only through a constructor or Load.
 */
namespace fenbeRel
{
    using System;
    using System.Data.SqlClient;
    using System.Data;

    internal class MerkezParametre
    {
        // Member Variables 
        private string m_strModul;
        private string m_strKod;
        private string m_strBaslik;
        private string m_strVeriTipi;
        private string m_strMetinDeger;
        private double m_dblSayisalDeger;
        /// <summary>
        /// Init sets this to the current time, so a parameter saved without assigning it stores the
        /// time it was constructed.
        /// </summary>
        private DateTime m_dtmTarihSaatDeger;

        //Properties 
        internal string Modul
        {
            get { return m_strModul; }
        }

        internal string Kod
        {
            get { return m_strKod; }
        }

        internal string Baslik
        {
            get { return m_strBaslik; }
            set { m_strBaslik = value; }
        }

        internal string VeriTipi
        {
            get { return m_strVeriTipi; }
            set { m_strVeriTipi = value; }
        }

        internal string MetinDeger
        {
            get { return m_strMetinDeger; }
            set { m_strMetinDeger = value; }
        }

        internal double SayisalDeger
        {
            get { return m_dblSayisalDeger; }
            set { m_dblSayisalDeger = value; }
        }

        internal DateTime TarihSaatDeger
        {
            get { return m_dtmTarihSaatDeger; }
            set { m_dtmTarihSaatDeger = value; }
        }


        // Member Methods 
        private void Init()
        {
            m_strModul = "";
            m_strKod = "";
            m_strBaslik = "";
            m_strVeriTipi = "";
            m_strMetinDeger = "";
            m_dblSayisalDeger = 0;
            m_dtmTarihSaatDeger = DateTime.Now;
        }

        internal MerkezParametre()
        {
            Init();
        }

        internal MerkezParametre(string Modul, string Kod)
        {
            Init();
            m_strModul = Modul;
            m_strKod = Kod;
        }

        internal MerkezParametre(SqlConnection scn, SqlTransaction trn, string Modul, string Kod)
        {
            Init();
            m_strModul = Modul;
            m_strKod = Kod;

            // Both parts are quote-doubled and joined with and. For example, Modul Satis and Kod
            // A'1 give TMP01607='Satis' and TMP00597='A''1'.
            Load(scn, trn, "TMP01607='" + m_strModul.ToString().Replace("'", "''") + "' and TMP00597='" + m_strKod.ToString().Replace("'", "''") + "'");
        }

        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strData = "";
            string strSql = "select * from TMP00000";
            // Any text in SqlWhere is appended as raw SQL; an empty string reads the first row of
            // the whole table.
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

            // Columns that hold NULL are skipped, so their fields keep the Init or constructor
            // values.
            if (dr.Read())
            {
                strData = "Data.Found";
                if (dr["TMP01607"] != DBNull.Value) { m_strModul = dr["TMP01607"].ToString(); }
                if (dr["TMP00597"] != DBNull.Value) { m_strKod = dr["TMP00597"].ToString(); }
                if (dr["TMP02204"] != DBNull.Value) { m_strBaslik = dr["TMP02204"].ToString(); }
                if (dr["TMP03724"] != DBNull.Value) { m_strVeriTipi = dr["TMP03724"].ToString(); }
                if (dr["TMP05585"] != DBNull.Value) { m_strMetinDeger = dr["TMP05585"].ToString(); }
                // (double) and (DateTime) unbox exactly. TMP07935 must come back as float and
                // TMP10493 as a date-time type, or InvalidCastException is thrown.
                if (dr["TMP07935"] != DBNull.Value) { m_dblSayisalDeger = (double)dr["TMP07935"]; }
                if (dr["TMP10493"] != DBNull.Value) { m_dtmTarihSaatDeger = (DateTime)dr["TMP10493"]; }
            }
            else
            {
                // A missing row still returns success, with Data.NotFound as the text.
                strData = "Data.NotFound";
            }
            dr.Close();
            dr.Dispose();

            return new ResultInfo(true, strData, null);
        }

        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            string strProcess = "";

            bool blnUpdate = false;

            SqlDataAdapter adp = new SqlDataAdapter("select * from TMP00000 where TMP01607=@Modul and TMP00597=@Kod", scn);
            adp.SelectCommand.Parameters.AddWithValue("@Modul", m_strModul);
            adp.SelectCommand.Parameters.AddWithValue("@Kod", m_strKod);
            SqlCommandBuilder cmb = new SqlCommandBuilder(adp);
            // trn goes on the select here and on the generated command below, because commands on
            // a connection with a pending transaction must carry it.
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
            // No row for the pair means insert; otherwise only the first returned row is updated.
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

            // The key columns are written so a new row carries them; on an existing row they equal
            // the values just matched.
            dr["TMP01607"] = m_strModul;
            dr["TMP00597"] = m_strKod;
            dr["TMP02204"] = m_strBaslik;
            dr["TMP03724"] = m_strVeriTipi;
            dr["TMP05585"] = m_strMetinDeger;
            dr["TMP07935"] = m_dblSayisalDeger; ;
            dr["TMP10493"] = m_dtmTarihSaatDeger;
            // The fetched row already belongs to the table, so only a NewRow row is added.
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

        /// <summary>
        /// Always returns 0; nothing is queried.
        /// </summary>
        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            long lngInUse = 0;
            return lngInUse;
        }

        /// <summary>
        /// Returns success with the deleted row count as text, for example "0" when no row has this
        /// Modul and Kod.
        /// </summary>
        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            int intResult = 0;
            SqlCommand cmd = new SqlCommand("delete from TMP00000 where TMP01607=@Modul and TMP00597=@Kod", scn, trn);
            cmd.Parameters.AddWithValue("@Modul", m_strModul);
            cmd.Parameters.AddWithValue("@Kod", m_strKod);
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
