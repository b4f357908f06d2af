/*
 * Loads rows of the AracGuzergahDetay table into this list and looks items up by the pair
 * GuzergahID and SiraNo. Load clears the list, builds a select from the optional where and order
 * clauses, fills a DataTable inside the given transaction and turns each row into one item; the
 * indexer finds an item through IndexOf.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace fenbeRel
{
	#region List
	internal class AracGuzergahDetayList : System.Collections.Generic.List<AracGuzergahDetay>
	{
		internal void Init()
		{
			Clear();
		}
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
		{
			Init();

			string sqlText = "select * from AracGuzergahDetay";
			// An empty string skips its clause; any other text is appended as is, so it must
			// already be valid SQL.
			if (SqlWhere != "") sqlText = sqlText + " where " + SqlWhere;
			if (SqlOrder != "") sqlText = sqlText + " order by " + SqlOrder;
			sqlText = sqlText + ";";

			DataTable tbl = new DataTable();
			SqlDataAdapter da = new SqlDataAdapter(sqlText, scn);
			da.SelectCommand.Transaction = trn;
			try
			{
				da.Fill(tbl);
			}
			catch (SqlException ex)
			{
				tbl.Dispose();
				da.Dispose();
				// Init has already run, so on failure the list is left empty and the exception
				// goes back inside the result.
				return new ResultInfo(false, "DB.SqlSelect", ex);
			}
			da.Dispose();

			// On success the message is the number of rows read, for example "3" for three rows.
			string resultMsg = tbl.Rows.Count.ToString();

			AracGuzergahDetay aracGuzergahDetay;
			foreach (DataRow row in tbl.Rows)
			{
				// The two key columns are cast with no DBNull check, so they must hold values; the
				// other columns are set only when they are not null.
				aracGuzergahDetay = new AracGuzergahDetay((long)row["GuzergahID"],(int)row["SiraNo"]);
				if (row["Bolge"] != DBNull.Value) aracGuzergahDetay.Bolge = (string)row["Bolge"];
				if (row["CariID"] != DBNull.Value) aracGuzergahDetay.CariID = (long)row["CariID"];
				if (row["Mesafe"] != DBNull.Value) aracGuzergahDetay.Mesafe = (double)row["Mesafe"];
				Add(aracGuzergahDetay);
			}

			tbl.Dispose();
			return new ResultInfo(true, resultMsg, null);
		}
		internal int IndexOf(long GuzergahID, int SiraNo)
		{
			Boolean match;
			foreach (AracGuzergahDetay item in this)
			{
				match = true;
				if (item.GuzergahID != GuzergahID) match = false;
				if (item.SiraNo != SiraNo) match = false;
				// Only an item whose GuzergahID and SiraNo both match counts; the first such item
				// is returned.
				if (match) return base.IndexOf(item);
			}
			return -1;
		}

		internal virtual AracGuzergahDetay this[long GuzergahID, int SiraNo]
		{
			get
			{
				int i = IndexOf(GuzergahID, SiraNo);
				// A missing key gives null rather than an exception.
				if (i < 0) return null;
				return base[i];
			}
		}
	}
	#endregion
}
