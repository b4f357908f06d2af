using System;
using System.Data.SqlClient;

namespace fenbeRel
{
	/// <summary>
	/// Hareketten başlangıç üzerine kümülatif olarak dağıtılmış bakiyeleri barındıran view objesidir
	/// </summary>
 internal class CariSonDurumView
	{
		/// <summary>
		/// Each instance is one row keyed by CariID, Tarih and ParaBirimi. These three have no
		/// setters, so only a constructor or Load can set them.
		/// </summary>
		private long m_lngCariID;
		private string m_strCariKod;
		private int m_intCariTip;
		private string m_strCariKisaUnvan;
		private DateTime m_dtmTarih;
		private string m_strParaBirimi;
		private double m_dblToplamBorc;
		private double m_dblToplamAlacak;
		private double m_dblToplamRiskBorc;
		private double m_dblToplamRiskAlacak;
		
		internal long CariID
		{
		      get { return m_lngCariID; }
		}
		internal string CariKod
		{
		      get { return m_strCariKod; }
		      set { m_strCariKod = value; }
		}
		internal int CariTip
		{
		      get { return m_intCariTip; }
		      set { m_intCariTip = value; }
		}
		internal string CariKisaUnvan
		{
		      get { return m_strCariKisaUnvan; }
		      set { m_strCariKisaUnvan = value; }
		}
		internal DateTime Tarih
		{
		      get { return m_dtmTarih; }
		}
		internal string ParaBirimi
		{
		      get { return m_strParaBirimi; }
		}
		internal double ToplamBorc
		{
		      get { return m_dblToplamBorc; }
		      set { m_dblToplamBorc = value; }
		}
		internal double ToplamAlacak
		{
		      get { return m_dblToplamAlacak; }
		      set { m_dblToplamAlacak = value; }
		}
		internal double ToplamRiskBorc
		{
		      get { return m_dblToplamRiskBorc; }
		      set { m_dblToplamRiskBorc = value; }
		}
		internal double ToplamRiskAlacak
		{
		      get { return m_dblToplamRiskAlacak; }
		      set { m_dblToplamRiskAlacak = value; }
		}
				
		/// <summary>
		/// These are the defaults for every field. Load overwrites only columns that are not null,
		/// so a null column keeps these values. Tarih defaults to the current time, including its
		/// fractional seconds.
		/// </summary>
		private void Init() 
		{
			m_lngCariID = 0;
			m_strCariKod = "";
			m_intCariTip = 0;
			m_strCariKisaUnvan = "";
			m_dtmTarih = System.DateTime.Now;
			m_strParaBirimi = "";
			m_dblToplamBorc = 0;
			m_dblToplamAlacak = 0;
			m_dblToplamRiskBorc = 0;
			m_dblToplamRiskAlacak = 0;
		}

		/// <summary>
		/// Yeni obje ilk defa oluşturmak için kullanılır
		/// </summary>
		internal CariSonDurumView() 
		{
			Init();
		}

		/// <summary>
		/// Yeni obje ilk defa oluşturmak için kullanılır
		/// </summary>
		/// <param name="CariID">int / Key1</param>
		/// <param name="Tarih">datetime / Key2</param>
		/// <param name="ParaBirimi">string / Key3</param>
		internal CariSonDurumView(long CariID,DateTime Tarih,string ParaBirimi) 
		{
			// Init runs first so that the defaults do not overwrite the key values given here.
			Init();
			m_lngCariID = CariID;
			m_dtmTarih = Tarih;
			m_strParaBirimi = ParaBirimi;
		}
		
		/// <summary>
		/// Yeni obje ilk defa oluşturur ve varsa veritabanından satır yüklenir
		/// </summary>
		/// <param name="scn">SQL Connection</param>
		/// <param name="trn">SQL Transaction</param>
		/// <param name="CariID">int / Key1</param>
		/// <param name="Tarih">datetime / Key2</param>
		/// <param name="ParaBirimi">string / Key3</param>
		internal CariSonDurumView(SqlConnection scn,SqlTransaction trn,long CariID,DateTime Tarih,string ParaBirimi) 
		{
			Init();
			m_lngCariID = CariID;
			m_dtmTarih = Tarih;
			m_strParaBirimi = ParaBirimi;
			// Tarih is written to whole seconds, so a stored value with milliseconds does not
			// match. Quotes in ParaBirimi are doubled so the value stays inside the string
			// literal. The result of Load is discarded. When no row matches, the object keeps
			// these keys and the Init defaults.
			Load(scn, trn, "CariID=" + m_lngCariID.ToString() + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd HH:mm:ss") + "' and ParaBirimi='" + m_strParaBirimi.Replace("'", "''") + "'");
		}
		
		/// <summary>
		/// CariID,Tarih,ParaBirimi isimli tabloya göre kayıtları Where sorgusuna göre yükler
		/// Nesnenin default değerleri bu metod tarafından set edilir (herhangi bir kolon null geldiğinde)
		/// </summary>
		/// <param name="scn">SQL Connection</param>
		/// <param name="trn">SQL Transaction</param>
		/// <param name="SqlWhere">Where clause kısmı, where kelimesini içermez. Boş olarak gelirse tüm kolonlar okunur</param>
		/// <returns></returns>
		internal ResultInfo Load(SqlConnection scn,SqlTransaction trn,string SqlWhere) 
		{
			string strResultCode = "";
			string SqlSelect = "select * from CariSonDurumView";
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
				// The direct casts expect CariID as bigint, CariTip as int and the totals as
				// float. Any other column type throws InvalidCastException, which is not caught
				// because only SqlException is.
				if(dr["CariID"]!= System.DBNull.Value)
				    m_lngCariID = (long)dr["CariID"];
				if(dr["CariKod"]!= System.DBNull.Value)
				    m_strCariKod = dr["CariKod"].ToString();
				if(dr["CariTip"]!= System.DBNull.Value)
				    m_intCariTip = (int)dr["CariTip"];
				if(dr["CariKisaUnvan"]!= System.DBNull.Value)
				    m_strCariKisaUnvan = dr["CariKisaUnvan"].ToString();
				if(dr["Tarih"]!= System.DBNull.Value)
				    m_dtmTarih = (DateTime)dr["Tarih"];
				if(dr["ParaBirimi"]!= System.DBNull.Value)
				    m_strParaBirimi = dr["ParaBirimi"].ToString();
				if(dr["ToplamBorc"]!= System.DBNull.Value)
				    m_dblToplamBorc = (double)dr["ToplamBorc"];
				if(dr["ToplamAlacak"]!= System.DBNull.Value)
				    m_dblToplamAlacak = (double)dr["ToplamAlacak"];
				if(dr["ToplamRiskBorc"]!= System.DBNull.Value)
				    m_dblToplamRiskBorc = (double)dr["ToplamRiskBorc"];
				if(dr["ToplamRiskAlacak"]!= System.DBNull.Value)
				    m_dblToplamRiskAlacak = (double)dr["ToplamRiskAlacak"];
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
			// The key is matched as in Load, with Tarih passed as the date itself, as it is stored.
			SqlDataAdapter da = new SqlDataAdapter("select * from CariSonDurumView where CariID=@CariID and Tarih=@Tarih and ParaBirimi=@ParaBirimi", scn);
			da.SelectCommand.Parameters.AddWithValue("@CariID", m_lngCariID);
			da.SelectCommand.Parameters.AddWithValue("@Tarih", m_dtmTarih);
			da.SelectCommand.Parameters.AddWithValue("@ParaBirimi", m_strParaBirimi);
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
			dr["CariID"] =m_lngCariID;
			dr["CariKod"] =m_strCariKod;
			dr["CariTip"] =m_intCariTip;
			dr["CariKisaUnvan"] =m_strCariKisaUnvan;
			dr["Tarih"] =m_dtmTarih;
			dr["ParaBirimi"] =m_strParaBirimi;
			dr["ToplamBorc"] =m_dblToplamBorc;
			dr["ToplamAlacak"] =m_dblToplamAlacak;
			dr["ToplamRiskBorc"] =m_dblToplamRiskBorc;
			dr["ToplamRiskAlacak"] =m_dblToplamRiskAlacak;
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
			SqlCommand cmd = new SqlCommand("delete from CariSonDurumView where CariID=@CariID and Tarih=@Tarih and ParaBirimi=@ParaBirimi", scn, trn);
			cmd.Parameters.AddWithValue("@CariID", m_lngCariID);
			cmd.Parameters.AddWithValue("@Tarih", m_dtmTarih);
			cmd.Parameters.AddWithValue("@ParaBirimi", m_strParaBirimi);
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
