/*
 * Holds one depot row of the StokDepo table in memory, matched in the database by its code (Kod)
 * and not by ID. Load fills the fields from the first row that matches a condition. Save inserts
 * or updates depending on whether a row with the same code exists, and Delete removes rows by
 * code. Every call uses the caller's connection and transaction. When Save or Delete succeeds, it
 * ends by saving a NesneKayit entry with the depot type, the ID, an action kind and the current
 * time, and it returns that entry's result. InUse checks whether tables that point to the depot's
 * ID have any rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
	internal class StokDepo
	{
		/// <summary>
		/// Load unboxes the stored Tip value straight to this enum, so stored column values are
		/// read as these numbers, and changing a number changes how existing rows are read.
		/// </summary>
		internal enum DepoTipi
		{
			Genel=0,
			UretimYeri=10,
			DagitimYeri=15,
			Tezgah=20,
			Arac=30,
			Cari=40
		}

		private long m_lngID;
		private String m_strKod;
		private DepoTipi m_objTip;
		private String m_strIsim;
		private long m_lngCariID;
		private Boolean m_blnAktif;
		private Boolean m_blnRapor;

		internal long ID
		{
			get { return m_lngID; }
		}
		internal String Kod
		{
			// The getter trims, but Save and Delete use the field as stored, and Load and the
			// code-based constructor store it untrimmed.
			get { return m_strKod.Trim(); }
		}
		internal DepoTipi Tip
		{
			get { return m_objTip; }
			set { m_objTip = value; }
		}
		internal String Isim
		{
			get { return m_strIsim.Trim(); }
			set { m_strIsim = value.Trim(); }
		}
		internal long CariID
		{
			get { return m_lngCariID; }
			set { m_lngCariID = value; }
		}
		internal Boolean Aktif
		{
			get { return m_blnAktif; }
			set { m_blnAktif = value; }
		}
		internal Boolean Rapor
		{
			get { return m_blnRapor; }
			set { m_blnRapor = value; }
		}

		/// <summary>
		/// A new depot starts active and included in reports; an ID of 0 marks it as not yet saved.
		/// </summary>
		private void Init()
		{
			m_lngID=0;
			m_strKod="";
			m_objTip=DepoTipi.Genel;
			m_strIsim="";
			m_lngCariID=0;
			m_blnAktif=true;
			m_blnRapor=true;
		}

		internal StokDepo() {Init();}
		internal StokDepo(long ID, String Kod)
		{
			Init();
			m_lngID=ID;
			m_strKod=Kod.Trim();
		}
		/// <summary>
		/// The result of Load is discarded, so if no row matches or the query fails, the object
		/// keeps the defaults with the given code. Single quotes are doubled to keep the code
		/// inside the SQL literal.
		/// </summary>
		internal StokDepo(SqlConnection scn, SqlTransaction trn, String Kod)
		{
			Init();
			m_strKod=Kod;
			Load(scn, trn, "Kod='"+m_strKod.ToString().Replace("'", "''")+"'");
		}

		/// <summary>
		/// SqlWhere is appended verbatim after "where"; an empty string selects the whole table,
		/// and only the first row read is used. A NULL column leaves the field's current value, and
		/// the long casts need the ID columns to come back as 64-bit values.
		/// </summary>
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, String SqlWhere)
		{
			String strMsg="";

			String strSql="select * from StokDepo";
			if(SqlWhere!=""){strSql=strSql+" where "+SqlWhere;}
			strSql=strSql+";";
			SqlCommand scmd=new SqlCommand(strSql, scn, trn);
			SqlDataReader sdr;
			try
			{
				sdr=scmd.ExecuteReader();
			}
			catch(SqlException e)
			{
				scmd.Dispose();
				return new ResultInfo(false, "DB.SqlSelect", e);
			}
			if(sdr.Read())
			{
				strMsg="Data.Found";
				if(sdr["ID"]!=DBNull.Value)
				{
					m_lngID=(long)sdr["ID"];
				}
				if(sdr["Kod"]!=DBNull.Value)
				{
					m_strKod=(String)sdr["Kod"].ToString();
				}
				if(sdr["Tip"]!=DBNull.Value)
				{
					m_objTip=(DepoTipi)sdr["Tip"];
				}
				if(sdr["Isim"]!=DBNull.Value)
				{
					m_strIsim=(String)sdr["Isim"].ToString();
				}
				if(sdr["CariID"]!=DBNull.Value)
				{
					m_lngCariID=(long)sdr["CariID"];
				}
				if(sdr["Aktif"]!=DBNull.Value)
				{
					m_blnAktif=(Boolean)sdr["Aktif"];
				}
				if(sdr["Rapor"]!=DBNull.Value)
				{
					m_blnRapor=(Boolean)sdr["Rapor"];
				}
			}
			else
			{
				strMsg="Data.NotFound";
			}
			sdr.Close();
			sdr.Dispose();
			scmd.Dispose();

			// The result is successful whether or not a row matched, so callers must compare the
			// message ("Data.Found" or "Data.NotFound") to tell the two apart.
			return new ResultInfo(true, strMsg, null);
		}

		/// <summary>
		/// The lookup is by Kod. SqlCommandBuilder builds the insert or update command from this
		/// select, so the select must return the table's key columns.
		/// </summary>
		internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
		{
			NesneKayit.KayitIslemTipi nkKayitIslemTipi=NesneKayit.KayitIslemTipi.Yeni;
			String strMsg="";
			Boolean blnIsExist=false;

			SqlDataAdapter sda=new SqlDataAdapter("select * from StokDepo where Kod=@Kod", scn);
			sda.SelectCommand.Parameters.AddWithValue("@Kod", m_strKod.ToString());
			SqlCommandBuilder scb=new SqlCommandBuilder(sda);
			sda.SelectCommand.Transaction=trn;
			DataTable dtb=new DataTable();
			try
			{
				sda.Fill(dtb);
			}
			catch(SqlException e)
			{
				dtb.Dispose();
				scb.Dispose();
				sda.Dispose();
				return new ResultInfo(false, "DB.SqlSelect", e);
			}
			DataRow dtr;
			if(dtb.Rows.Count<=0)
			{
				strMsg="DB.SqlInsert";
				sda.InsertCommand=scb.GetInsertCommand();
				sda.InsertCommand.Transaction=trn;
				dtr=dtb.NewRow();
			}
			else
			{
				nkKayitIslemTipi=NesneKayit.KayitIslemTipi.Degisti;
				strMsg="DB.SqlUpdate";
				blnIsExist=true;
				sda.UpdateCommand=scb.GetUpdateCommand();
				sda.UpdateCommand.Transaction=trn;
				dtr=dtb.Rows[0];
			}
			dtr["ID"]=m_lngID;
			dtr["Kod"]=m_strKod;
			dtr["Tip"]=m_objTip;
			dtr["Isim"]=m_strIsim;
			dtr["CariID"]=m_lngCariID;
			dtr["Aktif"]=m_blnAktif;
			dtr["Rapor"]=m_blnRapor;
			// Only a new row is added to the table; an existing row was changed in place, so the
			// adapter sends an update for it.
			if(!blnIsExist){dtb.Rows.Add(dtr);}
			try
			{
				sda.Update(dtb);
				dtb.AcceptChanges();
			}
			catch(SqlException e)
			{
				dtb.Dispose();
				scb.Dispose();
				sda.Dispose();
				return new ResultInfo(false, strMsg, e);
			}
			dtb.Dispose();
			scb.Dispose();
			sda.Dispose();

			Object objExecRslt=null;
			// A new record's ID is read back after the insert on the same connection and
			// transaction.
			if(!blnIsExist)
			{
				SqlCommand scmd=new SqlCommand("select @@IDENTITY", scn, trn);
				try
				{
					objExecRslt=scmd.ExecuteScalar();
				}
				catch(SqlException e)
				{
					scmd.Dispose();
					return new ResultInfo(false, "0 ID", e);
				}
			}
			// If the scalar is null or DBNull, the ID stays as it was; an update keeps the ID
			// loaded earlier.
			if(objExecRslt!=null && objExecRslt!=DBNull.Value){m_lngID=Convert.ToInt64(objExecRslt);}
			// A new row with no identity value read back ends here with "0 ID", and no NesneKayit
			// entry is written.
			if(m_lngID==0){return new ResultInfo(false, "0 ID", null);}

			// For example, with Tip 30 the entry is ("Depo", "Arac", ID), with kind Yeni after an
			// insert or Degisti after an update.
			NesneKayit nkKayit=new NesneKayit("Depo", m_objTip.ToString(), m_lngID);
			nkKayit.KayitIslem=nkKayitIslemTipi;
			nkKayit.KayitZamani=System.DateTime.Now;
			return nkKayit.Save(scn, trn);
		}

		/// <summary>
		/// Returns 1 at the first check that finds a row, 0 if none do, and -1 if any query throws.
		/// Each positive result returns at once, so the running sum is always 0 before the next
		/// check. SevkiyatKayit is checked by AracID.
		/// </summary>
		internal long InUse(SqlConnection scn, SqlTransaction trn)
		{
			long lngRslt=0;
			SqlCommand scmd=new SqlCommand();
			scmd.CommandType=CommandType.Text;
			scmd.Connection=scn;
			scmd.Transaction=trn;
			try
			{
				// StokDurum rows count only when their total in or total out is nonzero, so
				// zero-balance rows do not mark the depot as used.
				scmd.CommandText="if exists (select top 1 * from StokDurum where (ToplamGiris!=0 or ToplamCikis!=0) and DepoID="+m_lngID.ToString()+") select 1 else select 0;";
				lngRslt=lngRslt+Convert.ToInt64(scmd.ExecuteScalar());
				if(lngRslt>0){scmd.Dispose(); return lngRslt;}

				scmd.CommandText="if exists (select top 1 * from StokDepoDetay where DepoID="+m_lngID.ToString()+") select 1 else select 0;";
				lngRslt=lngRslt+Convert.ToInt64(scmd.ExecuteScalar());
				if(lngRslt>0){scmd.Dispose(); return lngRslt;}

				scmd.CommandText="if exists (select top 1 * from SevkiyatKayit where AracID="+m_lngID.ToString()+") select 1 else select 0;";
				lngRslt=lngRslt+Convert.ToInt64(scmd.ExecuteScalar());
				if(lngRslt>0){scmd.Dispose(); return lngRslt;}

				scmd.CommandText="if exists (select top 1 * from StokHareket where DepoID="+m_lngID.ToString()+" or KarsiDepoID="+m_lngID.ToString()+") select 1 else select 0;";
				lngRslt=lngRslt+Convert.ToInt64(scmd.ExecuteScalar());
				if(lngRslt>0){scmd.Dispose(); return lngRslt;}

				scmd.CommandText="if exists (select top 1 * from EvrakKalem where DepoID="+m_lngID.ToString()+" or KarsiDepoID="+m_lngID.ToString()+") select 1 else select 0;";
				lngRslt=lngRslt+Convert.ToInt64(scmd.ExecuteScalar());
				if(lngRslt>0){scmd.Dispose(); return lngRslt;}

				scmd.CommandText="if exists (select top 1 * from IslemKalem where DepoID="+m_lngID.ToString()+" or KarsiDepoID="+m_lngID.ToString()+") select 1 else select 0;";
				lngRslt=lngRslt+Convert.ToInt64(scmd.ExecuteScalar());
				if(lngRslt>0){scmd.Dispose(); return lngRslt;}

				scmd.CommandText="if exists (select top 1 * from HavuzIslem where DepoID="+m_lngID.ToString()+") select 1 else select 0;";
				lngRslt=lngRslt+Convert.ToInt64(scmd.ExecuteScalar());
				if(lngRslt>0){scmd.Dispose(); return lngRslt;}

				scmd.CommandText="if exists (select top 1 * from HavuzStok where KarsiDepoID="+m_lngID.ToString()+") select 1 else select 0;";
				lngRslt=lngRslt+Convert.ToInt64(scmd.ExecuteScalar());
				if(lngRslt>0){scmd.Dispose(); return lngRslt;}

				scmd.CommandText="if exists (select top 1 * from StokIslem where DepoID="+m_lngID.ToString()+") select 1 else select 0;";
				lngRslt=lngRslt+Convert.ToInt64(scmd.ExecuteScalar());

			}
			catch
			{
				scmd.Dispose();
				return -1;
			}
			scmd.Dispose();

			return lngRslt;
		}

		internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
		{
			// The number of deleted rows is not checked, so a code with no row still succeeds and
			// still writes a Silindi entry.
			SqlCommand scmd=new SqlCommand("delete from StokDepo where Kod=@Kod", scn, trn);
			scmd.Parameters.AddWithValue("@Kod", m_strKod.ToString());
			try
			{
				scmd.ExecuteNonQuery();
			}
			catch(SqlException e)
			{
				scmd.Dispose();
				return new ResultInfo(false, "DB.SqlDelete", e);
			}
			scmd.Dispose();

			NesneKayit nkKayit=new NesneKayit("Depo", m_objTip.ToString(), m_lngID);
			nkKayit.KayitIslem=NesneKayit.KayitIslemTipi.Silindi;
			nkKayit.KayitZamani=System.DateTime.Now;
			return nkKayit.Save(scn, trn);
		}

	}
}
