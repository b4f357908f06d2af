using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
	/// <summary>
	/// StokIslemPlan class.
	/// </summary>
	internal class StokIslemPlan
	{
		/// <summary>
		/// The first five fields form the row key. Only the constructors and Load set them, so Save
		/// and Delete always act on the row for the key this object was built or loaded with.
		/// </summary>
		private string 	m_strIslem;
		private long 	m_lngDepoID;
		private int 	m_intIslemGun;
		private int 	m_intIslemNo;
		private long 	m_lngStokID;
		private string 	m_strGurup;
		private long 	m_lngSiraNo;

		#region Properties

		internal string Islem					// Islem property.
		{
			get {
				return m_strIslem.Trim();
			}
		}

		internal long DepoID					// DepoID property.
		{
			get {
				return m_lngDepoID;
			}
		}

		internal int IslemGun					// IslemGun property.
		{
			get {
				return m_intIslemGun;
			}
		}

		internal int IslemNo					// IslemNo property.
		{
			get {
				return m_intIslemNo;
			}
		}

		internal long StokID					// StokID property.
		{
			get {
				return m_lngStokID;
			}
		}

		internal string Gurup					// Gurup property.
		{
			get {
				return m_strGurup.Trim();
			}
			set {
				m_strGurup = value.Trim();
			}
		}

		internal long SiraNo					// SiraNo property.
		{
			get {
				return m_lngSiraNo;
			}
			set {
				m_lngSiraNo = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Strings start as "" so the trimming getters never hit null on an object that was never
		/// loaded.
		/// </summary>
		private void Init()
		{
			m_strIslem = "";
			m_lngDepoID = 0;
			m_intIslemGun = 0;
			m_intIslemNo = 0;
			m_lngStokID = 0;
			m_strGurup = "";
			m_lngSiraNo = 0;
		}

		internal StokIslemPlan()
		{
			Init();
		}

		internal StokIslemPlan(
				string Islem,
				long DepoID,
				int IslemGun,
				int IslemNo,
				long StokID)
		{
			Init();
			m_strIslem = Islem.Trim();
			m_lngDepoID = DepoID;
			m_intIslemGun = IslemGun;
			m_intIslemNo = IslemNo;
			m_lngStokID = StokID;
		}

		/// <summary>
		/// object constructor. loads the object from database by its key.
		/// </summary>
		/// <param name="scn">Sql connection</param>
		/// <param name="trn">Sql transaction</param>
		internal StokIslemPlan(
				SqlConnection scn,
				SqlTransaction trn,
				string Islem,
				long DepoID,
				int IslemGun,
				int IslemNo,
				long StokID)
		{
			Init();
			m_strIslem = Islem.Trim();
			m_lngDepoID = DepoID;
			m_intIslemGun = IslemGun;
			m_intIslemNo = IslemNo;
			m_lngStokID = StokID;
			// Only Islem is quoted, with quotes doubled. Islem "O'K" with DepoID 3 gives
			// "Islem='O''K' and DepoID=3 and ...". The ResultInfo is dropped, so a missing row
			// leaves Gurup "" and SiraNo 0.
			Load(scn, trn, "Islem='" + m_strIslem.ToString().Replace("'", "''") + "'" + " and " 
				+ "DepoID=" + m_lngDepoID.ToString() + " and " 
				+ "IslemGun=" + m_intIslemGun.ToString() + " and " 
				+ "IslemNo=" + m_intIslemNo.ToString() + " and " 
				+ "StokID=" + m_lngStokID.ToString()
				);
		}

		/// <summary>
		/// Loads object from database with given condition.
		/// The condition is given without the "where" keyword.
		/// If empty string is given, first record in the table will be loaded.   
		/// </summary>
		/// <param name="scn">Sql connection</param>
		/// <param name="trn">Sql transaction</param>
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
		{
			string strResultCode = "";
			string strSql = "select * from StokIslemPlan";

			if (SqlWhere != "")
			{
				strSql = strSql + " where " + SqlWhere;
			}

			strSql = strSql + ";";

			SqlCommand cmd = new SqlCommand(strSql, scn, trn);
			SqlDataReader dr;
			try
			{
				dr = cmd.ExecuteReader();
			}
			catch (SqlException e)
			{
				cmd.Dispose();
				return new ResultInfo(false, "DB.SqlSelect", e);
			}

			// Only the first row is read. On Data.NotFound the fields keep their previous values,
			// and the result still reports success.
			if (dr.Read())
			{
				strResultCode = "Data.Found";
				if (dr["Islem"] != DBNull.Value) m_strIslem = dr["Islem"].ToString();
				// These casts need bigint columns for DepoID, StokID and SiraNo and int columns
				// for IslemGun and IslemNo. Any other type throws InvalidCastException, which is
				// not caught here.
				if (dr["DepoID"] != DBNull.Value) m_lngDepoID = (long)dr["DepoID"];
				if (dr["IslemGun"] != DBNull.Value) m_intIslemGun = (int)dr["IslemGun"];
				if (dr["IslemNo"] != DBNull.Value) m_intIslemNo = (int)dr["IslemNo"];
				if (dr["StokID"] != DBNull.Value) m_lngStokID = (long)dr["StokID"];
				if (dr["Gurup"] != DBNull.Value) m_strGurup = dr["Gurup"].ToString();
				if (dr["SiraNo"] != DBNull.Value) m_lngSiraNo = (long)dr["SiraNo"];
			}
			else
			{
				strResultCode = "Data.NotFound";
			}

			dr.Close();
			dr.Dispose();
			cmd.Dispose();
			return new ResultInfo(true, strResultCode, null);
		}


		/// <summary>
		/// saves object to database (update or insert)
		/// </summary>
		/// <param name="scn">Sql connection</param>
		/// <param name="trn">Sql transaction</param>
		internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
		{
			NesneKayit.KayitIslemTipi kayitIslem = NesneKayit.KayitIslemTipi.Yeni;
			string strResultCode = "";
			bool blnIsUpdate = false;
			SqlDataAdapter da = new SqlDataAdapter("select * from StokIslemPlan where Islem=@Islem" 
				+ " and " 
				+ "DepoID=" + m_lngDepoID.ToString() + " and " 
				+ "IslemGun=" + m_intIslemGun.ToString() + " and " 
				+ "IslemNo=" + m_intIslemNo.ToString() + " and " 
				+ "StokID=" + m_lngStokID.ToString()
				, scn);
			da.SelectCommand.Parameters.AddWithValue("@Islem", m_strIslem);

			// The builder derives the insert and update commands from this select. For an update,
			// the select must return the table's key or a unique column.
			SqlCommandBuilder cb = new SqlCommandBuilder(da);
			// A command on a connection with an open local transaction must carry that
			// transaction, or ADO.NET throws. The same applies to the built commands.
			da.SelectCommand.Transaction = trn;

			DataTable tblData = new DataTable();
			DataRow  drwNewRow;

			//try to select object
			try
			{
				da.Fill(tblData);
			}
			catch (SqlException e)
			{
				tblData.Dispose();
				cb.Dispose();
				da.Dispose();
				return new ResultInfo(false, "DB.SqlSelect", e);
			}

			//if it does not exits create new data row
			if (tblData.Rows.Count <= 0)
			{
				strResultCode = "DB.SqlInsert";
				da.InsertCommand = cb.GetInsertCommand();
				da.InsertCommand.Transaction = trn;
				drwNewRow = tblData.NewRow();			//if no rows selected it creates a new row
			}
			else										//if record exists update it
			{
				kayitIslem = NesneKayit.KayitIslemTipi.Degisti;
				strResultCode = "DB.SqlUpdate";
				blnIsUpdate = true;
				da.UpdateCommand = cb.GetUpdateCommand();
				da.UpdateCommand.Transaction = trn;
				drwNewRow = tblData.Rows[0];
			}

			//Sets values of columns of datarow, data to be saved
			drwNewRow["Islem"] = m_strIslem;
			drwNewRow["DepoID"] = m_lngDepoID;
			drwNewRow["IslemGun"] = m_intIslemGun;
			drwNewRow["IslemNo"] = m_intIslemNo;
			drwNewRow["StokID"] = m_lngStokID;
			drwNewRow["Gurup"] = m_strGurup;
			drwNewRow["SiraNo"] = m_lngSiraNo;

			// if new row is inserted to the table add it else only values in the datarow will be saved.
			if (!blnIsUpdate) tblData.Rows.Add(drwNewRow);	

			//save data
			try
			{
				da.Update(tblData);
				tblData.AcceptChanges();
			}
			catch (SqlException e)
			{
				tblData.Dispose();
				cb.Dispose();
				da.Dispose();
				return new ResultInfo(false, strResultCode, e);
			}

			tblData.Dispose();
			cb.Dispose();
			da.Dispose();

			// The change record holds only Islem and DepoID. Rows that differ only in IslemGun,
			// IslemNo or StokID log the same key.
			NesneKayit nk = new NesneKayit("StokIslemPlan", m_strIslem, m_lngDepoID);
			nk.KayitIslem = kayitIslem;
			nk.KayitZamani = DateTime.Now;
			// The caller gets the change record's result. The insert and update codes come back
			// only when the data save fails.
			return nk.Save(scn, trn);
		}

		internal long InUse(SqlConnection scn, SqlTransaction trn)	// Not Used!....
		{
			long lngUseCounter = 0;
			return lngUseCounter;
		}

		/// <summary>
		/// deletes object from database
		/// </summary>
		/// <param name="scn">Sql connection</param>
		/// <param name="trn">Sql transaction</param>
		internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
		{
			SqlCommand cmd = new SqlCommand("delete from StokIslemPlan where Islem=@Islem" 
						+ " and " 
						+ "DepoID=" + m_lngDepoID.ToString() + " and " 
						+ "IslemGun=" + m_intIslemGun.ToString() + " and " 
						+ "IslemNo=" + m_intIslemNo.ToString() + " and " 
						+ "StokID=" + m_lngStokID.ToString()
						, scn, trn);
			cmd.Parameters.AddWithValue("@Islem", m_strIslem);
			try
			{
				// The affected row count is not checked, so a deletion is logged even when no row
				// matched.
				cmd.ExecuteNonQuery();
			}
			catch (SqlException e)
			{
				cmd.Dispose();
				return new ResultInfo(false, "DB.SqlDelete", e);
			}

			cmd.Dispose();

			NesneKayit nk = new NesneKayit("StokIslemPlan", m_strIslem, m_lngDepoID);
			nk.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
			nk.KayitZamani = DateTime.Now;
			return nk.Save(scn, trn);
		}
		#endregion
	}
}
