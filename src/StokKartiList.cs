/*
 * Loads many StokKarti rows into a list with an optional filter and sort order and looks them up
 * by code. Each row becomes a card through the ID and Kod constructor plus property setters, and
 * then the card's own group, unit, barcode and criteria loads run. Each card therefore costs at
 * least three more queries, and up to five with groups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;


namespace fenbeRel 
{
  internal class StokKartiList: List<StokKarti>
  {
    internal void Init()
    {
      Clear();
    }


    /// <summary>
    /// SqlWhere and SqlOrder are added as raw SQL text. All rows are filled into a DataTable first,
    /// so no reader is open while the per-card child queries run. On success the message is the row
    /// count as text; for example, three rows give "3".
    /// </summary>
    internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
    {
      Init();
      string sql = "select * from StokKarti";

      if (SqlWhere != "")
        sql = sql + " where " + SqlWhere;

      if (SqlOrder != "")
        sql = sql + " order by " + SqlOrder;

      sql = sql + ";";
      DataTable dst = new DataTable();
      SqlDataAdapter sda = new SqlDataAdapter(sql, scn);
      sda.SelectCommand.Transaction = trn;

      try
      {
        sda.Fill(dst);
      }
      catch (SqlException e)
      {
        dst.Dispose();
        sda.Dispose();
        return new ResultInfo(false, "DB.SqlSelect", e);
      }
      sda.Dispose();

      string ret = dst.Rows.Count.ToString();
      StokKarti itemSK;

      foreach (DataRow drST in dst.Rows)
      {
        // ID is cast without a DBNull check, so a NULL ID throws an InvalidCastException.
        itemSK = new StokKarti((long)drST["ID"], drST["Kod"].ToString().Trim());

        if (drST["StokGurupID"] != System.DBNull.Value)
          itemSK.StokGurupID = (long)drST["StokGurupID"];

        if (drST["StokAltGurupID"] != System.DBNull.Value)
          itemSK.StokAltGurupID = (long)drST["StokAltGurupID"];

        if (drST["Tip"] != System.DBNull.Value)
          itemSK.Tip = (StokTipi)drST["Tip"];

        // The setters trim as well, so the extra Trim calls here do not change the stored value.
        if (drST["Isim"] != System.DBNull.Value)
          itemSK.Isim = drST["Isim"].ToString().Trim();

        if (drST["Birim"] != System.DBNull.Value)
          itemSK.Birim = drST["Birim"].ToString().Trim();

        if (drST["KDVYuzde"] != System.DBNull.Value)
          itemSK.KDVYuzde = (double)drST["KDVYuzde"];

        if (drST["KDVDahil"] != System.DBNull.Value)
          itemSK.KDVDahil = (bool)drST["KDVDahil"];

        if (drST["StokAlis"] != System.DBNull.Value)
          itemSK.StokAlis = (bool)drST["StokAlis"];

        if (drST["StokSatis"] != System.DBNull.Value)
          itemSK.StokSatis = (bool)drST["StokSatis"];

        if (drST["StokRapor"] != System.DBNull.Value)
          itemSK.StokRapor = (bool)drST["StokRapor"];

        if (drST["StokSevk"] != System.DBNull.Value)
          itemSK.StokSevk = (bool)drST["StokSevk"];

        if (drST["StokSevkAktif"] != System.DBNull.Value)
          itemSK.StokSevkAktif = (bool)drST["StokSevkAktif"];

        if (drST["StokSevkIade"] != System.DBNull.Value)
          itemSK.StokSevkIade = (bool)drST["StokSevkIade"];

        if (drST["Istatistik"] != System.DBNull.Value)
          itemSK.Istatistik = (bool)drST["Istatistik"];

        if (drST["OzelKod1"] != System.DBNull.Value)
          itemSK.OzelKod1 = drST["OzelKod1"].ToString().Trim();

        if (drST["OzelKod2"] != System.DBNull.Value)
          itemSK.OzelKod2 = drST["OzelKod2"].ToString().Trim();

        if (drST["OzelKod3"] != System.DBNull.Value)
          itemSK.OzelKod3 = drST["OzelKod3"].ToString().Trim();

        if (drST["OzelKod4"] != System.DBNull.Value)
          itemSK.OzelKod4 = drST["OzelKod4"].ToString().Trim();

        if (drST["OzelKod5"] != System.DBNull.Value)
          itemSK.OzelKod5 = drST["OzelKod5"].ToString().Trim();

        if (drST["POSIsim"] != System.DBNull.Value)
          itemSK.POSIsim = drST["POSIsim"].ToString().Trim();

        if (drST["POSDepartman"] != System.DBNull.Value)
          itemSK.POSDepartman = (int)drST["POSDepartman"];

        if (drST["POSPLU"] != System.DBNull.Value)
          itemSK.POSPLU = (long)drST["POSPLU"];

        if (drST["MHKAlis"] != System.DBNull.Value)
          itemSK.MHKAlis = drST["MHKAlis"].ToString().Trim();

        if (drST["MHKSatis"] != System.DBNull.Value)
          itemSK.MHKSatis = drST["MHKSatis"].ToString().Trim();

        if (drST["MHKSatisIade"] != System.DBNull.Value)
          itemSK.MHKSatisIade = drST["MHKSatisIade"].ToString().Trim();

        if (drST["MHKAlisIade"] != System.DBNull.Value)
          itemSK.MHKAlisIade = drST["MHKAlisIade"].ToString().Trim();

        if (drST["MaliyetGurupID"] != System.DBNull.Value)
          itemSK.MaliyetGurupID = (long)drST["MaliyetGurupID"];

        // These run after the fields are set, because LoadGroups needs the group IDs and LoadUnits
        // needs Birim.
        itemSK.LoadGroups(scn, trn);
        itemSK.LoadUnits(scn, trn);
        itemSK.LoadBarcodes(scn, trn);
        itemSK.LoadCriterias(scn, trn);

        Add(itemSK);
      }

      dst.Dispose();
      return new ResultInfo(true, ret, null);
    }
   
    
    /// <summary>
    /// Compares exactly and case-sensitively against each card's trimmed Kod, and returns the index
    /// of the first card that matches or -1. The argument is not trimmed, so " A1" does not find
    /// A1.
    /// </summary>
    internal int IndexOf(string Kod) 
    {
      bool found;

      foreach(StokKarti item in this) 
      {
        found = true;

        if (item.Kod != Kod)
          found = false;

        if (found)
          return base.IndexOf(item);
      }

      return -1;
    }


    /// <summary>
    /// Returns null instead of throwing when no card has the code.
    /// </summary>
    internal virtual StokKarti this[string Kod]
    { get { int i = IndexOf(Kod); if (i < 0) return null; else return base[i]; } }
  }
}
