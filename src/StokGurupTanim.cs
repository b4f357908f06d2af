/*
 * Holds one group definition of StokGurupTanim, found by the pair GurupID and Kod, with a database
 * identity ID, a name, a sort number and a POS name. A GurupID of 0 is treated as a top-level
 * group; any other value refers to another definition's ID, since InUse looks for rows whose
 * GurupID equals this ID. Load fills fields from a query, and Save inserts or updates by GurupID
 * and Kod, reading back the new ID after an insert. Delete removes by the same pair, and Save and
 * Delete each add a NesneKayit entry inside the caller's transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
	internal class StokGurupTanim
	{
		// Private Variables
		private long m_lngID;
		private long m_lngGurupID;
		private String m_strKod;
		private String m_strIsim;
		private int m_intSiraNo;
		private String m_strPOSIsim;
		
		// Properties
		internal long ID
		{
			get
			{
				return m_lngID;
			}
		}
		internal long GurupID
		{
			get
			{
				return m_lngGurupID;
			}
		}
		/// <summary>
		/// Trimmed on read as well as on set, because Load stores column text untrimmed: a stored
		/// code 'A1  ' reads back as 'A1'.
		/// </summary>
		internal String Kod
		{
			get
			{
				return m_strKod.Trim();
			}
		}
		internal String Isim
		{
			get
			{
				return m_strIsim.Trim();
			}
			set
			{
				m_strIsim = value.Trim();
			}
		}
		internal int SiraNo
		{
			get
			{
				return m_intSiraNo;
			}
			set
			{
				m_intSiraNo = value;
			}
		}
		internal String POSIsim
		{
			get
			{
				return m_strPOSIsim.Trim();
			}
			set
			{
				m_strPOSIsim = value.Trim();
			}
		}

		// Private Methods
		private void Init()
		{
			m_lngID = 0;
			m_lngGurupID = 0;
			m_strKod = "";
			m_strIsim = "";
			m_intSiraNo = 0;
			m_strPOSIsim = "";
		}
		
		// Methods
		internal StokGurupTanim()
		{
			Init();
		}
		/// <summary>
		/// Sets identity and key without a database call; Kod is trimmed here, so a null Kod
		/// throws.
		/// </summary>
		internal StokGurupTanim(long ID, long GurupID, String Kod)
		{
			Init();
			m_lngID = ID;
			m_lngGurupID = GurupID;
			m_strKod = Kod.Trim();
		}
		internal StokGurupTanim(SqlConnection scn, SqlTransaction trn, long GurupID, String Kod)
		{
			Init();
			m_lngGurupID = GurupID;
			m_strKod = Kod.Trim();
			// Loads by GurupID and a literal Kod with single quotes doubled; the result is not
			// kept, so ID stays 0 when no row matches.
			Load(scn, trn, "GurupID=" + m_lngGurupID.ToString() + " and Kod='" + m_strKod.Replace("'", "''") + "'");
		}
		/// <summary>
		/// Takes only the first row of the filtered select, skipping null columns so those fields
		/// keep their values. A SqlException gives DB.SqlSelect; otherwise success with Data.Found
		/// or Data.NotFound.
		/// </summary>
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, String SqlWhere)
		{
			String strResult = "";
			String strSQL = "select * from StokGurupTanim";
			if (SqlWhere != "")
				strSQL = strSQL + " where " + SqlWhere;
			strSQL = strSQL + ";";
			SqlCommand cmd = new SqlCommand(strSQL, scn, trn);
			SqlDataReader r;
			try
			{
				r = cmd.ExecuteReader();
			}
			catch (SqlException ex)
			{
				cmd.Dispose();
				return new ResultInfo(false, "DB.SqlSelect", ex);
			}
			if (r.Read())
			{
				strResult = "Data.Found";
				if (r["ID"] != System.DBNull.Value)
					m_lngID = (System.Int64) r["ID"];
				if (r["GurupID"] != System.DBNull.Value)
					m_lngGurupID = (System.Int64) r["GurupID"];
				if (r["Kod"] != System.DBNull.Value)
					m_strKod = r["Kod"].ToString();
				if (r["Isim"] != System.DBNull.Value)
					m_strIsim = r["Isim"].ToString();
				if (r["SiraNo"] != System.DBNull.Value)
					m_intSiraNo = (System.Int32) r["SiraNo"];
				if (r["POSIsim"] != System.DBNull.Value)
					m_strPOSIsim = r["POSIsim"].ToString();
			}
			else
				strResult = "Data.NotFound";
			r.Close();
			r.Dispose();
			return new ResultInfo(true, strResult, null);
		}
		internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
		{
			NesneKayit.KayitIslemTipi	objNesneKayitIslemTipi = NesneKayit.KayitIslemTipi.Yeni;
			String				strResult = "";
			Boolean 			blnLabel = false;
			SqlDataAdapter da = new SqlDataAdapter("select * from StokGurupTanim where GurupID=" + m_lngGurupID.ToString() + " and Kod=@Kod", scn);
			da.SelectCommand.Parameters.AddWithValue("@Kod", m_strKod);
			SqlCommandBuilder cb = new SqlCommandBuilder(da);
			da.SelectCommand.Transaction = trn;
			DataTable dt = new DataTable();
			DataRow dr;
			Object objResult;
			try
			{
				da.Fill(dt);
			}
			catch (SqlException ex)
			{
				dt.Dispose();
				cb.Dispose();
				da.Dispose();
				return new ResultInfo(false, "DB.SqlSelect", ex);
			}
			if (dt.Rows.Count <= 0)
			{
				strResult = "DB.SqlInsert";
				da.InsertCommand = cb.GetInsertCommand();
				da.InsertCommand.Transaction = trn;
				dr = dt.NewRow();
			}
			else
			{
				objNesneKayitIslemTipi = NesneKayit.KayitIslemTipi.Degisti;
				strResult = "DB.SqlUpdate";
				blnLabel = true;
				da.UpdateCommand = cb.GetUpdateCommand();
				da.UpdateCommand.Transaction = trn;
				dr = dt.Rows[0];
			}
			dr["GurupID"] = m_lngGurupID;
			dr["Kod"] = m_strKod;
			dr["Isim"] = m_strIsim;
			dr["SiraNo"] = m_intSiraNo;
			dr["POSIsim"] = m_strPOSIsim;
			if (!blnLabel)
				dt.Rows.Add(dr);
			try
			{
				da.Update(dt);
				dt.AcceptChanges();
			}
			catch (SqlException ex)
			{
				dt.Dispose();
				cb.Dispose();
				da.Dispose();
				return new ResultInfo(false, strResult, ex);
			}
			dt.Dispose();
			cb.Dispose();
			da.Dispose();
			objResult = null;
			// ID is read back only after an insert. An update by an object that was never loaded
			// keeps ID 0, and failure "0 ID" is returned even though the row is already written
			// inside trn.
			if (!blnLabel)
			{
				SqlCommand cmd = new SqlCommand("select @@IDENTITY", scn, trn);
				try
				{
					objResult = cmd.ExecuteScalar();
				}
				catch (SqlException ex)
				{
					cmd.Dispose();
					return new ResultInfo(false, "0 ID", ex);
				}
			}
			// A null or DBNull identity result leaves m_lngID unchanged, which for a fresh object
			// then fails the 0 ID check below.
			if (objResult != null && objResult != System.DBNull.Value)
			{
				m_lngID = Convert.ToInt64(objResult);
			}
			if (m_lngID == 0)
				return new ResultInfo(false, "0 ID", null);
			else
			{
				// A top-level definition logs itself under its own ID as Yeni or Degisti. A child
				// definition logs its parent GurupID as Degisti, whether the child was inserted or
				// updated.
				if (m_lngGurupID == 0)
				{
					NesneKayit objNesneKayit = new NesneKayit("StokGurup", "AnaGurup", m_lngID);
					objNesneKayit.KayitIslem = objNesneKayitIslemTipi;
					objNesneKayit.KayitZamani = DateTime.Now;
					return objNesneKayit.Save(scn, trn);
				}
				else
				{
					NesneKayit objNesneKayit = new NesneKayit("StokGurup", "AnaGurup", m_lngGurupID);
					objNesneKayit.KayitIslem = NesneKayit.KayitIslemTipi.Degisti;
					objNesneKayit.KayitZamani = DateTime.Now;
					return objNesneKayit.Save(scn, trn);
				}
			}
		}
		/// <summary>
		/// Runs three checks in order: definitions whose GurupID is this ID, StokDepoDetay rows,
		/// then StokKarti rows by either StokGurupID or StokAltGurupID. It returns 1 at the first
		/// hit and 0 if none hits. Any exception, not only SqlException, returns -1. Each query
		/// yields 0 or 1, so the running sum never goes above 1.
		/// </summary>
		internal long InUse(SqlConnection scn, SqlTransaction trn)
		{
			long lngResult = 0;
			SqlCommand cmd = new SqlCommand();
			cmd.CommandType = CommandType.Text;
			cmd.Connection = scn;
			cmd.Transaction = trn;
			try
			{
				cmd.CommandText = "if exists (select top 1 * from StokGurupTanim where GurupID=" + m_lngID.ToString() + ") select 1 else select 0;";
				lngResult = lngResult + Convert.ToInt64(cmd.ExecuteScalar());
				if (lngResult > 0)
				{
					cmd.Dispose();
					return (lngResult);
				}
				cmd.CommandText = "if exists (select top 1 * from StokDepoDetay where StokGurupID=" + m_lngID.ToString() + ") select 1 else select 0;";
				lngResult = lngResult + Convert.ToInt64(cmd.ExecuteScalar());
				if (lngResult > 0)
				{
					cmd.Dispose();
					return (lngResult);
				}
				cmd.CommandText = "if exists (select top 1 * from StokKarti where StokGurupID=" + m_lngID.ToString() + " or StokAltGurupID=" + m_lngID.ToString() + ") select 1 else select 0;";
				lngResult = lngResult + Convert.ToInt64(cmd.ExecuteScalar());
			}
			catch
			{
				cmd.Dispose();
				return (-1);
			}
			cmd.Dispose();
			return (lngResult);
		}
		/// <summary>
		/// Removes by GurupID and Kod and does not call InUse itself. Logging mirrors Save: a
		/// top-level definition is logged as Silindi under its own ID, which is 0 unless the object
		/// was loaded, saved or given one, and a child logs its parent as Degisti.
		/// </summary>
		internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
		{
			String strSQL = "delete from StokGurupTanim where GurupID=" + m_lngGurupID.ToString() + " and Kod=@Kod";
			SqlCommand cmd = new SqlCommand(strSQL, scn, trn);
			cmd.Parameters.AddWithValue("@Kod", m_strKod);
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (SqlException ex)
			{
				cmd.Dispose();
				return new ResultInfo(false, "DB.SqlDelete", ex);
			}
			cmd.Dispose();
			if (m_lngGurupID == 0)
			{
				NesneKayit objNesneKayit = new NesneKayit("StokGurup", "AnaGurup", m_lngID);
				objNesneKayit.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
				objNesneKayit.KayitZamani = DateTime.Now;
				return objNesneKayit.Save(scn, trn);
			}
			else
			{
				NesneKayit objNesneKayit = new NesneKayit("StokGurup", "AnaGurup", m_lngGurupID);
				objNesneKayit.KayitIslem = NesneKayit.KayitIslemTipi.Degisti;
				objNesneKayit.KayitZamani = DateTime.Now;
				return objNesneKayit.Save(scn, trn);
			}
		}
	}
}
