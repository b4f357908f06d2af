/*
 * Maps one row of the CariKart table to an object: every constructor first runs Init for defaults,
 * Load copies a selected row's non-null columns into the private fields, and Save writes every
 * field back through a SqlDataAdapter. Save inserts when no row has the same Kod and updates
 * otherwise. All database work runs on a connection and transaction the caller supplies, so the
 * row write and the NesneKayit entry that Save and Delete add share one unit of work that the
 * caller commits or rolls back. InUse probes other tables for references to the ID so a caller can
 * decide whether Delete may run. FaturaBilgi reports whether the fields it checks are filled in.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace fenbeRel
{
    class CariKart
    {
        #region Structures & enumerations

        /// <summary>
        /// Stored as its integer value in the KDVSekli column; Load casts the column object
        /// straight to this enum, which succeeds only when the column comes back as a boxed int.
        /// </summary>
        internal enum CariKDVSekli
        {
            Yok = 0,
            Haric = 10,
            Dahil = 20,
            Muaf = 30,
        }

        /// <summary>
        /// Persisted as an integer in OdemeGun; Gunluk at 0 is Init's default, and Aylik leaves the
        /// 0 to 7 run at 30, so range tests over this enum must treat it separately.
        /// </summary>
        internal enum CariOdemeGun
        {
            Gunluk = 0,
            Pazartesi = 1,
            Sali = 2,
            Carsamba = 3,
            Persembe = 4,
            Cuma = 5,
            Cumartesi = 6,
            Pazar = 7,
            Aylik = 30
        }

        #endregion
        #region Private Variables

        /// <summary>
        /// Zero means no database ID yet; Save returns a 0 ID failure if the value is still zero
        /// after writing.
        /// </summary>
        private long m_lngID;
        /// <summary>
        /// Save and Delete match rows by this value, and only the constructors and Load assign it,
        /// since Kod has no setter.
        /// </summary>
        private string m_strKod;
        private CariTipi m_objTip;
        private string m_strKisaUnvan;
        private string m_strIsim;
        private string m_strSoyad;
        private string m_strResmiUnvan;
        private string m_strVergiDairesi;
        private string m_strVergiNo;
        private string m_strTCKimlikNo;
        private string m_strYetkili;
        private string m_strAdres;
        private string m_strIlce;
        private string m_strIl;
        private string m_strPostaKodu;
        private string m_strUlkeKodu;
        private string m_strTelefon;
        private string m_strFaks;
        private string m_strGSM;
        private string m_strEPosta;
        private string m_strBolge;
        private double m_dblKrediLimiti;
        private double m_dblRiskLimiti;
        private int m_intVadeGun;
        private CariOdemeGun m_objOdemeGun;
        private string m_strOzelKod1;
        private string m_strOzelKod2;
        private string m_strOzelKod3;
        private string m_strOzelKod4;
        private string m_strOzelKod5;
        private CariKDVSekli m_objKDVSekli;
        private string m_strMHKAlici;
        private string m_strMHKSatici;
        private bool m_blnCariAktif;
        private bool m_blnCariRapor;
        private int m_intEFatura;
        private string m_strEFaturaAlias;
        private int m_intEIrsaliye;
        private string m_strEIrsaliyeAlias;
        /// <summary>
        /// Like m_strHizmetNo below, this gets an initializer here and is set again by Init.
        /// </summary>
        private string m_strCevreselParametre = "";
        private bool m_blnSiparis;
        private string m_strHizmetNo = "";

        #endregion
        #region Internal Properties

        internal long ID { get { return m_lngID; } }
        internal string Kod { get { return m_strKod.Trim(); } }
        internal CariTipi Tip { get { return m_objTip; } set { m_objTip = value; } }
        /// <summary>
        /// Each trimmed string property trims on read and on write, and a null value passed to any
        /// of these setters throws on the Trim call.
        /// </summary>
        internal string KisaUnvan { get { return m_strKisaUnvan.Trim(); } set { m_strKisaUnvan = value.Trim(); } }
        internal string ResmiUnvan { get { return m_strResmiUnvan.Trim(); } set { m_strResmiUnvan = value.Trim(); } }
        internal string Isim { get { return m_strIsim.Trim(); } set { m_strIsim = value.Trim(); } }
        internal string Soyad { get { return m_strSoyad.Trim(); } set { m_strSoyad = value.Trim(); } }
        internal string VergiDairesi { get { return m_strVergiDairesi.Trim(); } set { m_strVergiDairesi = value.Trim(); } }
        internal string VergiNo { get { return m_strVergiNo.Trim(); } set { m_strVergiNo = value.Trim(); } }
        internal string TCKimlikNo { get { return m_strTCKimlikNo.Trim(); } set { m_strTCKimlikNo = value.Trim(); } }
        internal string Yetkili { get { return m_strYetkili.Trim(); } set { m_strYetkili = value.Trim(); } }
        internal string Adres { get { return m_strAdres.Trim(); } set { m_strAdres = value.Trim(); } }
        internal string Ilce { get { return m_strIlce.Trim(); } set { m_strIlce = value.Trim(); } }
        internal string Il { get { return m_strIl.Trim(); } set { m_strIl = value.Trim(); } }
        internal string PostaKodu { get { return m_strPostaKodu.Trim(); } set { m_strPostaKodu = value.Trim(); } }
        internal string UlkeKodu { get { return m_strUlkeKodu.Trim(); } set { m_strUlkeKodu = value.Trim(); } }
        internal string Telefon { get { return m_strTelefon.Trim(); } set { m_strTelefon = value.Trim(); } }
        internal string Faks { get { return m_strFaks.Trim(); } set { m_strFaks = value.Trim(); } }
        internal string GSM { get { return m_strGSM.Trim(); } set { m_strGSM = value.Trim(); } }
        internal string EPosta { get { return m_strEPosta.Trim(); } set { m_strEPosta = value.Trim(); } }
        internal string Bolge { get { return m_strBolge.Trim(); } set { m_strBolge = value.Trim(); } }
        internal double KrediLimiti { get { return m_dblKrediLimiti; } set { m_dblKrediLimiti = value; } }
        internal double RiskLimiti { get { return m_dblRiskLimiti; } set { m_dblRiskLimiti = value; } }
        internal int VadeGun { get { return m_intVadeGun; } set { m_intVadeGun = value; } }
        internal CariOdemeGun OdemeGun { get { return m_objOdemeGun; } set { m_objOdemeGun = value; } }
        internal string OzelKod1 { get { return m_strOzelKod1.Trim(); } set { m_strOzelKod1 = value.Trim(); } }
        internal string OzelKod2 { get { return m_strOzelKod2.Trim(); } set { m_strOzelKod2 = value.Trim(); } }
        internal string OzelKod3 { get { return m_strOzelKod3.Trim(); } set { m_strOzelKod3 = value.Trim(); } }
        internal string OzelKod4 { get { return m_strOzelKod4.Trim(); } set { m_strOzelKod4 = value.Trim(); } }
        internal string OzelKod5 { get { return m_strOzelKod5.Trim(); } set { m_strOzelKod5 = value.Trim(); } }
        internal CariKDVSekli KDVSekli { get { return m_objKDVSekli; } set { m_objKDVSekli = value; } }
        internal string MHKAlici { get { return m_strMHKAlici.Trim(); } set { m_strMHKAlici = value.Trim(); } }
        internal string MHKSatici { get { return m_strMHKSatici.Trim(); } set { m_strMHKSatici = value.Trim(); } }
        internal bool CariAktif { get { return m_blnCariAktif; } set { m_blnCariAktif = value; } }
        internal bool CariRapor { get { return m_blnCariRapor; } set { m_blnCariRapor = value; } }
        internal int EFatura { get { return m_intEFatura; } set { m_intEFatura = value; } }
        internal string EFaturaAlias { get { return m_strEFaturaAlias.Trim(); } set { m_strEFaturaAlias = value.Trim(); } }
        internal int EIrsaliye { get { return m_intEIrsaliye; } set { m_intEIrsaliye = value; } }
        internal string EIrsaliyeAlias { get { return m_strEIrsaliyeAlias.Trim(); } set { m_strEIrsaliyeAlias = value.Trim(); } }
        /// <summary>
        /// This and HizmetNo store and return values untrimmed, unlike the other string properties.
        /// </summary>
        internal string CevreselParametre { get { return m_strCevreselParametre; } set { m_strCevreselParametre = value; } }
        internal bool Siparis { get { return m_blnSiparis; } set { m_blnSiparis = value; } }
        internal string HizmetNo { get { return m_strHizmetNo; } set { m_strHizmetNo = value; } }
        /// <summary>
        /// Chooses a rule set by TCKimlikNo. When it is blank, ResmiUnvan, VergiNo and VergiDairesi
        /// must be non-blank; otherwise Isim and Soyad must be. In both cases Ilce, Il and UlkeKodu
        /// must be non-blank. Each check trims first, so whitespace counts as blank. Example:
        /// TCKimlikNo "" with ResmiUnvan set but VergiNo "  " gives false.
        /// </summary>
        internal bool FaturaBilgi
        {
            get
            {
                bool isCompany = (m_strTCKimlikNo.Trim() == "");
                //check parameters
                if (isCompany)
                {
                    if (m_strResmiUnvan.Trim() == "" || m_strVergiNo.Trim() == "" || m_strVergiDairesi.Trim() == "")
                        return false;
                }
                if (!isCompany)
                {
                    if (m_strIsim.Trim() == "" || m_strSoyad.Trim() == "")
                        return false;
                }
                // UlkeKodu starts as "TR" from Init, so a fresh object passes that part unless the
                // value is cleared.
                if (m_strIlce.Trim() == "" || m_strIl.Trim() == "" || m_strUlkeKodu.Trim() == "")
                    return false;
                return true;
            }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Gives every field a non-null value, which the trimming getters need to avoid throwing.
        /// Load overwrites only columns that are not DBNull, so a null column keeps the value set
        /// here.
        /// </summary>
        void Init()
        {
            m_lngID = 0;
            m_strKod = "";
            m_objTip = CariTipi.Cari;
            m_strKisaUnvan = "";
            m_strResmiUnvan = "";
            m_strIsim = "";
            m_strSoyad = "";
            m_strVergiDairesi = "";
            m_strVergiNo = "";
            m_strTCKimlikNo = "";
            m_strYetkili = "";
            m_strAdres = "";
            m_strIlce = "";
            m_strIl = "";
            m_strPostaKodu = "";
            m_strUlkeKodu = "TR";
            m_strTelefon = "";
            m_strFaks = "";
            m_strGSM = "";
            m_strEPosta = "";
            m_strBolge = "";
            m_dblKrediLimiti = 0;
            m_dblRiskLimiti = 0;
            m_intVadeGun = 0;
            m_objOdemeGun = CariOdemeGun.Gunluk;
            m_strOzelKod1 = "";
            m_strOzelKod2 = "";
            m_strOzelKod3 = "";
            m_strOzelKod4 = "";
            m_strOzelKod5 = "";
            m_objKDVSekli = CariKDVSekli.Yok;
            m_strMHKAlici = "";
            m_strMHKSatici = "";
            m_blnCariAktif = true;
            m_blnCariRapor = true;
            m_intEFatura = 0;
            m_strEFaturaAlias = "";
            m_intEIrsaliye = 0;
            m_strEIrsaliyeAlias = "";
            m_strCevreselParametre = "";
            m_blnSiparis = false;
            m_strHizmetNo = "";
        }

        internal CariKart()
        {
            Init();
        }

        /// <summary>
        /// Sets ID and Kod without touching the database. InUse uses the ID and Save and Delete use
        /// the Kod, so the two must belong to the same row.
        /// </summary>
        internal CariKart(long ID, string Kod)
        {
            Init();

            m_lngID = ID;
            m_strKod = Kod.Trim();
        }

        /// <summary>
        /// Loads by Kod inside the caller's transaction, doubling single quotes so the value fits
        /// in the SQL literal ("a'b" becomes 'a''b'). Load's ResultInfo is discarded, so a missing
        /// row or a failed select leaves Init's defaults with only Kod set. ID stays 0 in that
        /// case, which is how callers can tell.
        /// </summary>
        internal CariKart(SqlConnection scn, SqlTransaction trn, string Kod)
        {
            Init();

            m_strKod = Kod.Trim();
            Load(scn, trn, "Kod='" + m_strKod.ToString().Replace("'", "''") + "'");
        }

        #endregion
        #region General Methods

        /// <summary>
        /// Appends SqlWhere verbatim after "where", so callers must quote any values in it; an
        /// empty SqlWhere selects the whole table. Only the first returned row is copied. The
        /// result is success with Data.Found or Data.NotFound, and failure with DB.SqlSelect only
        /// when ExecuteReader throws a SqlException.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string ret = "";

            //connections
            //
            string str = "select * from CariKart";
            if (SqlWhere != "")
                str = str + " where " + SqlWhere;
            str = str + ";";
            SqlCommand scm = new SqlCommand(str, scn, trn);
            SqlDataReader rd;
            try
            { rd = scm.ExecuteReader(); }
            catch (SqlException e)
            {
                scm.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }
            //store info
            //
            if (rd.Read())
            {
                // Copies a column only when it is not DBNull, so a null column leaves the value
                // from Init or from an earlier Load on the same object.
                ret = "Data.Found";
                // These unboxing casts need exact column types: bigint for ID, float for
                // KrediLimiti and RiskLimiti, int for the int fields and bit for the bool fields.
                // Any other type throws InvalidCastException, which nothing here catches.
                if (rd["ID"] != DBNull.Value) m_lngID = (long)rd["ID"];
                if (rd["Kod"] != DBNull.Value) m_strKod = rd["Kod"].ToString();
                if (rd["Tip"] != DBNull.Value) m_objTip = (CariTipi)rd["Tip"];
                if (rd["KisaUnvan"] != DBNull.Value) m_strKisaUnvan = rd["KisaUnvan"].ToString();
                if (rd["ResmiUnvan"] != DBNull.Value) m_strResmiUnvan = rd["ResmiUnvan"].ToString();
                if (rd["Isim"] != DBNull.Value) m_strIsim = rd["Isim"].ToString();
                if (rd["Soyad"] != DBNull.Value) m_strSoyad = rd["Soyad"].ToString();
                if (rd["VergiDairesi"] != DBNull.Value) m_strVergiDairesi = rd["VergiDairesi"].ToString();
                if (rd["VergiNo"] != DBNull.Value) m_strVergiNo = rd["VergiNo"].ToString();
                if (rd["TCKimlikNo"] != DBNull.Value) m_strTCKimlikNo = rd["TCKimlikNo"].ToString();
                if (rd["Yetkili"] != DBNull.Value) m_strYetkili = rd["Yetkili"].ToString();
                if (rd["Adres"] != DBNull.Value) m_strAdres = rd["Adres"].ToString();
                if (rd["Ilce"] != DBNull.Value) m_strIlce = rd["Ilce"].ToString();
                if (rd["Il"] != DBNull.Value) m_strIl = rd["Il"].ToString();
                if (rd["PostaKodu"] != DBNull.Value) m_strPostaKodu = rd["PostaKodu"].ToString();
                if (rd["UlkeKodu"] != DBNull.Value) m_strUlkeKodu = rd["UlkeKodu"].ToString();
                if (rd["Telefon"] != DBNull.Value) m_strTelefon = rd["Telefon"].ToString();
                if (rd["Faks"] != DBNull.Value) m_strFaks = rd["Faks"].ToString();
                if (rd["GSM"] != DBNull.Value) m_strGSM = rd["GSM"].ToString();
                if (rd["EPosta"] != DBNull.Value) m_strEPosta = rd["EPosta"].ToString();
                if (rd["Bolge"] != DBNull.Value) m_strBolge = rd["Bolge"].ToString();
                if (rd["KrediLimiti"] != DBNull.Value) m_dblKrediLimiti = (double)rd["KrediLimiti"];
                if (rd["RiskLimiti"] != DBNull.Value) m_dblRiskLimiti = (double)rd["RiskLimiti"];
                if (rd["VadeGun"] != DBNull.Value) m_intVadeGun = (int)rd["VadeGun"];
                if (rd["OdemeGun"] != DBNull.Value) m_objOdemeGun = (CariOdemeGun)rd["OdemeGun"];
                if (rd["OzelKod1"] != DBNull.Value) m_strOzelKod1 = rd["OzelKod1"].ToString();
                if (rd["OzelKod2"] != DBNull.Value) m_strOzelKod2 = rd["OzelKod2"].ToString();
                if (rd["OzelKod3"] != DBNull.Value) m_strOzelKod3 = rd["OzelKod3"].ToString();
                if (rd["OzelKod4"] != DBNull.Value) m_strOzelKod4 = rd["OzelKod4"].ToString();
                if (rd["OzelKod5"] != DBNull.Value) m_strOzelKod5 = rd["OzelKod5"].ToString();
                if (rd["KDVSekli"] != DBNull.Value) m_objKDVSekli = (CariKDVSekli)rd["KDVSekli"];
                if (rd["MHKAlici"] != DBNull.Value) m_strMHKAlici = rd["MHKAlici"].ToString();
                if (rd["MHKSatici"] != DBNull.Value) m_strMHKSatici = rd["MHKSatici"].ToString();
                if (rd["CariAktif"] != DBNull.Value) m_blnCariAktif = (bool)rd["CariAktif"];
                if (rd["CariRapor"] != DBNull.Value) m_blnCariRapor = (bool)rd["CariRapor"];
                if (rd["EFatura"] != DBNull.Value) m_intEFatura = (int)rd["EFatura"];
                if (rd["EFaturaAlias"] != DBNull.Value) m_strEFaturaAlias = rd["EFaturaAlias"].ToString();
                if (rd["EIrsaliye"] != DBNull.Value) m_intEIrsaliye = (int)rd["EIrsaliye"];
                if (rd["EIrsaliyeAlias"] != DBNull.Value) m_strEIrsaliyeAlias = rd["EIrsaliyeAlias"].ToString();
                if (rd["CevreselParametre"] != DBNull.Value) m_strCevreselParametre = rd["CevreselParametre"].ToString();
                if (rd["Siparis"] != DBNull.Value) m_blnSiparis = (bool)rd["Siparis"];
                if (rd["HizmetNo"] != DBNull.Value) m_strHizmetNo = rd["HizmetNo"].ToString();
            }
            else
                ret = "Data.NotFound";
            //dispose to objects
            //
            rd.Close();
            // Closing the reader frees the connection for the next command the caller runs in the
            // transaction.
            rd.Dispose();
            return new ResultInfo(true, ret, null);
        }

        /// <summary>
        /// Upserts by Kod: it fills a DataTable with the rows whose Kod equals m_strKod, then adds
        /// a new row or edits the first existing one, and SqlCommandBuilder generates the matching
        /// INSERT or UPDATE. After the write it reads the identity on insert and requires a nonzero
        /// ID. It then saves a NesneKayit entry marked Yeni or Degisti, whose ResultInfo becomes
        /// Save's result.
        /// </summary>
        internal ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            NesneKayit.KayitIslemTipi save_type;
            save_type = NesneKayit.KayitIslemTipi.Yeni;
            // Error code reported if da.Update fails, set to DB.SqlInsert or DB.SqlUpdate by the
            // branch taken.
            string ret_err;
            ret_err = "";
            bool update_mode;
            update_mode = false;

            //connections
            //
            SqlDataAdapter da = new SqlDataAdapter("select * from " + "CariKart" + " where Kod=@Kod", scn);
            da.SelectCommand.Parameters.AddWithValue("@Kod", m_strKod.ToString());
            SqlCommandBuilder cb = new SqlCommandBuilder(da);
            // SqlClient refuses a command on a connection with a pending local transaction unless
            // the command carries that transaction, so the select and both generated commands are
            // given trn.
            da.SelectCommand.Transaction = trn;
            //get the row for update
            //
            DataTable dt = new DataTable();
            try
            { da.Fill(dt); }
            catch (SqlException e)
            {
                dt.Dispose();
                cb.Dispose();
                da.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", e);
            }
            DataRow dr;
            // With no matching row, a new DataRow is created from the filled table's schema, so it
            // already has every CariKart column.
            if (dt.Rows.Count <= 0)
            {
                //new entry
                ret_err = "DB.SqlInsert";
                da.InsertCommand = cb.GetInsertCommand();
                da.InsertCommand.Transaction = trn;
                dr = dt.NewRow();
            }
            else
            {
                //update to existing entry
                save_type = NesneKayit.KayitIslemTipi.Degisti;
                ret_err = "DB.SqlUpdate";
                update_mode = true;
                da.UpdateCommand = cb.GetUpdateCommand();
                da.UpdateCommand.Transaction = trn;
                // Only the first matching row is edited; any further rows with the same Kod are
                // left unchanged.
                dr = dt.Rows[0];
            }
            //add data to rows
            //
            dr["ID"] = m_lngID;
            dr["Kod"] = m_strKod;
            dr["Tip"] = m_objTip;
            dr["KisaUnvan"] = m_strKisaUnvan;
            dr["ResmiUnvan"] = m_strResmiUnvan;
            dr["Isim"] = m_strIsim;
            dr["Soyad"] = m_strSoyad;
            dr["VergiDairesi"] = m_strVergiDairesi;
            dr["VergiNo"] = m_strVergiNo;
            dr["TCKimlikNo"] = m_strTCKimlikNo;
            dr["Yetkili"] = m_strYetkili;
            dr["Adres"] = m_strAdres;
            dr["Ilce"] = m_strIlce;
            dr["Il"] = m_strIl;
            dr["PostaKodu"] = m_strPostaKodu;
            dr["UlkeKodu"] = m_strUlkeKodu;
            dr["Telefon"] = m_strTelefon;
            dr["Faks"] = m_strFaks;
            dr["GSM"] = m_strGSM;
            dr["EPosta"] = m_strEPosta;
            dr["Bolge"] = m_strBolge;
            dr["KrediLimiti"] = m_dblKrediLimiti;
            dr["RiskLimiti"] = m_dblRiskLimiti;
            dr["VadeGun"] = m_intVadeGun;
            dr["OdemeGun"] = m_objOdemeGun;
            dr["OzelKod1"] = m_strOzelKod1;
            dr["OzelKod2"] = m_strOzelKod2;
            dr["OzelKod3"] = m_strOzelKod3;
            dr["OzelKod4"] = m_strOzelKod4;
            dr["OzelKod5"] = m_strOzelKod5;
            dr["KDVSekli"] = m_objKDVSekli;
            dr["MHKAlici"] = m_strMHKAlici;
            dr["MHKSatici"] = m_strMHKSatici;
            dr["CariAktif"] = m_blnCariAktif;
            dr["CariRapor"] = m_blnCariRapor;
            dr["EFatura"] = m_intEFatura;
            dr["EFaturaAlias"] = m_strEFaturaAlias;
            dr["EIrsaliye"] = m_intEIrsaliye;
            dr["EIrsaliyeAlias"] = m_strEIrsaliyeAlias;
            dr["CevreselParametre"] = m_strCevreselParametre;
            dr["Siparis"] = m_blnSiparis;
            dr["HizmetNo"] = m_strHizmetNo;

            // The existing row already belongs to dt and was marked Modified by the edits, so only
            // a new row has to be added.
            if (!update_mode) dt.Rows.Add(dr);
            //update sink
            //
            try
            {
                // Update runs the command set in the chosen branch for the changed row.
                da.Update(dt);
                dt.AcceptChanges();
            }
            catch (SqlException e)
            {
                dt.Dispose();
                cb.Dispose();
                da.Dispose();
                return new ResultInfo(false, ret_err, e);
            }
            //dispose of temporary objects
            //
            dt.Dispose();
            cb.Dispose();
            da.Dispose();
            //check ID column
            //
            object ret_val;
            ret_val = null;
            // An inserted row got its key from an identity column, so the key is read back inside
            // the same transaction; an update keeps the object's own ID.
            if (!update_mode)
            {
                // select @@IDENTITY returns NULL when the session has generated no identity value,
                // which leaves m_lngID unchanged.
                SqlCommand cmd = new SqlCommand("select @@IDENTITY", scn, trn);
                try
                {
                    ret_val = cmd.ExecuteScalar();
                }
                catch (SqlException e)
                {
                    cmd.Dispose();
                    return new ResultInfo(false, "0 ID", e);
                }
            }
            // On update ret_val stays null and the object's own ID is kept. An update from an
            // object with ID 0 therefore returns the 0 ID failure after the row was already
            // written in trn, so the caller decides whether to roll back.
            if (ret_val != null && ret_val != DBNull.Value)
                m_lngID = Convert.ToInt64(ret_val);
            if (m_lngID == 0)
                return new ResultInfo(false, "0 ID", null);
            //save link
            //
            NesneKayit nk = new NesneKayit("Cari", m_objTip.ToString(), m_lngID);
            nk.KayitIslem = save_type;
            nk.KayitZamani = DateTime.Now;
            return nk.Save(scn, trn);
        }

        /// <summary>
        /// Probes tables one at a time for references to m_lngID and stops at the first hit. Each
        /// probe yields 1 or 0, so the result is 0 when nothing refers to the record, 1 when
        /// something does, and -1 when any query throws. Test for a value greater than zero, not
        /// for a count.
        /// </summary>
        internal long InUse(SqlConnection scn, SqlTransaction trn)
        {
            long ret = 0;

            // One command is reused for every probe by replacing its CommandText. Because it is
            // bound to trn, the probes see rows this transaction has written but not yet
            // committed.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.Connection = scn;
            cmd.Transaction = trn;

            try
            {
                //kasa bankada mevcut mu
                cmd.CommandText = "if exists (select top 1 * from KasaBanka where RefCariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //girişte mevcut mu
                cmd.CommandText = "if exists (select top 1 * from StokDepo where CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //tezgahta mevcut mu
                cmd.CommandText = "if exists (select top 1 * from AracKarti where TezgahID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //güzergahta mevcut mu
                cmd.CommandText = "if exists (select top 1 * from AracGuzergahDetay where CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //cari durumda mevcut mu
                cmd.CommandText = "if exists (select top 1 * from CariDurum where (ToplamBorc!=0 or ToplamAlacak!=0 or ToplamRiskBorc!=0 or ToplamRiskAlacak!=0) and CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                // A CariDurum row counts only when at least one of its four totals is nonzero, so
                // a row whose totals are all 0 does not mark the record as in use.
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //cari bagli mevcut mu
                cmd.CommandText = "if exists (select top 1 * from NesneBaglanti where Modul='Cari' and KaynakTip='CariKart' and HedefTip like 'UstCari%' and HedefID=" + m_lngID.ToString() + ") select 1 else select 0;";
                // LIKE 'UstCari%' matches any HedefTip that begins with that text.
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //fiyatlarda mevcut mu
                cmd.CommandText = "if exists (select top 1 * from StokFiyat where CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //personel hareketlerde mevcut mu
                cmd.CommandText = "if exists (select top 1 * from PersonelHareket where PersonelID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //çek senet hareketlerde mevcut mu
                cmd.CommandText = "if exists (select top 1 * from CekSenetHareket where CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //çek senet hareketlerde mevcut mu
                cmd.CommandText = "if exists (select top 1 * from CekSenetHareket where KarsiCariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //fatura irsaliyelerde mevcut mu
                cmd.CommandText = "if exists (select top 1 * from IrsaliyeFatura where CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //evraklarda mevcut mu
                cmd.CommandText = "if exists (select top 1 * from CariEvrak where CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //cari hareketlerde mevcut mu
                cmd.CommandText = "if exists (select top 1 * from CariHareket where (CariID=" + m_lngID.ToString() + " or KarsiCariID=" + m_lngID.ToString() + ")) select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //irsaliye evrak kalemlerde mevcut mu
                cmd.CommandText = "if exists (select top 1 * from EvrakKalem where CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //sevkiyatlarda mevcut mu
                cmd.CommandText = "if exists (select top 1 * from SevkiyatKayit where CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //sevkiyat sürücülerinde mevcut mu
                cmd.CommandText = "if exists (select top 1 * from SevkiyatKayit where SurucuID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //havuzlarda mevcut mu
                cmd.CommandText = "if exists (select top 1 * from HavuzIslem where CariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //havuz carilerinde mevcut mu
                cmd.CommandText = "if exists (select top 1 * from HavuzCari where KarsiCariID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
                if (ret > 0)
                {
                    cmd.Dispose();
                    return ret;
                }

                //stok işlemlerde mevcut mu
                cmd.CommandText = "if exists (select top 1 * from StokIslem where DepoID=" + m_lngID.ToString() + ") select 1 else select 0;";
                ret += Convert.ToInt64(cmd.ExecuteScalar());
            }
            catch
            {
                cmd.Dispose();
                return -1;
            }

            cmd.Dispose();
            return ret;
        }

        /// <summary>
        /// Deletes by Kod rather than ID, then writes a Silindi NesneKayit entry with m_objTip and
        /// m_lngID in the same transaction and returns that entry's ResultInfo. The affected-row
        /// count is not checked, so a Kod with no matching row still counts as success and still
        /// gets the entry. InUse is not called here; callers call it first and delete only when it
        /// returns 0.
        /// </summary>
        internal ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            SqlCommand cmd = new SqlCommand("delete from " + "CariKart" + " where Kod=@Kod", scn, trn);
            cmd.Parameters.AddWithValue("@Kod", m_strKod.ToString());
            try
            { cmd.ExecuteNonQuery(); }
            catch (SqlException e)
            {
                cmd.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", e);
            }
            cmd.Dispose();
            //save link
            //
            NesneKayit nk = new NesneKayit("Cari", m_objTip.ToString(), m_lngID);
            nk.KayitIslem = NesneKayit.KayitIslemTipi.Silindi;
            nk.KayitZamani = DateTime.Now;
            return nk.Save(scn, trn);
        }

        #endregion
    }
}
