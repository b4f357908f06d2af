/*
 * Maps one row of the KullaniciYetki table, keyed by the pair KullaniciID and MenuKodu, onto an
 * object holding eight boolean flags. The object can be built empty, with the key only, or with
 * the key plus a connection and transaction, and that last form reads the row at once. Load, Save
 * and Delete all run on the caller's connection and transaction. They catch SqlException and hand
 * it back inside a failed ResultInfo, so the caller decides whether to commit or roll back. Save
 * first selects the row by its key and then chooses between an insert and an update.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace fenbeRel
{


    internal class KullaniciYetki
    {


        // Members
		
		
        private long m_lngKullaniciID;

        private string m_strMenuKodu;

        /// <summary>
        /// The first four flags and the four Gecmis flags are read and written one to one with
        /// columns of the same names. No flag depends on another.
        /// </summary>
        private bool m_blnOkuma;

        private bool m_blnYeniKayit;

        private bool m_blnDegistirme;

        private bool m_blnSilme;

        private bool m_blnOkumaGecmis;

        private bool m_blnYeniKayitGecmis;

        private bool m_blnDegistirmeGecmis;

        private bool m_blnSilmeGecmis;

        
		
		// Attributes


        internal long KullaniciID
        {
            get
            {
                return m_lngKullaniciID;
            }
            set
            {
                m_lngKullaniciID = value;
            }
        }

        internal string MenuKodu
        {
            get	
            {
                return m_strMenuKodu;
            }
            set	
            {
                m_strMenuKodu = value;
            }
        }

        internal bool Okuma
        {
            get	
            {
                return m_blnOkuma;
            }
            set	
            {
                m_blnOkuma = value;
            }
        }

        internal bool YeniKayit
        {
            get	
            {
                return m_blnYeniKayit;
            }
            set	
            {
                m_blnYeniKayit = value;
            }
        }

        internal bool Degistirme
        {
            get	
            {
                return m_blnDegistirme;
            }
            set	
            {
                m_blnDegistirme = value;
            }
        }

        internal bool Silme
        {
            get	
            {
                return m_blnSilme;
            }
            set	
            {
                m_blnSilme = value;
            }
        }

        internal bool OkumaGecmis
        {
            get	
            {
                return m_blnOkumaGecmis;
            }
            set	
            {
                m_blnOkumaGecmis = value;
            }
        }

        internal bool YeniKayitGecmis
        {
            get	
            {
                return m_blnYeniKayitGecmis;
            }
            set	
            {
                m_blnYeniKayitGecmis = value;
            }
        }

        internal bool DegistirmeGecmis
        {
            get	
            {
                return m_blnDegistirmeGecmis;
            }
            set	
            {
                m_blnDegistirmeGecmis = value;
            }
        }

        internal bool SilmeGecmis
        {
            get	
            {
                return m_blnSilmeGecmis;
            }
            set	
            {
                m_blnSilmeGecmis = value;
            }
        }

        /// <summary>
        /// Puts every field back to 0, an empty string or false. Each constructor calls this first,
        /// so any field that a later step does not set, or that Load finds NULL, keeps these
        /// values.
        /// </summary>
        private void Init()
        {
            m_lngKullaniciID = 0L;
            m_strMenuKodu = "";
            m_blnOkuma = false;
            m_blnYeniKayit = false;
            m_blnDegistirme = false;
            m_blnSilme = false;
            m_blnOkumaGecmis = false;
            m_blnYeniKayitGecmis = false;
            m_blnDegistirmeGecmis = false;
            m_blnSilmeGecmis = false;
        }

        internal KullaniciYetki()
        {
            Init();
        }
        
        /// <summary>
        /// Sets only the key and reads nothing from the database, so every flag stays false.
        /// Calling Save on such an object writes all eight flags as false.
        /// </summary>
        internal KullaniciYetki(long KullaniciID, string MenuKodu)
        {
            Init();
            m_lngKullaniciID = KullaniciID;
            m_strMenuKodu = MenuKodu;
        }
        
        /// <summary>
        /// The key is stored before Load runs, so it survives a Data.NotFound result. The
        /// ResultInfo from Load is not kept. For example, a MenuKodu of A'B becomes 'A''B' inside
        /// the filter text.
        /// </summary>
        internal KullaniciYetki(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn, long KullaniciID, string MenuKodu)
        {
            Init();
            m_lngKullaniciID = KullaniciID;
            m_strMenuKodu = MenuKodu;
            Load(scn, trn, "KullaniciID=" + m_lngKullaniciID.ToString() + " and MenuKodu='" + m_strMenuKodu.ToString().Replace("'", "''") + "'");
        }
        
        /// <summary>
        /// Builds "select * from KullaniciYetki" and adds SqlWhere after " where " when it is not
        /// empty. It then copies only the first returned row into the fields and ignores any later
        /// rows. A column holding NULL leaves its field as it was. On success the message is
        /// Data.Found or Data.NotFound, and a SqlException from ExecuteReader comes back as a
        /// failure with DB.SqlSelect.
        /// </summary>
        internal ResultInfo Load(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn, string SqlWhere)
        {
            string ocm;
            string _sql;
            SqlCommand oDb;
            SqlDataReader oDr;
            ocm = "";
            _sql = "select * from KullaniciYetki";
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
                if ((oDr["KullaniciID"] != DBNull.Value))
                {
                    // Unboxing with (long) needs the column to hold exactly a long (SQL bigint).
                    // Any other numeric type throws InvalidCastException, and the SqlException
                    // handler does not catch that.
                    m_lngKullaniciID = ((long) (oDr["KullaniciID"]));
                }
                if ((oDr["MenuKodu"] != DBNull.Value))
                {
                    m_strMenuKodu = oDr["MenuKodu"].ToString();
                }
                if ((oDr["Okuma"] != DBNull.Value))
                {
                    m_blnOkuma = ((bool) (oDr["Okuma"]));
                }
                if ((oDr["YeniKayit"] != DBNull.Value))
                {
                    m_blnYeniKayit = ((bool) (oDr["YeniKayit"]));
                }
                if ((oDr["Degistirme"] != DBNull.Value))
                {
                    m_blnDegistirme = ((bool) (oDr["Degistirme"]));
                }
                if ((oDr["Silme"] != DBNull.Value))
                {
                    m_blnSilme = ((bool) (oDr["Silme"]));
                }
                if ((oDr["OkumaGecmis"] != DBNull.Value))
                {
                    m_blnOkumaGecmis = ((bool) (oDr["OkumaGecmis"]));
                }
                if ((oDr["YeniKayitGecmis"] != DBNull.Value))
                {
                    m_blnYeniKayitGecmis = ((bool) (oDr["YeniKayitGecmis"]));
                }
                if ((oDr["DegistirmeGecmis"] != DBNull.Value))
                {
                    m_blnDegistirmeGecmis = ((bool) (oDr["DegistirmeGecmis"]));
                }
                if ((oDr["SilmeGecmis"] != DBNull.Value))
                {
                    m_blnSilmeGecmis = ((bool) (oDr["SilmeGecmis"]));
                }
            }
            else
            {
                ocm = "Data.NotFound";
            }
            // The reader is closed before returning because an open reader blocks other commands
            // on the same connection unless multiple active result sets are enabled.
            oDr.Close();
            oDr.Dispose();
            oDb.Dispose();
            return new ResultInfo(true, ocm, null);
        }
        
		/// <summary>
		/// Fills a DataTable with the row that has the current key. SqlCommandBuilder then derives
		/// an INSERT or UPDATE command from that select, and the adapter sends the single changed
		/// row. If the select fails, the result is DB.SqlSelect. If the write fails, the result
		/// carries DB.SqlInsert or DB.SqlUpdate along with the exception.
		/// </summary>
		internal ResultInfo Save(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn)
        {
            string ocm;
            string _sql;
            bool bEdit;
            SqlDataAdapter oDataAdapter;
            SqlCommandBuilder oCommandBuilder;
            DataTable oDataTable;
            DataRow oDataRow;
            ocm = "";
            _sql = ("select * from KullaniciYetki where KullaniciID=" + (m_lngKullaniciID.ToString() + " and MenuKodu=@MenuKodu"));
            bEdit = false;
            oDataAdapter = new SqlDataAdapter(_sql, scn);
            oDataAdapter.SelectCommand.Parameters.AddWithValue("@MenuKodu", m_strMenuKodu.ToString());
            oCommandBuilder = new SqlCommandBuilder(oDataAdapter);
            // Every command that runs while the connection has a local transaction must be given
            // that transaction, or SqlClient throws. That is why the select and each generated
            // command get trn before they run.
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
            // No matching row means an insert into a new row. Otherwise the first fetched row is
            // edited in place and sent as an update.
            if ((oDataTable.Rows.Count <= 0))
            {
                ocm = "DB.SqlInsert";
                oDataAdapter.InsertCommand = oCommandBuilder.GetInsertCommand();
                oDataAdapter.InsertCommand.Transaction = trn;
                oDataRow = oDataTable.NewRow();
            }
            else
            {
                ocm = "DB.SqlUpdate";
                bEdit = true;
                oDataAdapter.UpdateCommand = oCommandBuilder.GetUpdateCommand();
                oDataAdapter.UpdateCommand.Transaction = trn;
                oDataRow = oDataTable.Rows[0];
            }
            oDataRow["KullaniciID"] = m_lngKullaniciID;
            oDataRow["MenuKodu"] = m_strMenuKodu;
            oDataRow["Okuma"] = m_blnOkuma;
            oDataRow["YeniKayit"] = m_blnYeniKayit;
            oDataRow["Degistirme"] = m_blnDegistirme;
            oDataRow["Silme"] = m_blnSilme;
            oDataRow["OkumaGecmis"] = m_blnOkumaGecmis;
            oDataRow["YeniKayitGecmis"] = m_blnYeniKayitGecmis;
            oDataRow["DegistirmeGecmis"] = m_blnDegistirmeGecmis;
            oDataRow["SilmeGecmis"] = m_blnSilmeGecmis;
            // Only the new row is added to the table. The fetched row already belongs to it, and
            // adding it a second time would throw.
            if ((bEdit == false))
            {
                oDataTable.Rows.Add(oDataRow);
            }
            try
            {
                // Update runs the generated command for the single Added or Modified row.
                // AcceptChanges then marks that row as unchanged.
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
            return new ResultInfo(true, ocm, null);
        }
        
		/// <summary>
		/// Runs no query and returns 0 for every object. The connection and transaction are not
		/// used.
		/// </summary>
		internal long InUse(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn)
        {
            long lCount;
            lCount = 0L;
            return lCount;
        }
        
		/// <summary>
		/// Deletes by the composite key and reports success with the affected row count as text. It
		/// returns "1" when the row existed and "0" when it did not, and both cases count as
		/// success.
		/// </summary>
		internal ResultInfo Delete(System.Data.SqlClient.SqlConnection scn, System.Data.SqlClient.SqlTransaction trn)
        {
            int lRetVal;
            string _sql;
            SqlCommand oDb;
            lRetVal = 0;
            _sql = ("delete from KullaniciYetki where KullaniciID=" + (m_lngKullaniciID.ToString() + " and MenuKodu=@MenuKodu"));
            oDb = new SqlCommand(_sql, scn, trn);
            oDb.Parameters.AddWithValue("@MenuKodu", m_strMenuKodu.ToString());
            try
            {
                lRetVal = oDb.ExecuteNonQuery();
            }
            catch (System.Data.SqlClient.SqlException Excep)
            {
                oDb.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", Excep);
            }
            oDb.Dispose();
            return new ResultInfo(true, lRetVal.ToString(), null);
        }
    }
}
