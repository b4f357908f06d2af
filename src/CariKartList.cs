/*
 * Reads CariKart rows from the database into an in-memory list and lets callers find an entry by
 * its Kod. Load builds a select from optional where and order fragments and fills a DataTable
 * inside the caller's connection and transaction. It then maps each row, column by column, onto a
 * new CariKart. IndexOf(string) and the string indexer scan the loaded entries, so they see only
 * what the last Load put in the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    #region CariKart

    internal class CariKartList : List<CariKart>
    {
        /// <summary>
        /// Empties the list; Load calls it first, so each load replaces the previous contents
        /// instead of appending to them.
        /// </summary>
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// Returns a success ResultInfo whose text is the number of rows read, or a failure
        /// ResultInfo wrapping the SqlException when the select fails. SqlWhere and SqlOrder are
        /// inserted verbatim, and an empty string leaves out that clause: for example,
        /// "CariAktif=1" and "Kod" give "select * from CariKart where CariAktif=1 order by Kod;".
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            Init();
            string strSql = "select * from CariKart";
            if (SqlWhere != "")
            {
                strSql = strSql + " where " + SqlWhere;
            }
            if (SqlOrder != "")
            {
                strSql = strSql + " order by " + SqlOrder;
            }
            strSql = strSql + ";";
            DataTable objTable = new DataTable();
            SqlDataAdapter objAdapter = new SqlDataAdapter(strSql, scn);
            // The command joins the caller's transaction, because SqlClient refuses to run a
            // command on a connection with a pending local transaction unless that transaction is
            // set on the command.
            objAdapter.SelectCommand.Transaction = trn;
            try
            {
                objAdapter.Fill(objTable);
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught here, and the list stays empty because Init has
                // already run.
                objTable.Dispose();
                objAdapter.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", ex);
            }
            objAdapter.Dispose();
            string StrRetVal = objTable.Rows.Count.ToString();
            CariKart Nesne;
            foreach (DataRow objRow in objTable.Rows)
            {
                // ID is unboxed straight to Int64, so the column must hold a non-null bigint;
                // otherwise an InvalidCastException escapes, since only Fill's SqlException is
                // caught. Kod is trimmed, so lookups through IndexOf(string) must use the trimmed
                // code.
                Nesne = new CariKart((Int64)objRow["ID"], objRow["Kod"].ToString().Trim());


                // Each optional column is copied only when it is not DBNull, so a null column
                // leaves the CariKart's own default in place. Enum columns are unboxed directly,
                // which needs the stored integer type to match the enum's underlying type.
                if (objRow["Tip"] != DBNull.Value) { Nesne.Tip = (CariTipi)objRow["Tip"]; }


                if (objRow["KisaUnvan"] != DBNull.Value) { Nesne.KisaUnvan = objRow["KisaUnvan"].ToString().Trim(); }
                if (objRow["ResmiUnvan"] != DBNull.Value) { Nesne.ResmiUnvan = objRow["ResmiUnvan"].ToString().Trim(); }
                if (objRow["Isim"] != DBNull.Value) { Nesne.Isim = objRow["Isim"].ToString().Trim(); }
                if (objRow["Soyad"] != DBNull.Value) { Nesne.Soyad = objRow["Soyad"].ToString().Trim(); }


                if (objRow["VergiDairesi"] != DBNull.Value) { Nesne.VergiDairesi = objRow["VergiDairesi"].ToString().Trim(); }
                if (objRow["VergiNo"] != DBNull.Value) { Nesne.VergiNo = objRow["VergiNo"].ToString().Trim(); }
                if (objRow["TCKimlikNo"] != DBNull.Value) { Nesne.TCKimlikNo = objRow["TCKimlikNo"].ToString().Trim(); }
                if (objRow["Yetkili"] != DBNull.Value) { Nesne.Yetkili = objRow["Yetkili"].ToString().Trim(); }


                if (objRow["Adres"] != DBNull.Value) { Nesne.Adres = objRow["Adres"].ToString().Trim(); }
                if (objRow["Ilce"] != DBNull.Value) { Nesne.Ilce = objRow["Ilce"].ToString().Trim(); }
                if (objRow["Il"] != DBNull.Value) { Nesne.Il = objRow["Il"].ToString().Trim(); }
                if (objRow["PostaKodu"] != DBNull.Value) { Nesne.PostaKodu = objRow["PostaKodu"].ToString().Trim(); }
                if (objRow["UlkeKodu"] != DBNull.Value) { Nesne.UlkeKodu = objRow["UlkeKodu"].ToString().Trim(); }


                if (objRow["Telefon"] != DBNull.Value) { Nesne.Telefon = objRow["Telefon"].ToString().Trim(); }
                if (objRow["Faks"] != DBNull.Value) { Nesne.Faks = objRow["Faks"].ToString().Trim(); }
                if (objRow["GSM"] != DBNull.Value) { Nesne.GSM = objRow["GSM"].ToString().Trim(); }
                if (objRow["EPosta"] != DBNull.Value) { Nesne.EPosta = objRow["EPosta"].ToString().Trim(); }


                if (objRow["Bolge"] != DBNull.Value) { Nesne.Bolge = objRow["Bolge"].ToString().Trim(); }
                // These are unboxed to double, so the columns must be SQL float; a decimal column
                // would fail the cast.
                if (objRow["KrediLimiti"] != DBNull.Value) { Nesne.KrediLimiti = (double)objRow["KrediLimiti"]; }
                if (objRow["RiskLimiti"] != DBNull.Value) { Nesne.RiskLimiti = (double)objRow["RiskLimiti"]; }
                if (objRow["VadeGun"] != DBNull.Value) { Nesne.VadeGun = (int)objRow["VadeGun"]; }


                if (objRow["OdemeGun"] != DBNull.Value) { Nesne.OdemeGun = (CariKart.CariOdemeGun)objRow["OdemeGun"]; }


                if (objRow["OzelKod1"] != DBNull.Value) { Nesne.OzelKod1 = objRow["OzelKod1"].ToString().Trim(); }
                if (objRow["OzelKod2"] != DBNull.Value) { Nesne.OzelKod2 = objRow["OzelKod2"].ToString().Trim(); }
                if (objRow["OzelKod3"] != DBNull.Value) { Nesne.OzelKod3 = objRow["OzelKod3"].ToString().Trim(); }
                if (objRow["OzelKod4"] != DBNull.Value) { Nesne.OzelKod4 = objRow["OzelKod4"].ToString().Trim(); }
                if (objRow["OzelKod5"] != DBNull.Value) { Nesne.OzelKod5 = objRow["OzelKod5"].ToString().Trim(); }


                if (objRow["KDVSekli"] != DBNull.Value) { Nesne.KDVSekli = (CariKart.CariKDVSekli)objRow["KDVSekli"]; }


                if (objRow["MHKAlici"] != DBNull.Value) { Nesne.MHKAlici = objRow["MHKAlici"].ToString().Trim(); }
                if (objRow["MHKSatici"] != DBNull.Value) { Nesne.MHKSatici = objRow["MHKSatici"].ToString().Trim(); }


                if (objRow["CariAktif"] != DBNull.Value) { Nesne.CariAktif = (bool)objRow["CariAktif"]; }
                if (objRow["CariRapor"] != DBNull.Value) { Nesne.CariRapor = (bool)objRow["CariRapor"]; }


                if (objRow["EFatura"] != DBNull.Value) { Nesne.EFatura = (int)objRow["EFatura"]; }
                if (objRow["EFaturaAlias"] != DBNull.Value) { Nesne.EFaturaAlias = objRow["EFaturaAlias"].ToString().Trim(); }
                if (objRow["EIrsaliye"] != DBNull.Value) { Nesne.EIrsaliye = (int)objRow["EIrsaliye"]; }
                if (objRow["EIrsaliyeAlias"] != DBNull.Value) { Nesne.EIrsaliyeAlias = objRow["EIrsaliyeAlias"].ToString().Trim(); }


                if (objRow["CevreselParametre"] != DBNull.Value) { Nesne.CevreselParametre = objRow["CevreselParametre"].ToString().Trim(); }


                if (objRow["Siparis"] != DBNull.Value) { Nesne.Siparis = (bool)objRow["Siparis"]; }
                if (objRow["HizmetNo"] != DBNull.Value) { Nesne.HizmetNo = objRow["HizmetNo"].ToString().Trim(); }

                // Rows are added in query order, so SqlOrder decides both the list order and which
                // entry IndexOf finds first when a Kod appears twice.
                Add(Nesne);
            }
            objTable.Dispose();
            return new ResultInfo(true, StrRetVal, null);
        }

        /// <summary>
        /// Scans the list comparing Kod with ordinal, case-sensitive string equality, and returns
        /// -1 when nothing matches. A hit is turned into a position with List's IndexOf(CariKart),
        /// which scans again from the start.
        /// </summary>
        internal int IndexOf(string Kod)
        {
            bool Bnk;
            foreach (CariKart Nesne in this)
            {
                Bnk = true;

                if (Nesne.Kod != Kod) { Bnk = false; }

                if (Bnk) { return IndexOf(Nesne); }
            }
            return -1;
        }

        /// <summary>
        /// Looks a card up by Kod and returns null instead of throwing when nothing matches, so
        /// callers must check for null.
        /// </summary>
        internal virtual CariKart this[string Kod]
        {
            get
            {
                int intIndex = IndexOf(Kod);
                if (intIndex < 0)
                { return null; }
                else
                { return base[intIndex]; }
            }
        }
    }
    #endregion
}
