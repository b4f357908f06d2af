/*
 * Maps one HavuzCari row onto private fields and moves it between the object and the database.
 * Load fills the fields from the first row that a caller's where clause returns. Save writes the
 * fields back as an insert or an update, chosen by whether a row with the same IslemID and KalemNo
 * exists, and Delete removes that row. Each method runs on the connection and transaction the
 * caller passes, so several lines can be written in one transaction that the caller commits or
 * rolls back. Only SqlException is caught; it is returned in a failed ResultInfo with the step
 * name, and other exceptions reach the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// One payment line of a pool record (table HavuzCari), keyed by IslemID and KalemNo.
    /// A new line is written with CariHareketID 0, which the ERP sets once it posts the line.
    /// </summary>
    internal class HavuzCari
    {
        /// <summary>
        /// IslemID and KalemNo are read-only properties; only the second constructor and Load set
        /// them, and Save and Delete use them as the row key.
        /// </summary>
        private long m_lngIslemID;
        private int m_intKalemNo;
        private int m_intOdemeTipi;
        private string m_strOdemeBilgi;
        private double m_dblTutar;
        private string m_strAciklama;
        private string m_strKod1;
        private string m_strKod2;
        private string m_strKod3;
        private string m_strKod4;
        private long m_lngKarsiCariID;
        private long m_lngMasrafMerkeziID;
        private long m_lngMasrafID;
        private int m_intMasrafGun;
        private long m_lngKullaniciID;
        private DateTime m_datKayitZamani;

        internal long IslemID { get { return m_lngIslemID; } }
        internal int KalemNo { get { return m_intKalemNo; } }
        internal int OdemeTipi { get { return m_intOdemeTipi; } set { m_intOdemeTipi = value; } }
        internal string OdemeBilgi { get { return m_strOdemeBilgi; } set { m_strOdemeBilgi = value; } }
        internal double Tutar { get { return m_dblTutar; } set { m_dblTutar = value; } }
        internal string Aciklama { get { return m_strAciklama; } set { m_strAciklama = value; } }
        internal string Kod1 { get { return m_strKod1; } set { m_strKod1 = value; } }
        internal string Kod2 { get { return m_strKod2; } set { m_strKod2 = value; } }
        internal string Kod3 { get { return m_strKod3; } set { m_strKod3 = value; } }
        internal string Kod4 { get { return m_strKod4; } set { m_strKod4 = value; } }
        internal long KarsiCariID { get { return m_lngKarsiCariID; } set { m_lngKarsiCariID = value; } }
        internal long MasrafMerkeziID { get { return m_lngMasrafMerkeziID; } set { m_lngMasrafMerkeziID = value; } }
        internal long MasrafID { get { return m_lngMasrafID; } set { m_lngMasrafID = value; } }
        internal int MasrafGun { get { return m_intMasrafGun; } set { m_intMasrafGun = value; } }
        internal long KullaniciID { get { return m_lngKullaniciID; } set { m_lngKullaniciID = value; } }
        internal DateTime KayitZamani { get { return m_datKayitZamani; } set { m_datKayitZamani = value; } }

        private void Init()
        {
            m_lngIslemID = 0;
            m_intKalemNo = 0;
            m_intOdemeTipi = 0;
            m_strOdemeBilgi = "";
            m_dblTutar = 0;
            m_strAciklama = "";
            m_strKod1 = "";
            m_strKod2 = "";
            m_strKod3 = "";
            m_strKod4 = "";
            m_lngKarsiCariID = 0;
            m_lngMasrafMerkeziID = 0;
            m_lngMasrafID = 0;
            m_intMasrafGun = 0;
            m_lngKullaniciID = 0;
            // A new object carries the time it was built unless KayitZamani is set before Save.
            m_datKayitZamani = DateTime.Now;
        }

        internal HavuzCari()
        {
            Init();
        }

        internal HavuzCari(long IslemID, int KalemNo)
        {
            Init();
            m_lngIslemID = IslemID;
            m_intKalemNo = KalemNo;
        }

        /// <summary>
        /// SqlWhere is placed into the statement as written, and an empty string selects the whole
        /// table; only the first row returned is read.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strData = "";
            string strSql = "select * from HavuzCari";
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

            // Fields whose column is DBNull keep their current value, and on Data.NotFound none
            // change, so an object reused for a second Load can keep values from before.
            if (dr.Read())
            {
                strData = "Data.Found";
                // The casts expect Int64, Int32, Double and DateTime values; a column of another
                // type throws InvalidCastException, which is not caught here.
                if (dr["IslemID"] != DBNull.Value) { m_lngIslemID = (long)dr["IslemID"]; }
                if (dr["KalemNo"] != DBNull.Value) { m_intKalemNo = (int)dr["KalemNo"]; }
                if (dr["OdemeTipi"] != DBNull.Value) { m_intOdemeTipi = (int)dr["OdemeTipi"]; }
                if (dr["OdemeBilgi"] != DBNull.Value) { m_strOdemeBilgi = dr["OdemeBilgi"].ToString(); }
                if (dr["Tutar"] != DBNull.Value) { m_dblTutar = (double)dr["Tutar"]; }
                if (dr["Aciklama"] != DBNull.Value) { m_strAciklama = dr["Aciklama"].ToString(); }
                if (dr["Kod1"] != DBNull.Value) { m_strKod1 = dr["Kod1"].ToString(); }
                if (dr["Kod2"] != DBNull.Value) { m_strKod2 = dr["Kod2"].ToString(); }
                if (dr["Kod3"] != DBNull.Value) { m_strKod3 = dr["Kod3"].ToString(); }
                if (dr["Kod4"] != DBNull.Value) { m_strKod4 = dr["Kod4"].ToString(); }
                if (dr["KarsiCariID"] != DBNull.Value) { m_lngKarsiCariID = (long)dr["KarsiCariID"]; }
                if (dr["MasrafMerkeziID"] != DBNull.Value) { m_lngMasrafMerkeziID = (long)dr["MasrafMerkeziID"]; }
                if (dr["MasrafID"] != DBNull.Value) { m_lngMasrafID = (long)dr["MasrafID"]; }
                if (dr["MasrafGun"] != DBNull.Value) { m_intMasrafGun = (int)dr["MasrafGun"]; }
                if (dr["KullaniciID"] != DBNull.Value) { m_lngKullaniciID = (long)dr["KullaniciID"]; }
                if (dr["KayitZamani"] != DBNull.Value) { m_datKayitZamani = (DateTime)dr["KayitZamani"]; }
            }
            else
            {
                strData = "Data.NotFound";
            }
            dr.Close();
            dr.Dispose();
            cmd.Dispose();

            // Data.Found and Data.NotFound both return success, so a caller must test the text to
            // know whether a row was read.
            return new ResultInfo(true, strData, null);
        }

        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            string strProcess = "";
            bool blnUpdate = false;

            // The select matches at most the row with this key; zero rows lead to an insert below
            // and one row leads to an update.
            SqlDataAdapter adp = new SqlDataAdapter("select * from HavuzCari where " + "IslemID=" + m_lngIslemID.ToString() + " and KalemNo=" + m_intKalemNo.ToString(), scn);
            // The builder derives the insert and update commands from the columns of this select.
            SqlCommandBuilder cmb = new SqlCommandBuilder(adp);
            // A command on a connection with an open transaction must carry it, so the select,
            // insert and update commands are each given trn.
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
                // CariHareketID is written only on insert; an update leaves the stored value as it
                // is.
                dr["CariHareketID"] = 0L;
            }
            else
            {
                strProcess = "DB.SqlUpdate";
                blnUpdate = true;
                adp.UpdateCommand = cmb.GetUpdateCommand();
                adp.UpdateCommand.Transaction = trn;
                dr = dt.Rows[0];
            }

            dr["IslemID"] = m_lngIslemID;
            dr["KalemNo"] = m_intKalemNo;
            dr["OdemeTipi"] = m_intOdemeTipi;
            dr["OdemeBilgi"] = m_strOdemeBilgi;
            dr["Tutar"] = m_dblTutar;
            dr["Aciklama"] = m_strAciklama;
            dr["Kod1"] = m_strKod1;
            dr["Kod2"] = m_strKod2;
            dr["Kod3"] = m_strKod3;
            dr["Kod4"] = m_strKod4;
            dr["KarsiCariID"] = m_lngKarsiCariID;
            dr["MasrafMerkeziID"] = m_lngMasrafMerkeziID;
            dr["MasrafID"] = m_lngMasrafID;
            dr["MasrafGun"] = m_intMasrafGun;
            dr["KullaniciID"] = m_lngKullaniciID;
            dr["KayitZamani"] = m_datKayitZamani;
            // A new row must be added to the table to be marked Added; the loaded row is changed
            // in place and becomes Modified, and that state is what makes adp.Update run an insert
            // or an update.
            if (!blnUpdate)
            {
                dt.Rows.Add(dr);
            }

            try
            {
                adp.Update(dt);
                // AcceptChanges runs only after Update succeeds; on failure the returned step is
                // DB.SqlInsert or DB.SqlUpdate.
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

        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            // Deleting a key that has no row still returns success, since the affected row count
            // is not checked.
            SqlCommand cmd = new SqlCommand("delete from HavuzCari where " + "IslemID=" + m_lngIslemID.ToString() + " and KalemNo=" + m_intKalemNo.ToString(), scn, trn);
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
