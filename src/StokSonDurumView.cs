using System;
using System.Data.SqlClient;

namespace fenbeRel
{
	/// <summary>
	/// Hareketten başlangıç üzerine kümülatif olarak dağıtılmış bakiyeleri barındıran view objesidir
	/// </summary>
 internal class StokSonDurumView
	{
		/// <summary>
		/// Each instance is one row keyed by StokID, BayatStok, DepoID and Tarih. These four have
		/// no setters, so only a constructor or Load can set them.
		/// </summary>
		private long m_lngStokID;
		private string m_strStokKod;
		private int m_intStokTip;
		private string m_strStokIsim;
		private string m_strStokBirim;
		private bool m_blnBayatStok;
		private long m_lngDepoID;
		private string m_strDepoKod;
		private int m_intDepoTip;
		private string m_strDepoIsim;
		private DateTime m_dtmTarih;
		private double m_dblToplamGiris;
		private double m_dblToplamCikis;
		
		internal long StokID
		{
		      get { return m_lngStokID; }
		}
		internal string StokKod
		{
		      get { return m_strStokKod; }
		      set { m_strStokKod = value; }
		}
		internal int StokTip
		{
		      get { return m_intStokTip; }
		      set { m_intStokTip = value; }
		}
		internal string StokIsim
		{
		      get { return m_strStokIsim; }
		      set { m_strStokIsim = value; }
		}
		internal string StokBirim
		{
		      get { return m_strStokBirim; }
		      set { m_strStokBirim = value; }
		}
		internal bool BayatStok
		{
		      get { return m_blnBayatStok; }
		}
		internal long DepoID
		{
		      get { return m_lngDepoID; }
		}
		internal string DepoKod
		{
		      get { return m_strDepoKod; }
		      set { m_strDepoKod = value; }
		}
		internal int DepoTip
		{
		      get { return m_intDepoTip; }
		      set { m_intDepoTip = value; }
		}
		internal string DepoIsim
		{
		      get { return m_strDepoIsim; }
		      set { m_strDepoIsim = value; }
		}
		internal DateTime Tarih
		{
		      get { return m_dtmTarih; }
		}
		internal double ToplamGiris
		{
		      get { return m_dblToplamGiris; }
		      set { m_dblToplamGiris = value; }
		}
		internal double ToplamCikis
		{
		      get { return m_dblToplamCikis; }
		      set { m_dblToplamCikis = value; }
		}
				
		/// <summary>
		/// These are the defaults for every field. Load overwrites only columns that are not null,
		/// so a null column keeps these values. Tarih defaults to the current time, including its
		/// fractional seconds.
		/// </summary>
		private void Init() 
		{
			m_lngStokID = 0;
			m_strStokKod = "";
			m_intStokTip = 0;
			m_strStokIsim = "";
			m_strStokBirim = "";
			m_blnBayatStok = false;
			m_lngDepoID = 0;
			m_strDepoKod = "";
			m_intDepoTip = 0;
			m_strDepoIsim = "";
			m_dtmTarih = System.DateTime.Now;
			m_dblToplamGiris = 0;
			m_dblToplamCikis = 0;
		}

		/// <summary>
		/// Yeni obje ilk defa oluşturmak için kullanılır
		/// </summary>
		internal StokSonDurumView() 
		{
			Init();
		}

		/// <summary>
		/// Yeni obje ilk defa oluşturmak için kullanılır
		/// </summary>
		/// <param name="StokID">int / Key1</param>
		/// <param name="BayatStok">bool / Key2</param>
		/// <param name="DepoID">int / Key3</param>
		/// <param name="Tarih">datetime / Key4</param>
		internal StokSonDurumView(long StokID,bool BayatStok,long DepoID,DateTime Tarih) 
		{
			// Init runs first so that the defaults do not overwrite the key values given here.
			Init();
			m_lngStokID = StokID;
			m_blnBayatStok = BayatStok;
			m_lngDepoID = DepoID;
			m_dtmTarih = Tarih;
		}
		
		/// <summary>
		/// Yeni obje ilk defa oluşturur ve varsa veritabanından satır yüklenir
		/// </summary>
		/// <param name="scn">SQL Connection</param>
		/// <param name="trn">SQL Transaction</param>
		/// <param name="StokID">int / Key1</param>
		/// <param name="BayatStok">bool / Key2</param>
		/// <param name="DepoID">int / Key3</param>
		/// <param name="Tarih">datetime / Key4</param>
		internal StokSonDurumView(SqlConnection scn,SqlTransaction trn,long StokID,bool BayatStok,long DepoID,DateTime Tarih) 
		{
			Init();
			m_lngStokID = StokID;
			m_blnBayatStok = BayatStok;
			m_lngDepoID = DepoID;
			m_dtmTarih = Tarih;
			// BayatStok is written as 1 or 0 because the column is read back as a SQL bit. Tarih
			// is written to whole seconds, so a stored value with milliseconds does not match. The
			// result of Load is discarded. When no row matches, the object keeps these keys and
			// the Init defaults.
			Load(scn, trn, "StokID=" + m_lngStokID.ToString() + " and BayatStok=" + (m_blnBayatStok ? "1" : "0") + " and DepoID=" + m_lngDepoID.ToString() + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd HH:mm:ss") + "'");
		}
		
		/// <summary>
		/// StokID,BayatStok,DepoID,Tarih isimli tabloya göre kayıtları Where sorgusuna göre yükler
		/// Nesnenin default değerleri bu metod tarafından set edilir (herhangi bir kolon null geldiğinde)
		/// </summary>
		/// <param name="scn">SQL Connection</param>
		/// <param name="trn">SQL Transaction</param>
		/// <param name="SqlWhere">Where clause kısmı, where kelimesini içermez. Boş olarak gelirse tüm kolonlar okunur</param>
		/// <returns></returns>
		internal ResultInfo Load(SqlConnection scn,SqlTransaction trn,string SqlWhere) 
		{
			string strResultCode = "";
			string SqlSelect = "select * from StokSonDurumView";
			// An empty SqlWhere reads the whole view with no filter.
			if(SqlWhere!="")
				SqlSelect +=" where " + SqlWhere;
			SqlSelect += ";";
			SqlCommand cmd = new SqlCommand(SqlSelect, scn, trn);
			SqlDataReader dr; 
			try 
			{
				dr = cmd.ExecuteReader();
			}
			catch (SqlException e) 
			{
				cmd.Dispose();
				return new ResultInfo(false,"DB.SqlSelect",e);
			}
			// Only the first row returned is used, and any further matching rows are ignored.
			if (dr.Read())
			{
				strResultCode = "Data.Found";
				// The direct casts expect StokID and DepoID as bigint, StokTip and DepoTip as int,
				// BayatStok as bit and the totals as float. Any other column type throws
				// InvalidCastException, which is not caught because only SqlException is.
				if(dr["StokID"]!= System.DBNull.Value)
				    m_lngStokID = (long)dr["StokID"];
				if(dr["StokKod"]!= System.DBNull.Value)
				    m_strStokKod = dr["StokKod"].ToString();
				if(dr["StokTip"]!= System.DBNull.Value)
				    m_intStokTip = (int)dr["StokTip"];
				if(dr["StokIsim"]!= System.DBNull.Value)
				    m_strStokIsim = dr["StokIsim"].ToString();
				if(dr["StokBirim"]!= System.DBNull.Value)
				    m_strStokBirim = dr["StokBirim"].ToString();
				if(dr["BayatStok"]!= System.DBNull.Value)
				    m_blnBayatStok = (bool)dr["BayatStok"];
				if(dr["DepoID"]!= System.DBNull.Value)
				    m_lngDepoID = (long)dr["DepoID"];
				if(dr["DepoKod"]!= System.DBNull.Value)
				    m_strDepoKod = dr["DepoKod"].ToString();
				if(dr["DepoTip"]!= System.DBNull.Value)
				    m_intDepoTip = (int)dr["DepoTip"];
				if(dr["DepoIsim"]!= System.DBNull.Value)
				    m_strDepoIsim = dr["DepoIsim"].ToString();
				if(dr["Tarih"]!= System.DBNull.Value)
				    m_dtmTarih = (DateTime)dr["Tarih"];
				if(dr["ToplamGiris"]!= System.DBNull.Value)
				    m_dblToplamGiris = (double)dr["ToplamGiris"];
				if(dr["ToplamCikis"]!= System.DBNull.Value)
				    m_dblToplamCikis = (double)dr["ToplamCikis"];
			}
			else
			{
				// A missing row still returns success, and callers tell the two cases apart by the
				// result code.
				strResultCode = "Data.NotFound";
			}
			dr.Close();
			dr.Dispose();
			return new ResultInfo(true,strResultCode,null);
		}

		/// <summary>
		/// Nesnede bulunanların aynısından bir satırı varsa update komutunu yoksa insert komutunu çalıştırır.
		/// </summary>
		/// <param name="scn">SQL Connection</param>
		/// <param name="trn">SQL Transaction</param>
		/// <returns></returns>
		internal ResultInfo Save(SqlConnection scn,SqlTransaction trn)
		{
			string strResultCode = "";
			bool blnAlreadyExists = false;
			// The key is matched as in Load, with Tarih passed as the date itself, as it is
			// stored, and BayatStok passed as a bool parameter.
			SqlDataAdapter da = new SqlDataAdapter("select * from StokSonDurumView where StokID=@StokID and BayatStok=@BayatStok and DepoID=@DepoID and Tarih=@Tarih", scn);
			da.SelectCommand.Parameters.AddWithValue("@StokID", m_lngStokID);
			da.SelectCommand.Parameters.AddWithValue("@BayatStok", m_blnBayatStok);
			da.SelectCommand.Parameters.AddWithValue("@DepoID", m_lngDepoID);
			da.SelectCommand.Parameters.AddWithValue("@Tarih", m_dtmTarih);
			// The builder derives the insert and update commands from this select, so the view
			// must return its key columns. Without them GetUpdateCommand throws
			// InvalidOperationException.
			SqlCommandBuilder scb = new SqlCommandBuilder(da);
			// A command on a connection with an open transaction must carry that transaction. That
			// applies to this select and to the generated commands below.
			da.SelectCommand.Transaction = trn;
			System.Data.DataTable dt = new System.Data.DataTable();
			System.Data.DataRow dr;
			try
			{
				da.Fill(dt);
			}
			catch (SqlException e)
			{
				dt.Dispose();
				scb.Dispose();
				da.Dispose();
				return new ResultInfo(false,"DB.SqlSelect",e);
			}
			if(dt.Rows.Count<=0)
			{
				strResultCode = "DB.SqlInsert";
				da.InsertCommand = scb.GetInsertCommand();
				da.InsertCommand.Transaction = trn;
				dr = dt.NewRow();
			}
			else
			{
				strResultCode = "DB.SqlUpdate";
				blnAlreadyExists = true;
				da.UpdateCommand = scb.GetUpdateCommand();
				da.UpdateCommand.Transaction = trn;
				// When several rows match, only the first one is updated.
				dr = dt.Rows[0];
			}
			dr["StokID"] =m_lngStokID;
			dr["StokKod"] =m_strStokKod;
			dr["StokTip"] =m_intStokTip;
			dr["StokIsim"] =m_strStokIsim;
			dr["StokBirim"] =m_strStokBirim;
			dr["BayatStok"] =m_blnBayatStok;
			dr["DepoID"] =m_lngDepoID;
			dr["DepoKod"] =m_strDepoKod;
			dr["DepoTip"] =m_intDepoTip;
			dr["DepoIsim"] =m_strDepoIsim;
			dr["Tarih"] =m_dtmTarih;
			dr["ToplamGiris"] =m_dblToplamGiris;
			dr["ToplamCikis"] =m_dblToplamCikis;
			// A fetched row is already in the table and becomes Modified through the assignments
			// above. Only a new row has to be added, so Update sends INSERT or UPDATE accordingly.
			if(!blnAlreadyExists)
				dt.Rows.Add(dr);
			try
			{
				da.Update(dt);
				dt.AcceptChanges();
			}
			catch (SqlException ex)
			{
				dt.Dispose();
				scb.Dispose();
				da.Dispose();
				// The result code names the operation that failed.
				return new ResultInfo(false,strResultCode,ex);
			}
			dt.Dispose();
			scb.Dispose();
			da.Dispose();
			return new ResultInfo(true,strResultCode,null);
		}

		/// <summary>
		/// Kulanılabilirlik için Kullanılmıyor
		/// </summary>
		/// <param name="scn">SQL Connection</param>
		/// <param name="trn">SQL Transaction</param>
		internal long InUse(SqlConnection scn,SqlTransaction trn)
		{
			return 0;
		}

		/// <summary>
		/// Kayıt silmek için kullanılır.Tablonun keyleri doluysa silinebilir manasına gelir.
		/// </summary>
		/// <param name="scn">SQL Connection</param>
		/// <param name="trn">SQL Transaction</param>
		/// <returns></returns>
		internal ResultInfo Delete(SqlConnection scn,SqlTransaction trn) 
		{
			int n = 0;
			SqlCommand cmd = new SqlCommand("delete from StokSonDurumView where StokID=@StokID and BayatStok=@BayatStok and DepoID=@DepoID and Tarih=@Tarih", scn, trn);
			cmd.Parameters.AddWithValue("@StokID", m_lngStokID);
			cmd.Parameters.AddWithValue("@BayatStok", m_blnBayatStok);
			cmd.Parameters.AddWithValue("@DepoID", m_lngDepoID);
			cmd.Parameters.AddWithValue("@Tarih", m_dtmTarih);
			try 
			{
				// The affected row count is returned as the result code. Zero rows still counts as
				// success.
				n = cmd.ExecuteNonQuery();
			}
			catch (SqlException e) 
			{
				cmd.Dispose();
				return new ResultInfo(false,"DB.SqlDelete",e);
			}
			cmd.Dispose();
			return new ResultInfo(true,n.ToString(),null);
		}
	}
}
