/*
 * Holds one TMK00000 row for a user name in memory. It loads the row by a where clause, then
 * upserts and deletes it by TMK07692, always on a connection and transaction the caller supplies.
 * Load and Save share m_strKey, which is built from the user name. Save runs the TMK01560,
 * TMK00460 and TMK01537 values through CryptoString.EncryptAES with that key. Load runs them
 * through DecryptAES with the key rebuilt from the name it read. Unlike KIOSKTanim, Save and
 * Delete write no NesneKayit entry.
 */
namespace fenbeRel
{
    using System;
    using System.Data.SqlClient;
    using System.Data;

    internal class MerkezKullanici
    {
        // Member Variables 
        private string m_strKey;
        /// <summary>
        /// Only Load sets this, from TMK00209. Save neither writes it nor reads it back after an
        /// insert.
        /// </summary>
        private long m_lngID;
        private string m_strKullaniciAdi;
        private string m_strSifre;
        private string m_strPIN;
        private string m_strIsim;
        private string m_strSoyad;
        private string m_strEPosta;
        private string m_strBilgi;

        //Properties 
        internal long ID
        {
            get { return m_lngID; }
        }

        internal string KullaniciAdi
        {
            get { return m_strKullaniciAdi; }
        }

        internal string Sifre
        {
            get { return m_strSifre; }
            set { m_strSifre = value; }
        }

        internal string PIN
        {
            get { return m_strPIN; }
            set { m_strPIN = value; }
        }

        internal string Isim
        {
            get { return m_strIsim; }
            set { m_strIsim = value; }
        }

        internal string Soyad
        {
            get { return m_strSoyad; }
            set { m_strSoyad = value; }
        }

        internal string EPosta
        {
            get { return m_strEPosta; }
            set { m_strEPosta = value; }
        }

        internal string Bilgi
        {
            get { return m_strBilgi; }
            set { m_strBilgi = value; }
        }


        // Member Methods 
        private void Init()
        {
            m_strKey = "";
            m_lngID = 0;
            m_strKullaniciAdi = "";
            m_strSifre = "";
            m_strPIN = "";
            m_strIsim = "";
            m_strSoyad = "";
            m_strEPosta = "";
            m_strBilgi = "";
        }

        internal MerkezKullanici()
        {
            Init();
        }

        internal MerkezKullanici(long ID, string KullaniciAdi)
        {
            Init();
            m_lngID = ID;
            m_strKullaniciAdi = KullaniciAdi;
            // The key places the user name between two fixed strings, so each name gives its own
            // key. The parameterless constructor leaves the key empty until Load sets it.
            m_strKey = "KEY_PREFIX_PLACEHOLDER" + KullaniciAdi + "KEY_SUFFIX_PLACEHOLDER";
        }

        internal MerkezKullanici(SqlConnection scn, SqlTransaction trn, string KullaniciAdi)
        {
            Init();
            m_strKullaniciAdi = KullaniciAdi;
            m_strKey = "KEY_PREFIX_PLACEHOLDER" + KullaniciAdi + "KEY_SUFFIX_PLACEHOLDER";

            // Single quotes in the name are doubled to fit the literal. The result of Load is
            // dropped, so a missing user shows only as ID staying 0.
            Load(scn, trn, "TMK07692='" + m_strKullaniciAdi.ToString().Replace("'", "''") + "'");
        }

        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strData = "";
            string strSql = "select * from TMK00000";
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
                // The (long) unboxing works only if TMK00209 comes back as bigint.
                if (dr["TMK00209"] != DBNull.Value) { m_lngID = (long)dr["TMK00209"]; }
                if (dr["TMK07692"] != DBNull.Value) { m_strKullaniciAdi = dr["TMK07692"].ToString(); }
                // The key is rebuilt from the name just read, which can differ from the
                // constructor's name when Load runs with another where clause. It has to be set
                // before the three DecryptAES calls that use it.
                m_strKey = "KEY_PREFIX_PLACEHOLDER" + KullaniciAdi + "KEY_SUFFIX_PLACEHOLDER";
                if (dr["TMK01560"] != DBNull.Value) { m_strSifre = CryptoString.DecryptAES(dr["TMK01560"].ToString(), m_strKey); }
                if (dr["TMK00460"] != DBNull.Value) { m_strPIN = CryptoString.DecryptAES(dr["TMK00460"].ToString(), m_strKey); }
                if (dr["TMK01054"] != DBNull.Value) { m_strIsim = dr["TMK01054"].ToString(); }
                if (dr["TMK01556"] != DBNull.Value) { m_strSoyad = dr["TMK01556"].ToString(); }
                if (dr["TMK02184"] != DBNull.Value) { m_strEPosta = dr["TMK02184"].ToString(); }
                if (dr["TMK01537"] != DBNull.Value) { m_strBilgi = CryptoString.DecryptAES(dr["TMK01537"].ToString(), m_strKey); }
            }
            else
            {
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

            SqlDataAdapter adp = new SqlDataAdapter("select * from TMK00000 where TMK07692=@KullaniciAdi", scn);
            adp.SelectCommand.Parameters.AddWithValue("@KullaniciAdi", m_strKullaniciAdi);
            SqlCommandBuilder cmb = new SqlCommandBuilder(adp);
            // Both the select and the generated INSERT or UPDATE get trn, because commands on a
            // connection with a pending transaction must carry it.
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
            // No row for the user name means insert; otherwise the first returned row is updated
            // in place.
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

            dr["TMK07692"] = m_strKullaniciAdi;
            // The password, PIN and Bilgi are encrypted again on every save, even when unchanged,
            // using the key from the constructor or the last Load.
            dr["TMK01560"] = CryptoString.EncryptAES(m_strSifre, m_strKey);
            dr["TMK00460"] = CryptoString.EncryptAES(m_strPIN, m_strKey);
            dr["TMK01054"] = m_strIsim;
            dr["TMK01556"] = m_strSoyad;
            dr["TMK02184"] = m_strEPosta;
            dr["TMK01537"] = CryptoString.EncryptAES(m_strBilgi, m_strKey);
            if (!blnUpdate)
            {
                // Only a new row needs adding; the fetched row is already in the table and becomes
                // Modified.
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
        /// Always returns 0 without querying any table.
        /// </summary>
        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            long lngInUse = 0;
            return lngInUse;
        }

        /// <summary>
        /// Returns success with the affected row count as text. For example, "1" means a user was
        /// deleted and "0" means no row had this name.
        /// </summary>
        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            int intResult = 0;
            SqlCommand cmd = new SqlCommand("delete from TMK00000 where TMK07692=@KullaniciAdi", scn, trn);
            cmd.Parameters.AddWithValue("@KullaniciAdi", m_strKullaniciAdi);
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
