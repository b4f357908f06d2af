/*
 * Loads rows of the ReceteDetay table into this list of ReceteDetay objects and finds an entry by
 * its three-part key. Load clears the list, adds the optional where and order text to a select,
 * fills a DataTable inside the caller's transaction, then turns each row into an object. The
 * lookup method scans the list in order, and the indexer wraps it, returning null instead of -1.
 */
using System;
using System.Data.SqlClient;

namespace fenbeRel
{
    class ReceteDetayList : System.Collections.Generic.List<ReceteDetay>
    {
        internal void Init()
        {
            this.Clear();
        }

        /// <summary>
        /// Clears the list before querying, so if the query raises a SqlException the list is left
        /// empty and a failure ResultInfo carrying the exception is returned. On success the
        /// message is the row count as text, for example "3" after three rows.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder) // ReceteDetayList
        {
            
            this.Init();

            string sql = "select * from ReceteDetay";

            // An empty string means no where clause; any other text is appended exactly as given.
            if (SqlWhere != "")
            {
                sql += " where " + SqlWhere;
            }

            if (SqlOrder != "")
            {
                sql += " order by " + SqlOrder;
            }

            sql += ";";

            System.Data.DataTable dt = new System.Data.DataTable();
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sql, scn);
            da.SelectCommand.Transaction = trn;

            try
            {
                // Only SqlException becomes a failure result; any other exception escapes Load.
                da.Fill(dt);
            }
            catch (System.Data.SqlClient.SqlException err)
            {
                dt.Dispose();
                da.Dispose();

                return new ResultInfo(false, "DB.SqlSelect", err);
            }

            da.Dispose();

            string msg;
            msg = dt.Rows.Count.ToString();

            foreach (System.Data.DataRow rw in dt.Rows)
            {
                ReceteDetay n;

                // These three columns are cast without a DBNull check, and the casts unbox, so
                // each value must be present and of exactly long, long and bool, or the cast
                // throws out of Load.
                n = new ReceteDetay((long)rw["ReceteID"], (long)rw["StokID"], (bool)rw["BayatStok"]);

                // Nullable columns: on DBNull the property keeps whatever value the constructor
                // gave it.
                if (rw["Birim"] != System.DBNull.Value)
                {
                    n.Birim = rw["Birim"].ToString();
                }
                if (rw["Miktar"] != System.DBNull.Value)
                {
                    n.Miktar = (double)rw["Miktar"];
                }
                if (rw["FireMiktar"] != System.DBNull.Value)
                {
                    n.FireMiktar = (double)rw["FireMiktar"];
                }
                if (rw["FireYuzde"] != System.DBNull.Value)
                {
                    n.FireYuzde = (double)rw["FireYuzde"];
                }
                if (rw["AlternatifStok"] != System.DBNull.Value)
                {
                    n.AlternatifStok = (bool)rw["AlternatifStok"];
                }

                this.Add(n);
            }

            dt.Dispose();

            return new ResultInfo(true, msg, null);
        }
        /// <summary>
        /// Returns the position of the first item whose ReceteID, StokID and BayatStok all match,
        /// or -1 if none does.
        /// </summary>
        internal int IndexOf(long ReceteID, long StokID, bool BayatStok)
        {
            bool fark;
            foreach (ReceteDetay n in this)
            {
                fark = true;
                if (n.ReceteID != ReceteID) { fark = false; }
                if (n.StokID != StokID) { fark = false; }
                if (n.BayatStok != BayatStok) { fark = false; }
                if (fark == true)
                {
                    // Calls the base List overload with the matched item to get its position.
                    return (this.IndexOf(n));
                }
            }
            return (-1);
        }
        /// <summary>
        /// Returns null rather than -1 when no item has this key.
        /// </summary>
        internal virtual ReceteDetay this[long ReceteID, long StokID, bool BayatStok]
        {
            get
            {
                int idx = this.IndexOf(ReceteID, StokID, BayatStok);
                if (idx < 0)
                {
                    return (null);
                }
                else
                {
                    return (base[idx] as ReceteDetay);
                }
            }
        }
    }
}
