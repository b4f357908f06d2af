/*
 * Loads StokGurupTanim rows into an in-memory list and looks up entries by group ID and code. Load
 * follows the same clear, query, fill and convert steps as StokFiyatList.Load and reports SQL
 * errors and the row count through ResultInfo. IndexOf and the two-key indexer then search the
 * loaded items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    internal class StokGurupTanimList : List<StokGurupTanim>
    {
        internal void Init()
        {
            Clear();
        }

        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            Init();

            string SqlQuery = "select * from StokGurupTanim";
            if (SqlWhere != "") SqlQuery = SqlQuery + " where " + SqlWhere;
            if (SqlOrder != "") SqlQuery = SqlQuery + " order by " + SqlOrder;
            SqlQuery = SqlQuery + ";";

            DataTable tbl = new DataTable();
            SqlDataAdapter adp = new SqlDataAdapter(SqlQuery, scn);
            adp.SelectCommand.Transaction = trn;
            try
            {
                adp.Fill(tbl);
            }
            catch (SqlException sqlErr)
            {
                tbl.Dispose();
                adp.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", sqlErr);
            }
            adp.Dispose();

            string strResult = tbl.Rows.Count.ToString();
            foreach (DataRow row in tbl.Rows)
            {
                // Kod is trimmed here, and a null Kod becomes an empty string through
                // DBNull.ToString. Since IndexOf compares Kod with ordinal, case-sensitive
                // equality, a lookup key must match in case but needs no padding.
                StokGurupTanim newItem = new StokGurupTanim((Int64)row["ID"], (Int64)row["GurupID"], row["Kod"].ToString().Trim());
                // Isim, SiraNo and POSIsim are optional; a null column leaves the property
                // untouched.
                if (row["Isim"] != DBNull.Value) newItem.Isim = row["Isim"].ToString().Trim();
                if (row["SiraNo"] != DBNull.Value) newItem.SiraNo = (int)row["SiraNo"];
                if (row["POSIsim"] != DBNull.Value) newItem.POSIsim = row["POSIsim"].ToString().Trim();
                Add(newItem);
            }
            tbl.Dispose();
            return new ResultInfo(true, strResult, null);
        }

        /// <summary>
        /// Only GurupID and Kod are compared. If several items share both, the first in list order
        /// wins, and -1 means none matched.
        /// </summary>
        internal int IndexOf(Int64 GurupID, string Kod)
        {
            Boolean fnd;
            foreach (StokGurupTanim item in this)
            {
                fnd = true;
                if (item.GurupID != GurupID) fnd = false;
                if (item.Kod != Kod) fnd = false;
                if (fnd) return IndexOf(item);
            }
            return -1;
        }

        internal virtual StokGurupTanim this[Int64 GurupID, string Kod]
        {
            get
            {
                int index = IndexOf(GurupID, Kod);
                // A missing key gives null rather than an exception.
                if (index < 0) return null;
                return this[index];
            }
        }
    }
}
