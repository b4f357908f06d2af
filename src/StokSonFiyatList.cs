/*
 * Reads rows of the StokSonFiyat table into this list and finds entries by an eight-field key
 * (IslemTipi, ListeNo, VadeGun, CariID, StokID, BayatStok, StokBirim, ParaBirimi). Load clears the
 * list, appends optional where and order fragments to a select, fills a DataTable within the
 * caller's transaction and turns each row into a StokSonFiyat. IndexOf and the eight-key indexer
 * search only what Load left in the list, so Load must run before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace fenbeRel
{
    internal class StokSonFiyatList : List<StokSonFiyat>
    {
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// An empty SqlWhere or SqlOrder skips that clause; for example SqlOrder "Tarih desc" with
        /// an empty SqlWhere gives "select * from StokSonFiyat order by Tarih desc;". Init runs
        /// first, so a failed query leaves the list empty rather than holding stale rows.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn,
                                 string SqlWhere, string SqlOrder)
        {
            Init();

            //-----------------------------------------------------------------------
            // SQL Komutunu oluştur
            //-----------------------------------------------------------------------
            String SqlComm = "select * from StokSonFiyat";

            if (SqlWhere != "")
                SqlComm = SqlComm + " where " + SqlWhere;

            if (SqlOrder != "")
                SqlComm = SqlComm + " order by " + SqlOrder;
            SqlComm = SqlComm + ";";

            //-----------------------------------------------------------------------
            // SQL Sorgusunu çalıştır
            //-----------------------------------------------------------------------
            DataTable dt = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter(SqlComm, scn);
            // The command must carry the transaction that is open on scn; SqlClient refuses to run
            // it otherwise.
            da.SelectCommand.Transaction = trn;
            try
            {
                // Only SqlException is caught and reported; other exceptions escape this method.
                da.Fill(dt);
            }
            catch (SqlException e)
            {
                dt.Dispose();
                da.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }

            da.Dispose();

            //-----------------------------------------------------------------------
            // Dataset'i oku
            //-----------------------------------------------------------------------
            string XC = dt.Rows.Count.ToString();
            StokSonFiyat StokSonFiyatX;
            foreach (DataRow dr in dt.Rows)
            {
                // IslemTipi is stored as an integer and cast to the enum. All eight key columns
                // must be non-NULL or the casts throw. StokBirim and ParaBirimi are not trimmed,
                // so lookups must match the stored text exactly, trailing spaces included.
                StokSonFiyatX = new StokSonFiyat((StokHareket.StokIslemTipi)(int)dr["IslemTipi"], (int)dr["ListeNo"], (int)dr["VadeGun"], (long)dr["CariID"],
                                                   (long)dr["StokID"], (bool)dr["BayatStok"], (string)dr["StokBirim"], (string)dr["ParaBirimi"]);

                // Tarih and the price and discount fields are optional; a NULL leaves the value
                // the StokSonFiyat constructor set.
                if (dr["Tarih"] != DBNull.Value) StokSonFiyatX.Tarih = (DateTime)dr["Tarih"];

                if (dr["Fiyat"] != DBNull.Value) StokSonFiyatX.Fiyat = (double)dr["Fiyat"];
                if (dr["AltLimit"] != DBNull.Value) StokSonFiyatX.AltLimit = (double)dr["AltLimit"];
                if (dr["UstLimit"] != DBNull.Value) StokSonFiyatX.UstLimit = (double)dr["UstLimit"];
                if (dr["IskontoYuzde"] != DBNull.Value) StokSonFiyatX.IskontoYuzde = (double)dr["IskontoYuzde"];
                if (dr["IskontoTutar"] != DBNull.Value) StokSonFiyatX.IskontoTutar = (double)dr["IskontoTutar"];

                this.Add(StokSonFiyatX);
            }
            dt.Dispose();

            // On success the second argument holds the row count as text.
            return new ResultInfo(true, XC, null);
        }

        /// <summary>
        /// Linear scan returning the position of the first element whose eight key fields all
        /// match, or -1. String fields use ordinal, case-sensitive equality.
        /// </summary>
        internal int IndexOf(StokHareket.StokIslemTipi IslemTipi, int ListeNo, int VadeGun, long CariID,
                                               long StokID, Boolean BayatStok, string StokBirim, string ParaBirimi)
        {
            Boolean EQ;
            foreach (StokSonFiyat X in this)
            {
                EQ = true;
                if (X.IslemTipi != IslemTipi) EQ = false;
                if (X.ListeNo != ListeNo) EQ = false;
                if (X.VadeGun != VadeGun) EQ = false;
                if (X.CariID != CariID) EQ = false;
                if (X.StokID != StokID) EQ = false;
                if (X.BayatStok != BayatStok) EQ = false;
                if (X.StokBirim != StokBirim) EQ = false;
                if (X.ParaBirimi != ParaBirimi) EQ = false;

                if (EQ) return base.IndexOf(X);
            }

            return -1;
        }

        internal virtual StokSonFiyat this[StokHareket.StokIslemTipi IslemTipi, int ListeNo, int VadeGun, long CariID,
                                                      long StokID, Boolean BayatStok, string StokBirim, string ParaBirimi]
        {
            get
            {
                Int32 Index = IndexOf(IslemTipi, ListeNo, VadeGun, CariID, StokID, BayatStok, StokBirim, ParaBirimi);
                // A missing key returns null instead of throwing, unlike the integer indexer.
                if (Index < 0) return null;
                return this[Index];
            }
        }
    }
}
