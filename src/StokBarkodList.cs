/*
 * Loads rows of the StokBarkod table into a list of StokBarkod objects and finds them again by
 * stock ID, unit and barcode. Load clears the list, builds a select from optional where and order
 * clauses, runs it inside the caller's transaction and copies each row. The indexer finds items
 * through IndexOf.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace fenbeRel
{
	internal class StokBarkodList : List<StokBarkod>
	{
		#region Methods

		internal void Init()
		{
			Clear();
		}

		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
		{
			// Clearing first means a failed query leaves the list empty rather than holding the
			// previous load.
			Init();

			string SqlText = "select * from StokBarkod";
			// An empty string skips the clause; for example, SqlWhere "StokID = 5" with SqlOrder
			// "" gives select * from StokBarkod where StokID = 5;.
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
			// When the connection has a pending local transaction, the select command must be
			// enlisted in it to run.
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

			// On success, the row count is passed back as text in the result's message slot.
			string count = dataTable.Rows.Count.ToString();
			foreach (DataRow dr in dataTable.Rows)
			{
				// StokID, StokBirim and Barkod are read without a NULL check. Optional columns
				// that are NULL keep the object's default values.
				StokBarkod item = new StokBarkod((long)dr["StokID"], dr["StokBirim"].ToString().Trim(), dr["Barkod"].ToString().Trim());
				if (dr["BarkodTip"] != System.DBNull.Value)
				{
					item.BarkodTip = (StokBarkod.BarkodTipi)dr["BarkodTip"];
				}
				if (dr["BarkodFormat"] != System.DBNull.Value)
				{
					item.BarkodFormat = dr["BarkodFormat"].ToString().Trim();
				}
				if (dr["MiktarCarpan"] != System.DBNull.Value)
				{
					item.MiktarCarpan = (double)dr["MiktarCarpan"];
				}
				if (dr["FiyatCarpan"] != System.DBNull.Value)
				{
					item.FiyatCarpan = (double)dr["FiyatCarpan"];
				}
				Add(item);
			}
			dataTable.Dispose();

			return new ResultInfo(true, count, null);
		}

		/// <summary>
		/// Keys are compared exactly, so an untrimmed unit or barcode never matches the trimmed
		/// values that Load stores. The first match wins.
		/// </summary>
		internal int IndexOf(long StokID, string StokBirim, string Barkod)
		{
			foreach (StokBarkod item in this)
			{
				bool achieve = true;
				if (item.StokID != StokID)
				{
					achieve = false;
				}
				if (item.StokBirim != StokBirim)
				{
					achieve = false;
				}
				if (item.Barkod != Barkod)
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

		internal virtual StokBarkod this[long StokID, string StokBirim, string Barkod]
		{
			get
			{
				// A missing key gives null instead of an exception.
				int index = IndexOf(StokID, StokBirim, Barkod);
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
