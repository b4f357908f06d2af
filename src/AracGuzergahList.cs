/*
 * Loads rows of the AracGuzergah table into this list and looks items up by Kod. Load clears the
 * list, builds a select from the optional where and order clauses, fills a DataTable inside the
 * given transaction and turns each row into one item; the indexer finds an item through IndexOf.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace fenbeRel
{
	#region List
	internal class AracGuzergahList : System.Collections.Generic.List<AracGuzergah>
	{
		internal void Init()
		{
			Clear();
		}
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
		{
			Init();

			string sqlText = "select * from AracGuzergah";
			// An empty string skips its clause; any other text is appended as is.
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
				// The list is already cleared, so a failed select leaves it empty.
				return new ResultInfo(false, "DB.SqlSelect", ex);
			}
			da.Dispose();

			// On success the message is the row count.
			string resultMsg = tbl.Rows.Count.ToString();

			AracGuzergah aracGuzergah;
			foreach (DataRow row in tbl.Rows)
			{
				// ID and Kod are cast with no DBNull check, so those columns must hold values;
				// Isim and DinamikSevkiyat are optional.
				aracGuzergah = new AracGuzergah((long)row["ID"],(string)row["Kod"]);
				if (row["Isim"] != DBNull.Value) aracGuzergah.Isim = (string)row["Isim"];
				if (row["DinamikSevkiyat"] != DBNull.Value) aracGuzergah.DinamikSevkiyat = (bool)row["DinamikSevkiyat"];
				Add(aracGuzergah);
			}

			tbl.Dispose();
			return new ResultInfo(true, resultMsg, null);
		}
		internal int IndexOf(string Kod)
		{
			Boolean match;
			foreach (AracGuzergah item in this)
			{
				match = true;
				// String != is an ordinal, case-sensitive comparison, so "A1" does not match "a1".
				if (item.Kod != Kod) match = false;
				if (match) return base.IndexOf(item);
			}
			return -1;
		}

		internal virtual AracGuzergah this[string Kod]
		{
			get
			{
				int i = IndexOf(Kod);
				// A missing Kod gives null rather than an exception.
				if (i < 0) return null;
				return base[i];
			}
		}
	}
	#endregion
}
