/*
 * Keeps one StokBirim table row in memory, keyed by StokID and Birim, and loads, saves or deletes
 * it through a connection and transaction that the caller supplies. Load reads the first row that
 * a WHERE text matches. Save inserts or updates the row for the current key, and Delete removes
 * it. After either write, the code records a NesneKayit marked Degisti for the StokKarti whose ID
 * is StokID. Load and Save both set Degisken to true whenever Carpan or Bolen is zero, so after
 * either call that flag is not false while one of those values is zero.
 */
using System;

using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    class StokBirim
    {
        /// <summary>
        /// StokID and Birim form the key that Save and Delete match on. They are set only by a
        /// constructor or by a Load that finds a row.
        /// </summary>
        private long m_lngStokID;
        private string m_strBirim;
        private double m_dblCarpan;
        private double m_dblBolen;
        private bool m_blnDegisken;
        private bool m_blnSiparis;

        internal long StokID
        {
            get { return m_lngStokID; }
        }

        internal string Birim
        {
            // Load stores column text untrimmed, so trimming here removes any padding that comes
            // from the database.
            get { return m_strBirim.Trim(); }
        }

        internal double Carpan
        {
            get { return m_dblCarpan; }
            set { m_dblCarpan = value; }
        }

        internal double Bolen
        {
            get { return m_dblBolen; }
            set { m_dblBolen = value; }
        }

        internal bool Degisken
        {
            get { return m_blnDegisken; }
            set { m_blnDegisken = value; }
        }

        internal bool Siparis
        {
            get { return m_blnSiparis; }
            set { m_blnSiparis = value; }
        }

        /// <summary>
        /// With Carpan and Bolen both starting at 0, a Load that finds no row ends with Degisken
        /// set to true.
        /// </summary>
        private void Init()
        {
            m_lngStokID = 0;
            m_strBirim = "";
            m_dblCarpan = 0;
            m_dblBolen = 0;
            m_blnDegisken = false;
            m_blnSiparis = false;
        }

        internal StokBirim()
        {
            Init();
        }

        /// <summary>
        /// Sets only the key. A null Birim throws on Trim.
        /// </summary>
        internal StokBirim(long StokID, string Birim)
        {
            Init();
            m_lngStokID = StokID;
            m_strBirim = Birim.Trim();
        }

        internal StokBirim(SqlConnection scn, SqlTransaction trn, long StokID, string Birim)
        {
            Init();
            m_lngStokID = StokID;
            m_strBirim = Birim.Trim();

            // Quotes in Birim are doubled, so A'B becomes 'A''B'. The ResultInfo from Load is
            // ignored.
            Load(scn, trn, "StokID=" + m_lngStokID.ToString() + " and Birim='" + m_strBirim.Replace("'", "''") + "'");
        }

        /// <summary>
        /// SqlWhere is raw SQL text appended after "where", and an empty string selects every row.
        /// Only the first row read is used.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, String SqlWhere)
        {
            string strResult = "";
            string strSQL = "select * from StokBirim";
            if (SqlWhere != "")
                strSQL += " where " + SqlWhere;
            strSQL += ";";

            SqlCommand scmd = new SqlCommand(strSQL, scn, trn);
            SqlDataReader sdr;
            try
            {
                sdr = scmd.ExecuteReader();
            }
            catch (SqlException sqlex)
            {
                scmd.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", sqlex);
            }

            if (sdr.Read() == true)
            {
                strResult = "Data.Found";

                // These unboxing casts need bigint for StokID, float for Carpan and Bolen, and bit
                // for Degisken and Siparis. Any other type throws InvalidCastException, which
                // nothing here catches.
                if (sdr["StokID"] != System.DBNull.Value)
                    m_lngStokID = (long)sdr["StokID"];

                if (sdr["Birim"] != System.DBNull.Value)
                    m_strBirim = sdr["Birim"].ToString();

                if (sdr["Carpan"] != System.DBNull.Value)
                    m_dblCarpan = (double)sdr["Carpan"];

                if (sdr["Bolen"] != System.DBNull.Value)
                    m_dblBolen = (double)sdr["Bolen"];

                if (sdr["Degisken"] != System.DBNull.Value)
                    m_blnDegisken = (bool)sdr["Degisken"];

                if (sdr["Siparis"] != System.DBNull.Value)
                    m_blnSiparis = (bool)sdr["Siparis"];
            }
            else
            {
                strResult = "Data.NotFound";
            }

            sdr.Close();
            sdr.Dispose();
            scmd.Dispose();

            // This check runs whether or not a row was found. For example, a row read with Carpan
            // 1 and Bolen 0 leaves Degisken true even if its column held false.
            if (m_dblBolen == 0 || m_dblCarpan == 0)
            {
                m_blnDegisken = true;
            }

            return new ResultInfo(true, strResult, null);
        }

        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            // The check runs again before writing, so the stored Degisken is true whenever either
            // value is 0, even if a caller set it false after Load.
            if (m_dblBolen == 0 || m_dblCarpan == 0)
            {
                m_blnDegisken = true;
            }

            string strResult = "";
            bool blnSQLUpdate = false;

            // The parameterized select fetches the row for the current key, and SqlCommandBuilder
            // derives the insert or update command from it.
            SqlDataAdapter sda = new SqlDataAdapter("select * from StokBirim where StokID=@StokID and Birim=@Birim", scn);
            sda.SelectCommand.Parameters.AddWithValue("@StokID", m_lngStokID);
            sda.SelectCommand.Parameters.AddWithValue("@Birim", m_strBirim);
            SqlCommandBuilder scb = new SqlCommandBuilder(sda);
            // Because trn is a pending local transaction on this connection, the select and each
            // generated command must carry it.
            sda.SelectCommand.Transaction = trn;
            DataTable dt = new DataTable();
            DataRow dr;

            try
            {
                sda.Fill(dt);
            }
            catch (SqlException sqlex)
            {
                dt.Dispose();
                scb.Dispose();
                sda.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", sqlex);
            }

            // If no row matches the key, a new row is inserted. Otherwise the first fetched row is
            // updated in place.
            if (dt.Rows.Count <= 0)
            {
                strResult = "DB.SqlInsert";

                sda.InsertCommand = scb.GetInsertCommand();
                sda.InsertCommand.Transaction = trn;
                dr = dt.NewRow();
            }
            else
            {
                strResult = "DB.SqlUpdate";

                blnSQLUpdate = true;

                sda.UpdateCommand = scb.GetUpdateCommand();
                sda.UpdateCommand.Transaction = trn;
                dr = dt.Rows[0];
            }

            dr["StokID"] = m_lngStokID;
            dr["Birim"] = m_strBirim;
            dr["Carpan"] = m_dblCarpan;
            dr["Bolen"] = m_dblBolen;
            dr["Degisken"] = m_blnDegisken;
            dr["Siparis"] = m_blnSiparis;

            // A fetched row already belongs to dt, so only a new row is added.
            if (blnSQLUpdate == false) dt.Rows.Add(dr);

            try
            {
                // A SqlException here returns DB.SqlInsert or DB.SqlUpdate, depending on the
                // branch taken above.
                sda.Update(dt);
                dt.AcceptChanges();
            }
            catch (SqlException sqlex)
            {
                dt.Dispose();
                scb.Dispose();
                sda.Dispose();
                return new ResultInfo(false, strResult, sqlex);
            }

            dt.Dispose();
            scb.Dispose();
            sda.Dispose();

            // If the StokKarti fails to load, the method returns failure coded NesneKayit.
            // Otherwise it returns the result of saving a Degisti change record.
            StokKarti sk = new StokKarti();
            if (sk.Load(scn, trn, "ID=" + m_lngStokID.ToString()).Success == false)
            {
                return new ResultInfo(false, "NesneKayit", null);
            }

            fenbeRel.NesneKayit nk = new fenbeRel.NesneKayit("Stok", sk.Tip.ToString(), m_lngStokID);
            nk.KayitIslem = NesneKayit.KayitIslemTipi.Degisti;
            nk.KayitZamani = DateTime.Now;

            return nk.Save(scn, trn);
        }

        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            // Kullanılıp kullanılmadığını denetlenecek bir değer kalmamıştır.
            return 0;
        }

        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            // The affected-row count is not checked, so deleting a key with no row still writes
            // the change record.
            SqlCommand scmd = new SqlCommand("delete from StokBirim where StokID=@StokID and Birim=@Birim", scn, trn);
            scmd.Parameters.AddWithValue("@StokID", m_lngStokID);
            scmd.Parameters.AddWithValue("@Birim", m_strBirim);

            try
            {
                scmd.ExecuteNonQuery();
            }

            catch (SqlException sqlex)
            {
                scmd.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", sqlex);
            }

            scmd.Dispose();

            StokKarti sk = new StokKarti();
            if (sk.Load(scn, trn, "ID=" + m_lngStokID.ToString()).Success == false)
            {
                return new ResultInfo(false, "NesneKayit", null);
            }

            fenbeRel.NesneKayit nk = new fenbeRel.NesneKayit("Stok", sk.Tip.ToString(), m_lngStokID);
            nk.KayitIslem = NesneKayit.KayitIslemTipi.Degisti;
            nk.KayitZamani = DateTime.Now;

            return nk.Save(scn, trn);
        }
    }
}
