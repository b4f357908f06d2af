/*
 * Loads HavuzCari rows into the list as HavuzCari objects in one query. Load clears the list,
 * builds the select from an optional where clause and order clause, fills a DataTable within the
 * caller's transaction and creates one object per row with its key and every non-null column. On
 * success the result text is the number of rows read; on a failed select the list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// Payment lines read from HavuzCari.
    /// </summary>
    internal class HavuzCariList : List<HavuzCari>
    {
        /// <summary>
        /// Init only empties the list; Load calls it first so repeated loads do not add to earlier
        /// results.
        /// </summary>
        internal void Init()
        {
            Clear();
        }

        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            Init();
            string strSql = "select * from HavuzCari";
            if (SqlWhere != "")
            {
                strSql = strSql + " where " + SqlWhere;
            }
            // SqlOrder is added as written after "order by"; an empty string leaves the row order
            // to the database.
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
            // The count is taken before the loop, e.g. "3" for three rows; "0" still means
            // success.
            string strRetVal = objTable.Rows.Count.ToString();
            HavuzCari Nesne;
            foreach (DataRow objRow in objTable.Rows)
            {
                // IslemID and KalemNo are cast without a DBNull test, so they must be non-null in
                // every row; the other columns keep the object defaults when null.
                Nesne = new HavuzCari((long)objRow["IslemID"], (int)objRow["KalemNo"]);
                if (objRow["OdemeTipi"] != DBNull.Value) { Nesne.OdemeTipi = (int)objRow["OdemeTipi"]; }
                if (objRow["OdemeBilgi"] != DBNull.Value) { Nesne.OdemeBilgi = objRow["OdemeBilgi"].ToString(); }
                if (objRow["Tutar"] != DBNull.Value) { Nesne.Tutar = (double)objRow["Tutar"]; }
                if (objRow["Aciklama"] != DBNull.Value) { Nesne.Aciklama = objRow["Aciklama"].ToString(); }
                if (objRow["Kod1"] != DBNull.Value) { Nesne.Kod1 = objRow["Kod1"].ToString(); }
                if (objRow["Kod2"] != DBNull.Value) { Nesne.Kod2 = objRow["Kod2"].ToString(); }
                if (objRow["Kod3"] != DBNull.Value) { Nesne.Kod3 = objRow["Kod3"].ToString(); }
                if (objRow["Kod4"] != DBNull.Value) { Nesne.Kod4 = objRow["Kod4"].ToString(); }
                if (objRow["KarsiCariID"] != DBNull.Value) { Nesne.KarsiCariID = (long)objRow["KarsiCariID"]; }
                if (objRow["MasrafMerkeziID"] != DBNull.Value) { Nesne.MasrafMerkeziID = (long)objRow["MasrafMerkeziID"]; }
                if (objRow["MasrafID"] != DBNull.Value) { Nesne.MasrafID = (long)objRow["MasrafID"]; }
                if (objRow["MasrafGun"] != DBNull.Value) { Nesne.MasrafGun = (int)objRow["MasrafGun"]; }
                if (objRow["KullaniciID"] != DBNull.Value) { Nesne.KullaniciID = (long)objRow["KullaniciID"]; }
                if (objRow["KayitZamani"] != DBNull.Value) { Nesne.KayitZamani = (DateTime)objRow["KayitZamani"]; }
                Add(Nesne);
            }
            objTable.Dispose();
            return new ResultInfo(true, strRetVal, null);
        }
    }
}
