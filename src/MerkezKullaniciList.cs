/*
 * Loads user rows from table TMK00000 and decrypts three of their columns, then finds users by
 * KullaniciAdi. For each row, Load builds a key string from the row's TMK07692 value set between
 * two fixed strings. It passes that key to CryptoString.DecryptAES for the Sifre, PIN and Bilgi
 * columns and copies Isim, Soyad and EPosta as plain text. The list must be loaded before IndexOf
 * or the string indexer is used, and lookups return the first match.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
namespace fenbeRel
{
    internal class MerkezKullaniciList : List<MerkezKullanici> 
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
            // Clearing first means a failed query leaves the list empty rather than holding
            // earlier users.
            this.Init();
            string sqlStr = "select * from TMK00000";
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
            string retVal = dt.Rows.Count.ToString();
            foreach(DataRow dr in dt.Rows)
            {
                // The key is rebuilt per row because it embeds that row's own TMK07692 value, the
                // same value the constructor receives as the user name.
                string _temp = "<KEY_PREFIX>" + dr["TMK07692"].ToString() + "<KEY_SUFFIX>";
                // TMK00209 and TMK07692 are cast without a null check, so a null in either throws
                // instead of returning a failed result.
                MerkezKullanici merkezkullanici = new MerkezKullanici((Int64)dr["TMK00209"],(String)dr["TMK07692"]);
                if (dr["TMK01560"] != System.DBNull.Value) 
                    merkezkullanici.Sifre = CryptoString.DecryptAES(dr["TMK01560"].ToString(),_temp);
                if (dr["TMK00460"] != System.DBNull.Value)
                    merkezkullanici.PIN = CryptoString.DecryptAES(dr["TMK00460"].ToString(), _temp);
                if (dr["TMK01054"] != System.DBNull.Value) 
                    merkezkullanici.Isim = (String)dr["TMK01054"];
                if (dr["TMK01556"] != System.DBNull.Value) 
                    merkezkullanici.Soyad = (String)dr["TMK01556"];
                if (dr["TMK02184"] != System.DBNull.Value) 
                    merkezkullanici.EPosta = (String)dr["TMK02184"];
                if (dr["TMK01537"] != System.DBNull.Value)
                    merkezkullanici.Bilgi = CryptoString.DecryptAES(dr["TMK01537"].ToString(),_temp);
                this.Add(merkezkullanici);
            }
            dt.Dispose();
            return new ResultInfo(true,retVal,null);
        }
        
        internal int IndexOf(String KullaniciAdi)
        {
            bool b;
            foreach(MerkezKullanici mkItem in this)
            {
                b = true;
                // The comparison is ordinal and case sensitive, so user names differing only in
                // case do not match.
                if (mkItem.KullaniciAdi != KullaniciAdi) 
                    b = false;
                if (b)
                    return base.IndexOf(mkItem);
            }
            return -1;
        }
        
        internal virtual MerkezKullanici this[String KullaniciAdi]
        {
            get
            {
                // This returns null when no loaded user has that name.
                int iIndex = IndexOf(KullaniciAdi);
                if (iIndex < 0)
                    return null;
                else
                    return this[iIndex];
            }

        }
    }
}
