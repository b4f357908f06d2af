/*
 * Loads POSTanim rows into a list of POSTanim objects and finds one by its Kod. Load clears the
 * list and fills a DataTable in the caller's transaction. It builds each object from ID and Kod
 * and sets the remaining columns only when they are non-null. IndexOf(string) and the string
 * indexer then search the loaded list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// POS devices read from POSTanim, found by Kod.
    /// </summary>
    internal class POSTanimList : List<POSTanim>
    {
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// SqlOrder has no default here, so callers always pass it and use an empty string to skip
        /// the order clause; the result text is the row count, e.g. "2".
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            Init();
            string strSql = "select * from POSTanim";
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
            POSTanim Nesne;
            foreach (DataRow objRow in objTable.Rows)
            {
                // ID is cast without a DBNull check and must be non-null; Kod goes through
                // ToString.
                Nesne = new POSTanim((long)objRow["ID"], objRow["Kod"].ToString());
                if (objRow["Isim"] != DBNull.Value) { Nesne.Isim = objRow["Isim"].ToString(); }
                if (objRow["KisaIsim"] != DBNull.Value) { Nesne.KisaIsim = objRow["KisaIsim"].ToString(); }
                if (objRow["DepoID"] != DBNull.Value) { Nesne.DepoID = (long)objRow["DepoID"]; }
                if (objRow["BankaID"] != DBNull.Value) { Nesne.BankaID = (long)objRow["BankaID"]; }
                if (objRow["Modul"] != DBNull.Value) { Nesne.Modul = objRow["Modul"].ToString(); }
                if (objRow["VeriYolu"] != DBNull.Value) { Nesne.VeriYolu = objRow["VeriYolu"].ToString(); }
                // Unboxing to the BaglantiTipi enum works only when the column's stored value has
                // the enum's underlying type; otherwise it throws InvalidCastException.
                if (objRow["BaglantiTip"] != DBNull.Value) { Nesne.BaglantiTip = (POSTanim.BaglantiTipi)objRow["BaglantiTip"]; }
                if (objRow["BaglantiProtokol"] != DBNull.Value) { Nesne.BaglantiProtokol = objRow["BaglantiProtokol"].ToString(); }
                if (objRow["Marka"] != DBNull.Value) { Nesne.Marka = objRow["Marka"].ToString(); }
                if (objRow["Model"] != DBNull.Value) { Nesne.Model = objRow["Model"].ToString(); }
                if (objRow["SeriNo"] != DBNull.Value) { Nesne.SeriNo = objRow["SeriNo"].ToString(); }
                if (objRow["CihazMarka"] != DBNull.Value) { Nesne.CihazMarka = objRow["CihazMarka"].ToString(); }
                if (objRow["CihazModel"] != DBNull.Value) { Nesne.CihazModel = objRow["CihazModel"].ToString(); }
                if (objRow["CihazSeriNo"] != DBNull.Value) { Nesne.CihazSeriNo = objRow["CihazSeriNo"].ToString(); }
                if (objRow["CihazIP"] != DBNull.Value) { Nesne.CihazIP = objRow["CihazIP"].ToString(); }
                if (objRow["TerminalNo"] != DBNull.Value) { Nesne.TerminalNo = objRow["TerminalNo"].ToString(); }
                if (objRow["Versiyon"] != DBNull.Value) { Nesne.Versiyon = objRow["Versiyon"].ToString(); }
                if (objRow["KullaniciAdi"] != DBNull.Value) { Nesne.KullaniciAdi = objRow["KullaniciAdi"].ToString(); }
                if (objRow["KullaniciSifre"] != DBNull.Value) { Nesne.KullaniciSifre = objRow["KullaniciSifre"].ToString(); }
                if (objRow["MaliBellek"] != DBNull.Value) { Nesne.MaliBellek = (bool)objRow["MaliBellek"]; }
                if (objRow["YazarKasa"] != DBNull.Value) { Nesne.YazarKasa = (bool)objRow["YazarKasa"]; }
                if (objRow["YazarKasaID"] != DBNull.Value) { Nesne.YazarKasaID = (long)objRow["YazarKasaID"]; }
                Add(Nesne);
            }
            objTable.Dispose();
            return new ResultInfo(true, strRetVal, null);
        }

        /// <summary>
        /// A linear scan comparing Kod with ordinal, case-sensitive string equality; with duplicate
        /// codes the first in list order wins, and no match gives -1.
        /// </summary>
        internal int IndexOf(string Kod)
        {
            foreach (POSTanim Nesne in this)
            {
                // IndexOf(Nesne) binds to List<POSTanim>.IndexOf rather than this string overload
                // because the argument is a POSTanim; it scans again to turn the match into a
                // position.
                if (Nesne.Kod == Kod) { return IndexOf(Nesne); }
            }
            return -1;
        }

        /// <summary>
        /// Returns null for an unknown Kod instead of throwing, so callers must test for null; the
        /// int indexer of the base list is still available.
        /// </summary>
        internal virtual POSTanim this[string Kod]
        {
            get
            {
                int intIndex = IndexOf(Kod);
                if (intIndex < 0)
                { return null; }
                else
                { return base[intIndex]; }
            }
        }
    }
}
