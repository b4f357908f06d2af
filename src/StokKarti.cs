/*
 * Keeps one stock card row from the StokKarti table in memory and moves it to and from SQL Server,
 * always using the connection and transaction the caller passes in. Load reads the first matching
 * row and then fills the group codes, the units, the barcodes and the criteria through LoadGroups,
 * LoadUnits, LoadBarcodes and LoadCriterias, which all filter on the ID just read. Save and Delete
 * find the row by Kod, not by ID, and each then writes a NesneKayit record for the change. Kod has
 * no setter, so only the constructors and Load decide which row Save and Delete touch. InMovement
 * and InUse check other tables for rows that point at this card's ID.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace fenbeRel
{
  internal class StokKarti
  {
    /// <summary>
    /// Is 0 until a constructor, Load or Save sets it; Save treats a 0 left after saving as a
    /// failure.
    /// </summary>
    private long m_lngID;
    private long m_lngStokGurupID;
    private long m_lngStokAltGurupID;
    /// <summary>
    /// Is the lookup key for Save and Delete; it is set only by the constructors and by Load.
    /// </summary>
    private string m_strKod;
    /// <summary>
    /// Init defaults this to StokTipi.Stok; its ToString is used as the type name in NesneKayit
    /// records.
    /// </summary>
    private StokTipi m_objTip;
    private string m_strIsim;
    private string m_strBirim;
    private double m_dblKDVYuzde;
    private bool m_blnKDVDahil;
    private bool m_blnStokAlis;
    private bool m_blnStokSatis;
    private bool m_blnStokRapor;
    private bool m_blnStokSevk;
    private bool m_blnStokSevkAktif;
    private bool m_blnStokSevkIade;
    private bool m_blnIstatistik;
    private string m_strOzelKod1;
    private string m_strOzelKod2;
    private string m_strOzelKod3;
    private string m_strOzelKod4;
    private string m_strOzelKod5;
    private string m_strPOSIsim;
    private int m_intPOSDepartman;
    private long m_lngPOSPLU;
    private string m_strMHKAlis;
    private string m_strMHKSatis;
    private string m_strMHKSatisIade;
    private string m_strMHKAlisIade;
    private long m_lngMaliyetGurupID;
    private string m_strIslemGurubu;
    /// <summary>
    /// This code and the sub-group code below have no columns in Load or Save; they are filled only
    /// by LoadGroups and SetGroups.
    /// </summary>
    private string m_strGurupKodu;
    private string m_strAltGurupKodu;
    /// <summary>
    /// After LoadUnits this list always holds the card's base unit at index 0, ahead of the units
    /// loaded from the database.
    /// </summary>
    private StokBirimList m_objBirimler = new StokBirimList();
    private StokBarkodList m_objBarkodlar = new StokBarkodList();
    private StokKriterList m_objKriterler = new StokKriterList();


    internal long ID
      { get { return m_lngID; } }

    internal long StokGurupID
    {
      get { return m_lngStokGurupID; }
      set { m_lngStokGurupID = value; }
    }

    internal long StokAltGurupID
    {
      get { return m_lngStokAltGurupID; }
      set { m_lngStokAltGurupID = value; }
    }

    /// <summary>
    /// The value comes back trimmed; there is no setter, so a card's code cannot change after it is
    /// built or loaded.
    /// </summary>
    internal string Kod
      { get { return m_strKod.Trim(); } }

    internal StokTipi Tip
    {
      get { return m_objTip; }
      set { m_objTip = value; }
    }

    /// <summary>
    /// The setter trims, so passing null throws a NullReferenceException instead of storing null.
    /// </summary>
    internal string Isim
    {
      get { return m_strIsim.Trim(); }
      set { m_strIsim = value.Trim(); }
    }

    internal string Birim
    {
      get { return m_strBirim.Trim(); }
      set { m_strBirim = value.Trim(); }
    }

    internal double KDVYuzde
    {
      get { return m_dblKDVYuzde; }
      set { m_dblKDVYuzde = value; }
    }

    internal bool KDVDahil
    {
      get {return m_blnKDVDahil; }
      set { m_blnKDVDahil = value; }
    }

    internal bool StokAlis
    {
      get { return m_blnStokAlis; }
      set { m_blnStokAlis = value; }
    }

    internal bool StokSatis
    {
      get { return m_blnStokSatis; }
      set { m_blnStokSatis = value; }
    }

    internal bool StokRapor
    {
      get { return m_blnStokRapor; }
      set { m_blnStokRapor = value; }
    }

    internal bool StokSevk
    {
      get { return m_blnStokSevk; }
      set { m_blnStokSevk = value; }
    }

    internal bool StokSevkAktif
    {
      get { return m_blnStokSevkAktif; }
      set { m_blnStokSevkAktif = value; }
    }

    internal bool StokSevkIade
    {
      get { return m_blnStokSevkIade; }
      set { m_blnStokSevkIade = value; }
    }

    internal bool Istatistik
    {
      get { return m_blnIstatistik; }
      set { m_blnIstatistik = value; }
    }

    internal string OzelKod1
    {
      get { return m_strOzelKod1.Trim(); }
      set { m_strOzelKod1 = value.Trim(); }
    }

    internal string OzelKod2
    {
      get { return m_strOzelKod2.Trim(); }
      set { m_strOzelKod2 = value.Trim(); }
    }

    internal string OzelKod3
    {
      get { return m_strOzelKod3.Trim(); }
      set { m_strOzelKod3 = value.Trim(); }
    }

    internal string OzelKod4
    {
      get { return m_strOzelKod4.Trim(); }
      set { m_strOzelKod4 = value.Trim(); }
    }

    internal string OzelKod5
    {
      get { return m_strOzelKod5.Trim(); }
      set { m_strOzelKod5 = value.Trim(); }
    }

    internal string POSIsim
    {
      get { return m_strPOSIsim.Trim(); }
      set { m_strPOSIsim = value.Trim(); }
    }

    internal int POSDepartman
    {
      get { return m_intPOSDepartman; }
      set { m_intPOSDepartman = value; }
    }

    internal long POSPLU
    {
      get { return m_lngPOSPLU; }
      set { m_lngPOSPLU = value; }
    }

    internal string MHKAlis
    {
      get { return m_strMHKAlis.Trim(); }
      set { m_strMHKAlis = value.Trim(); }
    }

    internal string MHKSatis
    {
      get { return m_strMHKSatis.Trim(); }
      set { m_strMHKSatis = value.Trim(); }
    }

    internal string MHKSatisIade
    {
      get { return m_strMHKSatisIade.Trim(); }
      set { m_strMHKSatisIade = value.Trim(); }
    }

    internal string MHKAlisIade
    {
      get { return m_strMHKAlisIade.Trim(); }
      set { m_strMHKAlisIade = value.Trim(); }
    }

    internal long MaliyetGurupID
    {
      get { return m_lngMaliyetGurupID; }
      set { m_lngMaliyetGurupID = value; }
    }

    /// <summary>
    /// Is kept in memory only: Load and Save do not map it to any column.
    /// </summary>
    internal string IslemGurup
    {
      get { return m_strIslemGurubu.Trim(); }
      set { m_strIslemGurubu = value.Trim(); }
    }


    internal string GurupKodu
    {
      get { return m_strGurupKodu.Trim(); }
      set { m_strGurupKodu = value.Trim(); }
    }

    internal string AltGurupKodu
    {
      get { return m_strAltGurupKodu.Trim(); }
      set { m_strAltGurupKodu = value.Trim(); }
    }

    /// <summary>
    /// Returns the card's own list object, so a caller that edits it changes the card directly.
    /// </summary>
    internal StokBirimList Birimler
      { get { return m_objBirimler; } }

    internal StokBarkodList Barkodlar
     { get { return m_objBarkodlar; } }

    internal StokKriterList Kriterler
      { get { return m_objKriterler; } }


    /// <summary>
    /// Puts every field back to its default and empties the three lists in place. Each constructor
    /// calls it first, so the string fields are never null when the trimming getters read them.
    /// </summary>
    private void Init()
    {
      m_lngID = 0;
      m_lngStokGurupID = 0;
      m_lngStokAltGurupID = 0;
      m_strKod = "";
      m_objTip = StokTipi.Stok;
      m_strIsim = "";
      m_strBirim = "";
      m_dblKDVYuzde = 0;
      m_blnKDVDahil = false;
      m_blnStokAlis = false;
      m_blnStokSatis = false;
      m_blnStokRapor = false;
      m_blnStokSevk = false;
      m_blnStokSevkAktif = false;
      m_blnStokSevkIade = false;
      m_blnIstatistik = false;
      m_strOzelKod1 = "";
      m_strOzelKod2 = "";
      m_strOzelKod3 = "";
      m_strOzelKod4 = "";
      m_strOzelKod5 = "";
      m_strPOSIsim = "";
      m_intPOSDepartman = 0;
      m_lngPOSPLU = 0;
      m_strMHKAlis = "";
      m_strMHKSatis = "";
      m_strMHKSatisIade = "";
      m_strMHKAlisIade = "";
      m_lngMaliyetGurupID = 0;
      m_strIslemGurubu = "";
      m_strGurupKodu = "";
      m_strAltGurupKodu = "";
      m_objBirimler.Clear();
      m_objBarkodlar.Clear();
      m_objKriterler.Clear();
    }

    internal StokKarti()
    {
      Init();
    }

    /// <summary>
    /// Makes a card without touching the database; StokKartiList.Load uses it before setting the
    /// other fields.
    /// </summary>
    internal StokKarti(long ID, string Kod)
    {
      Init();
      m_lngID = ID;
      m_strKod = Kod.Trim();
    }

    /// <summary>
    /// Loads by code with no parameters: each single quote is doubled so the code can be embedded
    /// in the filter text. The ResultInfo from Load is dropped, so a code that is not found gives a
    /// card with ID 0.
    /// </summary>
    internal StokKarti(SqlConnection scn, SqlTransaction trn, string Kod)
    {
      Init();
      m_strKod = Kod.Trim();
      // Example: Kod O'K becomes the filter Kod='O''K'.
      Load(scn, trn, "Kod='" + m_strKod.Replace("'", "''") + "'");
    }


    /// <summary>
    /// SqlWhere is pasted into the SQL as raw text, so the caller must quote any values; an empty
    /// string selects the whole table and only the first row is used. Columns that are NULL leave
    /// the current field values unchanged. The result is a failure only when the select throws;
    /// otherwise it is a success whose message is Data.Found or Data.NotFound.
    /// </summary>
    internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
    {
      string ret = "";
      string sql = "select * from StokKarti";

      if (SqlWhere != "")
        sql = sql + " where " + SqlWhere;

      sql = sql + ";";
      SqlCommand cmd = new SqlCommand(sql, scn, trn);
      SqlDataReader rdr;

      try
      {
        rdr = cmd.ExecuteReader();
      }
      catch(SqlException e)
      {
        cmd.Dispose();
        return new ResultInfo(false, "DB.SqlSelect", e);
      }

      // Only the first row returned is read, even when the filter matches several rows.
      if (rdr.Read())
      {
        ret = "Data.Found";

        // The long, double, bool and int casts unbox the values directly, so the column types must
        // match exactly (bigint, float, bit, int) or an InvalidCastException is thrown.
        if (rdr["ID"] != System.DBNull.Value)
          m_lngID = (long)rdr["ID"];

        if (rdr["StokGurupID"] != System.DBNull.Value)
          m_lngStokGurupID = (long)rdr["StokGurupID"];

        if (rdr["StokAltGurupID"] != System.DBNull.Value)
          m_lngStokAltGurupID = (long)rdr["StokAltGurupID"];

        if (rdr["Kod"] != System.DBNull.Value)
          m_strKod = rdr["Kod"].ToString();

        // The stored value is unboxed straight to StokTipi, so the column must hold the enum's
        // underlying integer type.
        if (rdr["Tip"] != System.DBNull.Value)
          m_objTip = (StokTipi)rdr["Tip"];

        if (rdr["Isim"] != System.DBNull.Value)
          m_strIsim = rdr["Isim"].ToString();

        if (rdr["Birim"] != System.DBNull.Value)
          m_strBirim = rdr["Birim"].ToString();

        if (rdr["KDVYuzde"] != System.DBNull.Value)
          m_dblKDVYuzde = (double)rdr["KDVYuzde"];

        if (rdr["KDVDahil"] != System.DBNull.Value)
          m_blnKDVDahil = (bool)rdr["KDVDahil"];

        if (rdr["StokAlis"] != System.DBNull.Value)
          m_blnStokAlis = (bool)rdr["StokAlis"];

        if (rdr["StokSatis"] != System.DBNull.Value)
          m_blnStokSatis = (bool)rdr["StokSatis"];

        if (rdr["StokRapor"] != System.DBNull.Value)
          m_blnStokRapor = (bool)rdr["StokRapor"];

        if (rdr["StokSevk"] != System.DBNull.Value)
          m_blnStokSevk = (bool)rdr["StokSevk"];

        if (rdr["StokSevkAktif"] != System.DBNull.Value)
          m_blnStokSevkAktif = (bool)rdr["StokSevkAktif"];

        if (rdr["StokSevkIade"] != System.DBNull.Value)
          m_blnStokSevkIade = (bool)rdr["StokSevkIade"];

        if (rdr["Istatistik"] != System.DBNull.Value)
          m_blnIstatistik = (bool)rdr["Istatistik"];

        if (rdr["OzelKod1"] != System.DBNull.Value)
          m_strOzelKod1 = rdr["OzelKod1"].ToString();

        if (rdr["OzelKod2"] != System.DBNull.Value)
          m_strOzelKod2 = rdr["OzelKod2"].ToString();

        if (rdr["OzelKod3"] != System.DBNull.Value)
          m_strOzelKod3 = rdr["OzelKod3"].ToString();

        if (rdr["OzelKod4"] != System.DBNull.Value)
          m_strOzelKod4 = rdr["OzelKod4"].ToString();

        if (rdr["OzelKod5"] != System.DBNull.Value)
          m_strOzelKod5 = rdr["OzelKod5"].ToString();

        if (rdr["POSIsim"] != System.DBNull.Value)
          m_strPOSIsim = rdr["POSIsim"].ToString();

        if (rdr["POSDepartman"] != System.DBNull.Value)
          m_intPOSDepartman = (int)rdr["POSDepartman"];

        if (rdr["POSPLU"] != System.DBNull.Value)
          m_lngPOSPLU = (long)rdr["POSPLU"];

        if (rdr["MHKAlis"] != System.DBNull.Value)
          m_strMHKAlis = rdr["MHKAlis"].ToString();

        if (rdr["MHKSatis"] != System.DBNull.Value)
          m_strMHKSatis = rdr["MHKSatis"].ToString();

        if (rdr["MHKSatisIade"] != System.DBNull.Value)
          m_strMHKSatisIade = rdr["MHKSatisIade"].ToString();

        if (rdr["MHKAlisIade"] != System.DBNull.Value)
          m_strMHKAlisIade = rdr["MHKAlisIade"].ToString();

        if (rdr["MaliyetGurupID"] != System.DBNull.Value)
          m_lngMaliyetGurupID = (long)rdr["MaliyetGurupID"];

      }
      else
        ret = "Data.NotFound";

      // The reader has to be closed before the child loads, because those run their own queries on
      // the same connection.
      rdr.Close();
      rdr.Dispose();

      // The child loads run even on Data.NotFound. They use whatever ID the card holds at that
      // point, which is 0 for a new card, and LoadUnits then still adds the base unit.
      LoadGroups(scn, trn);
      LoadUnits(scn, trn);
      LoadBarcodes(scn, trn);
      LoadCriterias(scn, trn);

      return new  ResultInfo(true, ret, null);
    }


    internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
    {
      NesneKayit.KayitIslemTipi islem = NesneKayit.KayitIslemTipi.Yeni;
      string ret = "";
      bool edit = false;

      SqlDataAdapter sda = new SqlDataAdapter("select * from StokKarti where Kod=@Kod", scn);
      sda.SelectCommand.Parameters.AddWithValue("@Kod", m_strKod);
      // The command builder creates the INSERT and UPDATE commands from this select's schema; each
      // generated command gets the transaction separately below.
      SqlCommandBuilder scb = new SqlCommandBuilder(sda);
      // Fill must run inside the caller's transaction so that it can see rows the transaction has
      // not yet committed.
      sda.SelectCommand.Transaction = trn;
      DataTable dst = new DataTable();
      DataRow dsr;
      object objID;

      try
      {
        sda.Fill(dst);
      }
      catch (SqlException e)
      {
        dst.Dispose();
        scb.Dispose();
        sda.Dispose();
        return new ResultInfo(false, "DB.SqlSelect", e);
      }

      // No row with this Kod means a new card; otherwise the first row found is edited in place.
      if (dst.Rows.Count <= 0)
      {
        // new
        ret = "DB.SqlInsert";
        sda.InsertCommand = scb.GetInsertCommand();
        sda.InsertCommand.Transaction = trn;
        dsr = dst.NewRow();
      }
      else
      {
        // update
        islem = NesneKayit.KayitIslemTipi.Degisti;
        ret = "DB.SqlUpdate";
        edit = true;
        sda.UpdateCommand = scb.GetUpdateCommand();
        sda.UpdateCommand.Transaction = trn;
        dsr = dst.Rows[0];
      }

      // Every stored field goes into the row. Group codes, units, barcodes and criteria are not
      // saved by this method.
      dsr["ID"] = m_lngID;
      dsr["StokGurupID"] = m_lngStokGurupID;
      dsr["StokAltGurupID"] = m_lngStokAltGurupID;
      dsr["Kod"] = m_strKod;
      dsr["Tip"] = m_objTip;
      dsr["Isim"] = m_strIsim;
      dsr["Birim"] = m_strBirim;
      dsr["KDVYuzde"] = m_dblKDVYuzde;
      dsr["KDVDahil"] = m_blnKDVDahil;
      dsr["StokAlis"] = m_blnStokAlis;
      dsr["StokSatis"] = m_blnStokSatis;
      dsr["StokRapor"] = m_blnStokRapor;
      dsr["StokSevk"] = m_blnStokSevk;
      dsr["StokSevkAktif"] = m_blnStokSevkAktif;
      dsr["StokSevkIade"] = m_blnStokSevkIade;
      dsr["Istatistik"] = m_blnIstatistik;
      dsr["OzelKod1"] = m_strOzelKod1;
      dsr["OzelKod2"] = m_strOzelKod2;
      dsr["OzelKod3"] = m_strOzelKod3;
      dsr["OzelKod4"] = m_strOzelKod4;
      dsr["OzelKod5"] = m_strOzelKod5;
      dsr["POSIsim"] = m_strPOSIsim;
      dsr["POSDepartman"] = m_intPOSDepartman;
      dsr["POSPLU"] = m_lngPOSPLU;
      dsr["MHKAlis"] = m_strMHKAlis;
      dsr["MHKSatis"] = m_strMHKSatis;
      dsr["MHKSatisIade"] = m_strMHKSatisIade;
      dsr["MHKAlisIade"] = m_strMHKAlisIade;
      dsr["MaliyetGurupID"] = m_lngMaliyetGurupID;

      // Only a new row has to be added; changes to an existing row already mark it as modified for
      // Update.
      if (!edit)
        dst.Rows.Add(dsr);

      try
      {
        // Update sends the single changed row using the insert or update command chosen above.
        sda.Update(dst);
        dst.AcceptChanges();
      }
      catch (SqlException e)
      {
        dst.Dispose();
        scb.Dispose();
        sda.Dispose();
        return new ResultInfo(false, ret, e);
      }

      dst.Dispose();
      scb.Dispose();
      sda.Dispose();

      // On the update path this stays null, so the ID read at load time is kept.
      objID = null;

      // A new card takes its identity value from the insert. If the ID is still 0 after that, the
      // save is reported as failed with "0 ID".
      if (!edit)
      {
        //get new ID
        SqlCommand cmd = new SqlCommand("select @@IDENTITY", scn, trn);

        try
        {
            objID = cmd.ExecuteScalar();
        }
        catch (SqlException e) 
        {
          cmd.Dispose();
          return new ResultInfo(false, "0 ID", e);
        }
      }

      // Example: if the insert returns 57, m_lngID becomes 57. For an update, or when no identity
      // value comes back, the current ID is left as it is.
      if ((objID != null) && (objID != System.DBNull.Value))
        m_lngID = System.Convert.ToInt64(objID);

      if (m_lngID == 0)
        return new ResultInfo(false, "0 ID", null);

      // The change record uses Stok as its category and the card's type and ID; it is saved in the
      // same transaction.
      NesneKayit nesne = new NesneKayit("Stok", m_objTip.ToString(), m_lngID);
      nesne.KayitIslem = islem;
      nesne.KayitZamani = System.DateTime.Now;
      return nesne.Save(scn, trn);
    }


    /// <summary>
    /// Checks NesneIslem, then StokHareket, then EvrakKalem for a row with this StokID, and stops
    /// at the first hit. It returns 1 if any row is found, 0 if none is, and -1 if any exception
    /// occurs. Example: if NesneIslem has no row but StokHareket does, the result is 1 and
    /// EvrakKalem is never queried.
    /// </summary>
    internal long InMovement(SqlConnection scn, SqlTransaction trn)
    {
      long ret = 0;
      SqlCommand cmd = new SqlCommand();
      cmd.CommandType = CommandType.Text;
      cmd.Connection = scn;
      cmd.Transaction = trn;

      try
      {
        // Each query returns 1 or 0 on its own, so the total never goes above 1 before the early
        // return.
        cmd.CommandText = "if exists (select top 1 * from NesneIslem where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from StokHareket where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from EvrakKalem where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
      }
      catch
      {
        cmd.Dispose();
        return -1;
      }

      cmd.Dispose();
      return ret;
    }


    /// <summary>
    /// Same pattern as InMovement, over nine tables that include the three InMovement checks. It
    /// returns 1 at the first table that refers to the card, 0 if none does, and -1 on any
    /// exception.
    /// </summary>
    internal long InUse(SqlConnection scn, SqlTransaction trn)
    {
      long ret = 0;
      SqlCommand cmd = new SqlCommand();
      cmd.CommandType = CommandType.Text;
      cmd.Connection = scn;
      cmd.Transaction = trn;

      try
      {
        cmd.CommandText = "if exists (select top 1 * from Recete where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from ReceteDetay where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from StokFiyat where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from StokIslemPlan where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        // A StokDurum row counts only when one of its totals is nonzero, so zero-balance status
        // rows do not block the card.
        cmd.CommandText = "if exists (select top 1 * from StokDurum where (ToplamGiris!=0 or ToplamCikis!=0) and StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from NesneIslem where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from StokHareket where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from EvrakKalem where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from HavuzStok where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
        if (ret > 0)
        {
          cmd.Dispose();
          return ret;
        }

        cmd.CommandText = "if exists (select top 1 * from StokIslem where StokID=" + m_lngID.ToString() + ") select 1 else select 0;";
        ret += System.Convert.ToInt64(cmd.ExecuteScalar());
      }
      catch
      {
        cmd.Dispose();
        return -1;
      }

      cmd.Dispose();
      return ret;
    }


    /// <summary>
    /// Deletes by Kod, so every StokKarti row with that code is removed, and then writes a
    /// NesneKayit record marked Silindi. The affected row count is not checked, so the record is
    /// written even if no row matched.
    /// </summary>
    internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
    {
      SqlCommand cmd = new SqlCommand("delete from StokKarti where Kod=@Kod", scn, trn);
      cmd.Parameters.AddWithValue("@Kod", m_strKod);

      try
      {
        cmd.ExecuteNonQuery();
      }
      catch (SqlException e)
      {
        cmd.Dispose();
        return new ResultInfo(false, "DB.SqlDelete", e);
      }

      cmd.Dispose();

      NesneKayit nesne = new NesneKayit("Stok", m_objTip.ToString(), m_lngID);
      nesne.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
      nesne.KayitZamani = System.DateTime.Now;
      return nesne.Save(scn, trn);
    }


    /// <summary>
    /// Both arguments null clears the groups and returns true. A sub-group without a group, a group
    /// ID of 0 or less, or a sub-group whose ID is 0 or less or whose GurupID differs from the
    /// group's ID returns false. Example: a valid group with a foreign sub-group has already set
    /// the group and cleared the sub-group when it returns false.
    /// </summary>
    internal bool SetGroups(StokGurupTanim gurup, StokGurupTanim altgurup)
    {
      if (gurup == null)
      {
        if (altgurup == null)
        {
          m_lngStokGurupID = 0;
          m_lngStokAltGurupID = 0;
          m_strGurupKodu = "";
          m_strAltGurupKodu = "";
          return true;
        }
        else
          return false;
      }
      else
      {
        if (gurup.ID <= 0)
          return false;

        m_lngStokGurupID = gurup.ID;
        m_strGurupKodu = gurup.Kod;
        m_lngStokAltGurupID = 0;
        m_strAltGurupKodu = "";

        if (altgurup != null)
        {
          if (altgurup.ID <= 0)
            return false;

          if (altgurup.GurupID != gurup.ID)
            return false;

          m_lngStokAltGurupID = altgurup.ID;
          m_strAltGurupKodu = altgurup.Kod;
        }

      }

      return true;
    }


    /// <summary>
    /// Top-level groups are stored with GurupID=0, and sub-groups carry their parent's ID in
    /// GurupID. If the main group is not found, the sub-group code stays empty even when its ID is
    /// set.
    /// </summary>
    internal void LoadGroups(SqlConnection scn, SqlTransaction trn)
    {
      m_strGurupKodu = "";
      m_strAltGurupKodu = "";

      if (m_lngStokGurupID <= 0)
        return;

      StokGurupTanim gurup = new StokGurupTanim();
      gurup.Load(scn, trn, "GurupID=0 and ID=" + m_lngStokGurupID.ToString());

      if (gurup.ID > 0)
        m_strGurupKodu = gurup.Kod;
      else
        return;

      if (m_lngStokAltGurupID <= 0)
        return;

      gurup = new StokGurupTanim();
      gurup.Load(scn, trn, "GurupID=" + m_lngStokGurupID.ToString() + " and ID=" + m_lngStokAltGurupID.ToString());

      if (gurup.ID > 0)
        m_strAltGurupKodu = gurup.Kod;
    }


    /// <summary>
    /// Loads the extra units for this ID, then puts the base unit built from Birim at index 0 with
    /// Carpan and Bolen 1 and Degisken false. Example: Birim ADET with two stored units gives three
    /// entries, with ADET first.
    /// </summary>
    internal void LoadUnits(SqlConnection scn, SqlTransaction trn)
    {
      m_objBirimler.Clear();
      m_objBirimler.Load(scn, trn, "StokID=" + m_lngID.ToString(), "");
      StokBirim ilkbirim = new StokBirim(m_lngID, m_strBirim);
      ilkbirim.Carpan = 1;
      ilkbirim.Bolen = 1;
      ilkbirim.Degisken = false;
      m_objBirimler.Insert(0, ilkbirim);
    }


    /// <summary>
    /// Keeps only the entries whose StokID equals this card's ID and adds the same objects, not
    /// copies. Unlike LoadUnits, it does not add the base unit.
    /// </summary>
    internal void SetUnits(StokBirimList Birimler)
    {
      m_objBirimler.Clear();

      foreach (StokBirim b in Birimler)
        if (b.StokID == m_lngID)
          m_objBirimler.Add(b);
    }


    internal void LoadBarcodes(SqlConnection scn, SqlTransaction trn)
    {
      m_objBarkodlar.Clear();
      // Barcodes come back ordered by StokBirim and then by Barkod.
      m_objBarkodlar.Load(scn, trn, "StokID=" + m_lngID.ToString(), "StokBirim,Barkod");
    }


    /// <summary>
    /// Keeps only the barcodes whose StokID matches this card; all others are dropped silently.
    /// </summary>
    internal void SetBarcodes(StokBarkodList Barkodlar)
    {
      m_objBarkodlar.Clear();

      foreach (StokBarkod b in Barkodlar)
        if (b.StokID == m_lngID)
          m_objBarkodlar.Add(b);
    }


    internal void LoadCriterias(SqlConnection scn, SqlTransaction trn) 
    {
      m_objKriterler.Clear();
      // Criteria come back ordered by KriterTip, then GurupNo, then KriterNo.
      m_objKriterler.Load(scn, trn, "StokID=" + m_lngID.ToString(), "KriterTip,GurupNo,KriterNo");
    }


    /// <summary>
    /// Keeps only the criteria whose StokID matches this card, adding the same objects.
    /// </summary>
    internal void SetCriterias(StokKriterList Kriterler) 
    {
      m_objKriterler.Clear();

      foreach (StokKriter b in Kriterler)
        if (b.StokID == m_lngID)
          m_objKriterler.Add(b);
    }

  }
}
