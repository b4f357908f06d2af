/*
 * Loads rows of the Masraf table into this list and finds items by Kod. Load clears the list and
 * runs a select with optional where and order by text. It maps each row to a Masraf built from ID
 * and Kod plus four optional columns. The Kod indexer returns the first item with that code, or
 * null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
namespace fenbeRel
{
    internal class MasrafList : List<Masraf> 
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
            // Clearing first means a failed query leaves the list empty; on failure the result
            // carries "DB.SqlSelect" and the exception.
            this.Init();
            string sqlStr = "select * from Masraf";
            if (SqlWhere != "") sqlStr += " where " + SqlWhere;
            if (SqlOrder != "") sqlStr += " order by " + SqlOrder;
            sqlStr+= ";";
            DataTable dt       = new DataTable();
            SqlDataAdapter sda = new SqlDataAdapter(sqlStr, scn);
            // This ties the select to trn, which must be the connection's pending transaction when
            // one is open.
            sda.SelectCommand.Transaction = trn;
            try { sda.Fill(dt); }
            catch(SqlException ex)
            {
                dt.Dispose();
                sda.Dispose();
                return new ResultInfo(false,"DB.SqlSelect",ex);
            }
            sda.Dispose();
            // On success the row count becomes the result text, so an empty table gives "0".
            string retVal = dt.Rows.Count.ToString();
            foreach(DataRow dr in dt.Rows)
            {
                // ID and Kod are cast without a null check, so either being null throws rather
                // than producing a failed result.
                Masraf masraf = new Masraf((Int64)dr["ID"],(String)dr["Kod"]);
                if (dr["Isim"] != System.DBNull.Value) 
                    masraf.Isim = (String)dr["Isim"];
                if (dr["Merkez"] != System.DBNull.Value) 
                    masraf.Merkez = (Boolean)dr["Merkez"];
                if (dr["MHK"] != System.DBNull.Value) 
                    masraf.MHK = (String)dr["MHK"];
                if (dr["Fonksiyon"] != System.DBNull.Value) 
                    masraf.Fonksiyon = (Masraf.IsletmeFonksiyonu)dr["Fonksiyon"];
                this.Add(masraf);
            }
            dt.Dispose();
            return new ResultInfo(true,retVal,null);
        }

        
        internal int IndexOf(String Kod)
        {
            bool b;
            foreach(Masraf mItem in this)
            {
                b = true;
                // String inequality is ordinal and case sensitive, so "a" does not match "A".
                if (mItem.Kod != Kod) 
                    b = false;
                if (b)
                    return base.IndexOf(mItem);
            }
            return -1;
        }
        
        internal virtual Masraf this[String Kod]
        {
            get
            {
                // This returns null when no item has the code.
                int iIndex = IndexOf(Kod);
                if (iIndex < 0)
                    return null;
                else
                    return this[iIndex];
            }
        }
        
    }
}
