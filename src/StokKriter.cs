/*
 * Holds one StokKriter row, keyed by StokID, KriterTip, GurupNo and KriterNo, and moves it to and
 * from SQL Server on a connection and transaction that the caller supplies. The key fields are set
 * only by a constructor or by Load, while Gurup, Kriter, the two price fields and ReceteID stay
 * editable. Save and Delete find the row by that same four-column key. After a successful database
 * write, each of them loads the StokKarti whose ID is StokID and writes a NesneKayit entry inside
 * the same transaction.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace fenbeRel
{
    internal class StokKriter
    {
        #region Variable Declaration

        private long m_lngStokID;
        private string m_strKriterTip;
        private int m_intGurupNo;
        private string m_strGurup;
        private int m_intKriterNo;
        private string m_strKriter;
        private double m_dblFiyatYuzde;
        private double m_dblFiyatTutar;
        private long m_lngReceteID;

        #endregion

        #region Properties

        internal long StokID
        {
            get { return m_lngStokID; }
        }
        internal string KriterTip
        {
            // Trims only on read, because the constructors store KriterTip exactly as given, and
            // that stored value is what the key comparisons use. A null KriterTip makes this
            // getter throw.
            get { return m_strKriterTip.Trim(); }
        }
        internal int GurupNo
        {
            get { return m_intGurupNo; }
        }
        internal string Gurup
        {
            get { return m_strGurup.Trim(); }
            // Trims on write, so a null value throws a NullReferenceException here.
            set { m_strGurup = value.Trim(); }
        }
        internal int KriterNo
        {
            get { return m_intKriterNo; }
        }
        internal string Kriter
        {
            get { return m_strKriter.Trim(); }
            set { m_strKriter = value.Trim(); }
        }
        internal double FiyatYuzde
        {
            get { return m_dblFiyatYuzde; }
            set { m_dblFiyatYuzde = value; }
        }
        internal double FiyatTutar
        {
            get { return m_dblFiyatTutar; }
            set { m_dblFiyatTutar = value; }
        }
        internal long ReceteID
        {
            get { return m_lngReceteID; }
            set { m_lngReceteID = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The zeros and empty strings set here survive when Load finds no row or meets a NULL
        /// column. The empty strings also keep the trimming getters from throwing.
        /// </summary>
        private void Init()
        {
            m_lngStokID=0;
            m_strKriterTip="";
            m_intGurupNo=0;
            m_strGurup="";
            m_intKriterNo=0;
            m_strKriter="";
            m_dblFiyatYuzde=0;
            m_dblFiyatTutar=0;
            m_lngReceteID=0;
        }

        internal StokKriter()
        {
            Init();
        }

        /// <summary>
        /// Sets only the key and leaves the data fields at their Init values. Save writes every
        /// field, so saving without using the setters first overwrites any stored Gurup, Kriter,
        /// prices and ReceteID with these defaults.
        /// </summary>
        internal StokKriter(long StokID, string KriterTip, int GurupNo, int KriterNo)
        {
            Init();
            m_lngStokID=StokID;
            m_strKriterTip = KriterTip;
            m_intGurupNo = GurupNo;
            m_intKriterNo = KriterNo;
        }

        internal StokKriter(SqlConnection scn, SqlTransaction trn, long StokID, string KriterTip, int GurupNo, int KriterNo)
        {
            Init();

            m_lngStokID = StokID;
            m_strKriterTip = KriterTip;
            m_intGurupNo = GurupNo;
            m_intKriterNo = KriterNo;

            // Single quotes in KriterTip are doubled inside the literal, so a'b is compared as
            // 'a''b'. The result of Load is not kept, so a caller can tell a missing row only by
            // the data fields staying at their defaults.
            Load(scn, trn, "StokID=" + this.m_lngStokID.ToString() + " and KriterTip='" + this.m_strKriterTip.ToString().Replace("'", "''") + "' and GurupNo=" + this.m_intGurupNo.ToString() + " and KriterNo=" + this.m_intKriterNo.ToString());
        }

        /// <summary>
        /// Runs select * with the given filter, or over the whole table when SqlWhere is empty, and
        /// copies only the first row returned. Found and not found both return success, told apart
        /// by the info text. Only a SqlException raised while the query executes gives a failure.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strInfoArea = "";
            string strSelect = "select * from StokKriter";

            if (SqlWhere != "")
            {
                strSelect = strSelect + " where " + SqlWhere;
            }

            strSelect = strSelect + ";";

            SqlCommand cmd = new SqlCommand(strSelect, scn, trn);

            SqlDataReader dr;

            try
            {
                dr = cmd.ExecuteReader();
            }
            catch (SqlException e)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }

            if (dr.Read())
            {
                strInfoArea = "Data.Found";

                // Each cast unboxes, so a column must hold exactly the named CLR type (bigint for
                // long, int for int, float for double), or an InvalidCastException escapes. NULL
                // columns leave the current field unchanged.
                if (dr["StokID"] != DBNull.Value) { this.m_lngStokID = (long)dr["StokID"]; }
                if (dr["KriterTip"] != DBNull.Value) { this.m_strKriterTip = dr["KriterTip"].ToString(); }
                if (dr["GurupNo"] != DBNull.Value) { this.m_intGurupNo = (int)dr["GurupNo"]; }
                if (dr["Gurup"] != DBNull.Value) { this.m_strGurup = dr["Gurup"].ToString(); }
                if (dr["KriterNo"] != DBNull.Value) { this.m_intKriterNo = (int)dr["KriterNo"]; }
                if (dr["Kriter"] != DBNull.Value) { this.m_strKriter = dr["Kriter"].ToString(); }
                if (dr["FiyatYuzde"] != DBNull.Value) { this.m_dblFiyatYuzde = (double)dr["FiyatYuzde"]; }
                if (dr["FiyatTutar"] != DBNull.Value) { this.m_dblFiyatTutar = (double)dr["FiyatTutar"]; }
                if (dr["ReceteID"] != DBNull.Value) { this.m_lngReceteID = (long)dr["ReceteID"]; }
            }
            else
            {
                strInfoArea = "Data.NotFound";
            }

            dr.Close(); dr.Dispose();

            return new ResultInfo(true, strInfoArea, null);
        }

        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            string strInfoArea = "";
            bool upd = false;

            // The command builder derives the insert and update statements from this select, with
            // KriterTip passed as a parameter.
            SqlDataAdapter da = new SqlDataAdapter("select * from StokKriter where StokID=" + this.m_lngStokID.ToString() + " and KriterTip=@KriterTip and GurupNo=" + this.m_intGurupNo.ToString() + " and KriterNo=" + this.m_intKriterNo.ToString(), scn);
            da.SelectCommand.Parameters.AddWithValue("@KriterTip", this.m_strKriterTip.ToString());
            SqlCommandBuilder cmdb = new SqlCommandBuilder(da);
            // The connection is inside trn, so every command run on it must carry trn. The select
            // gets it here, and the generated command gets it once it is chosen.
            da.SelectCommand.Transaction = trn;
            DataTable dt = new DataTable();
            DataRow dr;

            try
            {
                da.Fill(dt);
            }
            catch (SqlException e)
            {
                dt.Dispose(); cmdb.Dispose(); da.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }

            // No match means a new row is inserted; otherwise row 0 is overwritten. upd ensures
            // that only the new row is added to the table.
            if (dt.Rows.Count <= 0)
            {
                strInfoArea = "DB.SqlInsert";
                da.InsertCommand = cmdb.GetInsertCommand();
                da.InsertCommand.Transaction = trn;

                dr = dt.NewRow();
            }
            else
            {
                strInfoArea = "DB.SqlUpdate";
                upd = true;
                da.UpdateCommand = cmdb.GetUpdateCommand();
                da.UpdateCommand.Transaction = trn;

                dr = dt.Rows[0];
            }

            dr["StokID"] = this.m_lngStokID;
            dr["KriterTip"] = this.m_strKriterTip;
            dr["GurupNo"] = this.m_intGurupNo;
            dr["Gurup"] = this.m_strGurup;
            dr["KriterNo"] = this.m_intKriterNo;
            dr["Kriter"] = this.m_strKriter;
            dr["FiyatYuzde"] = this.m_dblFiyatYuzde;
            dr["FiyatTutar"] = this.m_dblFiyatTutar;
            dr["ReceteID"] = this.m_lngReceteID;

            if (!upd) { dt.Rows.Add(dr); }

            try
            {
                da.Update(dt);
                dt.AcceptChanges();
            }
            catch (SqlException e)
            {
                dt.Dispose(); cmdb.Dispose(); da.Dispose();
                return new ResultInfo(false, strInfoArea, e);
            }

            dt.Dispose(); cmdb.Dispose(); da.Dispose();

            // The row write is already pending in trn, so a failure from here on leaves it for the
            // caller to roll back or commit. The method's result is the result of saving the
            // NesneKayit entry.
            StokKarti stk = new StokKarti();
            if (!stk.Load(scn, trn, "ID=" + this.m_lngStokID).Success) { return new ResultInfo(false, "NesneKayit", null); }

            NesneKayit nk = new NesneKayit("Stok", stk.Tip.ToString(), this.m_lngStokID);
            nk.KayitIslem = NesneKayit.KayitIslemTipi.Degisti;
            nk.KayitZamani = DateTime.Now;
            return nk.Save(scn, trn);
        }

        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            return 0;
        }

        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            // The affected-row count is never checked, so a key with no row still goes on to write
            // the NesneKayit entry and can return success.
            SqlCommand cmd = new SqlCommand("delete from StokKriter where StokID=" + this.m_lngStokID.ToString() + " and KriterTip=@KriterTip and GurupNo=" + this.m_intGurupNo.ToString() + " and KriterNo=" + this.m_intKriterNo.ToString(), scn, trn);
            cmd.Parameters.AddWithValue("@KriterTip", this.m_strKriterTip.ToString());

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", e);
            }

            cmd.Dispose();

            StokKarti stk = new StokKarti();
            if (!stk.Load(scn, trn, "ID=" + this.m_lngStokID).Success) { return new ResultInfo(false, "NesneKayit", null); }

            NesneKayit nk = new NesneKayit("Stok", stk.Tip.ToString(), this.m_lngStokID);
            // Records Degisti, the same kind that Save records, and does not record a delete kind.
            nk.KayitIslem = NesneKayit.KayitIslemTipi.Degisti;
            nk.KayitZamani = DateTime.Now;
            return nk.Save(scn, trn);
        }

        #endregion

    }
}
