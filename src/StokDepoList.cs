/*
 * Loads StokDepo rows into a list and looks them up by Kod. Load clears the list, builds a select
 * from optional where and order fragments, and fills a DataTable within the caller's connection
 * and transaction. It then copies each row into a StokDepo, and the Kod indexer scans the result
 * through IndexOf.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

// Tablo -> StokDepo

namespace fenbeRel
{
    // Nesneleri tutan 'System.Collections.Generic.List' sinifi kullanilacaktir ------------------------------

    // SQL'dan okumak icin gerekli method'u ve Index'ler icin gerekli method'u eklemek
    // asagidaki sinifi olusturuyoruz...
    class StokDepoList:List<StokDepo>
    {
        // liste nesnesini bosalt...
        internal void Init()
        {
            this.Clear();
        }

        // listeyi SQL veritabanindaki StokDepo tablosundan doldur...
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            // The list is emptied first, so after a failed read it stays empty rather than holding
            // earlier rows.
            Init();

            // SQL komut metnini hazirla...
            string SqlCommand = "select * from StokDepo";
            // The fragments are inserted verbatim and an empty string skips its clause, e.g.
            // SqlWhere "Aktif = 1" with an empty SqlOrder gives "select * from StokDepo where
            // Aktif = 1;".
            if (SqlWhere != "")
            {
                SqlCommand += " where " + SqlWhere;
            }
            if (SqlOrder != "")
            {
                SqlCommand += " order by " + SqlOrder;
            }
            SqlCommand += ";";

            // tabloyu okumak icin DataTable kullanilacaktir...
            DataTable dt = new DataTable();

            // veriyi okuyup DataTable'a aktariyoruz...
            SqlDataAdapter SqlDA = new SqlDataAdapter(SqlCommand, scn);
            // The command has to join the caller's transaction when one is open on the connection.
            SqlDA.SelectCommand.Transaction = trn;
            try
            {
                SqlDA.Fill(dt);
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught here, so the casts below can still throw.
                dt.Dispose();
                SqlDA.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", ex);
            }
            SqlDA.Dispose();

            // listeyi hazirla...
            string RecordCount = dt.Rows.Count.ToString();
            StokDepo sd;
            foreach (DataRow dr in dt.Rows)
            {
                // ID is cast without a DBNull check, so a null ID throws here, while a null Kod
                // becomes an empty string.
                sd = new StokDepo(
                    (long)dr["ID"],
                    dr["Kod"].ToString().Trim()
                    );
                if (dr["Tip"] != System.DBNull.Value)
                {
                    // Unboxing to the enum works only if the column's type matches the enum's
                    // underlying type.
                    sd.Tip = (StokDepo.DepoTipi)dr["Tip"];
                }
                if (dr["Isim"] != System.DBNull.Value)
                {
                    sd.Isim = dr["Isim"].ToString().Trim();
                }
                if (dr["CariID"] != System.DBNull.Value)
                {
                    sd.CariID = (long)dr["CariID"];
                }
                if (dr["Aktif"] != System.DBNull.Value)
                {
                    sd.Aktif = (bool)dr["Aktif"];
                }
                if (dr["Rapor"] != System.DBNull.Value)
                {
                    sd.Rapor = (bool)dr["Rapor"];
                }
                this.Add(sd);
            }
            dt.Dispose();

            // On success the second argument carries the row count as text, e.g. "3" for three
            // rows.
            return new ResultInfo(true, RecordCount, null);
        }

        // sorgulama fonksiyonlari...
        internal int IndexOf(string Kod)
        {
            bool b;
            foreach (StokDepo sd in this)
            {
                b = true;
                // The comparison is exact and case-sensitive, and Kod was trimmed at load, so pass
                // the key without padding.
                if (sd.Kod != Kod) { b = false; }

                if (b)
                {
                    return this.IndexOf(sd);
                }
            }
            return -1;  // bulunamadi...
        }
        // string parametreli...
        internal virtual StokDepo this[string Kod]
        {
            get
            {
                int i = this.IndexOf(Kod);
                // An unknown Kod gives null, not an exception.
                if (i < 0)
                {   // bulamadi...
                    return null;
                }
                else
                {
                    return this[i];
                }
            }
        }
    }
    // ----------------------------------------------------------------------------------------
}
