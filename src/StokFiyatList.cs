/*
 * Loads price rows from the StokFiyat table into an in-memory list and looks up entries by their
 * full ten-field key. Load clears the list and builds a select from optional where and order
 * fragments. It fills a DataTable inside the caller's transaction and then turns each row into a
 * StokFiyat. IndexOf and the ten-argument indexer search whatever the last Load put in the list,
 * and SQL errors come back inside a ResultInfo rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    internal class StokFiyatList : List<StokFiyat>
    {
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// An empty SqlWhere or SqlOrder leaves that clause out, so SqlWhere "StokID = 5" with an
        /// empty order gives "select * from StokFiyat where StokID = 5;". Because the list is
        /// cleared first, a failed load leaves it empty.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            Init();

            string SqlQuery = "select * from StokFiyat";
            if (SqlWhere != "") SqlQuery = SqlQuery + " where " + SqlWhere;
            if (SqlOrder != "") SqlQuery = SqlQuery + " order by " + SqlOrder;
            SqlQuery = SqlQuery + ";";

            DataTable tbl = new DataTable();
            SqlDataAdapter adp = new SqlDataAdapter(SqlQuery, scn);
            // The select has to run in trn, because SQL Server refuses a command on a connection
            // that has an open local transaction unless the command is given that transaction.
            adp.SelectCommand.Transaction = trn;
            try
            {
                adp.Fill(tbl);
            }
            catch (SqlException sqlErr)
            {
                // Only SqlException is caught; the table and adapter are released here, and the
                // error goes back in a ResultInfo marked false.
                tbl.Dispose();
                adp.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", sqlErr);
            }
            adp.Dispose();

            // On success the message is the row count as text, so three rows give "3".
            string strResult = tbl.Rows.Count.ToString();
            foreach (DataRow row in tbl.Rows)
            {
                // These ten columns are cast without a DBNull check, so a null in any of them
                // throws an InvalidCastException, which Load does not catch.
                StokFiyat newItem = new StokFiyat((StokHareket.StokIslemTipi)row["IslemTipi"], (int)row["ListeNo"], (int)row["VadeGun"], (Int64)row["CariID"], (Int64)row["StokID"], (Boolean)row["BayatStok"], (string)row["StokBirim"], (DateTime)row["Baslangic"], (DateTime)row["Bitis"], (string)row["ParaBirimi"]);
                // The five numeric columns from here on are optional; a null leaves the property
                // at whatever the constructor set.
                if (row["Fiyat"] != DBNull.Value) newItem.Fiyat = (double)row["Fiyat"];
                if (row["AltLimit"] != DBNull.Value) newItem.AltLimit = (double)row["AltLimit"];
                if (row["UstLimit"] != DBNull.Value) newItem.UstLimit = (double)row["UstLimit"];
                if (row["IskontoYuzde"] != DBNull.Value) newItem.IskontoYuzde = (double)row["IskontoYuzde"];
                if (row["IskontoTutar"] != DBNull.Value) newItem.IskontoTutar = (double)row["IskontoTutar"];
                Add(newItem);
            }
            tbl.Dispose();
            return new ResultInfo(true, strResult, null);
        }

        /// <summary>
        /// All ten key fields must match, with exact DateTime equality for Baslangic and Bitis. The
        /// first match in list order decides the result, and -1 means no item matched.
        /// </summary>
        internal int IndexOf(StokHareket.StokIslemTipi IslemTipi, int ListeNo, int VadeGun, Int64 CariID, Int64 StokID, Boolean BayatStok, string StokBirim, DateTime Baslangic, DateTime Bitis, string ParaBirimi)
        {
            Boolean fnd;
            foreach (StokFiyat item in this)
            {
                fnd = true;
                if (item.IslemTipi != IslemTipi) fnd = false;
                if (item.ListeNo != ListeNo) fnd = false;
                if (item.VadeGun != VadeGun) fnd = false;
                if (item.CariID != CariID) fnd = false;
                if (item.StokID != StokID) fnd = false;
                if (item.BayatStok != BayatStok) fnd = false;
                if (item.StokBirim != StokBirim) fnd = false;
                if (item.Baslangic != Baslangic) fnd = false;
                if (item.Bitis != Bitis) fnd = false;
                if (item.ParaBirimi != ParaBirimi) fnd = false;
                if (fnd) return IndexOf(item);
            }
            return -1;
        }

        internal virtual StokFiyat this[StokHareket.StokIslemTipi IslemTipi, int ListeNo, int VadeGun, Int64 CariID, Int64 StokID, Boolean BayatStok, string StokBirim, DateTime Baslangic, DateTime Bitis, string ParaBirimi]
        {
            get
            {
                int index = IndexOf(IslemTipi, ListeNo, VadeGun, CariID, StokID, BayatStok, StokBirim, Baslangic, Bitis, ParaBirimi);
                // A missing key gives null rather than an exception.
                if (index < 0) return null;
                return this[index];
            }
        }
    }
}
