/*
 * Fills this list from StokSonDurumView and finds an entry by its four-part key of StokID,
 * BayatStok, DepoID and Tarih. Lookups see only what the latest Load put in the list.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    internal class StokSonDurumViewList : System.Collections.Generic.List<StokSonDurumView>
    {
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// Clears the list, appends where and order by only for non-empty arguments, and fills a
        /// DataTable under the given transaction. On SqlException both the table and the adapter
        /// are disposed, and a failed ResultInfo tagged DB.SqlSelect is returned with the list
        /// empty. Otherwise the message text is the number of rows read.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, String SqlWhere, String SqlOrder)
        {
            Init();
            String strSQL = "select * from StokSonDurumView";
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
                // StokID, BayatStok, DepoID and Tarih go to the constructor and are cast without a
                // null check. Each other column is assigned only when the row holds a value.
                StokSonDurumView obj = new StokSonDurumView((Int64)rw["StokID"], (Boolean)rw["BayatStok"], (Int64)rw["DepoID"], (DateTime)rw["Tarih"]);
                if (rw["StokKod"] != DBNull.Value) { obj.StokKod = (String)rw["StokKod"]; }
                if (rw["StokTip"] != DBNull.Value) { obj.StokTip = (Int32)rw["StokTip"]; }
                if (rw["StokIsim"] != DBNull.Value) { obj.StokIsim = (String)rw["StokIsim"]; }
                if (rw["StokBirim"] != DBNull.Value) { obj.StokBirim = (String)rw["StokBirim"]; }
                if (rw["DepoKod"] != DBNull.Value) { obj.DepoKod = (String)rw["DepoKod"]; }
                if (rw["DepoTip"] != DBNull.Value) { obj.DepoTip = (Int32)rw["DepoTip"]; }
                if (rw["DepoIsim"] != DBNull.Value) { obj.DepoIsim = (String)rw["DepoIsim"]; }
                if (rw["ToplamGiris"] != DBNull.Value) { obj.ToplamGiris = (Double)rw["ToplamGiris"]; }
                if (rw["ToplamCikis"] != DBNull.Value) { obj.ToplamCikis = (Double)rw["ToplamCikis"]; }
                this.Add(obj);
            }
            dt.Dispose();

            return new ResultInfo(true, strSonuc, null);
        }

        /// <summary>
        /// Compares all four keys on each entry in list order and returns the position of the first
        /// full match, or -1 when there is none; the indexer below turns -1 into null.
        /// </summary>
        internal Int32 IndexOf(Int64 StokID, Boolean BayatStok, Int64 DepoID, DateTime Tarih)
        {
            foreach (StokSonDurumView obj in this)
            {
                Boolean blnSonuc = true;
                if (obj.StokID != StokID) { blnSonuc = false; }
                if (obj.BayatStok != BayatStok) { blnSonuc = false; }
                if (obj.DepoID != DepoID) { blnSonuc = false; }
                if (obj.Tarih != Tarih) { blnSonuc = false; }
                if (blnSonuc) { return base.IndexOf(obj); }
            }
            return -1;
        }
        internal virtual StokSonDurumView this[Int64 StokID, Boolean BayatStok, Int64 DepoID, DateTime Tarih]
        {
            get { Int32 intIndex = IndexOf(StokID, BayatStok, DepoID, Tarih); if (intIndex < 0) { return null; } return this[intIndex]; }
        }
    }
}
