/*
 * Loads MerkezParametre items from one table and finds them by module and code. Load clears the
 * list, builds a select from optional where and order fragments, fills a DataTable inside the
 * caller's transaction, and maps each row to an item. The string indexer looks items up through
 * IndexOf and returns null when none matches.
 */
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
	internal class MerkezParametreList : System.Collections.Generic.List<MerkezParametre>
	{
		internal void Init()
		{
			Clear();
		}

		/// <summary>
		/// On success the ResultInfo carries the row count as text; a SqlException leaves the list
		/// empty and is returned rather than thrown.
		/// </summary>
		internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
		{
			SqlDataAdapter oda;
			DataTable dtb;
			string sqlcom;
			string sayi;
			MerkezParametre Item;

			Init();

			sqlcom = "select * from TMP00000";
			if (SqlWhere != "")
			{
				sqlcom = sqlcom + " where " + SqlWhere;
			}
			if (SqlOrder != "")
			{
				sqlcom = sqlcom + " order by " + SqlOrder;
			}
			sqlcom = sqlcom + ";";

			dtb = new DataTable();
			oda = new SqlDataAdapter(sqlcom, scn);
			// The command joins the caller's transaction, as SqlClient requires when the
			// connection has one open.
			oda.SelectCommand.Transaction = trn;
			try
			{
				oda.Fill(dtb);
			}
			catch (SqlException ex)
			{
				dtb.Dispose();
				oda.Dispose();
				return new ResultInfo(false, "DB.SqlSelect", ex);
			}
			oda.Dispose();
			oda = null;
			sayi = dtb.Rows.Count.ToString();

			foreach (DataRow Rw in dtb.Rows)
			{
				Item = new MerkezParametre((string)Rw["TMP01607"], (string)Rw["TMP00597"]);
				// Optional columns are copied only when not DBNull; otherwise the constructor's
				// values stay.
				if (Rw["TMP02204"] != System.DBNull.Value)
				{
					Item.Baslik = (string)Rw["TMP02204"];
				}
				if (Rw["TMP03724"] != System.DBNull.Value)
				{
					Item.VeriTipi = (string)Rw["TMP03724"];
				}
				if (Rw["TMP05585"] != System.DBNull.Value)
				{
					Item.MetinDeger = (string)Rw["TMP05585"];
				}
				if (Rw["TMP07935"] != System.DBNull.Value)
				{
					Item.SayisalDeger = (double)Rw["TMP07935"];
				}
				if (Rw["TMP10493"] != System.DBNull.Value)
				{
					Item.TarihSaatDeger = (System.DateTime)Rw["TMP10493"];
				}
				Add(Item);
			}

			dtb.Dispose();
			dtb = null;

			return new ResultInfo(true, sayi, null);
		}

		/// <summary>
		/// Linear search for the first item matching both Modul and Kod; -1 when none does.
		/// </summary>
		internal int IndexOf(string Modul, string Kod)
		{
			bool Esit;

			foreach (MerkezParametre Item in this)
			{
				Esit = true;
				if (Item.Modul != Modul)
				{
					Esit = false;
				}
				if (Item.Kod != Kod)
				{
					Esit = false;
				}
				if (Esit)
				{
					return base.IndexOf(Item);
				}
			}

			return -1;
		}

		internal virtual MerkezParametre this[string Modul, string Kod]
		{
			get
			{
				int idx;

				idx = IndexOf(Modul, Kod);
				if (idx < 0)
				{
					return null;
				}
				else
				{
					return base[idx];
				}
			}
		}
	}
}
