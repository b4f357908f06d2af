/*
 * Holds one StokSonFiyat row, identified by eight values: IslemTipi, ListeNo, VadeGun, CariID,
 * StokID, BayatStok, StokBirim and ParaBirimi. It loads, saves or deletes that row on a connection
 * and transaction that the caller supplies. The key is fixed by a constructor or by Load, while
 * Tarih, Fiyat, AltLimit, UstLimit and the two Iskonto values can be edited. Each query takes
 * either a BayatStok=1 or a BayatStok=0 branch, chosen by the flag, and the two branches differ
 * only in that literal. After a successful Save or Delete, two NesneKayit entries with one shared
 * timestamp are written inside the same transaction: one under Cari for CariID, then one under
 * Stok for StokID.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace fenbeRel
{
    internal class StokSonFiyat
    {
        #region Variable Declaration

        /// <summary>
        /// The eight fields from here through m_strParaBirimi make up the row key, and none of them
        /// has a setter.
        /// </summary>
        private StokHareket.StokIslemTipi m_objIslemTipi;
        private int m_intListeNo;
        private int m_intVadeGun;
        private long m_lngCariID;
        private long m_lngStokID;
        private bool m_blnBayatStok;
        private string m_strStokBirim;
        private string m_strParaBirimi;
        /// <summary>
        /// Init sets this to the construction time, and Save writes it back, so a loaded row keeps
        /// its stored Tarih unless the setter replaces it.
        /// </summary>
        private DateTime m_dtmTarih;
        private double m_dblFiyat;
        private double m_dblAltLimit;
        private double m_dblUstLimit;
        private double m_dblIskontoYuzde;
        private double m_dblIskontoTutar;

        #endregion

        #region Properties

        internal StokHareket.StokIslemTipi IslemTipi
        {
            get { return m_objIslemTipi; }
        }
        internal int ListeNo
        {
            get { return m_intListeNo; }
        }
        internal int VadeGun
        {
            get { return m_intVadeGun; }
        }
        internal long CariID
        {
            get { return m_lngCariID; }
        }
        internal long StokID
        {
            get { return m_lngStokID; }
        }
        internal bool BayatStok
        {
            get { return m_blnBayatStok; }
        }
        internal string StokBirim
        {
            get { return m_strStokBirim; }
        }
        internal string ParaBirimi
        {
            get { return m_strParaBirimi; }
        }
        internal DateTime Tarih
        {
            get { return m_dtmTarih; }
            set { m_dtmTarih = value; }
        }
        internal double Fiyat
        {
            get { return m_dblFiyat; }
            set { m_dblFiyat = value; }
        }
        internal double AltLimit
        {
            get { return m_dblAltLimit; }
            set { m_dblAltLimit = value; }
        }
        internal double UstLimit
        {
            get { return m_dblUstLimit; }
            set { m_dblUstLimit = value; }
        }
        internal double IskontoYuzde
        {
            get { return m_dblIskontoYuzde; }
            set { m_dblIskontoYuzde = value; }
        }
        internal double IskontoTutar
        {
            get { return m_dblIskontoTutar; }
            set { m_dblIskontoTutar = value; }
        }
        #endregion

        #region Methods

        private void Init()
        {
            // Sevkiyat is the default, so the parameterless constructor keys the object by that
            // IslemTipi, with every other key part zero or empty.
            m_objIslemTipi = StokHareket.StokIslemTipi.Sevkiyat;
            m_intListeNo = 0;
            m_intVadeGun = 0;
            m_lngCariID = 0;
            m_lngStokID = 0;
            m_blnBayatStok = false;
            m_strStokBirim = "";
            m_strParaBirimi = "";
            m_dtmTarih = DateTime.Now;
            m_dblFiyat = 0;
            m_dblAltLimit = 0;
            m_dblUstLimit = 0;
            m_dblIskontoYuzde = 0;
            m_dblIskontoTutar = 0;
        }

        internal StokSonFiyat()
        {
            Init();
        }

        /// <summary>
        /// StokBirim and ParaBirimi must not be null, because Save, Delete and the loading
        /// constructor call ToString on them, which throws on a null reference.
        /// </summary>
        internal StokSonFiyat(StokHareket.StokIslemTipi IslemTipi, int ListeNo, int VadeGun, long CariID, long StokID, bool BayatStok, string StokBirim, string ParaBirimi){

            Init();
            m_objIslemTipi = IslemTipi;
            m_intListeNo = ListeNo;
            m_intVadeGun = VadeGun;
            m_lngCariID = CariID;
            m_lngStokID = StokID;
            m_blnBayatStok = BayatStok;
            m_strStokBirim = StokBirim;
            m_strParaBirimi = ParaBirimi;
        }

        internal StokSonFiyat(SqlConnection scn, SqlTransaction trn, StokHareket.StokIslemTipi IslemTipi, int ListeNo, int VadeGun, long CariID, long StokID, bool BayatStok, string StokBirim, string ParaBirimi)
        {
            Init();

            m_objIslemTipi = IslemTipi;
            m_intListeNo = ListeNo;
            m_intVadeGun = VadeGun;
            m_lngCariID = CariID;
            m_lngStokID = StokID;
            m_blnBayatStok = BayatStok;
            m_strStokBirim = StokBirim;
            m_strParaBirimi = ParaBirimi;

            // IslemTipi is compared by its integer value, and apostrophes in the two text values
            // are doubled, so a unit a'b is matched as 'a''b'. The result of Load is discarded.
            // When nothing matches, Tarih keeps the construction time and the amounts stay zero.
            if (m_blnBayatStok)
            {
                Load(scn, trn, "IslemTipi=" + ((int)m_objIslemTipi).ToString() + " and ListeNo=" + this.m_intListeNo.ToString() +
                " and VadeGun=" + m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and BayatStok=1 and StokBirim='" + m_strStokBirim.ToString().Replace("'", "''") + "'" +
                " and ParaBirimi='" + m_strParaBirimi.ToString().Replace("'", "''") + "'");
            }
            else
            {
                Load(scn, trn, "IslemTipi=" + ((int)m_objIslemTipi).ToString() + " and ListeNo=" + this.m_intListeNo.ToString() +
                " and VadeGun=" + m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and BayatStok=0 and StokBirim='" + m_strStokBirim.ToString().Replace("'", "''") + "'" +
                " and ParaBirimi='" + m_strParaBirimi.ToString().Replace("'", "''") + "'");
            }
        }

        /// <summary>
        /// Selects with SqlWhere as the filter, or over the whole table when it is empty, and
        /// copies only the first row. Both outcomes return success, marked Data.Found or
        /// Data.NotFound. A SqlException during execution returns failure tagged DB.SqlSelect.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strInfoArea = "";
            string strSelect = "select * from StokSonFiyat";

            if (SqlWhere != "")
            {
                strSelect = strSelect + " where " + SqlWhere;
            }

            strSelect = strSelect + ";";

            SqlCommand cmd = new SqlCommand(strSelect, scn, trn);

            SqlDataReader dr;

            try
            {
                dr = cmd.ExecuteReader();
            }
            catch (SqlException e)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }

            if (dr.Read())
            {
                strInfoArea = "Data.Found";

                // The enum cast unboxes, so the stored value must be boxed as the enum's
                // underlying type. Likewise BayatStok needs a bit column for the bool cast and the
                // amounts need float columns for double, or an InvalidCastException escapes.
                if (dr["IslemTipi"] != DBNull.Value) { this.m_objIslemTipi = (StokHareket.StokIslemTipi)dr["IslemTipi"]; }
                if (dr["ListeNo"] != DBNull.Value) { this.m_intListeNo = (int)dr["ListeNo"]; }
                if (dr["VadeGun"] != DBNull.Value) { this.m_intVadeGun = (int)dr["VadeGun"]; }
                if (dr["CariID"] != DBNull.Value) { this.m_lngCariID = (long)dr["CariID"]; }
                if (dr["StokID"] != DBNull.Value) { this.m_lngStokID = (long)dr["StokID"]; }
                if (dr["BayatStok"] != DBNull.Value) { this.m_blnBayatStok = (bool)dr["BayatStok"]; }
                if (dr["StokBirim"] != DBNull.Value) { this.m_strStokBirim = dr["StokBirim"].ToString(); }
                if (dr["ParaBirimi"] != DBNull.Value) { this.m_strParaBirimi = dr["ParaBirimi"].ToString(); }
                if (dr["Tarih"] != DBNull.Value) { this.m_dtmTarih = (DateTime)dr["Tarih"]; }
                if (dr["Fiyat"] != DBNull.Value) { this.m_dblFiyat = (double)dr["Fiyat"]; }
                if (dr["AltLimit"] != DBNull.Value) { this.m_dblAltLimit = (double)dr["AltLimit"]; }
                if (dr["UstLimit"] != DBNull.Value) { this.m_dblUstLimit = (double)dr["UstLimit"]; }
                if (dr["IskontoYuzde"] != DBNull.Value) { this.m_dblIskontoYuzde = (double)dr["IskontoYuzde"]; }
                if (dr["IskontoTutar"] != DBNull.Value) { this.m_dblIskontoTutar = (double)dr["IskontoTutar"]; }
            }
            else
            {
                strInfoArea = "Data.NotFound";
            }

            dr.Close(); dr.Dispose();

            return new ResultInfo(true, strInfoArea, null);
        }

        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            // Starts as Yeni and becomes Degisti below when the row already exists, so the
            // NesneKayit entries tell an insert from an update.
            NesneKayit.KayitIslemTipi IslemTipi = NesneKayit.KayitIslemTipi.Yeni;
            string strInfoArea = "";
            bool upd = false;
            string sql = "";

            // The numeric key parts are inlined, while StokBirim and ParaBirimi are passed as
            // parameters. The command builder derives the insert and update statements from this
            // select.
            if (m_blnBayatStok)
            {
                sql="select * from StokSonFiyat where IslemTipi=" + ((int)m_objIslemTipi).ToString() + " and ListeNo=" + this.m_intListeNo.ToString() +
                " and VadeGun=" + m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and BayatStok=1 and StokBirim=@StokBirim" +
                " and ParaBirimi=@ParaBirimi";
            }
            else
            {
                sql = "select * from StokSonFiyat where IslemTipi=" + ((int)m_objIslemTipi).ToString() + " and ListeNo=" + this.m_intListeNo.ToString() +
                " and VadeGun=" + this.m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and BayatStok=0 and StokBirim=@StokBirim" +
                " and ParaBirimi=@ParaBirimi";
            }

            SqlDataAdapter da = new SqlDataAdapter(sql, scn);
            da.SelectCommand.Parameters.AddWithValue("@StokBirim", m_strStokBirim.ToString());
            da.SelectCommand.Parameters.AddWithValue("@ParaBirimi", m_strParaBirimi.ToString());
            SqlCommandBuilder cmdb = new SqlCommandBuilder(da);
            // The connection runs inside trn, and a command executed on it without that
            // transaction would be refused. So the select gets trn here, and the generated insert
            // or update gets it when chosen.
            da.SelectCommand.Transaction = trn;
            DataTable dt = new DataTable();
            DataRow dr;

            try
            {
                da.Fill(dt);
            }
            catch (SqlException e)
            {
                dt.Dispose(); cmdb.Dispose(); da.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }

            // Zero matches inserts a new row; otherwise row 0 is overwritten. Only the new row is
            // added to the table, because an existing one is already in it.
            if (dt.Rows.Count <= 0)
            {
                strInfoArea = "DB.SqlInsert";
                da.InsertCommand = cmdb.GetInsertCommand();
                da.InsertCommand.Transaction = trn;

                dr = dt.NewRow();
            }
            else
            {
                IslemTipi = NesneKayit.KayitIslemTipi.Degisti;
                strInfoArea = "DB.SqlUpdate";
                upd = true;
                da.UpdateCommand = cmdb.GetUpdateCommand();
                da.UpdateCommand.Transaction = trn;

                dr = dt.Rows[0];
            }

            // Every field is written, the key included, so values left at their Init defaults
            // replace stored ones. For example, an object built with the eight-value constructor
            // and saved without setting Fiyat stores Fiyat 0, and stores Tarih as the moment the
            // object was built.
            dr["IslemTipi"] = this.m_objIslemTipi;
            dr["ListeNo"] = this.m_intListeNo;
            dr["VadeGun"] = this.m_intVadeGun;
            dr["CariID"] = this.m_lngCariID;
            dr["StokID"] = this.m_lngStokID;
            dr["BayatStok"] = this.m_blnBayatStok;
            dr["StokBirim"] = this.m_strStokBirim;
            dr["ParaBirimi"] = this.m_strParaBirimi;
            dr["Tarih"] = this.m_dtmTarih;
            dr["Fiyat"] = this.m_dblFiyat;
            dr["AltLimit"] = this.m_dblAltLimit;
            dr["UstLimit"] = this.m_dblUstLimit;
            dr["IskontoYuzde"] = this.m_dblIskontoYuzde;
            dr["IskontoTutar"] = this.m_dblIskontoTutar;

            if (!upd) { dt.Rows.Add(dr); }

            try
            {
                da.Update(dt);
                dt.AcceptChanges();
            }
            catch (SqlException e)
            {
                // The info text names the statement that failed, either DB.SqlInsert or
                // DB.SqlUpdate.
                dt.Dispose(); cmdb.Dispose(); da.Dispose();
                return new ResultInfo(false, strInfoArea, e);
            }

            dt.Dispose(); cmdb.Dispose(); da.Dispose();

            // One timestamp is taken so that both entries carry the same KayitZamani. The row
            // write is already pending in trn, so a failure in either entry leaves that write for
            // the caller to commit or roll back.
            DateTime dtTime = DateTime.Now;

            NesneKayit nk = new NesneKayit("SonFiyat", "Cari", m_lngCariID);
            nk.KayitIslem = IslemTipi;
            nk.KayitZamani = dtTime;
            // If the Cari entry fails, the Stok entry is never attempted, and a failure tagged
            // NesneKayit is returned without the underlying exception. Otherwise the Stok entry's
            // own result becomes the method's result.
            if (!nk.Save(scn, trn).Success) { return new ResultInfo(false, "NesneKayit", null); }

            nk = new NesneKayit("SonFiyat", "Stok", m_lngStokID);
            nk.KayitIslem = IslemTipi;
            nk.KayitZamani = dtTime;
            return nk.Save(scn, trn);
        }

        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            return 0;
        }

        /// <summary>
        /// Builds the same eight-part key as Save. The number of deleted rows is never checked, so
        /// a key with no row still writes both Silindi entries and can return success.
        /// </summary>
        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            string sql = "";
            if (m_blnBayatStok)
            {
                sql = "delete from StokSonFiyat where IslemTipi=" + ((int)m_objIslemTipi).ToString() + " and ListeNo=" + this.m_intListeNo.ToString() +
                " and VadeGun=" + m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and BayatStok=1 and StokBirim=@StokBirim" +
                " and ParaBirimi=@ParaBirimi";
            }
            else
            {
                sql = "delete from StokSonFiyat where IslemTipi=" + ((int)m_objIslemTipi).ToString() + " and ListeNo=" + this.m_intListeNo.ToString() +
                " and VadeGun=" + this.m_intVadeGun.ToString() + " and CariID=" + m_lngCariID.ToString() + " and StokID=" + m_lngStokID.ToString() + " and BayatStok=0 and StokBirim=@StokBirim" +
                " and ParaBirimi=@ParaBirimi";
            }
            SqlCommand cmd = new SqlCommand(sql, scn, trn);
            cmd.Parameters.AddWithValue("@StokBirim", m_strStokBirim.ToString());
            cmd.Parameters.AddWithValue("@ParaBirimi", this.m_strParaBirimi.ToString());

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

            // Both entries are written as Silindi with one shared time, in the same Cari-then-Stok
            // order as Save, and a failed Cari entry again stops before the Stok entry.
            DateTime dtTime = DateTime.Now;

            NesneKayit nk = new NesneKayit("SonFiyat", "Cari", m_lngCariID);
            nk.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
            nk.KayitZamani = dtTime;
            if (!nk.Save(scn, trn).Success) { return new ResultInfo(false, "NesneKayit", null); }

            nk = new NesneKayit("SonFiyat", "Stok", m_lngStokID);
            nk.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
            nk.KayitZamani = dtTime;
            return nk.Save(scn, trn);
        }

        #endregion

    }
}
