/*
 * Reads rows of the StokKriter table into this list and looks entries up by their four-part key
 * (StokID, KriterTip, GurupNo, KriterNo). Load clears the list, builds a select from optional
 * where and order fragments, fills a DataTable inside the caller's transaction and converts each
 * row. IndexOf and the four-key indexer then scan whatever Load produced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace fenbeRel
{
    internal class StokKriterList : List<StokKriter>
    {
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// An empty SqlWhere or SqlOrder omits that clause; for example SqlWhere "StokID = 5" with
        /// an empty SqlOrder gives "select * from StokKriter where StokID = 5;". The list is
        /// cleared first, so it stays empty after a failed query.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn,
                                 string SqlWhere, string SqlOrder)
        {
            Init();

            //-----------------------------------------------------------------------
            // SQL Komutunu oluştur
            //-----------------------------------------------------------------------
            String SqlComm = "select * from StokKriter";

            if (SqlWhere != "")
                SqlComm = SqlComm + " where " + SqlWhere;

            if (SqlOrder != "")
                SqlComm = SqlComm + " order by " + SqlOrder;
            SqlComm = SqlComm + ";";

            //-----------------------------------------------------------------------
            // SQL Sorgusunu çalıştır
            //-----------------------------------------------------------------------
            DataTable dt = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter(SqlComm, scn);
            // SqlClient requires a command on a connection with a pending transaction to carry
            // that transaction, so trn must be the one open on scn.
            da.SelectCommand.Transaction = trn;
            try
            {
                // Only SqlException becomes a failed ResultInfo; any other exception propagates to
                // the caller.
                da.Fill(dt);
            }
            catch (SqlException e)
            {
                dt.Dispose();
                da.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }

            da.Dispose();

            //-----------------------------------------------------------------------
            // Dataset'i oku
            //-----------------------------------------------------------------------
            string XC = dt.Rows.Count.ToString();
            StokKriter StokKriter2;
            foreach (DataRow dr in dt.Rows)
            {
                // Key columns are cast directly, so a NULL key column throws. KriterTip is
                // trimmed, so IndexOf callers must pass trimmed text.
                StokKriter2 = new StokKriter((long)dr["StokID"], dr["KriterTip"].ToString().Trim(), (int)dr["GurupNo"], (int)dr["KriterNo"]);

                if (dr["Gurup"] != DBNull.Value) StokKriter2.Gurup = dr["Gurup"].ToString().Trim();
                if (dr["Kriter"] != DBNull.Value) StokKriter2.Kriter = dr["Kriter"].ToString().Trim();

                if (dr["FiyatYuzde"] != DBNull.Value) StokKriter2.FiyatYuzde = (double)dr["FiyatYuzde"];
                if (dr["FiyatTutar"] != DBNull.Value) StokKriter2.FiyatTutar = (double)dr["FiyatTutar"];

                if (dr["ReceteID"] != DBNull.Value) StokKriter2.ReceteID = (long)dr["ReceteID"];
 
                this.Add(StokKriter2);
            }
            dt.Dispose();

            // On success the second argument carries the number of rows read, as text.
            return new ResultInfo(true, XC, null);
        }

        /// <summary>
        /// Linear scan for the first element whose four key fields all match, or -1; the string
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        internal int IndexOf(long StokID, string KriterTip, int GurupNo, int KriterNo)
        {
            Boolean EQ;
            foreach (StokKriter X in this)
            {
                EQ = true;
                if (X.StokID != StokID) EQ = false;
                if (X.KriterTip != KriterTip) EQ = false;
                if (X.GurupNo != GurupNo) EQ = false;
                if (X.KriterNo != KriterNo) EQ = false;

                if (EQ) return base.IndexOf(X);
            }

            return -1;
        }

        internal virtual StokKriter this[long StokID, string KriterTip, int GurupNo, int KriterNo]
        {
            get
            {
                Int32 Index = IndexOf(StokID, KriterTip, GurupNo, KriterNo);
                // Unlike the integer indexer, a missing key yields null rather than an exception.
                if (Index < 0) return null;
                return this[Index];
            }
        }
    }
}
