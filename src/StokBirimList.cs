/*
 * Loads rows of the StokBirim table into a list of StokBirim objects and finds them again by stock
 * ID and unit name. Load clears the list, appends optional where and order clauses, fills a table
 * inside the caller's transaction and copies each row, then reports the row count. The indexer
 * goes through IndexOf.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace fenbeRel
{
	internal class StokBirimList : List<StokBirim>
	{
		#region Methods

		internal void Init()
		{
			Clear();
		}

		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
		{
			// Emptying the list first means that a failed select returns with no stale items.
			Init();

			string SqlText = "select * from StokBirim";
			if (SqlWhere != "")
			{
				SqlText += " where " + SqlWhere;
			}
			if (SqlOrder != "")
			{
				SqlText += " order by " + SqlOrder;
			}
			SqlText += ";";

			DataTable dataTable = new DataTable();
			SqlDataAdapter da = new SqlDataAdapter(SqlText, scn);
			// The adapter's command joins the caller's transaction so that it can run on a
			// connection that has one open.
			da.SelectCommand.Transaction = trn;
			try
			{
				da.Fill(dataTable);
			}
			catch (SqlException exc)
			{
				dataTable.Dispose();
				da.Dispose();

				return new ResultInfo(false, "DB.SqlSelect", exc);
			}
			da.Dispose();

			string count = dataTable.Rows.Count.ToString();
			foreach (DataRow dr in dataTable.Rows)
			{
				// Only StokID and Birim are read without a NULL check. A NULL Carpan, Bolen,
				// Degisken or Siparis keeps the constructor's value.
				StokBirim item = new StokBirim((long)dr["StokID"], dr["Birim"].ToString().Trim());
				if (dr["Carpan"] != System.DBNull.Value)
				{
					item.Carpan = (double)dr["Carpan"];
				}
				if (dr["Bolen"] != System.DBNull.Value)
				{
					item.Bolen = (double)dr["Bolen"];
				}
				if (dr["Degisken"] != System.DBNull.Value)
				{
					item.Degisken = (bool)dr["Degisken"];
				}
				if (dr["Siparis"] != System.DBNull.Value)
				{
					item.Siparis = (bool)dr["Siparis"];
				}
				Add(item);
			}
			dataTable.Dispose();

			return new ResultInfo(true, count, null);
		}

		/// <summary>
		/// Both keys must match exactly, and Birim is case-sensitive and untrimmed, e.g. "KG "
		/// never matches a loaded "KG".
		/// </summary>
		internal int IndexOf(long StokID, string Birim)
		{
			foreach (StokBirim item in this)
			{
				bool achieve = true;
				if (item.StokID != StokID)
				{
					achieve = false;
				}
				if (item.Birim != Birim)
				{
					achieve = false;
				}
				if (achieve)
				{
					return IndexOf(item);
				}
			}

			return -1;
		}

		#endregion

		#region Indexers

		internal virtual StokBirim this[long StokID, string Birim]
		{
			get
			{
				// Returns null rather than throwing when no unit matches.
				int index = IndexOf(StokID, Birim);
				if (index < 0)
				{
					return null;
				}
				return this[index];
			}
		}

		#endregion
	}
}
