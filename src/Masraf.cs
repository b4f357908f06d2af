/*
 * Maps one Masraf row, found by Kod, onto an object with a database-assigned ID and a Fonksiyon
 * stored as an IsletmeFonksiyonu number. Load reads the first matching row. Save inserts or
 * updates by Kod, reads back the new identity after an insert and then writes a NesneKayit entry.
 * Delete removes rows by Kod and also writes a NesneKayit entry. InUse, Delete and the logging
 * step all use the in-memory ID and Merkez, so an object built from Kod alone must be loaded
 * first. Otherwise they work with ID 0 and Merkez false. All work runs on the caller's connection
 * and transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace fenbeRel
{


    internal class Masraf
    {


        // Members
		
		
        internal enum IsletmeFonksiyonu
        {
            /// <summary>
            /// Yok (0) is the value Init sets and the one kept when the column is NULL. Load casts
            /// the stored number straight to this enum, so a number not listed here still loads as
            /// an unnamed value. The cast only succeeds if the column holds an int.
            /// </summary>
            Yok = 0,
            Tedarik = 100,
            Uretim = 200,
            Pazarlama = 300,
            Finansman = 400,
            InsanKaynaklari = 500,
            Muhasebe = 600,
            ArGe = 700,
            HalklaIliskiler = 800,
            Yonetim = 900,
        }
		
		
        /// <summary>
        /// The ID property has no setter, so this field changes only through the ID constructor,
        /// Load, or the identity read-back in Save.
        /// </summary>
        private long m_lngID;

        /// <summary>
        /// Kod is the lookup key for the loading constructor, Save and Delete. It is read-only from
        /// outside and set only by a constructor or by Load.
        /// </summary>
        private string m_strKod;

        private string m_strIsim;

        /// <summary>
        /// Merkez also picks the NesneKayit subtype. When false the subtype is Masraf, and when
        /// true it is MasrafMerkezi.
        /// </summary>
        private bool m_blnMerkez;

        private string m_strMHK;

        private IsletmeFonksiyonu m_objFonksiyon;

        
		
		// Attributes


        internal long ID
        {
            get
            {
                return m_lngID;
            }
        }

        internal string Kod
        {
            get	
            {
                return m_strKod;
            }
        }

        internal string Isim
        {
            get	
            {
                return m_strIsim;
            }
            set	
            {
                m_strIsim = value;
            }
        }

        internal bool Merkez
        {
            get	
            {
                return m_blnMerkez;
            }
            set	
            {
                m_blnMerkez = value;
            }
        }

        internal string MHK
        {
            get	
            {
                return m_strMHK;
            }
            set	
            {
                m_strMHK = value;
            }
        }

        internal IsletmeFonksiyonu Fonksiyon
        {
            get	
            {
                return m_objFonksiyon;
            }
            set	
            {
                m_objFonksiyon = value;
            }
        }

        private void Init()
        {
            m_lngID = 0L;
            m_strKod = "";
            m_strIsim = "";
            m_blnMerkez = false;
            m_strMHK = "";
            m_objFonksiyon = IsletmeFonksiyonu.Yok;
        }

        internal Masraf()
        {
            Init();
        }
        
        /// <summary>
        /// Sets ID and Kod without reading the database. Save will then update the row with this
        /// Kod if one exists, or insert a new row if none does.
        /// </summary>
        internal Masraf(long ID, string Kod)
        {
            Init();
            m_lngID = ID;
            m_strKod = Kod;
        }
        
        /// <summary>
        /// Loads by Kod, with single quotes doubled inside the filter. The ResultInfo is not kept,
        /// so if the row is missing, ID stays 0.
        /// </summary>
        internal Masraf(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn, string Kod)
        {
            Init();
            m_strKod = Kod;
            Load(scn, trn, "Kod='" + m_strKod.ToString().Replace("'", "''") + "'");
        }
        
        /// <summary>
        /// Selects from Masraf, adding SqlWhere when it is not empty. Only the first row is copied
        /// into the fields, and NULL columns leave their fields unchanged. The result reports
        /// Data.Found, Data.NotFound, or a DB.SqlSelect failure.
        /// </summary>
        internal ResultInfo Load(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn, string SqlWhere)
        {
            string ocm;
            string _sql;
            SqlCommand oDb;
            SqlDataReader oDr;
            ocm = "";
            _sql = "select * from Masraf";
            if ((SqlWhere != ""))
            {
                _sql = _sql + " where " + SqlWhere;
            }
            _sql = _sql + ";";
            oDb = new SqlCommand(_sql, scn, trn);
            try
            {
                oDr = oDb.ExecuteReader();
            }
            catch (System.Data.SqlClient.SqlException Excep)
            {
                oDb.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", Excep);
            }
            if (oDr.Read())
            {
                ocm = "Data.Found";
                if ((oDr["ID"] != DBNull.Value))
                {
                    // The (long) unbox needs a bigint column. Any other type throws
                    // InvalidCastException, which is not caught here.
                    m_lngID = ((long) (oDr["ID"]));
                }
                if ((oDr["Kod"] != DBNull.Value))
                {
                    m_strKod = oDr["Kod"].ToString();
                }
                if ((oDr["Isim"] != DBNull.Value))
                {
                    m_strIsim = oDr["Isim"].ToString();
                }
                if ((oDr["Merkez"] != DBNull.Value))
                {
                    m_blnMerkez = ((bool) (oDr["Merkez"]));
                }
                if ((oDr["MHK"] != DBNull.Value))
                {
                    m_strMHK = oDr["MHK"].ToString();
                }
                if ((oDr["Fonksiyon"] != DBNull.Value))
                {
                    m_objFonksiyon = ((IsletmeFonksiyonu) (oDr["Fonksiyon"]));
                }
            }
            else
            {
                ocm = "Data.NotFound";
            }
            oDr.Close();
            oDr.Dispose();
            return new ResultInfo(true, ocm, null);
        }
        
		/// <summary>
		/// Does its work in three steps: first the insert or update through SqlDataAdapter, then
		/// the identity read-back for inserts, then a NesneKayit entry. A failure at any step
		/// returns before the later steps run. Any writes already made stay inside the caller's
		/// transaction.
		/// </summary>
		internal ResultInfo Save(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn)
        {
            NesneKayit.KayitIslemTipi Islem;
            string SbTipi;
            string ocm;
            string _sql;
            bool bEdit;
            SqlDataAdapter oDataAdapter;
            SqlCommandBuilder oCommandBuilder;
            DataTable oDataTable;
            DataRow oDataRow;
            SqlCommand oDb;
            object ID;
            // Islem starts as Yeni and changes to Degisti only when the select finds an existing
            // row with this Kod.
            Islem = NesneKayit.KayitIslemTipi.Yeni;
            SbTipi = "Masraf";
            // For example, with Merkez true the subtype becomes MasrafMerkezi, and with Merkez
            // false it stays Masraf.
            if (m_blnMerkez)
            {
                SbTipi = (SbTipi + "Merkezi");
            }
            ocm = "";
            _sql = "select * from Masraf where Kod=@Kod";
            bEdit = false;
            oDataAdapter = new SqlDataAdapter(_sql, scn);
            oDataAdapter.SelectCommand.Parameters.AddWithValue("@Kod", m_strKod.ToString());
            oCommandBuilder = new SqlCommandBuilder(oDataAdapter);
            // The select and each generated command must carry trn, since the connection has a
            // pending local transaction.
            oDataAdapter.SelectCommand.Transaction = trn;
            oDataTable = new DataTable();
            try
            {
                oDataAdapter.Fill(oDataTable);
            }
            catch (System.Data.SqlClient.SqlException Excep)
            {
                oDataTable.Dispose();
                oCommandBuilder.Dispose();
                oDataAdapter.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", Excep);
            }
            if ((oDataTable.Rows.Count <= 0))
            {
                ocm = "DB.SqlInsert";
                oDataAdapter.InsertCommand = oCommandBuilder.GetInsertCommand();
                oDataAdapter.InsertCommand.Transaction = trn;
                oDataRow = oDataTable.NewRow();
            }
            else
            {
                Islem = NesneKayit.KayitIslemTipi.Degisti;
                ocm = "DB.SqlUpdate";
                bEdit = true;
                oDataAdapter.UpdateCommand = oCommandBuilder.GetUpdateCommand();
                oDataAdapter.UpdateCommand.Transaction = trn;
                oDataRow = oDataTable.Rows[0];
            }
            oDataRow["ID"] = m_lngID;
            oDataRow["Kod"] = m_strKod;
            oDataRow["Isim"] = m_strIsim;
            oDataRow["Merkez"] = m_blnMerkez;
            oDataRow["MHK"] = m_strMHK;
            oDataRow["Fonksiyon"] = m_objFonksiyon;
            // Only a new row is added to the table. The fetched row is already part of it.
            if ((bEdit == false))
            {
                oDataTable.Rows.Add(oDataRow);
            }
            try
            {
                oDataAdapter.Update(oDataTable);
                oDataTable.AcceptChanges();
            }
            catch (System.Data.SqlClient.SqlException Excep)
            {
                oDataTable.Dispose();
                oCommandBuilder.Dispose();
                oDataAdapter.Dispose();
                return new ResultInfo(false, ocm, Excep);
            }
            oDataTable.Dispose();
            oCommandBuilder.Dispose();
            oDataAdapter.Dispose();
            // After an insert, the identity value from this session is read back through the same
            // connection and transaction.
            if ((bEdit == false))
            {
                oDb = new SqlCommand("select @@IDENTITY", scn, trn);
                try
                {
                    ID = oDb.ExecuteScalar();
                }
                catch (System.Data.SqlClient.SqlException Excep)
                {
                    oDb.Dispose();
                    return new ResultInfo(false, "0 ID", Excep);
                }
            }
            else
            {
                ID = null;
            }
            // On an update ID is null, so m_lngID keeps its in-memory value. A NULL from the
            // identity query also leaves m_lngID unchanged.
            if (((ID != null) 
                        && (ID != DBNull.Value)))
            {
                m_lngID = System.Convert.ToInt64(ID);
            }
            // An update made through an object that has Kod but was never loaded still has ID 0.
            // It returns a failure with "0 ID" and writes no NesneKayit entry, although the Masraf
            // row was already written within the transaction.
            if ((m_lngID == 0L))
            {
                return new ResultInfo(false, "0 ID", null);
            }
            // The NesneKayit save result becomes this method's result. A successful Masraf write
            // can therefore still be reported as a failure if the log write fails.
            NesneKayit objNesneKayit;
            objNesneKayit = new NesneKayit("Masraf", SbTipi, m_lngID);
            objNesneKayit.KayitIslem = Islem;
            objNesneKayit.KayitZamani = System.DateTime.Now;
            return objNesneKayit.Save(scn, trn);
        }
        
		/// <summary>
		/// Runs up to four existence queries in order, each returning 1 or 0, and stops at the
		/// first hit. The result is therefore 0 when no reference is found, 1 when at least one is
		/// found, and -1 when any exception occurs.
		/// </summary>
		internal long InUse(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn)
        {
            long lCount;
            SqlCommand oDb;
            lCount = 0L;
            oDb = new SqlCommand();
            oDb.CommandType = CommandType.Text;
            oDb.Connection = scn;
            oDb.Transaction = trn;
            try
            {
                // CariHareket and StokHareket are each checked with one query that matches the ID
                // in either MasrafMerkeziID or MasrafID. HavuzCari is checked with two separate
                // queries, one for each column.
                oDb.CommandText = (("if exists (select top 1 * from CariHareket where MasrafMerkeziID=" + (m_lngID + (" or MasrafID=" + (m_lngID.ToString() + ") select 1 else select 0;")))));
                lCount = (lCount + System.Convert.ToInt64(oDb.ExecuteScalar()));
                if ((lCount > 0L))
                {
                    oDb.Dispose();
                    return lCount;
                }
                oDb.CommandText = (("if exists (select top 1 * from StokHareket where MasrafMerkeziID=" + (m_lngID + (" or MasrafID=" + (m_lngID.ToString() + ") select 1 else select 0;")))));
                lCount = (lCount + System.Convert.ToInt64(oDb.ExecuteScalar()));
                if ((lCount > 0L))
                {
                    oDb.Dispose();
                    return lCount;
                }
                oDb.CommandText = (("if exists (select top 1 * from HavuzCari where MasrafMerkeziID=" + (m_lngID.ToString() + ") select 1 else select 0;")));
                lCount = (lCount + System.Convert.ToInt64(oDb.ExecuteScalar()));
                if ((lCount > 0L))
                {
                    oDb.Dispose();
                    return lCount;
                }
                oDb.CommandText = (("if exists (select top 1 * from HavuzCari where MasrafID=" + (m_lngID.ToString() + ") select 1 else select 0;")));
                lCount = (lCount + System.Convert.ToInt64(oDb.ExecuteScalar()));
            }
            catch (Exception)
            {
                oDb.Dispose();
                return -1;
            }
            oDb.Dispose();
            return lCount;
        }
        
        /// <summary>
        /// Deletes every row with this Kod and treats zero affected rows as success too. It does
        /// not call InUse, so checking for references is left to the caller. After the delete it
        /// writes a Silindi entry using the in-memory ID and the Merkez-based subtype.
        /// </summary>
        internal ResultInfo Delete(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn)
        {
            string _sql;
            SqlCommand oDb;
            string SbTipi;
            _sql = "delete from Masraf where Kod=@Kod";
            oDb = new SqlCommand(_sql, scn, trn);
            oDb.Parameters.AddWithValue("@Kod", m_strKod.ToString());
            try
            {
                oDb.ExecuteNonQuery();
            }
            catch (System.Data.SqlClient.SqlException Excep)
            {
                oDb.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", Excep);
            }
            oDb.Dispose();
            // The subtype is taken from the in-memory Merkez flag, not from the deleted row. This
            // follows the same Masraf or MasrafMerkezi rule that Save uses.
            SbTipi = "Masraf";
            if (m_blnMerkez)
            {
                SbTipi = (SbTipi + "Merkezi");
            }
            NesneKayit objNesneKayit;
            objNesneKayit = new NesneKayit("Masraf", SbTipi, m_lngID);
            objNesneKayit.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
            objNesneKayit.KayitZamani = System.DateTime.Now;
            return objNesneKayit.Save(scn, trn);
        }
    }
}
