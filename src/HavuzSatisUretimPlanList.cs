/*
 * Reads rows of HavuzSatisUretimPlan into a list of read-only plan objects. Load empties the list
 * first, builds the query from optional where and order text, fills a DataTable inside the
 * caller's transaction and turns each row into one HavuzSatisUretimPlan.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// Sales production plans read from HavuzSatisUretimPlan.
    /// </summary>
    internal class HavuzSatisUretimPlanList : List<HavuzSatisUretimPlan>
    {
        internal void Init()
        {
            Clear();
        }

        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder = "")
        {
            Init();
            string strSql = "select * from HavuzSatisUretimPlan";
            // An empty SqlWhere or SqlOrder drops that clause; for SqlWhere "SatisDepoID=7" and no
            // order the query becomes "select * from HavuzSatisUretimPlan where SatisDepoID=7;".
            if (SqlWhere != "")
            {
                strSql = strSql + " where " + SqlWhere;
            }
            if (SqlOrder != "")
            {
                strSql = strSql + " order by " + SqlOrder;
            }
            strSql = strSql + ";";
            DataTable objTable = new DataTable();
            SqlDataAdapter objAdapter = new SqlDataAdapter(strSql, scn);
            objAdapter.SelectCommand.Transaction = trn;
            try
            {
                objAdapter.Fill(objTable);
            }
            catch (SqlException ex)
            {
                objTable.Dispose();
                objAdapter.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", ex);
            }
            objAdapter.Dispose();
            // On success the result text is the row count, e.g. "3" for three plans; a failed
            // select returns the DB.SqlSelect tag, and the list stays empty because Init ran
            // first.
            string strRetVal = objTable.Rows.Count.ToString();
            HavuzSatisUretimPlan Nesne;
            foreach (DataRow objRow in objTable.Rows)
            {
                // The casts have no DBNull check, so every row needs non-null values of exactly
                // these stored types (bigint for long, int for int) or the loop throws
                // InvalidCastException.
                Nesne = new HavuzSatisUretimPlan((long)objRow["SatisDepoID"], (long)objRow["UretimDepoID"], (long)objRow["ReceteID"], (int)objRow["UretimNo"], (int)objRow["VardiyaNo"]);
                Add(Nesne);
            }
            objTable.Dispose();
            return new ResultInfo(true, strRetVal, null);
        }
    }
}
