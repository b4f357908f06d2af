/*
 * Keeps one AracGuzergah table row in memory, found by its Kod, and can load it, save it as an
 * insert or an update, check whether other tables refer to its ID, and delete it. Every method
 * runs on the connection and transaction the caller passes in. Save and Delete each end by saving
 * a NesneKayit entry for the operation and return that entry's result, so a failure while logging
 * is reported even after the row itself has changed. Load fills the fields, and Save writes them
 * back and may replace the ID.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace fenbeRel
{
	internal class AracGuzergah
	{
		/// <summary>
		/// Stays 0 until Load finds a row or Save reads an identity back; Save reports failure with
		/// "0 ID" when it is still 0 after writing.
		/// </summary>
		private long m_lngID = 0;
		private string m_strKod = "";
		private string m_strIsim = "";
		private bool m_blnDinamikSevkiyat = false;


		internal long ID { get { return m_lngID; } }
		internal string Kod { get { return m_strKod; } }
		internal string Isim { get { return m_strIsim; } set { m_strIsim = value; } }
		internal bool DinamikSevkiyat { get { return m_blnDinamikSevkiyat; } set { m_blnDinamikSevkiyat = value; } }


		void Init()
		{
			m_lngID = 0; 
			m_strKod = "";
			m_strIsim = "";
			m_blnDinamikSevkiyat = false;
		}


		internal AracGuzergah()
		{
            Init();
		}


		internal AracGuzergah(long ID, string Kod)
		{
            Init();
			m_lngID = ID;
			m_strKod = Kod;
		}


		/// <summary>
		/// Single quotes in the code are doubled so it fits in a SQL literal, e.g. O'K becomes
		/// 'O''K'. The ResultInfo from Load is dropped, so when no row matches, ID stays 0 and Isim
		/// and DinamikSevkiyat keep their defaults.
		/// </summary>
		internal AracGuzergah(SqlConnection scn, SqlTransaction trn, string Kod)
		{
            Init();			
			m_strKod = Kod;
			Load(scn, trn, "Kod='" + m_strKod.Replace("'", "''") + "'");
		}

		
		/// <summary>
		/// The where text is appended exactly as given, and an empty string selects the whole
		/// table. Only the first returned row is copied in, and a NULL column leaves the field as
		/// it was. Only an error while executing gives a failed result; found or not found both
		/// count as success.
		/// </summary>
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
		{
			string strResult = "";
			string strSql = "select * from AracGuzergah";
			if (SqlWhere != "") {
				strSql+= " where " + SqlWhere;
			}
			strSql+= ";";
			SqlCommand sdm = new SqlCommand(strSql, scn, trn);
			SqlDataReader sdr;
			try
			{
				sdr = sdm.ExecuteReader();
			}
			catch (SqlException Ex)
			{
				sdm.Dispose();
				return new ResultInfo(false, "DB.SqlSelect", Ex);
			}

			if (sdr.Read())
			{
				strResult = "Data.Found";
				if ((sdr["ID"] != System.DBNull.Value))
				{
					// Unboxing needs the column to arrive as a 64-bit integer; any other type
					// throws InvalidCastException here rather than returning a ResultInfo.
					m_lngID = (long)sdr["ID"];
				}
				if ((sdr["Kod"] != System.DBNull.Value))
				{
					m_strKod = sdr["Kod"].ToString();
				}
				if ((sdr["Isim"] != System.DBNull.Value))
				{
					m_strIsim = sdr["Isim"].ToString();
				}
				if ((sdr["DinamikSevkiyat"] != System.DBNull.Value))
				{
					m_blnDinamikSevkiyat = (bool)sdr["DinamikSevkiyat"];
				}
			}
			else
			{
				strResult = "Data.NotFound";
			}
			sdr.Close();
			sdr.Dispose();
			return new ResultInfo(true, strResult, null);
		}


		internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
		{
			NesneKayit.KayitIslemTipi ktip = NesneKayit.KayitIslemTipi.Yeni;
			string strResult = "";
			bool blnUpdate = false;
			// The select by Kod decides between update and insert, and SqlCommandBuilder builds
			// those commands from this select's schema, so Fill must run before GetUpdateCommand
			// or GetInsertCommand.
			SqlDataAdapter sda = new SqlDataAdapter("select * from AracGuzergah where Kod=@Kod", scn);
			sda.SelectCommand.Parameters.AddWithValue("@Kod", m_strKod);
			SqlCommandBuilder scb = new SqlCommandBuilder(sda);
			sda.SelectCommand.Transaction = trn;
			DataTable dtbl = new DataTable();
			try
			{
				sda.Fill(dtbl);
			}
			catch (SqlException Ex)
			{
				dtbl.Dispose();
				scb.Dispose();
				sda.Dispose();
				return new ResultInfo(false, "DB.SqlSelect", Ex);
			}

			DataRow drow;
			if (dtbl.Rows.Count > 0)
			{
				ktip = NesneKayit.KayitIslemTipi.Degisti;
				strResult = "DB.SqlUpdate";
				blnUpdate = true;
				sda.UpdateCommand = scb.GetUpdateCommand();
				// Commands on a connection with an open transaction must carry that transaction,
				// so each generated command gets trn.
				sda.UpdateCommand.Transaction = trn;
				drow = dtbl.Rows[0];
			}
			else
			{
				strResult  = "DB.SqlInsert";
				sda.InsertCommand = scb.GetInsertCommand();
				sda.InsertCommand.Transaction = trn;
				drow = dtbl.NewRow();
			}
			drow["ID"] = m_lngID;
			drow["Kod"] = m_strKod;
			drow["Isim"] = m_strIsim;
			drow["DinamikSevkiyat"] = m_blnDinamikSevkiyat;
			// An existing row is edited in place and already belongs to the table; only a new row
			// must be added, so that Update sees it as Added and runs the insert.
			if (blnUpdate == false) {
				dtbl.Rows.Add(drow);
			}
			try
			{
				sda.Update(dtbl);
				dtbl.AcceptChanges();
			}
			catch (SqlException Ex)
			{
				dtbl.Dispose();
				scb.Dispose();
				sda.Dispose();
				return new ResultInfo(false, strResult, Ex);
			}
			dtbl.Dispose();
			scb.Dispose();
			sda.Dispose();
			object occ;
			occ = null;
			// A new identity is read back only after an insert. @@IDENTITY is the
			// last identity made on this connection in any scope.
			if (!blnUpdate)
			{
				SqlCommand scd = new SqlCommand("select @@IDENTITY", scn, trn);
				try
				{
					occ = scd.ExecuteScalar();
				}
				catch (SqlException Ex)
				{
					scd.Dispose();
					return new ResultInfo(false, "0 ID", Ex);
				}
			}
			// After an update occ stays null, so m_lngID keeps the value it had before Save.
			if ((occ != null && occ != System.DBNull.Value))
			{
				m_lngID = Convert.ToInt64(occ);
			}
			if (m_lngID == 0)
			{
				return new ResultInfo(false, "0 ID", null);
			}
			// The log entry is marked Degisti for an update and Yeni for an insert.
			return new NesneKayit("Guzergah", "Guzergah", m_lngID) { KayitIslem = ktip, KayitZamani = DateTime.Now }.Save(scn, trn);
		}

		
		/// <summary>
		/// Checks NesneBaglanti, then SevkiyatKayit, then HavuzIslem, and stops at the first table
		/// that refers to this ID. Each query gives 0 or 1, so the result is 1 if any table refers
		/// to it and 0 if none does. Any exception gives -1.
		/// </summary>
		internal long InUse(SqlConnection scn, SqlTransaction trn)
		{
            long lngResult = 0;
			SqlCommand scd = new SqlCommand();
			scd.CommandType = CommandType.Text;
			scd.Connection = scn;
			scd.Transaction = trn;
			try
			{
                //Nesne Baðlantýsýnda Baðlý mý?
                scd.CommandText = "if exists (select top 1 * from NesneBaglanti where HedefTip='Guzergah' and HedefID=" + m_lngID.ToString() + ") select 1 else select 0;";
                lngResult += Convert.ToInt64(scd.ExecuteScalar());
                if (lngResult > 0)
                {
                    scd.Dispose();
                    return lngResult;
                }
                //Sevkiyat Kayýtlarýnda kullanýlmýþ mý?
                scd.CommandText = "if exists (select top 1 * from SevkiyatKayit where GuzergahID=" + m_lngID.ToString() + ") select 1 else select 0;";
                lngResult += Convert.ToInt64(scd.ExecuteScalar());
                if (lngResult > 0)
                {
                    scd.Dispose();
                    return lngResult;
                }
                //Havuzda kullanýlmýþ mý?
                scd.CommandText = "if exists (select top 1 * from HavuzIslem where GuzergahID=" + m_lngID.ToString() + ") select 1 else select 0;";
                lngResult += Convert.ToInt64(scd.ExecuteScalar());
			}
			catch
			{
				scd.Dispose();
				return -1;
			}
			scd.Dispose();
			return lngResult;
		}
		
		internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
		{
			// Deletes by Kod without calling InUse. If no row matches, the delete still succeeds
			// and a Silindi entry is logged.
			SqlCommand scd = new SqlCommand("delete from AracGuzergah where Kod=@Kod", scn, trn);
			scd.Parameters.AddWithValue("@Kod", m_strKod);
			try
			{
				scd.ExecuteNonQuery();
			}
			catch (SqlException Ex)
			{
				scd.Dispose();
				return new ResultInfo(false, "DB.SqlDelete", Ex);
			}
			scd.Dispose();
			return new NesneKayit("Guzergah", "Guzergah", m_lngID) { KayitIslem = NesneKayit.KayitIslemTipi.Silindi, KayitZamani = DateTime.Now }.Save(scn, trn);
		}
		
	}
}
