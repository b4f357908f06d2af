/*
 * Holds a service session's state and its database plumbing. A Servis either logs in through its
 * constructor, which checks the user in the central database and builds the firm connection
 * string, or attaches through PUMA to a firm connection the caller already has open; Kontrol then
 * gates later calls. Work runs on a shared connection and optional transaction, which Baslat opens
 * or Surdur adopts and Bitir ends. Baglan/BaglantiKapat and BlokBaslat/BlokBitir create per-call
 * connections and transactions and close them only when they are not the shared ones. Failures are
 * reported as a Sonuc stored in m_objSonuc, and the HavuzIslem methods delete or renumber rows
 * only after EntegreDurum finds nothing integrated.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Security.Cryptography;
using fenbeRel;

namespace fenbeRel
{
    class NesneKayitList : List<NesneKayit>
    {
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// Replaces the list's contents with matching rows. SqlWhere and SqlOrder are pasted in as
        /// SQL text, and an empty string omits that clause, so ("NesneID=5", "") runs "select *
        /// from NesneKayit where NesneID=5;". On success Info holds the row count as text; on a
        /// SqlException the list stays empty and Info is "DB.SqlSelect".
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            Init();

            string selqry;
            string recknt = "0";

            selqry = @"select * from NesneKayit";

            if (SqlWhere != "") selqry += @" where " + SqlWhere;
            if (SqlOrder != "") selqry += @" order by " + SqlOrder;
            selqry += ";";

            DataTable reader = new DataTable();
            SqlDataAdapter dad = new SqlDataAdapter(selqry, scn);
            // When scn has an open transaction, SqlClient rejects commands not enlisted in it, so
            // trn must be that transaction; it may be null when none is open.
            dad.SelectCommand.Transaction = trn;

            try
            {
                dad.Fill(reader);
            }
            catch (SqlException er)
            {
                reader.Dispose();
                dad.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", er);
            }

            dad.Dispose();

            recknt = reader.Rows.Count.ToString();

            foreach (DataRow dr in reader.Rows)
            {
                NesneKayit tmp = null;

                // The three key columns are cast directly, so a NULL in any of them throws
                // InvalidCastException; only the later columns are checked for DBNull.
                tmp = new NesneKayit(
                    (string)dr["KayitTip"],
                    (string)dr["NesneTip"],
                    (long)dr["NesneID"]
                );

                if (dr["KayitZamani"] != System.DBNull.Value) tmp.KayitZamani = (System.DateTime)dr["KayitZamani"];
                // Unboxing to the enum works only if the stored value has the enum's underlying
                // type.
                if (dr["KayitIslem"] != System.DBNull.Value) tmp.KayitIslem = (NesneKayit.KayitIslemTipi)dr["KayitIslem"];

                this.Add(tmp);
            }

            reader.Dispose();
            return new ResultInfo(true, recknt, null);
        }

        /// <summary>
        /// Linear scan for the first item whose three key fields all match; returns -1 when none
        /// does.
        /// </summary>
        internal int IndexOf(string KayitTip, string NesneTip, long NesneID)
        {
            bool isFound;

            foreach (NesneKayit item in this)
            {
                isFound = true;
                if (item.KayitTip != KayitTip) isFound = false;
                if (item.NesneTip != NesneTip) isFound = false;
                if (item.NesneID != NesneID) isFound = false;
                if (isFound) return this.IndexOf(item);

            }
            return -1;
        }

        internal virtual NesneKayit this[string KayitTip, string NesneTip, long NesneID]
        {
            get
            {
                int i = this.IndexOf(KayitTip, NesneTip, NesneID);
                if (i < 0) return null;
                else return this[i];
            }
        }
    }

    class ParametreList : List<Parametre>
    {
        internal void Init()
        {
            Clear();
        }

        /// <summary>
        /// Same pattern as NesneKayitList.Load, with rows keyed by Modul and Kod.
        /// </summary>
        internal ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            Init();

            string selqry;
            string recknt = "0";

            selqry = @"select * from Parametre";

            if (SqlWhere != "") selqry += @" where " + SqlWhere;
            if (SqlOrder != "") selqry += @" order by " + SqlOrder;
            selqry += ";";

            DataTable reader = new DataTable();
            SqlDataAdapter dad = new SqlDataAdapter(selqry, scn);
            dad.SelectCommand.Transaction = trn;

            try
            {
                dad.Fill(reader);
            }
            catch (SqlException er)
            {
                reader.Dispose();
                dad.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", er);
            }

            dad.Dispose();

            recknt = reader.Rows.Count.ToString();

            foreach (DataRow dr in reader.Rows)
            {
                Parametre tmp = null;

                tmp = new Parametre(
                    (string)dr["Modul"],
                    (string)dr["Kod"]
                );

                if (dr["Baslik"] != System.DBNull.Value) tmp.Baslik = (string)dr["Baslik"];
                if (dr["VeriTipi"] != System.DBNull.Value) tmp.VeriTipi = (string)dr["VeriTipi"];
                if (dr["MetinDeger"] != System.DBNull.Value) tmp.MetinDeger = (string)dr["MetinDeger"];
                // The cast needs a SQL float column (CLR double); other numeric column types throw
                // InvalidCastException.
                if (dr["SayisalDeger"] != System.DBNull.Value) tmp.SayisalDeger = (double)dr["SayisalDeger"];
                if (dr["TarihSaatDeger"] != System.DBNull.Value) tmp.TarihSaatDeger = (System.DateTime)dr["TarihSaatDeger"];

                this.Add(tmp);
            }

            reader.Dispose();
            return new ResultInfo(true, recknt, null);
        }

        internal int IndexOf(string Modul, string Kod)
        {
            bool isFound;

            foreach (Parametre item in this)
            {
                isFound = true;
                if (item.Modul != Modul) isFound = false;
                if (item.Kod != Kod) isFound = false;
                if (isFound) return this.IndexOf(item);

            }
            return -1;
        }

        internal virtual Parametre this[string Modul, string Kod]
        {
            get
            {
                int i = this.IndexOf(Modul, Kod);
                if (i < 0) return null;
                else return this[i];
            }
        }
    }

    /// <summary>
    /// Result of a list Load: Info carries the row count as text on success or the failing step's
    /// name otherwise, and Error holds the caught exception.
    /// </summary>
    class ResultInfo
    {
        bool m_blnSuccess;
        string m_strInfo;
        Exception m_excError;

        internal bool Success
        {
          	get { return m_blnSuccess;  }
          	set { m_blnSuccess = value;  }
        }

        internal string Info
        {
            get { return m_strInfo; }
            set { m_strInfo = value; }
        }

        internal Exception Error
        {
            get { return m_excError; }
            set { m_excError = value; }
        }

        internal ResultInfo(bool SuccessData, string InfoData, Exception ErrorData)
        {
            m_blnSuccess = SuccessData;
            m_strInfo = InfoData;
            m_excError = ErrorData;
        }
    }

    /// <summary>
    /// Immutable outcome handed to callers. On success HataKodu and HataMesaj are empty; otherwise
    /// HataKodu holds a short category such as "MSSQL".
    /// </summary>
    public class Sonuc
    {
        public bool Tamam { get; }
        public string HataKodu { get; }
        public string HataMesaj { get; }

        public Sonuc(bool tamam, string hatakodu, string hatamesaj)
        {
            this.Tamam = tamam;
            this.HataKodu = hatakodu;
            this.HataMesaj = hatamesaj;
        }
    }

    public class Servis
    {
        /// <summary>
        /// Concatenated MetinDeger values of the central parameters with TMP01607='PL', in TMP00597
        /// order; LisansKontrol reads it.
        /// </summary>
        string m_strPL;
        string m_strConStr;
        string m_strConStrMerkez;
        string m_strDBName;
        string m_strFirma;
        int m_intYil;
        int m_intSevkSayiAracSevk;
        int m_intSevkSayiSevkiyat;

        /// <summary>
        /// Shared connection and transaction, set by Baslat, Surdur or PUMA and cleared by Bitir;
        /// Baglan and BlokBaslat return these instead of opening new ones.
        /// </summary>
        internal SqlConnection m_objScn;
        internal SqlTransaction m_objTrn;
        internal string m_strKaynak;
        internal Sonuc m_objSonuc;
        internal MerkezKullanici m_objKullanici;
        /// <summary>
        /// Maps a unit code (the part of a Stok parameter Kod after "Birim.") to its decimal
        /// places; BirimOndalik falls back to a default for units not in it.
        /// </summary>
        internal Dictionary<string, int> m_dicBirimOndalik;

        internal int BirimOndalik(string birim, int varsayilan)
        {
            if(!m_dicBirimOndalik.ContainsKey(birim)) return varsayilan;
            return m_dicBirimOndalik[birim];
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made through it affect
        /// BirimOndalik.
        /// </summary>
        public Dictionary<string, int> Ondalik
        {
          	get { return m_dicBirimOndalik;  }
        }

        internal Sonuc Tamam()
        {
            return new Sonuc(true, "", "");
        }

        /// <summary>
        /// Each Hata method builds a failed Sonuc with a fixed category and message, which callers
        /// store in m_objSonuc.
        /// </summary>
        internal Sonuc HataServis()
        {
            return new Sonuc(false, "Servis", "Servis kontrol hatası");
        }

        internal Sonuc HataParametre()
        {
            return new Sonuc(false, "Parametre", "Eksik veya hatalı parametre girişi");
        }

        internal Sonuc HataSQL(SqlException se)
        {
            return new Sonuc(false, "MSSQL", se.Message);
        }

        internal Sonuc HataKullanici()
        {
            return new Sonuc(false, "Kullanici", "Tanımsız kullanıcı adı veya şifre");
        }

        internal Sonuc HataYetki()
        {
            return new Sonuc(false, "Yetki", "Yetersiz yetki");
        }

        internal Sonuc HataEntegrasyon()
        {
            return new Sonuc(false, "Entegrasyon", "Entegrasyon kaydı oluşturulamadı");
        }

        internal Sonuc HataEntegrasyonStok()
        {
            return new Sonuc(false, "EntegrasyonStok", "Entegrasyon stok kaydı oluşturulamadı");
        }

        internal Sonuc HataEntegrasyonCari()
        {
            return new Sonuc(false, "EntegrasyonCari", "Entegrasyon cari kaydı oluşturulamadı");
        }

        public string Firma
        {
          	get { return m_strFirma;  }
        }

        public int Yil
        {
          	get { return m_intYil;  }
        }

        public int SevkSayiAracSevk
        {
          	get { return m_intSevkSayiAracSevk;  }
        }

        public int SevkSayiSevkiyat
        {
          	get { return m_intSevkSayiSevkiyat;  }
        }

        public Sonuc Sonuc
        {
          	get { return m_objSonuc; }
        }

        /// <summary>
        /// Logs in against two databases. Bad parameters, connection errors and wrong credentials
        /// set m_objSonuc and return before any connection string or user is stored, so Kontrol
        /// fails afterwards.
        /// </summary>
        public Servis(string constr, string firma, int yil, string kullaniciadi, string sifre, string kaynak)
        {
            m_strPL = "";
            m_strConStr = "";
            m_strConStrMerkez = "";
            m_strDBName = "";
            m_strFirma = "";

            DateTime now = DateTime.Now;
            m_intYil = now.Year;
            m_intSevkSayiAracSevk = 10;
            m_intSevkSayiSevkiyat = 10;

            m_strKaynak = "";
            m_objSonuc = new Sonuc(true, "", "");
            m_dicBirimOndalik = new Dictionary<string, int>();
            m_blnPUMA = false;

            m_strPL = "";
            m_strConStr = "";
            m_strConStrMerkez = "";
            m_strDBName = "";
            m_strFirma = "";
            now = DateTime.Now;
            m_intYil = now.Year;
            m_strKaynak = "";
            m_objScn = null;
            m_objTrn = null;
            m_objKullanici = null;
            m_dicBirimOndalik.Clear();

            // sifre is compared untrimmed, so a password made of spaces passes this check while a
            // blank user name does not.
            if (constr.Trim() == "" || firma.Trim() == "" || kullaniciadi.Trim() == "" || sifre == "")
            {
                m_objSonuc = this.HataParametre();
                return;
            }

            // A user name that Araclar.MetinBuyutEN maps to "ADMIN" is refused as a parameter
            // error.
            if (Araclar.MetinBuyutEN(kullaniciadi) == "ADMIN")
            {
                m_objSonuc = this.HataParametre();
                return;
            }

            int _yil = yil;
            string _constr = constr;
            // Firm database name: firma "abc" with year yyyy gives "puma_abc_yyyy". The prefix is
            // not doubled when firma already starts with "puma_".
            string contxt = firma + "_" + _yil.ToString();
            if (!contxt.StartsWith("puma_")) contxt = "puma_" + contxt;

            // Removes any existing Initial Catalog entry up to and including its semicolon, then
            // appends the firm catalog. For example, "Server=s;Initial Catalog=x;User ID=u"
            // becomes "Server=s;User ID=u;Initial Catalog=puma_abc_yyyy". The index is found in
            // the MetinBuyutEN result but cut from the original, so both must have equal length.
            int i1 = Araclar.MetinBuyutEN(_constr).IndexOf("INITIAL CATALOG=");
            if (i1 >= 0)
            {
                int i2 = _constr.IndexOf(";", i1);
                if (i2 >= 0) _constr = _constr.Substring(0, i1) + _constr.Substring(i2 + 1);
                else _constr = _constr.Substring(0, i1);
            }
            if (!_constr.EndsWith(";")) _constr += ";";
            _constr += "Initial Catalog=" + contxt;

            // Every occurrence of the firm database name, including the one just appended, is
            // replaced by pumaMerkez to address the central database.
            string _constrmerkez = _constr.Replace(contxt, "pumaMerkez");
            SqlConnection conn;
            MerkezKullanici kullanici = null;
            ParametreList pl;

            conn = new SqlConnection(_constrmerkez);
            try
            {
                conn.Open();
            }
            catch (SqlException er)
            {
                m_objSonuc = this.HataSQL(er);
                conn.Dispose();
                return;
            }

            m_intSevkSayiAracSevk = Araclar.PrmAracSevk_SevkSayi(conn, null);
            m_intSevkSayiSevkiyat = Araclar.PrmSevkiyat_SevkSayi(conn, null);

            // Looks the user up by name only; the password is compared later, after both
            // connections are closed.
            kullanici = new MerkezKullanici(conn, null, kullaniciadi);

            MerkezParametreList mpl = new MerkezParametreList();
            mpl.Load(conn, null, "TMP01607='PL'", "TMP00597");
            foreach (MerkezParametre item in mpl)
            {
                m_strPL += item.MetinDeger;
            }

            conn.Close();
            conn.Dispose();

            conn = new SqlConnection(_constr);
            try
            {
                conn.Open();
            }
            catch (SqlException er)
            {
                m_objSonuc = this.HataSQL(er);
                conn.Dispose();
                return;
            }

            pl = new ParametreList();
            // Reads the unit decimal settings: Stok parameters whose Kod starts with Birim.
            pl.Load(conn, null, "Modul='Stok' and Kod like 'Birim.%'", "");

            conn.Close();
            conn.Dispose();

            // The user must exist (ID above 0), must not be named exactly "admin" in lowercase,
            // and must match the password exactly, since == compares case-sensitively.
            if (kullanici.ID > 0 && kullanici.KullaniciAdi != "admin" && kullanici.Sifre == sifre) m_objKullanici = kullanici;
            else
            {
                m_objSonuc = this.HataKullanici();
                return;
            }

            // Fields are stored only after the user check passes, so a failed login leaves Kontrol
            // false. A blank kaynak also makes Kontrol fail later.
            m_strConStr = _constr;
            m_strConStrMerkez = _constrmerkez;
            m_strDBName = contxt;
            m_strFirma = firma;
            m_intYil = _yil;
            m_strKaynak = kaynak.Trim();

            foreach (Parametre item in pl)
            {
                // Substring(6) drops the six characters of "Birim.", so Kod "Birim.KG" becomes key
                // "KG". The cast truncates, turning 2.9 into 2, and a repeated unit keeps the last
                // value.
                m_dicBirimOndalik[item.Kod.Substring(6)] = (int)item.SayisalDeger;
            }

            m_objSonuc = this.Tamam();
        }

        /// <summary>
        /// Set once PUMA is called. From then on the shared connection belongs to the caller, and
        /// Baslat, Bitir and the Blok methods do not open, end or close it.
        /// </summary>
        bool m_blnPUMA;
        /// <summary>
        /// Attaches to a firm connection and transaction the caller already has open, identifying
        /// the user by ID with no password. Every field is reset first, so a failed attach also
        /// discards any earlier session.
        /// </summary>
        public void PUMA(SqlConnection scn, SqlTransaction trn, string csfirma, string csmerkez, long kullaniciid, string kaynak)
        {
            m_blnPUMA = true;

            m_strPL = "";
            m_strConStr = "";
            m_strConStrMerkez = "";
            m_strDBName = "";
            m_strFirma = "";
            m_intYil = DateTime.Now.Year;
            m_strKaynak = "";
            m_objScn = null;
            m_objTrn = null;
            m_objKullanici = null;
            m_dicBirimOndalik.Clear();

            // These returns leave m_objSonuc as it was, but Kontrol still fails because the
            // connection strings were just cleared.
            if (scn == null || kullaniciid <= 0 || kaynak.Trim() == "") return;
            if (!scn.Database.StartsWith("puma_")) return;
            if (scn.State != ConnectionState.Open) return;

            ParametreList pl = new ParametreList();
            pl.Load(scn, trn, "Modul='Stok' and Kod like 'Birim.%'", "");
            foreach (Parametre item in pl)
            {
                m_dicBirimOndalik[item.Kod.Substring(6)] = (int)item.SayisalDeger;
            }

            try
            {
                m_strConStr = csfirma;
                m_strConStrMerkez = csmerkez;
                m_strDBName = scn.Database;
                // Parses firm and year back out of the database name. "puma_abc_yyyy" has length
                // 13, so Substring(5, 3) gives "abc" and the last four characters give the year. A
                // name shorter than 10 characters or a non-numeric year throws, and the catch ends
                // the attach.
                m_strFirma = m_strDBName.Substring(5, m_strDBName.Length - 10);
                m_intYil = Convert.ToInt32(m_strDBName.Substring(m_strDBName.Length - 4));
            }
            catch
            {
                return;
            }

            SqlConnection conn = new SqlConnection(csmerkez);
            try
            {
                conn.Open();
            }
            catch (SqlException er)
            {
                m_objSonuc = this.HataSQL(er);
                conn.Dispose();
                return;
            }

            MerkezKullanici mkull = new MerkezKullanici();
            // Loads the user by kullaniciid through a separate central connection, which is closed
            // straight after.
            mkull.Load(conn, null, "TMK00209=" + kullaniciid);

            conn.Close();
            conn.Dispose();

            // Same user rule as the constructor (the user must exist and not be named admin), but
            // no password is checked.
            if (mkull.ID <= 0 || mkull.KullaniciAdi == "admin") return;

            // The caller's connection and transaction become the shared ones but stay owned by the
            // caller.
            m_objScn = scn;
            m_objTrn = trn;
            m_strKaynak = kaynak.Trim();
            m_objKullanici = mkull;
            m_objSonuc = this.Tamam();
        }

        /// <summary>
        /// Checks the state that only a successful constructor login or PUMA attach leaves behind:
        /// both connection strings, the database name, the source and a user with a positive ID.
        /// </summary>
        internal bool Kontrol()
        {
            if (m_strConStr == "") return false;
            if (m_strConStrMerkez == "") return false;
            if (m_strDBName == "") return false;
            if (m_strKaynak == "") return false;

            if (m_objKullanici == null) return false;
            if (m_objKullanici.ID <= 0) return false;

            return true;
        }

        internal bool LisansKontrol(string kod)
        {
            if (m_strPL == "") return false;
            if (kod == "") return false;

            string _pltxt = "";
            try
            {
                // The first 12 characters of m_strPL extend the key prefix and the rest is the
                // ciphertext. A shorter m_strPL or a failed decryption leaves _pltxt empty, so
                // every code is refused.
                _pltxt = CryptoString.DecryptAES(m_strPL.Substring(12), "KEY_PFX_" + m_strPL.Substring(0, 12));
            }
            catch
            {
                _pltxt = "";
            }

            // A code counts only when followed by a comma: kod "B" is found in "A,B," but not in
            // "A,B".
            return _pltxt.IndexOf(kod + ",") >= 0;
        }

        /// <summary>
        /// For firm work, returns the shared connection when one exists. Otherwise, and always for
        /// the central database, it opens a new connection that the caller must release with
        /// BaglantiKapat. Returns null with m_objSonuc set when Kontrol or opening fails.
        /// </summary>
        internal SqlConnection Baglan(bool merkez)
        {
            if (!this.Kontrol())
            {
                m_objSonuc = this.HataServis();
                return null;
            }

            if (m_blnPUMA && !merkez)
            {
                return m_objScn;
            }
            else if (m_objScn != null && !merkez)
            {
                return m_objScn;
            }

            SqlConnection conn = null;

            if (merkez) conn = new SqlConnection(m_strConStrMerkez);
            else conn = new SqlConnection(m_strConStr);

            try
            {
                conn.Open();
            }
            catch (SqlException er)
            {
                m_objSonuc = this.HataSQL(er);
                conn.Dispose();
                return null;
            }

            return conn;
        }

        /// <summary>
        /// Closes only connections that Baglan opened fresh; the shared one is left for Bitir or
        /// its owner.
        /// </summary>
        internal void BaglantiKapat(SqlConnection scn)
        {
            if (scn == m_objScn) return;
            if (scn == null) return;

            scn.Close();
            scn.Dispose();
        }

        /// <summary>
        /// Opens the shared firm connection, and with blok a transaction on it, for a series of
        /// calls ended by Bitir. Returns false if one is already open, so sessions do not nest; in
        /// PUMA mode it uses the caller's connection and returns true.
        /// </summary>
        public bool Baslat(bool blok)
        {
            if (!this.Kontrol()) return false;
            if (m_blnPUMA) return true;
            if (m_objScn != null) return false;

            m_objScn = this.Baglan(false);
            if (m_objScn == null) return false;

            if (blok) m_objTrn = m_objScn.BeginTransaction();

            return true;
        }

        /// <summary>
        /// The transaction is committed or rolled back before the connection closes, because
        /// closing with a pending transaction rolls it back. A connection adopted by Surdur is
        /// closed here too.
        /// </summary>
        public void Bitir(bool sonuc)
        {
            if (m_blnPUMA) return;

            if (m_objTrn != null)
            {
                if (sonuc) m_objTrn.Commit();
                else m_objTrn.Rollback();
                m_objTrn.Dispose();
                m_objTrn = null;
            }

            if (m_objScn != null)
            {
                m_objScn.Close();
                m_objScn.Dispose();
                m_objScn = null;
            }
        }

        /// <summary>
        /// Adopts a connection, and optionally a transaction, opened elsewhere as the shared ones;
        /// trn is ignored when scn is null. A later Bitir ends and closes them as if Baslat had
        /// opened them.
        /// </summary>
        public bool Surdur(SqlConnection scn, SqlTransaction trn)
        {
            if (!this.Kontrol()) return false;
            if (m_objScn != null) return false;
            if (m_blnPUMA) return false;

            m_objScn = scn;
            m_objTrn = null;
            if (scn != null && trn != null) m_objTrn = trn;

            return true;
        }

        /// <summary>
        /// Returns the shared transaction when there is one; otherwise it begins a new one on scn
        /// for BlokBitir to finish. In PUMA mode it returns the caller's transaction, which may be
        /// null.
        /// </summary>
        internal SqlTransaction BlokBaslat(SqlConnection scn)
        {
            if (m_blnPUMA) return m_objTrn;

            SqlTransaction trn = m_objTrn;
            if (trn == null) trn = scn.BeginTransaction();
            return trn;
        }

        /// <summary>
        /// Finishes only what was created locally. trn is committed or rolled back only when no
        /// shared transaction exists, and scn is closed only when there is no shared connection.
        /// After Baslat(false), for example, a local transaction is committed here while the shared
        /// connection stays open.
        /// </summary>
        internal void BlokBitir(SqlConnection scn, SqlTransaction trn, bool sonuc)
        {
            if (m_blnPUMA) return;

            if (m_objTrn == null && trn != null)
            {
                if (sonuc) trn.Commit();
                else trn.Rollback();
                trn.Dispose();
            }
            
            if (m_objScn == null && scn != null)
            {
                scn.Close();
                scn.Dispose();
            }
        }

        /// <summary>
        /// Checks with the shared transaction rather than one from the caller, and dereferences
        /// m_objKullanici, so Kontrol must have passed.
        /// </summary>
        internal bool Yetki(SqlConnection scn, string kod, YetkiIslem islem)
        {
            return YetkiKontrol.Yetki(scn, m_objTrn, m_objKullanici.ID, kod, islem);
        }

        /// <summary>
        /// Asks SQL Server whether any row of tablo matches kosul, with both inserted as SQL text.
        /// Missing arguments or any error return varsayilan, so the caller decides how a failed
        /// check counts.
        /// </summary>
        internal bool KayitVar(SqlConnection scn, SqlTransaction trn, string tablo, string kosul, bool varsayilan)
        {
            if (scn == null || tablo == "" || kosul == "") return varsayilan;

            SqlCommand cmd = new SqlCommand("", scn, trn);
            try
            {
                cmd.CommandText = @"if exists (select top 1 * from " + tablo + " where " + kosul + ") select 1 else select 0;";
                if (Convert.ToInt64(cmd.ExecuteScalar()) > 0)
                {
                    cmd.Dispose();
                    return true;
                }
            }
            catch
            {
                cmd.Dispose();
                return varsayilan;
            }
            cmd.Dispose();
            return false;
        }

        /// <summary>
        /// Counts a HavuzIslem as integrated when EvrakID is above zero, Istatistik is set, or
        /// linked rows exist in any of seven tables, checked in order until the first hit. Every
        /// check passes true as its default, so a failed query also counts as integrated and blocks
        /// deletion or editing.
        /// </summary>
        internal bool EntegreDurum(SqlConnection scn, SqlTransaction trn, HavuzIslem havuz)
        {
            if (scn == null || havuz == null) return false;
            if (havuz.ID <= 0) return false;
            if (havuz.EvrakID > 0 || havuz.Istatistik) return true;
            if (this.KayitVar(scn, trn, "HavuzStok", "StokHareketID>0 and IslemID=" + havuz.ID, true)) return true;
            if (this.KayitVar(scn, trn, "HavuzCari", "CariHareketID>0 and IslemID=" + havuz.ID, true)) return true;
            if (this.KayitVar(scn, trn, "IrsaliyeFatura", "IslemID=" + havuz.ID, true)) return true;
            if (this.KayitVar(scn, trn, "CariEvrak", "IslemID=" + havuz.ID, true)) return true;
            if (this.KayitVar(scn, trn, "CariHareket", "IslemID=" + havuz.ID, true)) return true;
            if (this.KayitVar(scn, trn, "StokHareket", "IslemID=" + havuz.ID, true)) return true;
            if (this.KayitVar(scn, trn, "EvrakKalem", "IslemID=" + havuz.ID, true)) return true;
            return false;
        }

        /// <summary>
        /// Deletes a HavuzIslem together with its HavuzCari and HavuzStok rows, refusing once it is
        /// integrated. On failure it returns false with the reason in m_objSonuc.
        /// </summary>
        internal bool HavuzIslemSil(SqlConnection scn, SqlTransaction trn, HavuzIslem havuz)
        {
            m_objSonuc = this.Tamam();

            if (!this.Kontrol())
            {
                m_objSonuc = this.HataServis();
                return false;
            }

            if (scn == null || havuz == null)
            {
                m_objSonuc = this.HataParametre();
                return false;
            }

            // A HavuzIslem with ID 0 or less has nothing stored, so the deletion counts as done.
            if (havuz.ID <= 0) return true;

            if (this.EntegreDurum(scn, trn, havuz))
            {
                m_objSonuc = this.HataEntegrasyon();
                return false;
            }

            HavuzCariList hcl = new HavuzCariList();
            if (!hcl.Load(scn, trn, "IslemID=" + havuz.ID, "").Success)
            {
                m_objSonuc = this.HataEntegrasyonCari();
                return false;
            }

            HavuzStokList hsl = new HavuzStokList();
            if (!hsl.Load(scn, trn, "IslemID=" + havuz.ID, "").Success)
            {
                m_objSonuc = this.HataEntegrasyonStok();
                return false;
            }

            // Rows go before the HavuzIslem itself. The first failure stops the process, and rows
            // already deleted stay gone unless the caller rolls back trn.
            foreach (HavuzCari item in hcl)
            {
                if (!item.Delete(scn, trn).Success)
                {
                    m_objSonuc = this.HataEntegrasyonCari();
                    return false;
                }
            }

            foreach (HavuzStok item in hsl)
            {
                if (!item.Delete(scn, trn).Success)
                {
                    m_objSonuc = this.HataEntegrasyonStok();
                    return false;
                }
            }

            if (!havuz.Delete(scn, trn).Success)
            {
                m_objSonuc = this.HataEntegrasyon();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Renumbers KalemNo in the record's HavuzStok and HavuzCari rows so that each set runs 1,
        /// 2, 3 without gaps, or deletes the record when it has no rows. Like HavuzIslemSil, it
        /// refuses once the record is integrated.
        /// </summary>
        internal bool HavuzIslemDuzenle(SqlConnection scn, SqlTransaction trn, HavuzIslem havuz)
        {
            m_objSonuc = this.Tamam();

            if (!this.Kontrol())
            {
                m_objSonuc = this.HataServis();
                return false;
            }

            if (scn == null || havuz == null)
            {
                m_objSonuc = this.HataParametre();
                return false;
            }

            if (havuz.ID <= 0) return true;

            if (this.EntegreDurum(scn, trn, havuz))
            {
                m_objSonuc = this.HataEntegrasyon();
                return false;
            }


            HavuzCariList hcl = new HavuzCariList();
            // The KalemNo ordering is required, because the renumbering below assumes the rows
            // come in ascending order.
            if (!hcl.Load(scn, trn, "IslemID=" + havuz.ID, "KalemNo").Success)
            {
                m_objSonuc = this.HataEntegrasyonCari();
                return false;
            }

            HavuzStokList hsl = new HavuzStokList();
            if (!hsl.Load(scn, trn, "IslemID=" + havuz.ID, "KalemNo").Success)
            {
                m_objSonuc = this.HataEntegrasyonStok();
                return false;
            }

            if (hsl.Count <= 0 && hcl.Count <= 0)
            {
                bool btmp = havuz.Delete(scn, trn).Success;
                if (!btmp) m_objSonuc = this.HataEntegrasyon();
                return btmp;
            }

            List<string> sqls = new List<string>();

            // i1 is the number each row should have. KalemNo 1, 3, 4 yields updates 3 to 2 and
            // then 4 to 3, while row 1 needs none. Ascending order frees each target number before
            // reuse; running 4 to 3 first would leave two rows at 3, and the next update would
            // move both.
            int i1 = 1;
            string qr1 = "update HavuzStok set KalemNo=.yeni where IslemID=" + havuz.ID + " and KalemNo=.eski";

            foreach (HavuzStok item in hsl)
            {
                if (item.KalemNo > i1)
                {
                    string qr2 = qr1.Replace(".eski", item.KalemNo.ToString());
                    qr2 = qr2.Replace(".yeni", i1.ToString());
                    sqls.Add(qr2);
                }
                i1++;
            }

            i1 = 1;
            // HavuzCari rows are numbered independently, again starting from 1.
            qr1 = "update HavuzCari set KalemNo=.yeni where IslemID=" + havuz.ID + " and KalemNo=.eski";

            foreach (HavuzCari item in hcl)
            {
                if (item.KalemNo > i1)
                {
                    string qr2 = qr1.Replace(".eski", item.KalemNo.ToString());
                    qr2 = qr2.Replace(".yeni", i1.ToString());
                    sqls.Add(qr2);
                }
                i1++;
            }

            // All updates run on one command in the caller's transaction. The first failure stops
            // the rest, and earlier updates stay applied unless trn is rolled back.
            SqlCommand cmd = new SqlCommand("", scn, trn);
            try
            {
                foreach (string qr2 in sqls)
                {
                    cmd.CommandText = qr2;
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                m_objSonuc = this.HataEntegrasyon();
                return false;
            }
            finally
            {
                cmd.Dispose();
            }

            return true;
        }
    }
}
