/*
 * Maps one row of the POSTanim table to an object and reads, saves, checks and deletes that row
 * through a connection and transaction supplied by the caller. Each private field mirrors one
 * column, and Init gives every field a default before any load. Load copies the first row matching
 * a WHERE text into the fields. Save inserts or updates the row whose Kod matches this object's
 * Kod. InUse looks up the ID in four movement tables, and Delete removes the row by Kod. Kod is
 * therefore the key for Save and Delete, while InUse needs ID, which only Load or the (ID, Kod)
 * constructor sets.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace fenbeRel
{
    class POSTanim
    {
        /// <summary>
        /// Has no setter, so only the (ID, Kod) constructor or Load gives it a value; InUse builds
        /// its queries from it.
        /// </summary>
        private long m_lngID;
        /// <summary>
        /// Key used by Save and Delete to find the row; it is read-only after construction, so a
        /// record cannot be renamed through this object.
        /// </summary>
        private string m_strKod;
        private string m_strIsim;
        private string m_strKisaIsim;
        private long m_lngDepoID;
        private long m_lngBankaID;
        private string m_strModul;
        private string m_strVeriYolu;
        private BaglantiTipi m_objBaglantiTip;
        private string m_strBaglantiProtokol;
        private string m_strMarka;
        private string m_strModel;
        private string m_strSeriNo;
        private string m_strCihazMarka;
        private string m_strCihazModel;
        private string m_strCihazIP;
        private string m_strCihazSeriNo;
        private string m_strTerminalNo;
        private string m_strVersiyon;
        private string m_strKullaniciAdi;
        private string m_strKullaniciSifre;
        private bool m_blnMaliBellek;
        private bool m_blnYazarKasa;
        private long m_lngYazarKasaID;

        internal long ID{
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

        internal string KisaIsim
        {
            get { return m_strKisaIsim; }
            set { m_strKisaIsim = value; }
        }
        internal long DepoID
        {
            get { return m_lngDepoID; }
            set { m_lngDepoID = value; }
        }

        internal long BankaID
        {
            get { return m_lngBankaID; }
            set { m_lngBankaID = value; }
        }

        internal string Modul
        {
            get { return m_strModul; }
            set { m_strModul = value; }
        }

        internal string VeriYolu
        {
            get { return m_strVeriYolu; }
            set { m_strVeriYolu = value; }
        }

        internal BaglantiTipi BaglantiTip
        {
            get { return m_objBaglantiTip; }
            set { m_objBaglantiTip = value; }
        }

        internal string BaglantiProtokol
        {
            get { return m_strBaglantiProtokol; }
            set { m_strBaglantiProtokol = value; }
        }

        internal string Marka
        {
            get { return m_strMarka; }
            set { m_strMarka = value; }
        }

        internal string Model
        {
            get { return m_strModel; }
            set { m_strModel = value; }
        }

        internal string SeriNo
        {
            get { return m_strSeriNo; }
            set { m_strSeriNo = value; }
        }

        internal string CihazMarka
        {
            get { return m_strCihazMarka; }
            set { m_strCihazMarka = value; }
        }

        internal string CihazModel
        {
            get { return m_strCihazModel; }
            set { m_strCihazModel = value; } 
        }

        internal string CihazSeriNo
        {
            get { return m_strCihazSeriNo; }
            set { m_strCihazSeriNo = value; }
        }

        internal string CihazIP
        {
            get { return m_strCihazIP; }
            set { m_strCihazIP = value; }
        }

        internal string TerminalNo
        {
            get { return m_strTerminalNo; }
            set { m_strTerminalNo = value; }
        }

        internal string Versiyon
        {
            get { return m_strVersiyon; }
            set { m_strVersiyon = value; }
        }

        internal string KullaniciAdi
        {
            get { return m_strKullaniciAdi; }
            set { m_strKullaniciAdi = value; }
        }

        internal string KullaniciSifre
        {
            get { return m_strKullaniciSifre; }
            set { m_strKullaniciSifre = value; }
        }

        internal bool MaliBellek
        {
            get { return m_blnMaliBellek; }
            set { m_blnMaliBellek = value; }
        }

        internal bool YazarKasa
        {
            get { return m_blnYazarKasa; }
            set { m_blnYazarKasa = value; }
        }

        internal long YazarKasaID
        {
            get { return m_lngYazarKasaID; }
            set { m_lngYazarKasaID = value; }
        }

        /// <summary>
        /// Constructors call this first because Load only overwrites fields whose column is not
        /// NULL; a NULL column keeps the default set here.
        /// </summary>
        private void Init()
        {
            m_lngID = 0;
            m_strKod = "";
            m_strIsim = "";
            m_strKisaIsim = "";
            m_lngDepoID = 0;
            m_lngBankaID = 0;
            m_strModul = "";
            m_strVeriYolu = "";
            m_objBaglantiTip = BaglantiTipi.Yok;
            m_strBaglantiProtokol="";
            m_strMarka = "";
            m_strModel = "";
            m_strSeriNo = "";
            m_strCihazMarka="";
            m_strCihazModel="";
            m_strCihazSeriNo="";
            m_strCihazIP="";
            m_strTerminalNo="";
            m_strVersiyon="";
            m_strKullaniciAdi="";
            m_strKullaniciSifre="";
            m_blnMaliBellek = false;
            // Unlike MaliBellek, this flag starts true, so a new or NULL-column record counts as a
            // cash register.
            m_blnYazarKasa = true;
            m_lngYazarKasaID = 0;
        }

        internal POSTanim()
        {
            Init();
        }

        /// <summary>
        /// Touches no database; Save and Delete then act on the row with this Kod, and InUse on
        /// this ID.
        /// </summary>
        internal POSTanim(long ID, string Kod)
        {
            Init();
            m_lngID = ID;
            m_strKod = Kod;
        }

        /// <summary>
        /// The ResultInfo from Load is discarded, so a missing row or a failed select leaves the
        /// Init defaults with only Kod set; ID staying 0 is the only sign of that.
        /// </summary>
        internal POSTanim(SqlConnection scn, SqlTransaction trn, string Kod)
        {
            Init();
            this.m_strKod = Kod;
            // Doubling single quotes keeps the Kod inside one SQL string literal, e.g. A'B becomes
            // Kod='A''B'.
            Load(scn, trn, "Kod='" + this.m_strKod.ToString().Replace("'", "''") + "'");
        }

        /// <summary>
        /// Save writes these numeric values into the BaglantiTip column, and Load casts the stored
        /// value back; Yok (0) is the default.
        /// </summary>
        internal enum BaglantiTipi
        {
            Yok=0,
            TCP=1,
            UDP=2,
            COM=3
        }

        /// <summary>
        /// Returns success with code "Data.Found" or "Data.NotFound", or failure with
        /// "DB.SqlSelect" when ExecuteReader throws a SqlException. SqlWhere is inserted verbatim,
        /// so callers must quote any values themselves, as the Kod constructor does.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strKod = "";
            
            string strSQL = "select * from POSTanim";
            // An empty SqlWhere selects the whole table, and only the first row the server returns
            // is loaded.
            if (SqlWhere != "")
            {
                strSQL = strSQL + " where " + SqlWhere;
            }
            strSQL = strSQL + ";";

            SqlCommand cmd = new SqlCommand(strSQL, scn, trn);
            SqlDataReader srd;
            try
            {
                srd = cmd.ExecuteReader();
            }
            catch (SqlException e)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }
            if (srd.Read())
            {
                strKod = "Data.Found";
                // The unboxing casts need the exact stored type (bigint for long, bit for bool);
                // any other type throws InvalidCastException, which is not caught here.
                if (srd["ID"] != DBNull.Value) m_lngID = (long)srd["ID"];
                if (srd["Kod"] != DBNull.Value) m_strKod = srd["Kod"].ToString();
                if (srd["Isim"] != DBNull.Value) m_strIsim = srd["Isim"].ToString();
                if (srd["KisaIsim"] != DBNull.Value) m_strKisaIsim = srd["KisaIsim"].ToString();
                if (srd["DepoID"] != DBNull.Value) m_lngDepoID = (long)srd["DepoID"];
                if (srd["BankaID"] != DBNull.Value) m_lngBankaID = (long)srd["BankaID"];
                if (srd["Modul"] != DBNull.Value) m_strModul = srd["Modul"].ToString();
                if (srd["VeriYolu"] != DBNull.Value) m_strVeriYolu = srd["VeriYolu"].ToString();
                // Unboxing straight to the enum needs the column to hold an int; a number with no
                // enum member still loads as an unnamed value.
                if (srd["BaglantiTip"] != DBNull.Value) m_objBaglantiTip = (BaglantiTipi)srd["BaglantiTip"];
                if (srd["BaglantiProtokol"] != DBNull.Value) m_strBaglantiProtokol = srd["BaglantiProtokol"].ToString();
                if (srd["Marka"] != DBNull.Value) m_strMarka = srd["Marka"].ToString();
                if (srd["Model"] != DBNull.Value) m_strModel = srd["Model"].ToString();
                if (srd["SeriNo"] != DBNull.Value) m_strSeriNo = srd["SeriNo"].ToString();
                if (srd["CihazMarka"] != DBNull.Value) m_strCihazMarka = srd["CihazMarka"].ToString();
                if (srd["CihazModel"] != DBNull.Value) m_strCihazModel = srd["CihazModel"].ToString();
                if (srd["CihazSeriNo"] != DBNull.Value) m_strCihazSeriNo = srd["CihazSeriNo"].ToString();
                if (srd["CihazIP"] != DBNull.Value) m_strCihazIP = srd["CihazIP"].ToString();
                if (srd["TerminalNo"] != DBNull.Value) m_strTerminalNo = srd["TerminalNo"].ToString();
                if (srd["Versiyon"] != DBNull.Value) m_strVersiyon = srd["Versiyon"].ToString();
                if (srd["KullaniciAdi"] != DBNull.Value) m_strKullaniciAdi = srd["KullaniciAdi"].ToString();
                if (srd["KullaniciSifre"] != DBNull.Value) m_strKullaniciSifre = srd["KullaniciSifre"].ToString();
                if (srd["MaliBellek"] != DBNull.Value) m_blnMaliBellek = (bool)srd["MaliBellek"];
                if (srd["YazarKasa"] != DBNull.Value) m_blnYazarKasa = (bool)srd["YazarKasa"];
                if (srd["YazarKasaID"] != DBNull.Value) m_lngYazarKasaID = (long)srd["YazarKasaID"];
            }
            else
            {
                strKod = "Data.NotFound";
            }
            srd.Close();
            srd.Dispose();
            cmd.Dispose();
            return new ResultInfo(true, strKod, null);
        }

        /// <summary>
        /// Writes every field except ID into the row with this Kod, inserting the row when none
        /// exists. Failure codes are "DB.SqlSelect" when the lookup throws and "DB.SqlInsert" or
        /// "DB.SqlUpdate" when the write throws; on success the same insert or update code comes
        /// back with true. This object's ID is not refreshed after an insert.
        /// </summary>
        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            string strKod = "";
            bool blnUpdateMode = false;

            SqlDataAdapter adp = new SqlDataAdapter("select * from POSTanim where Kod=@Kod", scn);
            adp.SelectCommand.Parameters.AddWithValue("@Kod", this.m_strKod.ToString());
            SqlCommandBuilder cmdBld = new SqlCommandBuilder(adp);
            // A command on a connection with an open local transaction must carry that
            // transaction, so the select, insert and update commands each get trn.
            adp.SelectCommand.Transaction = trn;
            System.Data.DataTable dtb = new System.Data.DataTable();
            DataRow drw;

            try
            {
                adp.Fill(dtb);
            }
            catch (SqlException e)
            {
                dtb.Dispose();
                cmdBld.Dispose();
                adp.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }
            // No row with this Kod means insert mode with a fresh detached row; otherwise the
            // first fetched row is edited in place.
            if (dtb.Rows.Count <= 0)
            {
                strKod = "DB.SqlInsert";
                adp.InsertCommand = cmdBld.GetInsertCommand();
                adp.InsertCommand.Transaction = trn;
                drw = dtb.NewRow();
            }
            else
            {
                strKod = "DB.SqlUpdate";
                blnUpdateMode = true;
                adp.UpdateCommand = cmdBld.GetUpdateCommand();
                adp.UpdateCommand.Transaction = trn;
                drw = dtb.Rows[0];
            }

            drw["Kod"] = m_strKod;
            drw["Isim"] = m_strIsim;
            drw["KisaIsim"] = m_strKisaIsim;
            drw["DepoID"] = m_lngDepoID;
            drw["BankaID"] = m_lngBankaID;
            drw["Modul"] = m_strModul;
            drw["VeriYolu"] = m_strVeriYolu;
            drw["BaglantiTip"] = m_objBaglantiTip;
            drw["BaglantiProtokol"] = m_strBaglantiProtokol;
            drw["Marka"] = m_strMarka;
            drw["Model"] = m_strModel;
            drw["SeriNo"] = m_strSeriNo;
            drw["CihazMarka"] = m_strCihazMarka;
            drw["CihazModel"] = m_strCihazModel;
            drw["CihazSeriNo"] = m_strCihazSeriNo;
            drw["CihazIP"] = m_strCihazIP;
            drw["TerminalNo"] =m_strTerminalNo;
            drw["Versiyon"] = m_strVersiyon;
            drw["KullaniciAdi"] = m_strKullaniciAdi;
            drw["KullaniciSifre"] = m_strKullaniciSifre;
            drw["MaliBellek"] = m_blnMaliBellek;
            drw["YazarKasa"] = m_blnYazarKasa;
            drw["YazarKasaID"] = m_lngYazarKasaID;
            // Only the new row is added, because the fetched row already belongs to dtb and adding
            // it again would throw.
            if (!blnUpdateMode) dtb.Rows.Add(drw);

            try
            {
                // Update sends only the added or modified row. Non-SQL exceptions, such as
                // DBConcurrencyException when an update touches no row, are not caught and reach
                // the caller.
                adp.Update(dtb);
                dtb.AcceptChanges();
            }
            catch (SqlException e)
            {
                dtb.Dispose();
                cmdBld.Dispose();
                adp.Dispose();
                return new ResultInfo(false, strKod, e);
            }
            dtb.Dispose();
            cmdBld.Dispose();
            adp.Dispose();
            return new ResultInfo(true, strKod, null);
        }

        /// <summary>
        /// Returns 1 as soon as one of StokHareket, CariHareket, HavuzIslem or IrsaliyeFatura,
        /// checked in that order, has a row whose POSID equals this ID, 0 when none does, and -1 if
        /// any query throws. A record referenced only by CariHareket returns 1 after two queries.
        /// The result is never above 1.
        /// </summary>
        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            long lngData = 0;
            
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.Connection = scn;
            cmd.Transaction = trn;
            try
            {
                // The ID is a long, so it is concatenated as a plain number without quoting; an
                // unloaded object searches for POSID=0.
                cmd.CommandText = "if exists (select top 1 * from StokHareket where POSID=" + this.m_lngID.ToString () + ") select 1 else select 0;";
                lngData = lngData + Convert.ToInt64(cmd.ExecuteScalar());
                if (lngData > 0)
                {
                    cmd.Dispose();
                    return lngData;
                }

                cmd.CommandText = "if exists (select top 1 * from CariHareket where POSID=" + this.m_lngID.ToString() + ") select 1 else select 0;";
                lngData = lngData + Convert.ToInt64(cmd.ExecuteScalar());
                if (lngData > 0)
                {
                    cmd.Dispose();
                    return lngData;
                }

                cmd.CommandText = "if exists (select top 1 * from HavuzIslem where POSID=" + this.m_lngID.ToString() + ") select 1 else select 0;";
                lngData = lngData + Convert.ToInt64(cmd.ExecuteScalar());
                if (lngData > 0)
                {
                    cmd.Dispose();
                    return lngData;
                }

                cmd.CommandText = "if exists (select top 1 * from IrsaliyeFatura where POSID=" + this.m_lngID.ToString() + ") select 1 else select 0;";
                lngData = lngData + Convert.ToInt64(cmd.ExecuteScalar());
            }
            catch
            {
                // This catch takes every exception type, so the caller sees only -1 and no error
                // detail.
                cmd.Dispose();
                return -1;
            }
            cmd.Dispose();
            return lngData;
        }

        /// <summary>
        /// Deletes by Kod, not by ID, and does not consult InUse first; callers wanting that guard
        /// must call InUse themselves.
        /// </summary>
        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            int intRowsEffected = 0;

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = scn;
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "delete from POSTanim where Kod=@Kod";
            cmd.Parameters.AddWithValue("@Kod", this.m_strKod.ToString());
            cmd.Transaction = trn;

            try
            {
                intRowsEffected = cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", e);
            }
            cmd.Dispose();
            // The code field carries the affected row count as text, e.g. "0" when no row had this
            // Kod, which still counts as success.
            return new ResultInfo(true, intRowsEffected.ToString(), null);
        }
    }
}
