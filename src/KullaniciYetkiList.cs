/*
 * Loads rows of the KullaniciYetki table into this list and finds entries by their pair of
 * KullaniciID and MenuKodu. Load must run first. It clears the list and fills it from a query
 * built from optional filter and sort text. It then copies each row's eight nullable flag columns
 * onto a new item. IndexOf and the two-key indexer scan the loaded items in list order, so the
 * first match wins when a pair appears twice.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
namespace fenbeRel
{
    internal class KullaniciYetkiList : List<KullaniciYetki> 
    {     
        internal void Init()
        {    
            this.Clear();
        }    
    
        internal ResultInfo Load(SqlConnection scn,
                                 SqlTransaction trn,
                                 string SqlWhere,
                                 string SqlOrder)
        {
            // Clearing before the query means a Load that fails leaves the list empty rather than
            // holding the previous result.
            this.Init();
            string sqlStr = "select * from KullaniciYetki";
            // Passing an empty string omits the clause; the text is appended as is, so it must
            // already be valid SQL for a where or order by clause.
            if (SqlWhere != "") sqlStr += " where " + SqlWhere;
            if (SqlOrder != "") sqlStr += " order by " + SqlOrder;
            sqlStr+= ";";
            DataTable dt       = new DataTable();
            SqlDataAdapter sda = new SqlDataAdapter(sqlStr, scn);
            // SqlClient requires a command to carry the connection's pending local transaction, so
            // trn must be that transaction, or null when none is open.
            sda.SelectCommand.Transaction = trn;
            try { sda.Fill(dt); }
            catch(SqlException ex)
            {
                dt.Dispose();
                sda.Dispose();
                // Only SqlException becomes a failed result; any other error, such as a cast
                // failure in the loop below, propagates to the caller.
                return new ResultInfo(false,"DB.SqlSelect",ex);
            }
            sda.Dispose();
            // The success text is the row count, so three rows give "3".
            string retVal = dt.Rows.Count.ToString();
            foreach(DataRow dr in dt.Rows)
            {
                // The key columns are cast without a null check, so a null KullaniciID or MenuKodu
                // throws InvalidCastException; each flag below keeps its constructor default when
                // its column is null.
                KullaniciYetki kullaniciyetki = new KullaniciYetki((Int64)dr["KullaniciID"],(String)dr["MenuKodu"]);
                if (dr["Okuma"] != System.DBNull.Value) 
                    kullaniciyetki.Okuma = (Boolean)dr["Okuma"];
                if (dr["YeniKayit"] != System.DBNull.Value) 
                    kullaniciyetki.YeniKayit = (Boolean)dr["YeniKayit"];
                if (dr["Degistirme"] != System.DBNull.Value) 
                    kullaniciyetki.Degistirme = (Boolean)dr["Degistirme"];
                if (dr["Silme"] != System.DBNull.Value) 
                    kullaniciyetki.Silme = (Boolean)dr["Silme"];
                if (dr["OkumaGecmis"] != System.DBNull.Value) 
                    kullaniciyetki.OkumaGecmis = (Boolean)dr["OkumaGecmis"];
                if (dr["YeniKayitGecmis"] != System.DBNull.Value) 
                    kullaniciyetki.YeniKayitGecmis = (Boolean)dr["YeniKayitGecmis"];
                if (dr["DegistirmeGecmis"] != System.DBNull.Value) 
                    kullaniciyetki.DegistirmeGecmis = (Boolean)dr["DegistirmeGecmis"];
                if (dr["SilmeGecmis"] != System.DBNull.Value) 
                    kullaniciyetki.SilmeGecmis = (Boolean)dr["SilmeGecmis"];
                this.Add(kullaniciyetki);
            }
            dt.Dispose();
            return new ResultInfo(true,retVal,null);
        }

        
        internal int IndexOf(Int64 KullaniciID,String MenuKodu)
        {
            bool b;
            foreach(KullaniciYetki kyItem in this)
            {
                b = true;
                if (kyItem.KullaniciID != KullaniciID) 
                    b = false;
                if (kyItem.MenuKodu != MenuKodu) 
                    b = false;
                // The matched item's position comes from List.IndexOf, which scans the list a
                // second time.
                if (b)
                    return base.IndexOf(kyItem);
            }
            return -1;
        }
        
        internal virtual KullaniciYetki this[Int64 KullaniciID,String MenuKodu]
        {
            get
            {
                // A missing pair yields null here, whereas the inherited int indexer throws for a
                // bad position.
                int iIndex = IndexOf(KullaniciID,MenuKodu);
                if (iIndex < 0)
                    return null;
                else
                    return this[iIndex];
            }
        }
        
    }
}
