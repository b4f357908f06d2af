/*
 * Maps one row of the Recete table to an object and loads, saves, checks and deletes it through a
 * caller-supplied connection and transaction. Save and Delete also write a NesneKayit entry,
 * marked as new, changed or deleted, in the same transaction, and the result of that write becomes
 * the method's result. Kod locates the row for Save and Delete, and ID is used for the log entries
 * and by InUse. After an insert, Save reads the new identity back into ID.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace fenbeRel
{
    class Recete
    {
        private long m_lngID;
        private string m_strKod;
        private string m_strIsim;
        private long m_lngStokID;
        private double m_dblMiktar;
        /// <summary>
        /// Init sets this to 1 rather than 0.
        /// </summary>
        private int m_intSeviye;
        private bool m_blnReceteAktif;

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

        internal long StokID
        {
            get { return m_lngStokID; }
            set { m_lngStokID = value; }
        }

        internal double Miktar
        {
            get { return m_dblMiktar; }
            set { m_dblMiktar = value; }
        }
        internal int Seviye
        {
            get { return m_intSeviye;}
            set { m_intSeviye = value;}
        }

        internal bool ReceteAktif
        {
           get { return m_blnReceteAktif; }
           set { m_blnReceteAktif = value; }
        }

        private void Init()
        {
            m_lngID = 0;
            m_strKod = "";
            m_strIsim = "";
            m_lngStokID = 0;
            m_dblMiktar = 0;
            m_intSeviye = 1;
            m_blnReceteAktif = true;
        }

        internal Recete()
        {
            Init();
        }

        internal Recete(long ID, string Kod)
        {
            Init();
            m_lngID = ID;
            m_strKod = Kod;
        }

        /// <summary>
        /// Load's result is discarded; if no row matches, ID stays 0, which makes a later Save fail
        /// with "0 ID" unless that save is an insert.
        /// </summary>
        internal Recete(SqlConnection scn, SqlTransaction trn, string Kod)
        {
            Init();
            this.m_strKod = Kod;
            Load(scn, trn, "Kod='" + this.m_strKod.ToString().Replace("'", "''") + "'");
        }

        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string strKod = "";

            string strSQL = "select * from Recete";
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
            // Only the first row is read, and NULL columns keep their Init defaults. Miktar must
            // be stored as float and Seviye as int for the unboxing casts to succeed.
            if (srd.Read())
            {
                strKod = "Data.Found";
                if (srd["ID"] != DBNull.Value) m_lngID = (long)srd["ID"];
                if (srd["Kod"] != DBNull.Value) m_strKod = srd["Kod"].ToString();
                if (srd["Isim"] != DBNull.Value) m_strIsim = srd["Isim"].ToString();
                if (srd["StokID"] != DBNull.Value) m_lngStokID = (long)srd["StokID"];
                if (srd["Miktar"] != DBNull.Value) m_dblMiktar = (double)srd["Miktar"];
                if (srd["Seviye"] != DBNull.Value) m_intSeviye = (int)srd["Seviye"];
                if (srd["ReceteAktif"] != DBNull.Value) m_blnReceteAktif = (bool)srd["ReceteAktif"];
            }
            else
            {
                strKod = "Data.NotFound";
            }
            srd.Close();
            srd.Dispose();
            return new ResultInfo(true, strKod, null);
        }

        /// <summary>
        /// Inserts or updates the row with this Kod, then logs a NesneKayit entry of type Yeni or
        /// Degisti. A select or write failure returns before any log is written. The success code
        /// is whatever NesneKayit.Save returns, not "DB.SqlInsert" or "DB.SqlUpdate".
        /// </summary>
        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            // Starts as Yeni and switches to Degisti only on the update branch, so the log type
            // matches the path taken.
            NesneKayit.KayitIslemTipi objKayitTip = NesneKayit.KayitIslemTipi.Yeni;
            string strKod = "";
            bool blnUpdateMode = false;

            SqlDataAdapter adp = new SqlDataAdapter("select * from Recete where Kod=@Kod", scn);
            adp.SelectCommand.Parameters.AddWithValue("@Kod", this.m_strKod.ToString());
            SqlCommandBuilder cmdBld = new SqlCommandBuilder(adp);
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
            if (dtb.Rows.Count <= 0)
            {
                strKod = "DB.SqlInsert";
                adp.InsertCommand = cmdBld.GetInsertCommand();
                adp.InsertCommand.Transaction = trn;
                drw = dtb.NewRow();
            }
            else
            {
                objKayitTip = NesneKayit.KayitIslemTipi.Degisti;
                strKod = "DB.SqlUpdate";
                blnUpdateMode = true;
                adp.UpdateCommand = cmdBld.GetUpdateCommand();
                adp.UpdateCommand.Transaction = trn;
                drw = dtb.Rows[0];
            }

            // Unlike POSTanim.Save, this also writes the current ID into the row, on insert as
            // well as update.
            drw["ID"] = m_lngID;
            drw["Kod"] = m_strKod;
            drw["Isim"] = m_strIsim;
            drw["StokID"] = m_lngStokID;
            drw["Miktar"] = m_dblMiktar;
            drw["Seviye"] = m_intSeviye;
            drw["ReceteAktif"] = m_blnReceteAktif;
            if (!blnUpdateMode) dtb.Rows.Add(drw);

            try
            {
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

            // Only after an insert is @@IDENTITY read, on the same connection and transaction, to
            // learn the ID the insert produced; an update keeps the ID already in the field.
            object oNewID = null;
            if (!blnUpdateMode)
            {
                SqlCommand cmd = new SqlCommand("select @@IDENTITY", scn, trn);
                try
                {
                    oNewID = cmd.ExecuteScalar();
                }
                catch (SqlException e)
                {
                    cmd.Dispose();
                    return new ResultInfo(false, "0 ID", e);
                }
            }
            if (oNewID != null && oNewID != DBNull.Value)
            {
                m_lngID = Convert.ToInt64(oNewID);
            }
            // A zero ID, e.g. an update through an object whose ID was never loaded, returns
            // failure "0 ID" after the row was already written, and no log entry is made.
            if (m_lngID == 0)
            {
                return new ResultInfo(false, "0 ID", null);
            }

            NesneKayit objNesneKayit;
            // The log entry names the Recete table and points at this ID, so ID must be valid by
            // this point.
            objNesneKayit = new NesneKayit("Recete", "Recete", m_lngID);
            objNesneKayit.KayitIslem = objKayitTip;
            objNesneKayit.KayitZamani = System.DateTime.Now;
            return objNesneKayit.Save(scn, trn);
        }

        /// <summary>
        /// Unlike POSTanim.InUse, all three checks always run and their results are added, so the
        /// value ranges from 0 to 3. A recipe referenced in Randuman and HavuzStok but not
        /// StokKriter returns 2. Any exception returns -1.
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
                cmd.CommandText = "if exists (select top 1 * from Randuman where ReceteID=" + this.m_lngID.ToString() + ") select 1 else select 0;";
                lngData = lngData + Convert.ToInt64(cmd.ExecuteScalar());

                cmd.CommandText = "if exists (select top 1 * from StokKriter where ReceteID=" + this.m_lngID.ToString() + ") select 1 else select 0;";
                lngData = lngData + Convert.ToInt64(cmd.ExecuteScalar());

                cmd.CommandText = "if exists (select top 1 * from HavuzStok where ReceteID=" + this.m_lngID.ToString() + ") select 1 else select 0;";
                lngData = lngData + Convert.ToInt64(cmd.ExecuteScalar());

            }
            catch
            {
                cmd.Dispose();
                return -1;
            }
            cmd.Dispose();
            return lngData;
        }

        /// <summary>
        /// Removes the row by Kod, then logs a Silindi entry for the current ID. The log is written
        /// even when no row matched, and with ID 0 if the object was never loaded.
        /// </summary>
        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = scn;
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "delete from Recete where Kod=@Kod";
            cmd.Parameters.AddWithValue("@Kod", this.m_strKod.ToString());
            cmd.Transaction = trn;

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


            NesneKayit objNesneKayit;
            objNesneKayit = new NesneKayit("Recete", "Recete", this.m_lngID);
            objNesneKayit.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
            objNesneKayit.KayitZamani = System.DateTime.Now;
            return objNesneKayit.Save(scn, trn);
        }
    }
}
