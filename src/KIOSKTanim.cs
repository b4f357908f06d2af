/*
 * Holds one KIOSKTanim row in memory and moves it to and from SQL Server on a connection and
 * transaction the caller supplies. Load fills the fields from the first row that matches a where
 * clause. Save inserts or updates the row matched by Kod, then writes a NesneKayit entry for the
 * ID in the same transaction. Delete removes the row by Kod and writes a Silindi entry the same
 * way. InUse looks for rows in four other tables that carry this ID. SQL errors come back as a
 * failed ResultInfo that names the step.
 */
namespace fenbeRel
{
    using System;
    using System.Data.SqlClient;
    using System.Data;

    internal class KIOSKTanim
    {
        // Member Variables 
        private long m_lngID;
        /// <summary>
        /// This is the row key for Save and Delete. Kod has no setter, so only a constructor or
        /// Load can change it.
        /// </summary>
        private string m_strKod;
        private string m_strIsim;
        private string m_strData;

        /// <summary>
        /// The values are explicit and grouped by thousands: 1000s for Depo and Stok, 2000s for
        /// Uretim, 3000s for Dagitim, 4000s for Satis and CariSatis, 5000s for Gider and Gelir,
        /// 6000s for Siparis and 9000s for Sistem.
        /// </summary>
        internal enum KIOSKIslemTipi
        {
            DepoSayim = 1010, DepoKontrol = 1020,
            StokGiris = 1110, StokGirisDepoFisi = 1120, StokGirisIrsaliye = 1130,
            StokCikis = 1210, StokCikisDepoFisi = 1220, StokCikisIrsaliye = 1230,
            StokFire = 1310, StokPersonel = 1320, StokIkram = 1330, StokPaket = 1410,
            UretimAraUrun = 2010, UretimUrun = 2020,
            DagitimAracSevk = 3010, DagitimAracSevkIade = 3020, DagitimAracSevkBayat = 3030, DagitimAracSevkIadeBayat = 3040,
            Satis = 4010, SatisIade = 4020, SatisBayat = 4030, SatisIadeBayat = 4040, SatisFatura = 4050,
            CariSatis = 4110, CariSatisIade = 4120, CariSatisBayat = 4130, CariSatisIadeBayat = 4140, CariSatisFatura = 4150,
            GiderMakbuz = 5110, GiderMasraf = 5120, GiderPersonelAvans = 5130,
            GelirMakbuz = 5210, GelirTahsilat = 5220,
            SiparisSatis = 6110, SiparisArac = 6120, SiparisBayi = 6130, SiparisTezgah = 6140,
            SistemParametre = 9110, SistemEntegrayon = 9210
        }

        //Properties 
        internal long ID
        {
            get { return m_lngID; }
        }

        internal string Kod
        {
            get { return m_strKod; }
        }

        internal string Isim
        {
            get { return m_strIsim; }
            set { m_strIsim = value; }
        }

        internal string Data
        {
            get { return m_strData; }
            set { m_strData = value; }
        }


        // Member Methods 
        private void Init()
        {
            m_lngID = 0;
            m_strKod = "";
            m_strIsim = "";
            m_strData = "";
        }

        internal KIOSKTanim()
        {
            Init();
        }

        internal KIOSKTanim(long ID, string Kod)
        {
            Init();
            m_lngID = ID;
            m_strKod = Kod;
        }

        internal KIOSKTanim(SqlConnection scn, SqlTransaction trn, string Kod)
        {
            Init();
            m_strKod = Kod;

            // Single quotes are doubled so the Kod fits in the literal; for example, O'B becomes
            // 'O''B'. The ResultInfo from Load is dropped, so a missing row shows only as ID
            // staying 0.
            Load(scn, trn, "Kod='" + m_strKod.ToString().Replace("'", "''") + "'");
        }

        /// <summary>
        /// SqlWhere is appended as raw SQL. An empty string selects the whole table. Only the first
        /// returned row is read.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strData = "";
            string strSql = "select * from KIOSKTanim";
            if (SqlWhere != "")
            {
                strSql = strSql + " where " + SqlWhere;
            }
            strSql = strSql + ";";

            SqlCommand cmd = new SqlCommand(strSql, scn, trn);
            SqlDataReader dr;
            try
            {
                dr = cmd.ExecuteReader();
            }
            catch (SqlException exSQL)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", exSQL);
            }

            // A column that holds NULL is skipped, so its field keeps the value from Init or the
            // constructor.
            if (dr.Read())
            {
                strData = "Data.Found";
                // Unboxing with (long) succeeds only when the column comes back as bigint. Any
                // other numeric type throws InvalidCastException.
                if (dr["ID"] != DBNull.Value) { m_lngID = (long)dr["ID"]; }
                if (dr["Kod"] != DBNull.Value) { m_strKod = dr["Kod"].ToString(); }
                if (dr["Isim"] != DBNull.Value) { m_strIsim = dr["Isim"].ToString(); }
                if (dr["Data"] != DBNull.Value) { m_strData = dr["Data"].ToString(); }
            }
            else
            {
                // No row is still a success; callers tell the two cases apart by the Data.Found or
                // Data.NotFound text.
                strData = "Data.NotFound";
            }
            dr.Close();
            dr.Dispose();

            return new ResultInfo(true, strData, null);
        }

        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            NesneKayit.KayitIslemTipi KayitIslem = NesneKayit.KayitIslemTipi.Yeni;
            string strProcess = "";

            bool blnUpdate = false;

            SqlDataAdapter adp = new SqlDataAdapter("select * from KIOSKTanim where Kod=@Kod", scn);
            adp.SelectCommand.Parameters.AddWithValue("@Kod", m_strKod);
            SqlCommandBuilder cmb = new SqlCommandBuilder(adp);
            // A command that runs while a transaction is pending on the connection must have that
            // transaction assigned. For that reason both the select and the generated command get
            // trn.
            adp.SelectCommand.Transaction = trn;
            DataTable dt = new DataTable();

            try
            {
                adp.Fill(dt);
            }
            catch (SqlException exSQL)
            {
                dt.Dispose();
                cmb.Dispose();
                adp.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", exSQL);
            }

            DataRow dr;
            // No matching row means insert; otherwise only the first returned row is updated.
            if (dt.Rows.Count <= 0)
            {
                strProcess = "DB.SqlInsert";
                adp.InsertCommand = cmb.GetInsertCommand();
                adp.InsertCommand.Transaction = trn;
                dr = dt.NewRow();
            }
            else
            {
                KayitIslem = NesneKayit.KayitIslemTipi.Degisti;
                strProcess = "DB.SqlUpdate";
                blnUpdate = true;
                adp.UpdateCommand = cmb.GetUpdateCommand();
                adp.UpdateCommand.Transaction = trn;
                dr = dt.Rows[0];
            }

            dr["Kod"] = m_strKod;
            dr["Isim"] = m_strIsim;
            dr["Data"] = m_strData;
            // A row from NewRow stays detached until it is added. The existing row is already in
            // the table and becomes Modified when its fields are set.
            if (!blnUpdate)
            {
                dt.Rows.Add(dr);
            }

            try
            {
                adp.Update(dt);
                dt.AcceptChanges();
            }
            catch (SqlException exSQL)
            {
                dt.Dispose();
                cmb.Dispose();
                adp.Dispose();
                return new ResultInfo(false, strProcess, exSQL);
            }

            dt.Dispose();
            cmb.Dispose();
            adp.Dispose();

            object objID = null;
            if (!blnUpdate)
            {
                // Only inserts need the new key, so select @@IDENTITY runs on the same connection
                // and transaction. On update the ID is not read back, so it must already come from
                // the constructor or Load.
                SqlCommand cmd = new SqlCommand("select @@IDENTITY", scn, trn);
                try
                {
                    objID = cmd.ExecuteScalar();
                }
                catch (SqlException exSQL)
                {
                    cmd.Dispose();
                    return new ResultInfo(false, "0 ID", exSQL);
                }
            }

            if (objID != null && objID != DBNull.Value)
            {
                m_lngID = Convert.ToInt64(objID);
            }

            // A zero ID ends Save with failure before any NesneKayit entry is written. The row
            // itself has already been sent within trn.
            if (m_lngID == 0)
            {
                return new ResultInfo(false, "0 ID", null);
            }

            // NesneKayit.Save upserts on KIOSK, KIOSK and this ID. Only one entry per ID is kept,
            // and each later save or delete overwrites its KayitIslem and KayitZamani.
            NesneKayit oKayit = new NesneKayit("KIOSK", "KIOSK", m_lngID);
            oKayit.KayitIslem = KayitIslem;
            oKayit.KayitZamani = DateTime.Now;
            return oKayit.Save(scn, trn);
        }

        /// <summary>
        /// Returns 1 as soon as StokHareket, CariHareket, HavuzIslem or StokIslem, checked in that
        /// order, has a row with this KIOSKID. Returns 0 if none does, and -1 if any query throws
        /// any exception. Example: no StokHareket rows but one CariHareket row gives 1, and the
        /// last two tables are not queried.
        /// </summary>
        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            long lngInUse = 0;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.Connection = scn;
            cmd.Transaction = trn;

            try
            {
                cmd.CommandText = "if exists (select top 1 * from StokHareket where KIOSKID=" + m_lngID.ToString() + ") select 1 else select 0;";
                lngInUse += Convert.ToInt64(cmd.ExecuteScalar());
                if (lngInUse > 0)
                {
                    cmd.Dispose();
                    return lngInUse;
                }

                cmd.CommandText = "if exists (select top 1 * from CariHareket where KIOSKID=" + m_lngID.ToString() + ") select 1 else select 0;";
                lngInUse += Convert.ToInt64(cmd.ExecuteScalar());
                if (lngInUse > 0)
                {
                    cmd.Dispose();
                    return lngInUse;
                }

                cmd.CommandText = "if exists (select top 1 * from HavuzIslem where KIOSKID=" + m_lngID.ToString() + ") select 1 else select 0;";
                lngInUse += Convert.ToInt64(cmd.ExecuteScalar());
                if (lngInUse > 0)
                {
                    cmd.Dispose();
                    return lngInUse;
                }

                cmd.CommandText = "if exists (select top 1 * from StokIslem where KIOSKID=" + m_lngID.ToString() + ") select 1 else select 0;";
                lngInUse += Convert.ToInt64(cmd.ExecuteScalar());
            }
            catch
            {
                cmd.Dispose();
                return -1;
            }

            cmd.Dispose();
            return lngInUse;
        }

        /// <summary>
        /// Deletes by Kod without checking how many rows went, so a Kod with no row still gets a
        /// Silindi entry. Save's result for that entry becomes the result of Delete.
        /// </summary>
        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            SqlCommand cmd = new SqlCommand("delete from KIOSKTanim where Kod=@Kod", scn, trn);
            cmd.Parameters.AddWithValue("@Kod", m_strKod);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (SqlException exSQL)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", exSQL);
            }

            cmd.Dispose();

            NesneKayit oKayit = new NesneKayit("KIOSK", "KIOSK", m_lngID);
            oKayit.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
            oKayit.KayitZamani = DateTime.Now;
            return oKayit.Save(scn, trn);
        }
    }
}
