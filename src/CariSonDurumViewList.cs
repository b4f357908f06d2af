/*
 * Reads rows of CariSonDurumView into this list and lets callers find an entry by its three-part
 * key of CariID, Tarih and ParaBirimi. Load must run first, because IndexOf and the three-key
 * indexer only scan what it left in the list.
 */
using System;
using System.Data.SqlClient;

namespace fenbeRel
{
    internal class CariSonDurumViewList : System.Collections.Generic.List<CariSonDurumView>
    {
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// Builds the select from optional where and order fragments, where an empty string means
        /// that clause is left out, and runs it inside the given transaction. The list is cleared
        /// first, so a failed query leaves it empty and returns a failed ResultInfo carrying the
        /// SqlException. Success returns the row count as text, for example "0" when nothing
        /// matched.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, String SqlWhere, String SqlOrder)
        {
            Init();
            String strSQL = "select * from CariSonDurumView";
            if (SqlWhere != "") { strSQL = strSQL + " where " + SqlWhere; }
            if (SqlOrder != "") { strSQL = strSQL + " order by " + SqlOrder; }
            strSQL = strSQL + ";";

            System.Data.DataTable dt = new System.Data.DataTable();
            SqlDataAdapter da = new SqlDataAdapter(strSQL, scn);
            da.SelectCommand.Transaction = trn;
            try { da.Fill(dt); }
            catch (SqlException ex) { dt.Dispose(); da.Dispose(); return new ResultInfo(false, "DB.SqlSelect", ex); }
            da.Dispose();

            String strSonuc = dt.Rows.Count.ToString();
            foreach (System.Data.DataRow rw in dt.Rows)
            {
                // The three key columns are cast directly because the constructor needs them. Each
                // other column is copied only when it is not DBNull; otherwise the object keeps
                // its own default.
                CariSonDurumView obj = new CariSonDurumView((Int64)rw["CariID"], (DateTime)rw["Tarih"], (String)rw["ParaBirimi"]);
                if (rw["CariKod"] != DBNull.Value) { obj.CariKod = (String)rw["CariKod"]; }
                if (rw["CariTip"] != DBNull.Value) { obj.CariTip = (Int32)rw["CariTip"]; }
                if (rw["CariKisaUnvan"] != DBNull.Value) { obj.CariKisaUnvan = (String)rw["CariKisaUnvan"]; }
                if (rw["ToplamBorc"] != DBNull.Value) { obj.ToplamBorc = (Double)rw["ToplamBorc"]; }
                if (rw["ToplamAlacak"] != DBNull.Value) { obj.ToplamAlacak = (Double)rw["ToplamAlacak"]; }
                if (rw["ToplamRiskBorc"] != DBNull.Value) { obj.ToplamRiskBorc = (Double)rw["ToplamRiskBorc"]; }
                if (rw["ToplamRiskAlacak"] != DBNull.Value) { obj.ToplamRiskAlacak = (Double)rw["ToplamRiskAlacak"]; }
                this.Add(obj);
            }
            dt.Dispose();

            return new ResultInfo(true, strSonuc, null);
        }

        /// <summary>
        /// Linear scan that returns the position of the first entry whose three keys all equal the
        /// arguments, or -1 if none does; the indexer below turns -1 into null.
        /// </summary>
        internal Int32 IndexOf(Int64 CariID, DateTime Tarih, String ParaBirimi)
        {
            foreach (CariSonDurumView obj in this)
            {
                Boolean blnSonuc = true;
                if (obj.CariID != CariID) { blnSonuc = false; }
                if (obj.Tarih != Tarih) { blnSonuc = false; }
                if (obj.ParaBirimi != ParaBirimi) { blnSonuc = false; }
                if (blnSonuc) { return base.IndexOf(obj); }
            }
            return -1;
        }
        internal virtual CariSonDurumView this[Int64 CariID, DateTime Tarih, String ParaBirimi]
        {
            get { Int32 intIndex = IndexOf(CariID, Tarih, ParaBirimi); if (intIndex < 0) { return null; } return this[intIndex]; }
        }
    }
}
