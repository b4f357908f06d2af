/*
 * Maps one row of the ReceteDetay table to an object, keyed by ReceteID, StokID and the BayatStok
 * flag. The database constructor loads that row through Load, Save inserts or updates it, and
 * Delete removes it, all on the caller's connection and transaction. After a successful write,
 * Save and Delete each record a NesneKayit entry for the parent Recete and return that call's
 * result. A SqlException is returned as a failed ResultInfo with a code instead of being thrown.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace fenbeRel
{
    internal class ReceteDetay
	{
		private long m_lngReceteID;
		private long m_lngStokID;
		private string m_strBirim;
		private double m_dblMiktar;
		private double m_dblFireMiktar;
		private double m_dblFireYuzde;
		/// <summary>
		/// Third part of the row key beside ReceteID and StokID; like them it has no setter and
		/// changes only through a constructor or Load.
		/// </summary>
		private bool m_blnBayatStok;
		private bool m_blnAlternatifStok;
		

		internal long ReceteID 
		{
			get{return(m_lngReceteID);}
		}
		
		internal long StokID 
		{
			get{return(m_lngStokID);}
		}

		internal string Birim 
		{
			get{return(m_strBirim);}
			set{m_strBirim = value;}
		}

		internal double Miktar 
		{
			get{return(m_dblMiktar);}
			set{m_dblMiktar = value;}
		}
		internal double FireMiktar 
		{
			get{return(m_dblFireMiktar);}
			set{m_dblFireMiktar = value;}
		}
		internal double FireYuzde 
		{
			get{return(m_dblFireYuzde);}
			set{m_dblFireYuzde = value;}
		}
		internal bool BayatStok
		{
			get{return(m_blnBayatStok);}
		}
		internal bool AlternatifStok
		{
			get{return(m_blnAlternatifStok);}
			set{m_blnAlternatifStok = value;}
		}

		/// <summary>
		/// Load overwrites only non-null columns, so a null column keeps these defaults;
		/// AlternatifStok is the only field that defaults to true.
		/// </summary>
		private void Init()
		{
			m_lngReceteID    = 0;
			m_lngStokID      = 0;
			m_strBirim       = "";
			m_dblMiktar      = 0;
			m_dblFireMiktar  = 0;
			m_dblFireYuzde   = 0;
			m_blnBayatStok     = false;
			m_blnAlternatifStok = true;
		}

		internal ReceteDetay()
		{
			Init();
		}

		/// <summary>
		/// Sets the key without touching the database, for building a new row before Save.
		/// </summary>
		internal ReceteDetay(long ReceteID, long StokID, bool BayatStok)
		{
			Init();
			m_lngReceteID = ReceteID;
			m_lngStokID   = StokID;
			m_blnBayatStok= BayatStok;
		}

		/// <summary>
		/// Load's result is discarded, so a missing row leaves the given key with Init defaults.
		/// Example: ReceteID 5, StokID 12, BayatStok true gives the filter "ReceteID=5 and
		/// StokID=12 and BayatStok=1".
		/// </summary>
		internal ReceteDetay(SqlConnection scn, SqlTransaction trn, long ReceteID, long StokID, bool BayatStok)
		{
			Init();
			m_lngReceteID = ReceteID;
			m_lngStokID   = StokID;
			m_blnBayatStok= BayatStok;	

			if(BayatStok)
				Load(scn,trn,"ReceteID=" + m_lngReceteID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and BayatStok=1");
			else
				Load(scn,trn,"ReceteID=" + m_lngReceteID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and BayatStok=0");
		}

		/// <summary>
		/// An empty SqlWhere selects the whole table, and only the first returned row is read. A
		/// missing row still returns success, with "Data.NotFound".
		/// </summary>
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
		{
			string strResult = "";
			string strSql = "select * from ReceteDetay";
			if(SqlWhere!="")
				strSql = strSql + " where " + SqlWhere;
			strSql = strSql + ";";			

			SqlCommand cmdSql = new SqlCommand(strSql,scn,trn);
			SqlDataReader dr;

			try{dr = cmdSql.ExecuteReader();}
			catch(SqlException e){cmdSql.Dispose();return(new ResultInfo(false,"DB.SqlSelect",e));}

			if(dr.Read())
			{
				strResult = "Data.Found";

				// The casts unbox directly, so the columns must come back as Int64, Double and
				// Boolean.
				if(dr["ReceteID"]!=System.DBNull.Value)
					m_lngReceteID = (long)dr["ReceteID"];
				if(dr["StokID"]!=System.DBNull.Value)
					m_lngStokID = (long)dr["StokID"];
				if(dr["Birim"]!=System.DBNull.Value)
					m_strBirim = dr["Birim"].ToString();
				if (dr["Miktar"] != System.DBNull.Value)
					m_dblMiktar = (double)dr["Miktar"];
				if (dr["FireMiktar"] != System.DBNull.Value)
					m_dblFireMiktar = (double)dr["FireMiktar"];
				if (dr["FireYuzde"] != System.DBNull.Value)
					m_dblFireYuzde = (double)dr["FireYuzde"];
				if(dr["BayatStok"]!=System.DBNull.Value)
					m_blnBayatStok = (bool)dr["BayatStok"];
				if(dr["AlternatifStok"]!=System.DBNull.Value)
					m_blnAlternatifStok = (bool)dr["AlternatifStok"];
			}else
				strResult = "Data.NotFound";

			dr.Close();dr.Dispose();
			return(new ResultInfo(true,strResult,null));
		}

		internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
		{
			string strResult = "";
			bool blnDBRecordFound = false;

			string strSql;
			SqlDataAdapter daSql;
			SqlCommandBuilder cmbSql;
			DataTable dtbSql;
			DataRow drwSql;

			// Uses the same three-part key as the database constructor and Delete.
			strSql = "select * from ReceteDetay" + " where ReceteID=" + m_lngReceteID.ToString() + " and StokID=" + m_lngStokID.ToString();

			if(m_blnBayatStok)
				strSql+= " and BayatStok=1";
			else
				strSql+= " and BayatStok=0";

			// SqlCommandBuilder builds the insert and update commands from this single-table
			// select. Each command needs the transaction set because the connection has an open
			// transaction.
			daSql   = new SqlDataAdapter(strSql,scn);
			cmbSql  = new SqlCommandBuilder(daSql);
			daSql.SelectCommand.Transaction = trn;
			dtbSql  = new DataTable();

			try{daSql.Fill(dtbSql);}
			catch(SqlException e){dtbSql.Dispose();cmbSql.Dispose(); daSql.Dispose(); return(new ResultInfo(false,"DB.SqlSelect",e));}				

			// With no matching row a new one is inserted; otherwise the first matching row is
			// updated.
			if(dtbSql.Rows.Count<=0)
			{
				strResult = "DB.SqlInsert";
				
				daSql.InsertCommand = cmbSql.GetInsertCommand();
				daSql.InsertCommand.Transaction = trn;
				drwSql              = dtbSql.NewRow();
			}else
			{
				strResult = "DB.SqlUpdate";
				blnDBRecordFound = true;

				daSql.UpdateCommand = cmbSql.GetUpdateCommand();
				daSql.UpdateCommand.Transaction = trn;
				drwSql              = dtbSql.Rows[0];
			}

			// Every column is written from the fields, so an update replaces all stored values.
			drwSql["ReceteID"]      = m_lngReceteID;
			drwSql["StokID"]        = m_lngStokID;
			drwSql["Birim"]         = m_strBirim;
			drwSql["Miktar"]        = m_dblMiktar;
			drwSql["FireMiktar"]    = m_dblFireMiktar;
			drwSql["FireYuzde"]     = m_dblFireYuzde;
			drwSql["BayatStok"]     = m_blnBayatStok;
			drwSql["AlternatifStok"]= m_blnAlternatifStok;

			// Only a new row is added to the table; an existing row is edited in place, so Update
			// sends an UPDATE for it.
			if(blnDBRecordFound == false)
				dtbSql.Rows.Add(drwSql);

			try{daSql.Update(dtbSql);dtbSql.AcceptChanges();}
			catch(SqlException e){dtbSql.Dispose();cmbSql.Dispose(); daSql.Dispose();return(new ResultInfo(false,strResult,e));}

			dtbSql.Dispose();cmbSql.Dispose(); daSql.Dispose();

			// Records the change against the parent Recete with the current time; that Save's
			// result becomes this method's result.
			return(new NesneKayit("Recete","ReceteDetay",m_lngReceteID){KayitIslem=NesneKayit.KayitIslemTipi.Degisti,KayitZamani=DateTime.Now}.Save(scn,trn));
		}	

		internal long InUse(SqlConnection scn, SqlTransaction trn)
		{
			return(0);
		}
		

		internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
		{
			string strSql = "delete from ReceteDetay" + " where ReceteID=" + m_lngReceteID.ToString() + " and StokID=" + m_lngStokID.ToString();


			if(m_blnBayatStok)
				strSql+= " and BayatStok=1";
			else
				strSql+= " and BayatStok=0";

			SqlCommand cmdSql = new SqlCommand(strSql,scn,trn);

			// Deleting zero rows is not an error, so a missing row still goes on to the log step.
			try{cmdSql.ExecuteNonQuery();}
			catch(SqlException e){cmdSql.Dispose();return(new ResultInfo(false,"DB.SqlDelete",e));}

			cmdSql.Dispose();			
			
			return(new NesneKayit("Recete","ReceteDetay",m_lngReceteID){KayitIslem=NesneKayit.KayitIslemTipi.Degisti,KayitZamani=DateTime.Now}.Save(scn,trn));		
		}
	}
}
