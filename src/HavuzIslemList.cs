/*
 * Loads HavuzIslem headers into the list in one query on the caller's connection and transaction.
 * Load clears the list, appends the optional where and order clauses to a select and fills a
 * DataTable. It then builds one HavuzIslem per row through the ID constructor and copies every
 * non-null column into its properties. Objects built this way hold their stored ID, so a later
 * Save on one of them updates its row. The result text is the row count, and a failed select
 * returns failure with an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// Pool headers read from HavuzIslem.
    /// </summary>
    internal class HavuzIslemList : List<HavuzIslem>
    {
        /// <summary>
        /// Empties the list; Load calls it first so the list holds only the rows of the latest
        /// query.
        /// </summary>
        internal void Init()
        {
            Clear();
        }

        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            Init();
            string strSql = "select * from HavuzIslem";
            // SqlWhere and SqlOrder are placed into the statement as written, and empty strings
            // drop the where or order by part; e.g. ("KIOSKID=5", "ID") gives "select * from
            // HavuzIslem where KIOSKID=5 order by ID;".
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
            // The select command carries trn so it can run on a connection with an open
            // transaction and read that transaction's own uncommitted rows.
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
            // The count is taken before the loop, e.g. "0" for no rows, which is still a success.
            string strRetVal = objTable.Rows.Count.ToString();
            HavuzIslem Nesne;
            foreach (DataRow objRow in objTable.Rows)
            {
                // ID is cast without a DBNull test, so every row must have one; other null columns
                // keep the defaults set by Init, such as the current time for dates.
                Nesne = new HavuzIslem((long)objRow["ID"]);
                if (objRow["Kaynak"] != DBNull.Value) { Nesne.Kaynak = objRow["Kaynak"].ToString(); }
                if (objRow["Gurup"] != DBNull.Value) { Nesne.Gurup = objRow["Gurup"].ToString(); }
                if (objRow["Kod"] != DBNull.Value) { Nesne.Kod = objRow["Kod"].ToString(); }
                if (objRow["KayitNo"] != DBNull.Value) { Nesne.KayitNo = (long)objRow["KayitNo"]; }
                if (objRow["VardiyaNo"] != DBNull.Value) { Nesne.VardiyaNo = (int)objRow["VardiyaNo"]; }
                if (objRow["Tarih"] != DBNull.Value) { Nesne.Tarih = (DateTime)objRow["Tarih"]; }
                if (objRow["KayitZamani"] != DBNull.Value) { Nesne.KayitZamani = (DateTime)objRow["KayitZamani"]; }
                if (objRow["DepoID"] != DBNull.Value) { Nesne.DepoID = (long)objRow["DepoID"]; }
                if (objRow["GuzergahID"] != DBNull.Value) { Nesne.GuzergahID = (long)objRow["GuzergahID"]; }
                if (objRow["KullaniciID"] != DBNull.Value) { Nesne.KullaniciID = (long)objRow["KullaniciID"]; }
                if (objRow["CariID"] != DBNull.Value) { Nesne.CariID = (long)objRow["CariID"]; }
                if (objRow["KIOSKID"] != DBNull.Value) { Nesne.KIOSKID = (long)objRow["KIOSKID"]; }
                if (objRow["POSID"] != DBNull.Value) { Nesne.POSID = (long)objRow["POSID"]; }
                if (objRow["TahsilatIslemID"] != DBNull.Value) { Nesne.TahsilatIslemID = (long)objRow["TahsilatIslemID"]; }
                if (objRow["MasaNo"] != DBNull.Value) { Nesne.MasaNo = (int)objRow["MasaNo"]; }
                if (objRow["Barkod"] != DBNull.Value) { Nesne.Barkod = objRow["Barkod"].ToString(); }
                if (objRow["GC"] != DBNull.Value) { Nesne.GC = objRow["GC"].ToString(); }
                if (objRow["BA"] != DBNull.Value) { Nesne.BA = objRow["BA"].ToString(); }
                if (objRow["EvrakID"] != DBNull.Value) { Nesne.EvrakID = (long)objRow["EvrakID"]; }
                if (objRow["Istatistik"] != DBNull.Value) { Nesne.Istatistik = (bool)objRow["Istatistik"]; }
                if (objRow["EvrakTip"] != DBNull.Value) { Nesne.EvrakTip = objRow["EvrakTip"].ToString(); }
                if (objRow["EvrakTarih"] != DBNull.Value) { Nesne.EvrakTarih = (DateTime)objRow["EvrakTarih"]; }
                if (objRow["EvrakSNo"] != DBNull.Value) { Nesne.EvrakSNo = objRow["EvrakSNo"].ToString(); }
                if (objRow["EvrakFiiliSevk"] != DBNull.Value) { Nesne.EvrakFiiliSevk = (DateTime)objRow["EvrakFiiliSevk"]; }
                if (objRow["ETTN"] != DBNull.Value) { Nesne.ETTN = objRow["ETTN"].ToString(); }
                if (objRow["MakbuzTarih"] != DBNull.Value) { Nesne.MakbuzTarih = (DateTime)objRow["MakbuzTarih"]; }
                if (objRow["MakbuzSNo"] != DBNull.Value) { Nesne.MakbuzSNo = objRow["MakbuzSNo"].ToString(); }
                Add(Nesne);
            }
            objTable.Dispose();
            return new ResultInfo(true, strRetVal, null);
        }
    }
}
