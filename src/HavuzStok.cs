/*
 * Holds one HavuzStok line in memory and moves it to and from the database within the caller's
 * connection and transaction. Load fills the fields from the first row matching a where clause.
 * Save writes the fields back as an insert or an update, chosen by looking up the IslemID and
 * KalemNo key. Delete removes the row with that key. The key is set only by the keyed constructor
 * or by Load, so Save and Delete act on whatever key the object currently holds.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// One stock line of a pool record (table HavuzStok), keyed by IslemID and KalemNo.
    /// StokHareketID is set by the ERP once the line is posted; a new line is written with 0.
    /// </summary>
    internal class HavuzStok
    {
        /// <summary>
        /// These two fields have only getters, so after construction only Load can change the key
        /// that Save and Delete build their SQL from.
        /// </summary>
        private long m_lngIslemID;
        private int m_intKalemNo;
        private long m_lngStokID;
        private string m_strStokKod;
        private string m_strStokIsim;
        private string m_strBarkod;
        private bool m_blnBayat;
        private bool m_blnHesapBirim2;
        private double m_dblMiktar1;
        private double m_dblMiktar2;
        private double m_dblIade1;
        private double m_dblIade2;
        private string m_strBirim1;
        private string m_strBirim2;
        private double m_dblFiyat;
        private bool m_blnKDVDahil;
        private double m_dblKDVYuzde;
        private double m_dblIskontoYuzde;
        private double m_dblIskontoTutar;
        private double m_dblTutar;
        private string m_strAciklama;
        private string m_strMarka;
        private string m_strKod1;
        private string m_strKod2;
        private string m_strKod3;
        private string m_strKod4;
        private string m_strStokKriter1;
        private string m_strStokKriter2;
        private string m_strStokKriter3;
        private string m_strStokKriter4;
        private string m_strStokKriter5;
        private string m_strStokKriter6;
        private string m_strStokKriter7;
        private string m_strStokKriter8;
        private string m_strStokKriter9;
        private string m_strStokKriter10;
        private long m_lngKarsiDepoID;
        private long m_lngReceteID;
        private long m_lngStokHareketID;
        private long m_lngKullaniciID;
        /// <summary>
        /// Set to DateTime.Now by Init, so a line built in code carries its construction time
        /// unless a caller or Load replaces it.
        /// </summary>
        private DateTime m_datKayitZamani;

        internal long IslemID { get { return m_lngIslemID; } }
        internal int KalemNo { get { return m_intKalemNo; } }
        internal long StokID { get { return m_lngStokID; } set { m_lngStokID = value; } }
        internal string StokKod { get { return m_strStokKod; } set { m_strStokKod = value; } }
        internal string StokIsim { get { return m_strStokIsim; } set { m_strStokIsim = value; } }
        internal string Barkod { get { return m_strBarkod; } set { m_strBarkod = value; } }
        internal bool Bayat { get { return m_blnBayat; } set { m_blnBayat = value; } }
        internal bool HesapBirim2 { get { return m_blnHesapBirim2; } set { m_blnHesapBirim2 = value; } }
        internal double Miktar1 { get { return m_dblMiktar1; } set { m_dblMiktar1 = value; } }
        internal double Miktar2 { get { return m_dblMiktar2; } set { m_dblMiktar2 = value; } }
        internal double Iade1 { get { return m_dblIade1; } set { m_dblIade1 = value; } }
        internal double Iade2 { get { return m_dblIade2; } set { m_dblIade2 = value; } }
        internal string Birim1 { get { return m_strBirim1; } set { m_strBirim1 = value; } }
        internal string Birim2 { get { return m_strBirim2; } set { m_strBirim2 = value; } }
        internal double Fiyat { get { return m_dblFiyat; } set { m_dblFiyat = value; } }
        internal bool KDVDahil { get { return m_blnKDVDahil; } set { m_blnKDVDahil = value; } }
        internal double KDVYuzde { get { return m_dblKDVYuzde; } set { m_dblKDVYuzde = value; } }
        internal double IskontoYuzde { get { return m_dblIskontoYuzde; } set { m_dblIskontoYuzde = value; } }
        internal double IskontoTutar { get { return m_dblIskontoTutar; } set { m_dblIskontoTutar = value; } }
        internal double Tutar { get { return m_dblTutar; } set { m_dblTutar = value; } }
        internal string Aciklama { get { return m_strAciklama; } set { m_strAciklama = value; } }
        internal string Marka { get { return m_strMarka; } set { m_strMarka = value; } }
        internal string Kod1 { get { return m_strKod1; } set { m_strKod1 = value; } }
        internal string Kod2 { get { return m_strKod2; } set { m_strKod2 = value; } }
        internal string Kod3 { get { return m_strKod3; } set { m_strKod3 = value; } }
        internal string Kod4 { get { return m_strKod4; } set { m_strKod4 = value; } }
        internal string StokKriter1 { get { return m_strStokKriter1; } set { m_strStokKriter1 = value; } }
        internal string StokKriter2 { get { return m_strStokKriter2; } set { m_strStokKriter2 = value; } }
        internal string StokKriter3 { get { return m_strStokKriter3; } set { m_strStokKriter3 = value; } }
        internal string StokKriter4 { get { return m_strStokKriter4; } set { m_strStokKriter4 = value; } }
        internal string StokKriter5 { get { return m_strStokKriter5; } set { m_strStokKriter5 = value; } }
        internal string StokKriter6 { get { return m_strStokKriter6; } set { m_strStokKriter6 = value; } }
        internal string StokKriter7 { get { return m_strStokKriter7; } set { m_strStokKriter7 = value; } }
        internal string StokKriter8 { get { return m_strStokKriter8; } set { m_strStokKriter8 = value; } }
        internal string StokKriter9 { get { return m_strStokKriter9; } set { m_strStokKriter9 = value; } }
        internal string StokKriter10 { get { return m_strStokKriter10; } set { m_strStokKriter10 = value; } }
        internal long KarsiDepoID { get { return m_lngKarsiDepoID; } set { m_lngKarsiDepoID = value; } }
        internal long ReceteID { get { return m_lngReceteID; } set { m_lngReceteID = value; } }
        internal long StokHareketID { get { return m_lngStokHareketID; } set { m_lngStokHareketID = value; } }
        internal long KullaniciID { get { return m_lngKullaniciID; } set { m_lngKullaniciID = value; } }
        internal DateTime KayitZamani { get { return m_datKayitZamani; } set { m_datKayitZamani = value; } }

        /// <summary>
        /// Resets every field to 0, false or an empty string, so string properties start non-null
        /// and a fresh object saved as-is writes no nulls into those columns.
        /// </summary>
        private void Init()
        {
            m_lngIslemID = 0;
            m_intKalemNo = 0;
            m_lngStokID = 0;
            m_strStokKod = "";
            m_strStokIsim = "";
            m_strBarkod = "";
            m_blnBayat = false;
            m_blnHesapBirim2 = false;
            m_dblMiktar1 = 0;
            m_dblMiktar2 = 0;
            m_dblIade1 = 0;
            m_dblIade2 = 0;
            m_strBirim1 = "";
            m_strBirim2 = "";
            m_dblFiyat = 0;
            m_blnKDVDahil = false;
            m_dblKDVYuzde = 0;
            m_dblIskontoYuzde = 0;
            m_dblIskontoTutar = 0;
            m_dblTutar = 0;
            m_strAciklama = "";
            m_strMarka = "";
            m_strKod1 = "";
            m_strKod2 = "";
            m_strKod3 = "";
            m_strKod4 = "";
            m_strStokKriter1 = "";
            m_strStokKriter2 = "";
            m_strStokKriter3 = "";
            m_strStokKriter4 = "";
            m_strStokKriter5 = "";
            m_strStokKriter6 = "";
            m_strStokKriter7 = "";
            m_strStokKriter8 = "";
            m_strStokKriter9 = "";
            m_strStokKriter10 = "";
            m_lngKarsiDepoID = 0;
            m_lngReceteID = 0;
            m_lngStokHareketID = 0;
            m_lngKullaniciID = 0;
            m_datKayitZamani = DateTime.Now;
        }

        /// <summary>
        /// Builds a line with key 0 and 0; Load can then fill it, key included, from any where
        /// clause.
        /// </summary>
        internal HavuzStok()
        {
            Init();
        }

        /// <summary>
        /// Builds a line with a known key and default values; Save on it inserts when no row has
        /// that key, and otherwise overwrites the existing row with these defaults.
        /// </summary>
        internal HavuzStok(long IslemID, int KalemNo)
        {
            Init();
            m_lngIslemID = IslemID;
            m_intKalemNo = KalemNo;
        }

        /// <summary>
        /// Reads at most one row: only the first row the reader returns is used, so a where clause
        /// matching several lines keeps whichever row the server returns first. The result is
        /// successful whether or not a row is found; callers tell the cases apart by the text
        /// Data.Found or Data.NotFound.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strData = "";
            string strSql = "select * from HavuzStok";
            // An empty SqlWhere reads the whole table, of which only the first row is kept.
            if (SqlWhere != "")
            {
                strSql = strSql + " where " + SqlWhere;
            }
            strSql = strSql + ";";

            SqlCommand cmd = new SqlCommand(strSql, scn, trn);
            SqlDataReader dr;
            try
            {
                // The command carries trn from its constructor because a SqlCommand on a
                // connection with a pending local transaction must be enlisted in it to execute.
                dr = cmd.ExecuteReader();
            }
            catch (SqlException exSQL)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", exSQL);
            }

            if (dr.Read())
            {
                strData = "Data.Found";
                // Each column is copied only when non-null; a NULL column leaves the field as it
                // was before Load, which is the Init default for a fresh object but an older value
                // when Load is called again on the same object.
                if (dr["IslemID"] != DBNull.Value) { m_lngIslemID = (long)dr["IslemID"]; }
                if (dr["KalemNo"] != DBNull.Value) { m_intKalemNo = (int)dr["KalemNo"]; }
                if (dr["StokID"] != DBNull.Value) { m_lngStokID = (long)dr["StokID"]; }
                if (dr["StokKod"] != DBNull.Value) { m_strStokKod = dr["StokKod"].ToString(); }
                if (dr["StokIsim"] != DBNull.Value) { m_strStokIsim = dr["StokIsim"].ToString(); }
                if (dr["Barkod"] != DBNull.Value) { m_strBarkod = dr["Barkod"].ToString(); }
                // Direct casts need matching stored types (bit for bool, float for double, bigint
                // for long, int for KalemNo); any other type throws InvalidCastException.
                if (dr["Bayat"] != DBNull.Value) { m_blnBayat = (bool)dr["Bayat"]; }
                if (dr["HesapBirim2"] != DBNull.Value) { m_blnHesapBirim2 = (bool)dr["HesapBirim2"]; }
                if (dr["Miktar1"] != DBNull.Value) { m_dblMiktar1 = (double)dr["Miktar1"]; }
                if (dr["Miktar2"] != DBNull.Value) { m_dblMiktar2 = (double)dr["Miktar2"]; }
                if (dr["Iade1"] != DBNull.Value) { m_dblIade1 = (double)dr["Iade1"]; }
                if (dr["Iade2"] != DBNull.Value) { m_dblIade2 = (double)dr["Iade2"]; }
                if (dr["Birim1"] != DBNull.Value) { m_strBirim1 = dr["Birim1"].ToString(); }
                if (dr["Birim2"] != DBNull.Value) { m_strBirim2 = dr["Birim2"].ToString(); }
                if (dr["Fiyat"] != DBNull.Value) { m_dblFiyat = (double)dr["Fiyat"]; }
                if (dr["KDVDahil"] != DBNull.Value) { m_blnKDVDahil = (bool)dr["KDVDahil"]; }
                if (dr["KDVYuzde"] != DBNull.Value) { m_dblKDVYuzde = (double)dr["KDVYuzde"]; }
                if (dr["IskontoYuzde"] != DBNull.Value) { m_dblIskontoYuzde = (double)dr["IskontoYuzde"]; }
                if (dr["IskontoTutar"] != DBNull.Value) { m_dblIskontoTutar = (double)dr["IskontoTutar"]; }
                if (dr["Tutar"] != DBNull.Value) { m_dblTutar = (double)dr["Tutar"]; }
                if (dr["Aciklama"] != DBNull.Value) { m_strAciklama = dr["Aciklama"].ToString(); }
                if (dr["Marka"] != DBNull.Value) { m_strMarka = dr["Marka"].ToString(); }
                if (dr["Kod1"] != DBNull.Value) { m_strKod1 = dr["Kod1"].ToString(); }
                if (dr["Kod2"] != DBNull.Value) { m_strKod2 = dr["Kod2"].ToString(); }
                if (dr["Kod3"] != DBNull.Value) { m_strKod3 = dr["Kod3"].ToString(); }
                if (dr["Kod4"] != DBNull.Value) { m_strKod4 = dr["Kod4"].ToString(); }
                if (dr["StokKriter1"] != DBNull.Value) { m_strStokKriter1 = dr["StokKriter1"].ToString(); }
                if (dr["StokKriter2"] != DBNull.Value) { m_strStokKriter2 = dr["StokKriter2"].ToString(); }
                if (dr["StokKriter3"] != DBNull.Value) { m_strStokKriter3 = dr["StokKriter3"].ToString(); }
                if (dr["StokKriter4"] != DBNull.Value) { m_strStokKriter4 = dr["StokKriter4"].ToString(); }
                if (dr["StokKriter5"] != DBNull.Value) { m_strStokKriter5 = dr["StokKriter5"].ToString(); }
                if (dr["StokKriter6"] != DBNull.Value) { m_strStokKriter6 = dr["StokKriter6"].ToString(); }
                if (dr["StokKriter7"] != DBNull.Value) { m_strStokKriter7 = dr["StokKriter7"].ToString(); }
                if (dr["StokKriter8"] != DBNull.Value) { m_strStokKriter8 = dr["StokKriter8"].ToString(); }
                if (dr["StokKriter9"] != DBNull.Value) { m_strStokKriter9 = dr["StokKriter9"].ToString(); }
                if (dr["StokKriter10"] != DBNull.Value) { m_strStokKriter10 = dr["StokKriter10"].ToString(); }
                if (dr["KarsiDepoID"] != DBNull.Value) { m_lngKarsiDepoID = (long)dr["KarsiDepoID"]; }
                if (dr["ReceteID"] != DBNull.Value) { m_lngReceteID = (long)dr["ReceteID"]; }
                if (dr["StokHareketID"] != DBNull.Value) { m_lngStokHareketID = (long)dr["StokHareketID"]; }
                if (dr["KullaniciID"] != DBNull.Value) { m_lngKullaniciID = (long)dr["KullaniciID"]; }
                if (dr["KayitZamani"] != DBNull.Value) { m_datKayitZamani = (DateTime)dr["KayitZamani"]; }
            }
            else
            {
                // No matching row leaves every field untouched.
                strData = "Data.NotFound";
            }
            // The reader is closed before returning so the connection can run its next command;
            // without MARS a connection allows only one open reader.
            dr.Close();
            dr.Dispose();
            cmd.Dispose();

            return new ResultInfo(true, strData, null);
        }

        /// <summary>
        /// Upserts by key: selects the row with this IslemID and KalemNo, lets SqlCommandBuilder
        /// generate the insert or update command from that select, copies all fields into the row
        /// and sends it with SqlDataAdapter.Update. Once the select has succeeded, the result text
        /// is DB.SqlInsert or DB.SqlUpdate, depending on the path taken, for success and failure
        /// alike.
        /// </summary>
        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            string strProcess = "";
            bool blnUpdate = false;

            // For IslemID 42 and KalemNo 3 the select text is "select * from HavuzStok where
            // IslemID=42 and KalemNo=3"; its column list is also the schema that the builder and
            // the DataTable work from.
            SqlDataAdapter adp = new SqlDataAdapter("select * from HavuzStok where " + "IslemID=" + m_lngIslemID.ToString() + " and KalemNo=" + m_intKalemNo.ToString(), scn);
            // The builder derives its commands from the select's schema; generating the update
            // command needs the table to expose a primary key or unique column, otherwise
            // GetUpdateCommand throws InvalidOperationException.
            SqlCommandBuilder cmb = new SqlCommandBuilder(adp);
            // The select must carry trn before Fill, and the generated insert or update command is
            // given trn separately below, because neither takes the transaction from the adapter.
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
            // No row with this key means an insert; otherwise the first returned row is edited in
            // place.
            if (dt.Rows.Count <= 0)
            {
                strProcess = "DB.SqlInsert";
                adp.InsertCommand = cmb.GetInsertCommand();
                adp.InsertCommand.Transaction = trn;
                dr = dt.NewRow();
                // StokHareketIadeID has no field in this class, so a new row gets 0 here, while an
                // update leaves the stored value as it is.
                dr["StokHareketIadeID"] = 0L;
            }
            else
            {
                strProcess = "DB.SqlUpdate";
                blnUpdate = true;
                adp.UpdateCommand = cmb.GetUpdateCommand();
                adp.UpdateCommand.Transaction = trn;
                dr = dt.Rows[0];
            }

            // Every field is written, so Save replaces the whole stored row with the object's
            // state; fields never loaded or set go in as their Init defaults.
            dr["IslemID"] = m_lngIslemID;
            dr["KalemNo"] = m_intKalemNo;
            dr["StokID"] = m_lngStokID;
            dr["StokKod"] = m_strStokKod;
            dr["StokIsim"] = m_strStokIsim;
            dr["Barkod"] = m_strBarkod;
            dr["Bayat"] = m_blnBayat;
            dr["HesapBirim2"] = m_blnHesapBirim2;
            dr["Miktar1"] = m_dblMiktar1;
            dr["Miktar2"] = m_dblMiktar2;
            dr["Iade1"] = m_dblIade1;
            dr["Iade2"] = m_dblIade2;
            dr["Birim1"] = m_strBirim1;
            dr["Birim2"] = m_strBirim2;
            dr["Fiyat"] = m_dblFiyat;
            dr["KDVDahil"] = m_blnKDVDahil;
            dr["KDVYuzde"] = m_dblKDVYuzde;
            dr["IskontoYuzde"] = m_dblIskontoYuzde;
            dr["IskontoTutar"] = m_dblIskontoTutar;
            dr["Tutar"] = m_dblTutar;
            dr["Aciklama"] = m_strAciklama;
            dr["Marka"] = m_strMarka;
            dr["Kod1"] = m_strKod1;
            dr["Kod2"] = m_strKod2;
            dr["Kod3"] = m_strKod3;
            dr["Kod4"] = m_strKod4;
            dr["StokKriter1"] = m_strStokKriter1;
            dr["StokKriter2"] = m_strStokKriter2;
            dr["StokKriter3"] = m_strStokKriter3;
            dr["StokKriter4"] = m_strStokKriter4;
            dr["StokKriter5"] = m_strStokKriter5;
            dr["StokKriter6"] = m_strStokKriter6;
            dr["StokKriter7"] = m_strStokKriter7;
            dr["StokKriter8"] = m_strStokKriter8;
            dr["StokKriter9"] = m_strStokKriter9;
            dr["StokKriter10"] = m_strStokKriter10;
            dr["KarsiDepoID"] = m_lngKarsiDepoID;
            dr["ReceteID"] = m_lngReceteID;
            dr["StokHareketID"] = m_lngStokHareketID;
            dr["KullaniciID"] = m_lngKullaniciID;
            dr["KayitZamani"] = m_datKayitZamani;
            // Only the new row needs adding; the edited row already belongs to dt, and adding it
            // again would throw ArgumentException.
            if (!blnUpdate)
            {
                dt.Rows.Add(dr);
            }

            try
            {
                // Update sends an added row through InsertCommand or a modified row through
                // UpdateCommand; AcceptChanges then marks the rows unchanged.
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

            return new ResultInfo(true, strProcess, null);
        }

        /// <summary>
        /// Deletes by the object's current key, e.g. "delete from HavuzStok where IslemID=42 and
        /// KalemNo=3". The affected-row count is not checked, so a key with no row still returns
        /// success, and the in-memory fields are left as they were.
        /// </summary>
        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            SqlCommand cmd = new SqlCommand("delete from HavuzStok where " + "IslemID=" + m_lngIslemID.ToString() + " and KalemNo=" + m_intKalemNo.ToString(), scn, trn);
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
            return new ResultInfo(true, "DB.SqlDelete", null);
        }
    }
}
