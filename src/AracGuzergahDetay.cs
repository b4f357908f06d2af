/*
 * Keeps one AracGuzergahDetay row in memory, keyed by the GuzergahID and SiraNo pair, and can
 * load, save as insert or update, and delete it. The key numbers are written straight into the SQL
 * text. Save and Delete both log a NesneKayit entry marked Degisti under the GuzergahID, so any
 * change to a detail row is logged as a change to that ID rather than to the detail row itself.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace fenbeRel
{
	internal class AracGuzergahDetay
	{
		/// <summary>
		/// The key pair has only getters, so it is set only by the constructors or by Load.
		/// </summary>
		private long m_lngGuzergahID = 0;
		private int m_intSiraNo = 0;
		private string m_strBolge = "";
		private long m_lngCariID = 0;
		private double m_dblMesafe = 0;


		internal long GuzergahID { get { return m_lngGuzergahID; } }
		internal int SiraNo { get { return m_intSiraNo; } }
		internal string Bolge { get { return m_strBolge; } set { m_strBolge = value; } }
		internal long CariID { get { return m_lngCariID; } set { m_lngCariID = value; } }
		internal double Mesafe { get { return m_dblMesafe; } set { m_dblMesafe = value; } }


		void Init()
		{
			m_lngGuzergahID = 0; 
			m_intSiraNo = 0; 
			m_strBolge = "";
			m_lngCariID = 0; 
			m_dblMesafe = 0;
		}


		internal AracGuzergahDetay()
		{
            Init();
		}


		internal AracGuzergahDetay(long GuzergahID, int SiraNo)
		{
            Init();
			m_lngGuzergahID = GuzergahID;
			m_intSiraNo = SiraNo;
		}


		internal AracGuzergahDetay(SqlConnection scn, SqlTransaction trn, long GuzergahID, int SiraNo)
		{
            Init();
			m_lngGuzergahID = GuzergahID;
			m_intSiraNo = SiraNo;
			// The ResultInfo from Load is dropped, so a missing row leaves Bolge, CariID and
			// Mesafe at their defaults.
			Load(scn, trn, "GuzergahID=" + m_lngGuzergahID.ToString() + " and SiraNo=" + m_intSiraNo.ToString());
		}


		/// <summary>
		/// The where text is used exactly as given, and only the first row is copied in. The casts
		/// expect the columns to arrive as 64-bit integer, 32-bit integer and double; any other
		/// type throws instead of returning a ResultInfo.
		/// </summary>
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
		{
			string strResult = "";
			string strSql = "select * from AracGuzergahDetay";
			if (SqlWhere != "")
			{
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
				if ((sdr["GuzergahID"] != System.DBNull.Value))
				{
					m_lngGuzergahID = (long)sdr["GuzergahID"];
				}
				if ((sdr["SiraNo"] != System.DBNull.Value))
				{
					m_intSiraNo = (int)sdr["SiraNo"];
				}
				if ((sdr["Bolge"] != System.DBNull.Value))
				{
					m_strBolge = sdr["Bolge"].ToString();
				}
				if ((sdr["CariID"] != System.DBNull.Value))
				{
					m_lngCariID = (long)sdr["CariID"];
				}
				if ((sdr["Mesafe"] != System.DBNull.Value))
				{
					m_dblMesafe = (double)sdr["Mesafe"];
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


		/// <summary>
		/// Follows the same select-then-update-or-insert pattern as AracGuzergah.Save, but the key
		/// comes from the object, so no identity is read back. Each generated command gets trn
		/// because the connection has an open transaction.
		/// </summary>
		internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
		{
			string strResult = "";
			bool blnUpdate = false;
			SqlDataAdapter sda = new SqlDataAdapter("select * from AracGuzergahDetay where GuzergahID=" + m_lngGuzergahID.ToString() + " and SiraNo=" + m_intSiraNo.ToString(), scn);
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
				strResult = "DB.SqlUpdate";
				blnUpdate = true;
				sda.UpdateCommand = scb.GetUpdateCommand();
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
			drow["GuzergahID"] = m_lngGuzergahID;
			drow["SiraNo"] = m_intSiraNo;
			drow["Bolge"] = m_strBolge;
			drow["CariID"] = m_lngCariID;
			drow["Mesafe"] = m_dblMesafe;
			// Only a new row is added to the table, so that Update runs the insert for it and the
			// update for an existing row.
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
			return new NesneKayit("Guzergah", "GuzergahDetay", m_lngGuzergahID) { KayitIslem = NesneKayit.KayitIslemTipi.Degisti, KayitZamani = DateTime.Now }.Save(scn, trn);
		}

		
		internal long InUse(SqlConnection scn, SqlTransaction trn)
		{
			// Always returns 0 and runs no query.
			return 0;
		}

		
		internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
		{
			// Removes the row matching the key pair. Deleting zero rows still succeeds, and the
			// Degisti entry is logged anyway.
			SqlCommand scd = new SqlCommand("delete from AracGuzergahDetay where GuzergahID=" + m_lngGuzergahID.ToString() + " and SiraNo=" + m_intSiraNo.ToString(), scn, trn);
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
			return new NesneKayit("Guzergah", "GuzergahDetay", m_lngGuzergahID) { KayitIslem = NesneKayit.KayitIslemTipi.Degisti, KayitZamani = DateTime.Now }.Save(scn, trn);
		}
		
	}
}
