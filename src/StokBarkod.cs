/*
 * Keeps one StokBarkod table row in memory, keyed by StokID, StokBirim and Barkod together, and
 * moves it to and from SQL Server through a connection and transaction that the caller supplies.
 * Load fills the fields from the first row that a WHERE text matches. Save inserts or updates the
 * row for the current key, and Delete removes it. After either write, the code loads the StokKarti
 * whose ID equals StokID and saves a NesneKayit marked Degisti, so the change record lands in the
 * same transaction. Each result comes back as a ResultInfo that carries a code string and any
 * SqlException.
 */
using System;

using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    class StokBarkod
    {
        /// <summary>
        /// Load unboxes the BarkodTip column straight into this enum, so that column must yield an
        /// int that holds one of these numeric values.
        /// </summary>
        internal enum BarkodTipi
        {
            EAN8 = 110,
            EAN13 = 120,
            Code39 = 210,
            Code93 = 220,
            Code128 = 230,
        }

        /// <summary>
        /// StokID, StokBirim and Barkod form the key that Save and Delete match on. They have
        /// getters only, so they change only through a constructor or through a Load that finds a
        /// row.
        /// </summary>
        private long m_lngStokID;
        private string m_strStokBirim;
        private string m_strBarkod;

        /// <summary>
        /// Save writes all of these fields. Load overwrites only those whose column is not NULL.
        /// </summary>
        private BarkodTipi m_objBarkodTip;
        private string m_strBarkodFormat;
        private double m_dblMiktarCarpan;
        private double m_dblFiyatCarpan;

        internal long StokID
        {
            get { return m_lngStokID; }
        }

        internal string StokBirim
        {
            // Load copies column text without trimming, so trimming here on every read removes any
            // padding that comes from the database.
            get { return m_strStokBirim.Trim(); }
        }

        internal string Barkod
        {
            get { return m_strBarkod.Trim(); }
        }

        internal BarkodTipi BarkodTip
        {
            get { return m_objBarkodTip; }
            set { m_objBarkodTip = value; }
        }

        internal string BarkodFormat
        {
            get { return m_strBarkodFormat.Trim(); }
            // Trim is called on the incoming value, so a null value throws here.
            set { m_strBarkodFormat = value.Trim(); }
        }

        internal double MiktarCarpan
        {
            get { return m_dblMiktarCarpan; }
            set { m_dblMiktarCarpan = value; }
        }

        internal double FiyatCarpan
        {
            get { return m_dblFiyatCarpan; }
            set { m_dblFiyatCarpan = value; }
        }

        /// <summary>
        /// Every constructor starts from these defaults, and BarkodTip starts as EAN13. Load keeps
        /// a default for any column that reads NULL.
        /// </summary>
        private void Init()
        {
            m_lngStokID = 0;
            m_strStokBirim = "";
            m_strBarkod = "";
            m_objBarkodTip = BarkodTipi.EAN13;
            m_strBarkodFormat = "";
            m_dblMiktarCarpan = 0;
            m_dblFiyatCarpan = 0;
        }

        internal StokBarkod()
        {
            Init();
        }

        /// <summary>
        /// Sets only the key and does not touch the database. A null StokBirim or Barkod throws on
        /// Trim.
        /// </summary>
        internal StokBarkod(long StokID, string StokBirim, string Barkod)
        {
            Init();
            m_lngStokID = StokID;
            m_strStokBirim = StokBirim.Trim();
            m_strBarkod = Barkod.Trim();
        }

        internal StokBarkod(SqlConnection scn, SqlTransaction trn, long StokID, string StokBirim, string Barkod)
        {
            Init();
            m_lngStokID = StokID;
            m_strStokBirim = StokBirim.Trim();
            m_strBarkod = Barkod.Trim();

            // Single quotes are doubled, so a Barkod of A'B becomes 'A''B' inside the literal. The
            // ResultInfo from Load is dropped, so a failed or empty load leaves the key plus the
            // Init defaults.
            Load(scn, trn, "StokID=" + m_lngStokID.ToString() + " and StokBirim='" + m_strStokBirim.Replace("'", "''") + "' and Barkod='" + m_strBarkod.Replace("'", "''") + "'");
        }

        /// <summary>
        /// SqlWhere is appended after "where" as raw text, and an empty string selects the whole
        /// table. Only the first row read is used.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, String SqlWhere)
        {
            string strResult = "";
            string strSQL = "select * from StokBarkod";
            if (SqlWhere != "")
                strSQL += " where " + SqlWhere;
            strSQL += ";";

            SqlCommand scmd = new SqlCommand(strSQL, scn, trn);
            SqlDataReader sdr;
            try
            {
                // Only a SqlException is caught here, and it returns failure with the code
                // DB.SqlSelect. Any other exception propagates.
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

                // These casts unbox, so the column types must match exactly: bigint for StokID and
                // float for MiktarCarpan and FiyatCarpan. A mismatch throws InvalidCastException,
                // which nothing here catches.
                if (sdr["StokID"] != System.DBNull.Value)
                    m_lngStokID = (long)sdr["StokID"];

                if (sdr["StokBirim"] != System.DBNull.Value)
                    m_strStokBirim = sdr["StokBirim"].ToString();

                if (sdr["Barkod"] != System.DBNull.Value)
                    m_strBarkod = sdr["Barkod"].ToString();

                if (sdr["BarkodTip"] != System.DBNull.Value)
                    m_objBarkodTip = (BarkodTipi)sdr["BarkodTip"];
                
                if (sdr["BarkodFormat"] != System.DBNull.Value)
                    m_strBarkodFormat = sdr["BarkodFormat"].ToString();

                if (sdr["MiktarCarpan"] != System.DBNull.Value)
                    m_dblMiktarCarpan = (double)sdr["MiktarCarpan"];

                if (sdr["FiyatCarpan"] != System.DBNull.Value)
                    m_dblFiyatCarpan = (double)sdr["FiyatCarpan"];
            }
            else
            {
                strResult = "Data.NotFound";
            }

            sdr.Close();
            sdr.Dispose();

            // Success is true whether or not a row was found. Callers tell the two cases apart by
            // the Data.Found or Data.NotFound code.
            return new ResultInfo(true, strResult, null);
        }

        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            string strResult = "";
            bool blnSQLUpdate = false;

            // The parameterized select fetches the stored row for the current key.
            // SqlCommandBuilder then derives the insert or update command from this select, which
            // needs the table's key columns in its result.
            SqlDataAdapter sda = new SqlDataAdapter("select * from StokBarkod where StokID=@StokID and StokBirim=@StokBirim and Barkod=@Barkod", scn);
            sda.SelectCommand.Parameters.AddWithValue("@StokID", m_lngStokID);
            sda.SelectCommand.Parameters.AddWithValue("@StokBirim", m_strStokBirim);
            sda.SelectCommand.Parameters.AddWithValue("@Barkod", m_strBarkod);
            SqlCommandBuilder scb = new SqlCommandBuilder(sda);
            // A command that runs on a connection with a pending local transaction must carry that
            // transaction. For this reason the select and each generated command get trn.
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

            // If no row matches the key, a fresh row is inserted. Otherwise the first fetched row
            // is edited in place and written by the update command.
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
            dr["StokBirim"] = m_strStokBirim;
            dr["Barkod"] = m_strBarkod;
            dr["BarkodTip"] = m_objBarkodTip;
            dr["BarkodFormat"] = m_strBarkodFormat;
            dr["MiktarCarpan"] = m_dblMiktarCarpan;
            dr["FiyatCarpan"] = m_dblFiyatCarpan;

            // Only a new row is added. A fetched row already belongs to dt, and the edits above
            // mark it modified.
            if (blnSQLUpdate == false) dt.Rows.Add(dr);

            try
            {
                // A SqlException here returns the DB.SqlInsert or DB.SqlUpdate code chosen above.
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

            // The change record needs the StokKarti's Tip. If that load fails, the method returns
            // failure coded NesneKayit, while the StokBarkod write is already made inside trn.
            StokKarti sk = new StokKarti();
            if (sk.Load(scn, trn, "ID=" + m_lngStokID.ToString()).Success == false)
            {
                return new ResultInfo(false, "NesneKayit", null);
            }

            fenbeRel.NesneKayit nk = new fenbeRel.NesneKayit("Stok", sk.Tip.ToString(), m_lngStokID);
            nk.KayitIslem = NesneKayit.KayitIslemTipi.Degisti;
            nk.KayitZamani = DateTime.Now;

            // Save's final result is the result of saving the change record.
            return nk.Save(scn, trn);
        }

        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            // Kullanılıp kullanılmadığını denetlenecek bir değer kalmamıştır.
            return 0;
        }

        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            // Rows are deleted by the full key. The affected-row count is not checked, so a key
            // with no row still goes on to write the change record.
            SqlCommand scmd = new SqlCommand("delete from StokBarkod where StokID=@StokID and StokBirim=@StokBirim and Barkod=@Barkod", scn, trn);
            scmd.Parameters.AddWithValue("@StokID", m_lngStokID);
            scmd.Parameters.AddWithValue("@StokBirim", m_strStokBirim);
            scmd.Parameters.AddWithValue("@Barkod", m_strBarkod);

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

            // Writes the same change record as Save, with KayitIslem set to Degisti.
            fenbeRel.NesneKayit nk = new fenbeRel.NesneKayit("Stok", sk.Tip.ToString(), m_lngStokID);
            nk.KayitIslem = NesneKayit.KayitIslemTipi.Degisti;
            nk.KayitZamani = DateTime.Now;

            return nk.Save(scn, trn);
        }
    }
}
