/*
 * Loads the HavuzStok rows that match caller-supplied where and order text into a list of
 * HavuzStok lines. Load clears the list and fills a DataTable in the caller's transaction. It then
 * creates each line from its IslemID and KalemNo key and copies every other column through the
 * property setters. Unlike HavuzStok.Load, which reads one row into an existing object, this keeps
 * all matching rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// Stock lines read from HavuzStok.
    /// </summary>
    internal class HavuzStokList : List<HavuzStok>
    {
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// The result text is the row count as a string; SqlWhere "IslemID=42" with SqlOrder
        /// "KalemNo" gives "select * from HavuzStok where IslemID=42 order by KalemNo;" and, say,
        /// "4" for four lines.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder = "")
        {
            // Clearing first means a failed or empty select leaves an empty list, never rows from
            // an earlier call.
            Init();
            string strSql = "select * from HavuzStok";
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
                // Fill leaves the connection in the state it found it; with a transaction passed
                // in, the connection is already open and stays open afterwards.
                objAdapter.Fill(objTable);
            }
            catch (SqlException ex)
            {
                objTable.Dispose();
                objAdapter.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", ex);
            }
            objAdapter.Dispose();
            string strRetVal = objTable.Rows.Count.ToString();
            HavuzStok Nesne;
            foreach (DataRow objRow in objTable.Rows)
            {
                // The key columns are cast with no DBNull check, so they must be non-null. Any
                // other column that is NULL keeps the constructor default from Init, such as 0, an
                // empty string or, for KayitZamani, the time the object was built.
                Nesne = new HavuzStok((long)objRow["IslemID"], (int)objRow["KalemNo"]);
                if (objRow["StokID"] != DBNull.Value) { Nesne.StokID = (long)objRow["StokID"]; }
                if (objRow["StokKod"] != DBNull.Value) { Nesne.StokKod = objRow["StokKod"].ToString(); }
                if (objRow["StokIsim"] != DBNull.Value) { Nesne.StokIsim = objRow["StokIsim"].ToString(); }
                if (objRow["Barkod"] != DBNull.Value) { Nesne.Barkod = objRow["Barkod"].ToString(); }
                // The direct casts require matching stored types: bit for bool, float for double
                // and bigint for long; any other stored type throws InvalidCastException.
                if (objRow["Bayat"] != DBNull.Value) { Nesne.Bayat = (bool)objRow["Bayat"]; }
                if (objRow["HesapBirim2"] != DBNull.Value) { Nesne.HesapBirim2 = (bool)objRow["HesapBirim2"]; }
                if (objRow["Miktar1"] != DBNull.Value) { Nesne.Miktar1 = (double)objRow["Miktar1"]; }
                if (objRow["Miktar2"] != DBNull.Value) { Nesne.Miktar2 = (double)objRow["Miktar2"]; }
                if (objRow["Iade1"] != DBNull.Value) { Nesne.Iade1 = (double)objRow["Iade1"]; }
                if (objRow["Iade2"] != DBNull.Value) { Nesne.Iade2 = (double)objRow["Iade2"]; }
                if (objRow["Birim1"] != DBNull.Value) { Nesne.Birim1 = objRow["Birim1"].ToString(); }
                if (objRow["Birim2"] != DBNull.Value) { Nesne.Birim2 = objRow["Birim2"].ToString(); }
                if (objRow["Fiyat"] != DBNull.Value) { Nesne.Fiyat = (double)objRow["Fiyat"]; }
                if (objRow["KDVDahil"] != DBNull.Value) { Nesne.KDVDahil = (bool)objRow["KDVDahil"]; }
                if (objRow["KDVYuzde"] != DBNull.Value) { Nesne.KDVYuzde = (double)objRow["KDVYuzde"]; }
                if (objRow["IskontoYuzde"] != DBNull.Value) { Nesne.IskontoYuzde = (double)objRow["IskontoYuzde"]; }
                if (objRow["IskontoTutar"] != DBNull.Value) { Nesne.IskontoTutar = (double)objRow["IskontoTutar"]; }
                if (objRow["Tutar"] != DBNull.Value) { Nesne.Tutar = (double)objRow["Tutar"]; }
                if (objRow["Aciklama"] != DBNull.Value) { Nesne.Aciklama = objRow["Aciklama"].ToString(); }
                if (objRow["Marka"] != DBNull.Value) { Nesne.Marka = objRow["Marka"].ToString(); }
                if (objRow["Kod1"] != DBNull.Value) { Nesne.Kod1 = objRow["Kod1"].ToString(); }
                if (objRow["Kod2"] != DBNull.Value) { Nesne.Kod2 = objRow["Kod2"].ToString(); }
                if (objRow["Kod3"] != DBNull.Value) { Nesne.Kod3 = objRow["Kod3"].ToString(); }
                if (objRow["Kod4"] != DBNull.Value) { Nesne.Kod4 = objRow["Kod4"].ToString(); }
                if (objRow["StokKriter1"] != DBNull.Value) { Nesne.StokKriter1 = objRow["StokKriter1"].ToString(); }
                if (objRow["StokKriter2"] != DBNull.Value) { Nesne.StokKriter2 = objRow["StokKriter2"].ToString(); }
                if (objRow["StokKriter3"] != DBNull.Value) { Nesne.StokKriter3 = objRow["StokKriter3"].ToString(); }
                if (objRow["StokKriter4"] != DBNull.Value) { Nesne.StokKriter4 = objRow["StokKriter4"].ToString(); }
                if (objRow["StokKriter5"] != DBNull.Value) { Nesne.StokKriter5 = objRow["StokKriter5"].ToString(); }
                if (objRow["StokKriter6"] != DBNull.Value) { Nesne.StokKriter6 = objRow["StokKriter6"].ToString(); }
                if (objRow["StokKriter7"] != DBNull.Value) { Nesne.StokKriter7 = objRow["StokKriter7"].ToString(); }
                if (objRow["StokKriter8"] != DBNull.Value) { Nesne.StokKriter8 = objRow["StokKriter8"].ToString(); }
                if (objRow["StokKriter9"] != DBNull.Value) { Nesne.StokKriter9 = objRow["StokKriter9"].ToString(); }
                if (objRow["StokKriter10"] != DBNull.Value) { Nesne.StokKriter10 = objRow["StokKriter10"].ToString(); }
                if (objRow["KarsiDepoID"] != DBNull.Value) { Nesne.KarsiDepoID = (long)objRow["KarsiDepoID"]; }
                if (objRow["ReceteID"] != DBNull.Value) { Nesne.ReceteID = (long)objRow["ReceteID"]; }
                if (objRow["StokHareketID"] != DBNull.Value) { Nesne.StokHareketID = (long)objRow["StokHareketID"]; }
                if (objRow["KullaniciID"] != DBNull.Value) { Nesne.KullaniciID = (long)objRow["KullaniciID"]; }
                if (objRow["KayitZamani"] != DBNull.Value) { Nesne.KayitZamani = (DateTime)objRow["KayitZamani"]; }
                Add(Nesne);
            }
            // The table is released only after the loop, once every HavuzStok has taken its values
            // from the rows.
            objTable.Dispose();
            return new ResultInfo(true, strRetVal, null);
        }
    }
}
