/*
 * Loads rows of the Recete table into this list of Recete objects and finds a recipe by its Kod.
 * Load clears the list, adds the optional where and order text to the select, fills a DataTable
 * inside the caller's transaction and maps each row to an object. The Kod lookup scans the list in
 * order, and the string indexer turns a miss into null.
 */
using System;
using System.Data.SqlClient;

namespace fenbeRel
{
    class ReceteList : System.Collections.Generic.List<Recete>
    {
        internal void Init()
        {
            this.Clear();
        }

        /// <summary>
        /// On a SqlException returns a failure with "DB.SqlSelect" and the exception, leaving the
        /// list empty. Otherwise it returns success with the row count as text as the message, for
        /// example "0" when no rows match.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder) // ReceteList
        {
            
            this.Init();

            string sql = "select * from Recete";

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
                // Only SqlException is caught here; other exceptions propagate to the caller.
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
                Recete n;
                // ID and Kod must be non-null and stored exactly as long and string, since a
                // DBNull or another type makes these casts throw.
                n = new Recete((long)rw["ID"], (string)rw["Kod"]);

                if (rw["Isim"] != System.DBNull.Value)
                {
                    n.Isim = (string)rw["Isim"];
                }
                if (rw["StokID"] != System.DBNull.Value)
                {
                    n.StokID = (long)rw["StokID"];
                }
                if (rw["Miktar"] != System.DBNull.Value)
                {
                    n.Miktar = (double)rw["Miktar"];
                }
                if (rw["ReceteAktif"] != System.DBNull.Value)
                {
                    n.ReceteAktif = (bool)rw["ReceteAktif"];
                }

                this.Add(n);
            }

            dt.Dispose();

            return new ResultInfo(true, msg, null);
        }
        /// <summary>
        /// Returns the position of the first recipe whose Kod equals the argument under string
        /// equality, which is ordinal and case-sensitive, or -1.
        /// </summary>
        internal int IndexOf(string Kod)
        {
            bool fark;
            foreach (Recete n in this)
            {
                fark = true;
                if (n.Kod != Kod) { fark = false; }
                if (fark == true)
                {
                    return (this.IndexOf(n));
                }
            }
            return (-1);
        }

        /// <summary>
        /// Returns null when no recipe has this Kod.
        /// </summary>
        internal virtual Recete this[string Kod]
        {
            get
            {
                int idx = this.IndexOf(Kod);
                if (idx < 0)
                {
                    return (null);
                }
                else
                {
                    return (base[idx] as Recete);
                }
            }
        }

    }
}
