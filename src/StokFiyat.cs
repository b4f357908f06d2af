/*
 * Holds one price row of the StokFiyat table together with its price, limits and discounts. The
 * row is identified by IslemTipi, ListeNo, VadeGun, CariID, StokID, StokBirim, Baslangic, Bitis,
 * ParaBirimi and BayatStok. The connection-taking constructor fills the object through Load. Save
 * inserts or updates the matching row through a command builder, and Delete removes it. Both first
 * run the system-lock check on Baslangic, work inside the caller's transaction, and after the row
 * change add two NesneKayit entries, one for the Cari and one for the Stok.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
	internal class StokFiyat
	{
		// Private Variables
		private StokHareket.StokIslemTipi	m_objIslemTipi;
		private int	m_intListeNo;
		private int	m_intVadeGun;
		private long m_lngCariID;
		private long m_lngStokID;
		/// <summary>
		/// Part of the row key: Load, Save and Delete each add BayatStok=1 or BayatStok=0 to their
		/// filter depending on this flag.
		/// </summary>
		private bool m_blnBayatStok;
		private string	m_strStokBirim;
		private DateTime	m_dtmBaslangic;
		private DateTime	m_dtmBitis;
		private string	m_strParaBirimi;
		private double	m_dblFiyat;
		private double	m_dblAltLimit;
		private double	m_dblUstLimit;
		private double	m_dblIskontoYuzde;
		private double	m_dblIskontoTutar;
		
		// Properties
		internal StokHareket.StokIslemTipi	IslemTipi
		{
			get
			{
				return m_objIslemTipi;
			}
		}
		internal int	ListeNo
		{
			get
			{
				return m_intListeNo;
			}
		}
		internal int	VadeGun
		{
			get
			{
				return m_intVadeGun;
			}
		}
		internal long	CariID
		{
			get
			{
				return m_lngCariID;
			}
		}
		internal long	StokID
		{
			get
			{
				return m_lngStokID;
			}
		}
		internal bool	BayatStok
		{
			get
			{
				return m_blnBayatStok;
			}
		}
		internal string	StokBirim
		{
			get
			{
				return m_strStokBirim;
			}
		}
		/// <summary>
		/// Baslangic and Bitis are part of the row key, so changing them before Save targets, or
		/// creates, a different row instead of updating the loaded one. Baslangic is also the date
		/// passed to the system-lock check by Save and Delete.
		/// </summary>
		internal DateTime	Baslangic
		{
			get
			{
				return m_dtmBaslangic;
			}
			set
			{
				m_dtmBaslangic = value;
			}
		}
		internal DateTime	Bitis
		{
			get
			{
				return m_dtmBitis;
			}
			set
			{
				m_dtmBitis = value;
			}
		}
		internal string	ParaBirimi
		{
			get
			{
				return m_strParaBirimi;
			}
		}
		/// <summary>
		/// Fiyat and the limit and discount values below are not part of the key; Save writes them
		/// and Load overwrites them only when the column is not null.
		/// </summary>
		internal double	Fiyat
		{
			get
			{
				return m_dblFiyat;
			}
			set
			{
				m_dblFiyat = value;
			}
		}
		internal double	AltLimit
		{
			get
			{
				return m_dblAltLimit;
			}
			set
			{
				m_dblAltLimit = value;
			}
		}
		internal double UstLimit
		{
			get
			{
				return m_dblUstLimit;
			}
			set
			{
				m_dblUstLimit = value;
			}
		}
		internal double	IskontoYuzde
		{
			get
			{
				return m_dblIskontoYuzde;
			}
			set
			{
				m_dblIskontoYuzde = value;
			}
		}
		internal double	IskontoTutar
		{
			get
			{
				return m_dblIskontoTutar;
			}
			set
			{
				m_dblIskontoTutar = value;
			}
		}

		// Private Methods
		private void Init()
		{
			// Default state for every constructor: numbers zero, strings empty, IslemTipi
			// Sevkiyat, and both dates the current local time including its time of day.
			m_objIslemTipi = StokHareket.StokIslemTipi.Sevkiyat;
			m_intListeNo = 0;
			m_intVadeGun = 0;
			m_lngCariID = 0;
			m_lngStokID = 0;
			m_blnBayatStok = false;
			m_strStokBirim = "";
			m_dtmBaslangic = DateTime.Now;
			m_dtmBitis = DateTime.Now;
			m_strParaBirimi = "";
			m_dblFiyat = 0;
			m_dblAltLimit = 0;
			m_dblUstLimit = 0;
			m_dblIskontoYuzde = 0;
			m_dblIskontoTutar = 0;
		}
		
		// Methods
		internal StokFiyat()
		{
			Init();
		}
		/// <summary>
		/// Sets the full key without touching the database; the price, limit and discount fields
		/// stay at zero until set or loaded.
		/// </summary>
		internal StokFiyat(StokHareket.StokIslemTipi IslemTipi, int ListeNo, int VadeGun, long CariID, long StokID, bool BayatStok, string StokBirim, DateTime Baslangic, DateTime Bitis, string ParaBirimi)
		{
			Init();
			m_objIslemTipi = IslemTipi;
			m_intListeNo = ListeNo;
			m_intVadeGun = VadeGun;
			m_lngCariID = CariID;
			m_lngStokID = StokID;
			m_blnBayatStok = BayatStok;
			m_strStokBirim = StokBirim;
			m_dtmBaslangic = Baslangic;
			m_dtmBitis = Bitis;
			m_strParaBirimi = ParaBirimi;
		}
		internal StokFiyat(SqlConnection scn, SqlTransaction trn, StokHareket.StokIslemTipi IslemTipi, int ListeNo, int VadeGun, long CariID, long StokID, bool BayatStok, string StokBirim, DateTime Baslangic, DateTime Bitis, string ParaBirimi)
		{
			Init();
			m_objIslemTipi = IslemTipi;
			m_intListeNo = ListeNo;
			m_intVadeGun = VadeGun;
			m_lngCariID = CariID;
			m_lngStokID = StokID;
			m_blnBayatStok = BayatStok;
			m_strStokBirim = StokBirim;
			m_dtmBaslangic = Baslangic;
			m_dtmBitis = Bitis;
			m_strParaBirimi = ParaBirimi;
			// Builds a literal filter on all ten key fields and loads the first match. Single
			// quotes in text are doubled, so a unit a'b is written as 'a''b', and dates are
			// written to whole seconds in yyyy-MM-dd HH:mm:ss form. Load's ResultInfo is not kept,
			// so a miss simply leaves the given key with zero price fields.
			if (m_blnBayatStok)
				Load(scn, trn, "IslemTipi=" + ((int) m_objIslemTipi).ToString() + " and ListeNo=" + m_intListeNo.ToString() + " and VadeGun=" + m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and StokBirim='" + m_strStokBirim.Replace("'", "''") + "' and Baslangic='" + m_dtmBaslangic.ToString("yyyy-MM-dd HH:mm:ss") + "' and Bitis='" + m_dtmBitis.ToString("yyyy-MM-dd HH:mm:ss") + "' and ParaBirimi='" + m_strParaBirimi.Replace("'", "''") + "' and BayatStok=1");
			else
				Load(scn, trn, "IslemTipi=" + ((int) m_objIslemTipi).ToString() + " and ListeNo=" + m_intListeNo.ToString() + " and VadeGun=" + m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and StokBirim='" + m_strStokBirim.Replace("'", "''") + "' and Baslangic='" + m_dtmBaslangic.ToString("yyyy-MM-dd HH:mm:ss") + "' and Bitis='" + m_dtmBitis.ToString("yyyy-MM-dd HH:mm:ss") + "' and ParaBirimi='" + m_strParaBirimi.Replace("'", "''") + "' and BayatStok=0");
		}
		/// <summary>
		/// Runs select * with the caller's filter, where an empty filter reads the whole table, and
		/// copies only the first row into the fields. Null columns are skipped, so those fields
		/// keep their current values. A SqlException gives failure DB.SqlSelect; otherwise success
		/// comes back as Data.Found or Data.NotFound, so callers must read the message, not just
		/// the flag, to know whether anything was loaded.
		/// </summary>
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
		{
			String strResult = "";
			String strSQL = "select * from StokFiyat";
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
				if (r["IslemTipi"] != System.DBNull.Value)
					m_objIslemTipi = (StokHareket.StokIslemTipi) r["IslemTipi"];
				if (r["ListeNo"] != System.DBNull.Value)
					m_intListeNo = (System.Int32) r["ListeNo"];
				if (r["VadeGun"] != System.DBNull.Value)
					m_intVadeGun = (System.Int32) r["VadeGun"];
				if (r["CariID"] != System.DBNull.Value)
					m_lngCariID = (System.Int64) r["CariID"];
				if (r["StokID"] != System.DBNull.Value)
					m_lngStokID = (System.Int64) r["StokID"];
				if (r["BayatStok"] != System.DBNull.Value)
					m_blnBayatStok = (System.Boolean) r["BayatStok"];
				if (r["StokBirim"] != System.DBNull.Value)
					m_strStokBirim = r["StokBirim"].ToString();
				if (r["Baslangic"] != System.DBNull.Value)
					m_dtmBaslangic = (System.DateTime) r["Baslangic"];
				if (r["Bitis"] != System.DBNull.Value)
					m_dtmBitis = (System.DateTime) r["Bitis"];
				if (r["ParaBirimi"] != System.DBNull.Value)
					m_strParaBirimi = r["ParaBirimi"].ToString();
				// Direct unboxing to Double needs the column to come back as a float; other
				// numeric types, such as decimal, throw here instead of converting.
				if (r["Fiyat"] != System.DBNull.Value)
					m_dblFiyat = (System.Double) r["Fiyat"];
				if (r["AltLimit"] != System.DBNull.Value)
					m_dblAltLimit = (System.Double) r["AltLimit"];
				if (r["UstLimit"] != System.DBNull.Value)
					m_dblUstLimit = (System.Double) r["UstLimit"];
				if (r["IskontoYuzde"] != System.DBNull.Value)
					m_dblIskontoYuzde = (System.Double) r["IskontoYuzde"];
				if (r["IskontoTutar"] != System.DBNull.Value)
					m_dblIskontoTutar = (System.Double) r["IskontoTutar"];
			}
			else
				strResult = "Data.NotFound";
			r.Close();
			r.Dispose();
			return new ResultInfo(true, strResult, null);
		}
		/// <summary>
		/// Returns SistemKilit without writing when Araclar.SistemKilitKontrol reports a lock for
		/// Baslangic. Otherwise the result is the first failing step's ResultInfo, or that of the
		/// final NesneKayit save.
		/// </summary>
		internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
		{
			if (Araclar.SistemKilitKontrol(scn, trn, m_dtmBaslangic))
				return new ResultInfo(false, "SistemKilit", null);

			NesneKayit.KayitIslemTipi	objNesneKayitIslemTipi = NesneKayit.KayitIslemTipi.Yeni;
			String				strResult = "";
			Boolean 			blnLabel = false;
			String				strSQL;
			
			// This key matches the one used by Delete. Unit, currency and dates go in as
			// parameters; numbers are inlined.
			strSQL = "select * from StokFiyat where IslemTipi=" + ((int) m_objIslemTipi).ToString() + " and ListeNo=" + m_intListeNo.ToString() + " and VadeGun=" + m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and StokBirim=@StokBirim and Baslangic=@Baslangic and Bitis=@Bitis and ParaBirimi=@ParaBirimi";
			if (m_blnBayatStok)
				strSQL = strSQL + " and BayatStok=1";
			else
				strSQL = strSQL + " and BayatStok=0";
			// SqlCommandBuilder derives the insert and update commands from this select, so the
			// select must return the table's key columns. Each command used gets trn, because
			// SqlClient rejects commands on a connection with an open transaction unless they
			// carry it.
			SqlDataAdapter da = new SqlDataAdapter(strSQL, scn);
			da.SelectCommand.Parameters.AddWithValue("@StokBirim", m_strStokBirim);
			da.SelectCommand.Parameters.AddWithValue("@Baslangic", m_dtmBaslangic);
			da.SelectCommand.Parameters.AddWithValue("@Bitis", m_dtmBitis);
			da.SelectCommand.Parameters.AddWithValue("@ParaBirimi", m_strParaBirimi);
			SqlCommandBuilder cb = new SqlCommandBuilder(da);
			da.SelectCommand.Transaction = trn;
			DataTable dt = new DataTable();
			DataRow dr;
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
			// No match means the insert path, logged as Yeni. A match means the first fetched row
			// is updated and the action becomes Degisti, and blnLabel records that path.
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
			// The key values written are the ones just searched for, so on the update path only
			// the price, limit and discount columns take new values.
			dr["IslemTipi"] = m_objIslemTipi;
			dr["ListeNo"] = m_intListeNo;
			dr["VadeGun"] = m_intVadeGun;
			dr["CariID"] = m_lngCariID;
			dr["StokID"] = m_lngStokID;
			dr["BayatStok"] = m_blnBayatStok;
			dr["StokBirim"] = m_strStokBirim;
			dr["Baslangic"] = m_dtmBaslangic;
			dr["Bitis"] = m_dtmBitis;
			dr["ParaBirimi"] = m_strParaBirimi;
			dr["Fiyat"] = m_dblFiyat;
			dr["AltLimit"] = m_dblAltLimit;
			dr["UstLimit"] = m_dblUstLimit;
			dr["IskontoYuzde"] = m_dblIskontoYuzde;
			dr["IskontoTutar"] = m_dblIskontoTutar;
			// Only a new row is added here; the fetched row is already in the table and is marked
			// modified by the assignments above.
			if (!blnLabel)
				dt.Rows.Add(dr);
			try
			{
				// Sends the one pending insert or update; a SqlException returns failure with
				// DB.SqlInsert or DB.SqlUpdate as the message.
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
			// Both log entries share one timestamp. The Stok entry is written only if the Cari
			// entry succeeded, and its result becomes Save's result, while the row change itself
			// remains inside trn.
			DateTime dtmKayitZamani = DateTime.Now;
			NesneKayit objNesneKayit = new NesneKayit("Fiyat", "Cari", m_lngCariID);
			objNesneKayit.KayitIslem = objNesneKayitIslemTipi;
			objNesneKayit.KayitZamani = dtmKayitZamani;
			if (objNesneKayit.Save(scn, trn).Success)
			{
				objNesneKayit = new NesneKayit("Fiyat", "Stok", m_lngStokID);
				objNesneKayit.KayitIslem = objNesneKayitIslemTipi;
				objNesneKayit.KayitZamani = dtmKayitZamani;
				return objNesneKayit.Save(scn, trn);
			}
			else
				return new ResultInfo(false, "NesneKayit", null);
		}
		internal long InUse(SqlConnection scn, SqlTransaction trn)
		{
			return 0;
		}
		/// <summary>
		/// Deletes by the same key and literal-plus-parameter filter Save uses, after the same lock
		/// check. Zero affected rows is not treated as an error, and the two Silindi log entries
		/// are still written.
		/// </summary>
		internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
		{
			if (Araclar.SistemKilitKontrol(scn, trn, m_dtmBaslangic))
				return new ResultInfo(false, "SistemKilit", null);

			String strSQL;
			strSQL = "delete from StokFiyat where IslemTipi=" + ((int) m_objIslemTipi).ToString() + " and ListeNo=" + m_intListeNo.ToString() + " and VadeGun=" + m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and StokBirim=@StokBirim and Baslangic=@Baslangic and Bitis=@Bitis and ParaBirimi=@ParaBirimi";
			if (m_blnBayatStok)
				strSQL = strSQL + " and BayatStok=1";
			else
				strSQL = strSQL + " and BayatStok=0";
			SqlCommand cmd = new SqlCommand(strSQL, scn, trn);
			cmd.Parameters.AddWithValue("@StokBirim", m_strStokBirim);
			cmd.Parameters.AddWithValue("@Baslangic", m_dtmBaslangic);
			cmd.Parameters.AddWithValue("@Bitis", m_dtmBitis);
			cmd.Parameters.AddWithValue("@ParaBirimi", m_strParaBirimi);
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
			DateTime dtmKayitZamani = DateTime.Now;
			NesneKayit objNesneKayit = new NesneKayit("Fiyat", "Cari", m_lngCariID);
			objNesneKayit.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
			objNesneKayit.KayitZamani = dtmKayitZamani;
			if (objNesneKayit.Save(scn, trn).Success)
			{
				objNesneKayit = new NesneKayit("Fiyat", "Stok", m_lngStokID);
				objNesneKayit.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
				objNesneKayit.KayitZamani = dtmKayitZamani;
				return objNesneKayit.Save(scn, trn);
			}
			else
				return new ResultInfo(false, "NesneKayit", null);
		}
	}
}
