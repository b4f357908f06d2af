using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// Provides a strongly-typed collection of <see cref="StokIslemPlan"/> objects.
    /// </summary>
    internal class StokIslemPlanList : List<StokIslemPlan>
    {
        /// <summary>
        /// .Net default constructor method.
        /// </summary>
        public StokIslemPlanList() : base() { }
        /// <summary>
        /// Clears all the collection and then initializes new values.
        /// </summary>
        internal void Init()
        {
            this.Clear();
        }
        /// <summary>
        /// Sql select all objects in database table with parameters and load collection. If SqlOrder is empty then no order clause in Sql select command.
        /// </summary>
        /// <param name="scn">Active sql database connection.</param>
        /// <param name="trn">Pending sql transaction with sql database.</param>
        /// <param name="SqlWhere">A "sql where clause" without the where keyword.</param>
        /// <param name="SqlOrder">A "sql order clause" without the order keywords.</param>
        /// <returns>A successful result holding the loaded row count, or a failed result holding the sql exception.</returns>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            // The collection is cleared before the query runs, so a failed query leaves it empty
            // rather than holding the previous load.
            Init();
            string sqlComm = "select * from StokIslemPlan";
            // Only an empty string leaves out the where clause; any other text is appended as it
            // is.
            if (SqlWhere != "")
            {
                sqlComm = sqlComm + " where " + SqlWhere;
            }
            if (SqlOrder != "")
            {
                sqlComm = sqlComm + " order by " + SqlOrder;
            }
            sqlComm = sqlComm + ";";
            DataTable dt = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter(sqlComm, scn);
            // The select has to join the pending transaction, because SqlClient refuses a command
            // on a connection with an open transaction unless the command is attached to it.
            da.SelectCommand.Transaction = trn;
            try
            {
                da.Fill(dt);
            }
            catch (SqlException ex)
            {
                dt.Dispose();
                da.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", ex);
            }
            finally
            {
                da.Dispose();
            }
            // The count is taken before the rows are turned into objects, so a successful result
            // carries the number of rows read as text, for example "12".
            string connS = dt.Rows.Count.ToString();
            StokIslemPlan obj;
            foreach (DataRow dr in dt.Rows)
            {
                // Islem, DepoID, IslemGun, IslemNo and StokID are unboxed directly, so a DBNull in
                // any of them throws InvalidCastException. DepoID and StokID must come back as
                // bigint and IslemGun and IslemNo as int, or the casts fail. Only Gurup and SiraNo
                // may be null.
                obj = new StokIslemPlan(dr["Islem"].ToString().Trim(), (long)dr["DepoID"], (int)dr["IslemGun"], (int)dr["IslemNo"], (long)dr["StokID"]);
                if (dr["Gurup"] != DBNull.Value) obj.Gurup = dr["Gurup"].ToString().Trim();
                if (dr["SiraNo"] != DBNull.Value) obj.SiraNo = (long)dr["SiraNo"];
                this.Add(obj);
            }
            dt.Dispose();
            return new ResultInfo(true, connS, null);
        }
        /// <summary>
        /// Finds object index in the collection.
        /// </summary>
        /// <param name="Islem">Islem</param>
        /// <param name="DepoID">DepoID</param>
        /// <param name="IslemGun">IslemGun</param>
        /// <param name="IslemNo">IslemNo</param>
        /// <param name="StokID">StokID</param>
        /// <returns>Object index in collection, if it does not find then sets it -1.</returns>
        internal int IndexOf(string Islem, long DepoID, int IslemGun, int IslemNo, long StokID)
        {
            bool found;
            foreach (StokIslemPlan obj in this)
            {
                // An item matches only when all five key fields are equal, and the first match in
                // list order wins.
                found = true;
                if (obj.Islem != Islem) found = false;
                if (obj.DepoID != DepoID) found = false;
                if (obj.IslemGun != IslemGun) found = false;
                if (obj.IslemNo != IslemNo) found = false;
                if (obj.StokID != StokID) found = false;
                if (found == true) return this.IndexOf(obj);
            }
            return -1;
        }
        /// <summary>
        /// Finds object in the collection.
        /// </summary>
        /// <param name="Islem">Islem</param>
        /// <param name="DepoID">DepoID</param>
        /// <param name="IslemGun">IslemGun</param>
        /// <param name="IslemNo">IslemNo</param>
        /// <param name="StokID">StokID</param>
        /// <returns><see cref="StokIslemPlan"/> object. If it is not found then sets it null value.</returns>
        internal virtual StokIslemPlan this[string Islem, long DepoID, int IslemGun, int IslemNo, long StokID]
        {
            get
            {
                int i = IndexOf(Islem, DepoID, IslemGun, IslemNo, StokID);
                // Returns null when no item has the five-part key.
                if (i < 0) return null;
                return this[i];
            }
        }
    }
}
