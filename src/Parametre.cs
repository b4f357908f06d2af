/*
 * Maps one row of the Parametre table, keyed by Modul and Kod, onto an object holding a title, a
 * data type name and a text, numeric and date/time value. Callers pass an open SqlConnection and
 * the SqlTransaction to run under, and each database method reports its outcome as a ResultInfo
 * carrying a success flag, a code string and any SqlException, rather than throwing on SQL errors.
 * Load fills the fields from the first matching row, Save inserts or updates the row for the
 * current keys, and Delete removes it. The keys are set only by a constructor or by Load.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
  class Parametre
  {
    private string        m_strModul;
    private string        m_strKod;
    private string        m_strBaslik;
    private string        m_strVeriTipi;
    private string        m_strMetinDeger;
    private double        m_dblSayisalDeger;
    private System.DateTime  m_dtmTarihSaatDeger;
    internal string       Modul                              { get {return m_strModul;} }
    internal string       Kod                                { get {return m_strKod;} }
    internal string       Baslik                             { get {return m_strBaslik;}              set {m_strBaslik =value;} }
    internal string       VeriTipi                           { get {return m_strVeriTipi;}            set {m_strVeriTipi =value;} }
    internal string       MetinDeger                         { get {return m_strMetinDeger;}          set {m_strMetinDeger =value;} }
    internal double       SayisalDeger                       { get {return m_dblSayisalDeger;}        set {m_dblSayisalDeger =value;} }
    internal System.DateTime  TarihSaatDeger                    { get {return m_dtmTarihSaatDeger;}      set {m_dtmTarihSaatDeger =value;} }
    /// <summary>
    /// Starts the string fields empty rather than null, so the key ToString calls in Save and
    /// Delete have a value to work on; the date defaults to the moment of construction, not a
    /// database value.
    /// </summary>
    private void Init()
    {
      m_strModul          ="";
      m_strKod            ="";
      m_strBaslik         ="";
      m_strVeriTipi       ="";
      m_strMetinDeger     ="";
      m_dblSayisalDeger   =0;
      m_dtmTarihSaatDeger =System.DateTime.Now;
    }
    internal Parametre()
    {
      Init();
    }
    internal Parametre(string Modul, string Kod)
    {
      Init();
      m_strModul=Modul;
      m_strKod=Kod;
    }
    /// <summary>
    /// Each key is embedded as a quoted literal with its single quotes doubled, e.g. Kod O'Neil
    /// becomes 'O''Neil'. The ResultInfo from Load is discarded, so when no row matches, the object
    /// keeps the given keys and the Init defaults.
    /// </summary>
    internal Parametre(SqlConnection scn, SqlTransaction trn, string Modul, string Kod)
    {
      Init();
      m_strModul =Modul;
      m_strKod   =Kod;
      Load(scn, trn, "Modul='"+m_strModul.ToString().Replace("'", "''")+"' and Kod='"+m_strKod.ToString().Replace("'", "''")+"'");
    }
    /// <summary>
    /// SqlWhere is appended verbatim after "where", and an empty string selects the whole table.
    /// Only the first row returned is read, and a NULL column leaves its field at its current
    /// value. Found and not-found both count as success; only a SqlException while executing the
    /// query returns false with "DB.SqlSelect".
    /// </summary>
    internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
    {
      string result_code="";
      string sqltext="select * from Parametre";
      if (SqlWhere!="")  sqltext+=" where "+SqlWhere;
      sqltext+=";";
      SqlCommand oSql=new SqlCommand(sqltext, scn, trn);
      SqlDataReader dr;
      try     {dr=oSql.ExecuteReader();}
      catch(SqlException e)
      { oSql.Dispose(); return new ResultInfo(false, "DB.SqlSelect", e); }
      if (dr.Read())
      {
        result_code            ="Data.Found";
        if (!dr["Modul"].Equals(System.DBNull.Value))                   m_strModul            =dr["Modul"].ToString();
        if (!dr["Kod"].Equals(System.DBNull.Value))                     m_strKod              =dr["Kod"].ToString();
        if (!dr["Baslik"].Equals(System.DBNull.Value))                  m_strBaslik           =dr["Baslik"].ToString();
        if (!dr["VeriTipi"].Equals(System.DBNull.Value))                m_strVeriTipi         =dr["VeriTipi"].ToString();
        if (!dr["MetinDeger"].Equals(System.DBNull.Value))              m_strMetinDeger       =dr["MetinDeger"].ToString();
        // These unboxing casts need the columns to come back as double and DateTime respectively.
        if (!dr["SayisalDeger"].Equals(System.DBNull.Value))            m_dblSayisalDeger     =(double)         dr["SayisalDeger"];
        if (!dr["TarihSaatDeger"].Equals(System.DBNull.Value))          m_dtmTarihSaatDeger   =(System.DateTime)dr["TarihSaatDeger"];
      }
      else
      {
        result_code="Data.NotFound";
      }
      dr.Close();
      dr.Dispose();
      return new ResultInfo(true, result_code, null);
    }
    internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
    {
      string result_code="";
      bool   bExist=false;
      // The select is parameterized on the keys so that SqlCommandBuilder can derive the insert
      // and update commands from it.
      SqlDataAdapter  sda=new SqlDataAdapter("select * from Parametre where Modul=@Modul and Kod=@Kod", scn);
      sda.SelectCommand.Parameters.AddWithValue("@Modul", m_strModul.ToString());
      sda.SelectCommand.Parameters.AddWithValue("@Kod", m_strKod.ToString());
      SqlCommandBuilder sSqlCb=new SqlCommandBuilder(sda);
      // The select must be enlisted in trn before Fill, since ADO.NET will not run a command
      // without its transaction on a connection that has a pending local transaction.
      sda.SelectCommand.Transaction=trn;
      DataTable dt=new DataTable();
      DataRow dr;

      try     {sda.Fill(dt);}
      catch(SqlException e)
      { dt.Dispose(); sSqlCb.Dispose(); sda.Dispose(); return new ResultInfo(false, "DB.SqlSelect", e); }
      // With no matching row, a new row is created and the insert command is generated; otherwise
      // the first fetched row is edited in place and the update command is used. result_code
      // records which path was taken and is also returned when the save fails.
      if (dt.Rows.Count<=0)
      {
                                              result_code="DB.SqlInsert";
                                              sda.InsertCommand=sSqlCb.GetInsertCommand();
                                              sda.InsertCommand.Transaction=trn;
                                              dr=dt.NewRow();
      }
      else
      {
                                              result_code="DB.SqlUpdate";
                                              bExist=true;
                                              sda.UpdateCommand=sSqlCb.GetUpdateCommand();
                                              sda.UpdateCommand.Transaction=trn;
                                              dr=dt.Rows[0];
      }
      dr["Modul"]             =m_strModul;
      dr["Kod"]               =m_strKod;
      dr["Baslik"]            =m_strBaslik;
      dr["VeriTipi"]          =m_strVeriTipi;
      dr["MetinDeger"]        =m_strMetinDeger;
      dr["SayisalDeger"]      =m_dblSayisalDeger;
      dr["TarihSaatDeger"]    =m_dtmTarihSaatDeger;
      // Only a new row needs adding, because an existing row is already in dt and the assignments
      // above mark it modified.
      if (!bExist)  dt.Rows.Add(dr);
      try
      {
        // Update runs the insert or update for each changed row, and AcceptChanges then resets the
        // row states.
        sda.Update(dt);
                  dt.AcceptChanges();
      }
      catch(SqlException e)
      {
        dt.Dispose(); sSqlCb.Dispose(); sda.Dispose(); return new ResultInfo(false, result_code, e);
      }
      dt.Dispose();
      sSqlCb.Dispose();
      sda.Dispose();
      return new ResultInfo(true, result_code, null);
    }
    internal long InUse(SqlConnection scn, SqlTransaction trn)
    {
      return 0;
    }
    /// <summary>
    /// Deletes by the current keys inside trn. Success is returned even when nothing matched, and
    /// the code string is the affected row count, e.g. "0" or "1".
    /// </summary>
    internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
    {
      int intDelRowCount=0;
      SqlCommand oSql=new SqlCommand("delete from Parametre where Modul=@Modul and Kod=@Kod", scn, trn);
      oSql.Parameters.AddWithValue("@Modul", m_strModul.ToString());
      oSql.Parameters.AddWithValue("@Kod", m_strKod.ToString());
      try     { intDelRowCount=oSql.ExecuteNonQuery(); }
      catch(SqlException e)
      { oSql.Dispose(); return new ResultInfo(false, "DB.SqlDelete", e); }
      oSql.Dispose();
      return new ResultInfo(true, intDelRowCount.ToString(), null);
    }
  }
}
