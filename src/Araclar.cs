/*
 * A static toolkit of independent helpers. Several of them read settings through Parametre or
 * ParametreList, and most of those come in pairs: one overload looks in a list the caller already
 * loaded, and the other loads the value through the caller's SqlConnection and SqlTransaction. The
 * rest format numbers as base-36 text or as Turkish words for money amounts, pad strings with
 * random characters, build and run SQL text for sums, counts and criteria filters, and split CSV
 * lines into fields. They also turn objects into DataTable rows or Hashtables by reflection, and
 * round-trip a DataTable through XML bytes. No state is shared between calls, so the methods can
 * be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;              // sql-server veritabanı için gerekli. 
using System.Collections;                 // Hashtable için gerekli.
using System.Collections.Generic;
using System.IO;                          // Akış işlemleri için gerekli.
using System.Reflection;
using System.Xml;

namespace fenbeRel
{
  /// <summary>
  /// Has no fields and only static members, so each result depends only on the arguments and, for
  /// the SQL helpers, the database reached through the given connection and transaction.
  /// </summary>
  internal class Araclar
    {
      //sistem kilidi kontrolu
      internal static bool SistemKilitKontrol(SqlConnection scn, SqlTransaction trn, DateTime tarih)
      {
          // The lock setting is loaded inside trn on every call. SayisalDeger 1 turns the lock on,
          // and any other value always gives false.
          Parametre pr = new Parametre(scn, trn, "Sistem", "Kilit");
          if (pr.SayisalDeger == 1)
          {
              // Only the calendar days are compared, so with a lock date of 31 March a tarih of 31
              // March 23:59 gives true and 1 April gives false.
              if ((tarih.Date <= pr.TarihSaatDeger.Date))
              {
                  return true;
              }
          }
          return false;
      }


      // Sayıyı 36'lık taban cinsinden metne çeviren fonksyon.
      internal static string Sayi36(long Sayi)
      {
          string Donen = "";
          string Taban = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
          long Tam = 0;
          bool Eksi = false;

          // The sign is remembered and the magnitude is converted; long.MinValue makes Math.Abs
          // throw OverflowException.
          if (Sayi < 0)
          {
              Eksi = true;
          }

          Tam = Math.Abs(Sayi);

          // Digits are produced least significant first and each is prepended. For example 1295
          // gives 1295 % 36 = 35 ('Z') and a quotient of 35, which ends the loop, so the result is
          // "ZZ".
          while (Tam >= 36)
          {
              Donen = Taban.Substring((int)(Tam % 36), 1) + Donen;
              // Tam / 36 is already integer division on long, so the quotient is truncated before
              // it becomes a double.
              Tam = (long)(Math.Ceiling((double)(Tam / 36)));
          }

          // The last quotient is below 36 and becomes the leading digit, so 0 gives "0" and -37
          // gives "-11".
          Donen = Taban.Substring((int)Tam, 1) + Donen;

          if (Eksi == true)
          {
              Donen = "-" + Donen;
          }

          return Donen;
      }

      /// <summary>
      /// Defaults to digits and uppercase letters only, with no lowercase and no extra characters.
      /// </summary>
      internal static string RastgeleEkle(string Baslangic, int Uzunluk)
      {
          return RastgeleEkle(Baslangic, Uzunluk, true, false, true, "");
      }


      internal static string RastgeleEkle(string Baslangic, int Uzunluk, bool BuyukHarf, bool KucukHarf, bool Rakam, string OzelKarekterler)
      {
          // Baslangic must not be null. It stays as the prefix and random characters are appended
          // after it.
          string RastgeleVeri = Baslangic.ToString();
          string Karekterler = OzelKarekterler.ToString();

          if (Rakam == true) { Karekterler = Karekterler + "0123456789"; }
          if (BuyukHarf == true) { Karekterler = Karekterler + "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
          if (KucukHarf == true) { Karekterler = Karekterler + "abcdefghijklmnopqrstuvwxyz"; }

          // Each character is drawn uniformly from the combined pool, which holds the extra
          // characters first, then digits, uppercase and lowercase. The pool must not be empty
          // whenever padding is needed, or Substring throws.
          Random Rasgele = new Random();

          while (RastgeleVeri.Length < Uzunluk)
          {
              RastgeleVeri = RastgeleVeri + Karekterler.Substring(Rasgele.Next(0, Karekterler.Length), 1);
          }

          // A Baslangic longer than Uzunluk is cut to Uzunluk characters with no random part, so
          // ("ABCDEF", 4) gives "ABCD".
          if (RastgeleVeri.Length > Uzunluk)
          {
              RastgeleVeri = RastgeleVeri.Substring(0, Uzunluk);
          }

          return RastgeleVeri;
      }

      // Verilen Sayıyı Yazıya çeviren fonksyon.
      private static string SayiYaz(long Sayi)
      {
          // Zero and every negative number give "sıfır"; numbers with more than 18 digits come
          // back as plain digits.
          if (Sayi <= 0) return "sıfır";
          if (Sayi > 999999999999999999) return Sayi.ToString();

          string[] Birler = new string[] { "sıfır", "bir", "iki", "üç", "dört", "beş", "altı", "yedi", "sekiz", "dokuz" };
          string[] Onlar = new string[] { "", "on", "yirmi", "otuz", "kırk", "elli", "altmış", "yetmiş", "seksen", "doksan" };
          // Index 0 is the hundreds word; indexes 1 to 5 are the words for each three-digit group
          // above the units.
          string[] Yuzler = new string[] { "yüz", "bin", "milyon", "milyar", "trilyon", "katrilyon" };

          string Yazi = "";
          string St_Sayi = Sayi.ToString();

          int Rakam = 0; int Basamak = 0; int BasamakOnceki = 0;

          // Scans digits from right to left, with i = 1 as the units digit. Basamak rises at i =
          // 4, 7, 10 and so on, and (i - 1) % 3 picks units, tens or hundreds inside the group.
          for (int i = 1; i <= St_Sayi.Length; i++)
          {
              if (i > 3 && i <= St_Sayi.Length && i % 3 == 1) Basamak = Basamak + 1;
              Rakam = Convert.ToInt32(St_Sayi.Substring(St_Sayi.Length - i, 1));
              if (Rakam > 0)
              {
                  // A group word is prepended only when a nonzero digit shows up in that group, so
                  // groups made only of zeros get no word. Because this happens at the group's
                  // lowest nonzero digit, the group's higher digits land in front of the word.
                  if (Basamak > BasamakOnceki)
                  {
                      Yazi = Yuzler[Basamak] + Yazi; BasamakOnceki = Basamak;
                      // Only a four-digit number starting with 1 returns here, without "bir": 1234
                      // builds "ikiyüzotuzdört", then prepends "bin" and returns
                      // "binikiyüzotuzdört". Words are joined with no spaces.
                      if (i == St_Sayi.Length && Basamak == 1 && Rakam == 1) return Yazi; //bir bin yerine bin  
                  }
                  switch ((i - 1) % 3)
                  {
                      case 0: Yazi = Birler[Rakam] + Yazi; break;
                      case 1: Yazi = Onlar[Rakam] + Yazi; break;
                      // A hundreds digit of 1 gives just "yüz"; larger digits put their unit word
                      // in front, as in "ikiyüz".
                      case 2: Yazi = Yuzler[0] + Yazi; if (Rakam > 1) { Yazi = Birler[Rakam] + Yazi; } break;
                  }
              }
          }
          return Yazi;
      }

      // Verilen sayıyı yazıya çeviri
      internal static string SayiYaziIle(double Sayi)
      {
          // The split relies only on positions: the last two characters are the kuruş and
          // everything before the one-character separator is the lira, so any decimal separator
          // works. For example 1234.5 gives "1234.50", then "binikiyüzotuzdört TL elli KR". A
          // negative amount gives a negative lira part, which SayiYaz turns into "sıfır".
          string Liste = Sayi.ToString("0.00");
          return SayiYaz(Convert.ToInt64(Liste.Substring(0, Liste.Length - 3))) + " TL " + SayiYaz(Convert.ToInt64(Liste.Substring(Liste.Length - 2))) + " KR";
      }

      internal static double SayiYuvarla(double Sayi, int OndalikBasamak)
      {
          // A negative digit count gives 0 rather than throwing.
          if ((OndalikBasamak < 0) || (Sayi == 0))
          {
              return 0;
          }
          else
          {
              // Scales by 10 to the power of the digit count, rounds to a whole number through the
              // "0" format, then scales back: 3.14159 with 2 digits gives 314.159, then 314, then
              // 3.14.
              double Islem = Convert.ToDouble(Math.Pow(10, OndalikBasamak));
              double Sonuc = Sayi * Islem;
              Sonuc = Convert.ToDouble(Sonuc.ToString("0"));
              Sonuc = Sonuc / Islem;
              return Sonuc;
          }
      }

      // AracSevk Parametreler
      internal static int PrmAracSevk_SevkSayi(ParametreList Parametreler)
      {
          // With no list, no matching entry, or a value below 10, the result is 10, so callers
          // always get at least 10.
          if (Parametreler == null) return 10;

          Parametre pr = Parametreler["AracSevk", "SevkSayi"];
          if (pr != null)
          {
              int prv = Convert.ToInt32(pr.SayisalDeger);
              if (prv < 10) { prv = 10; }

              return prv;
          }
          else
          {
              return 10;
          }
      }
      internal static int PrmAracSevk_SevkSayi(SqlConnection scn, SqlTransaction trn)
      {
          // Unlike the list overload, this one checks the stored type and accepts only "TamSayi";
          // any other type gives 10.
          Parametre pr = new Parametre(scn, trn, "AracSevk", "SevkSayi");
          if (pr.VeriTipi == "TamSayi")
          {
              int prv = Convert.ToInt32(pr.SayisalDeger);
              if (prv < 10) { prv = 10; }

              return prv;
          }
          else
          {
              return 10;
          }
      }

      // Sevkiyat Parametreler
      internal static int PrmSevkiyat_SevkSayi(ParametreList Parametreler)
      {
          // Same rules as the AracSevk overloads, but under module "Sevkiyat": the default is 10
          // and values are raised to at least 10.
          if (Parametreler == null) return 10;

          Parametre pr = Parametreler["Sevkiyat", "SevkSayi"];
          if (pr != null)
          {
              int prv = Convert.ToInt32(pr.SayisalDeger);
              if (prv < 10) { prv = 10; }

              return prv;
          }
          else
          {
              return 10;
          }
      }
      internal static int PrmSevkiyat_SevkSayi(SqlConnection scn, SqlTransaction trn)
      {
          Parametre pr = new Parametre(scn, trn, "Sevkiyat", "SevkSayi");
          if (pr.VeriTipi == "TamSayi")
          {
              int prv = Convert.ToInt32(pr.SayisalDeger);
              if (prv < 10) { prv = 10; }

              return prv;
          }
          else
          {
              return 10;
          }
      }

      // Genel Stok Parametreler
      internal static int PrmStk_MiktarOndalikGetir(ParametreList Parametreler, string Birim, int Varsayilan)
      {
          if (Parametreler == null) return Varsayilan;

          // The code is built from the unit, so Birim "KG" looks up "Birim.KG.Ondalik". Zero is
          // accepted, and only negative values fall back to Varsayilan.
          Parametre pr = Parametreler["Stok","Birim." + Birim + ".Ondalik"];
          if (pr != null)
          {
              int prv = Convert.ToInt32(pr.SayisalDeger);
              if (prv < 0) { prv = Varsayilan; }

              return prv;
          }
          else
          {
              return Varsayilan;
          }
      }
      internal static int PrmStk_MiktarOndalikGetir(SqlConnection scn, SqlTransaction trn, string Birim, int Varsayilan)
      {
          // Values of any type other than "TamSayi" return Varsayilan, as do negative ones.
          Parametre pr = new Parametre(scn, trn, "Stok", "Birim." + Birim + ".Ondalik");
          if (pr.VeriTipi == "TamSayi")
          {
              int prv = Convert.ToInt32(pr.SayisalDeger);
              if (prv < 0) { prv = Varsayilan; }

              return prv;
          }
          else
          {
              return Varsayilan;
          }
      }

      // Parametre bulan ve geri döndüren fonksyon.
      internal static object ParametreGetir(SqlConnection scn, SqlTransaction trn, string Modul, string Kod, object Varsayilan)
      {
          // The checks run in order: an exact "Metin" match gives the text value, any type
          // containing "Sayi" (including "TamSayi") gives the numeric value, and types containing
          // "Tarih" or "Saat" give the date-time value. Anything else returns Varsayilan.
          Parametre pr = new Parametre(scn, trn, Modul, Kod);

          if (pr.VeriTipi == "Metin") { return pr.MetinDeger; }
          if (pr.VeriTipi.IndexOf("Sayi") >= 0) { return pr.SayisalDeger; }
          if ((pr.VeriTipi.IndexOf("Tarih") >= 0) || (pr.VeriTipi.IndexOf("Saat") >= 0)) { return pr.TarihSaatDeger; }

          return Varsayilan;
      }

      internal static object ParametreGetir(ParametreList Parametreler, string Modul, string Kod, object Varsayilan)
      {
          if (Parametreler == null) return Varsayilan;

          // A missing entry and an unknown type both return Varsayilan. The returned object's
          // runtime type depends on the branch taken.
          Parametre pr = Parametreler[Modul, Kod];
          if (pr != null)
          {
              if (pr.VeriTipi == "Metin") { return pr.MetinDeger; }
              if (pr.VeriTipi.IndexOf("Sayi")>=0) { return pr.SayisalDeger; }
              if ((pr.VeriTipi.IndexOf("Tarih") >= 0) || (pr.VeriTipi.IndexOf("Saat") >= 0)) { return pr.TarihSaatDeger; }
          }

          return Varsayilan;
      }

      // Sayısal toplam geri döndüren fonksyon.
      internal static Double ToplamGetir(SqlConnection scn, SqlTransaction trn, string Saha, string Tablo, string Kosul)
      {
          object objSonuc = null;
          Double Donen = 0;

          // Saha, Tablo and Kosul go into the SQL text exactly as given, so each must already be a
          // valid SQL fragment. An empty Kosul leaves out the WHERE clause.
          string Sorgu = "select sum(" + Saha + ") from " + Tablo;
          if (Kosul != "")
          {
              Sorgu = Sorgu + " where " + Kosul;
          }

          SqlCommand cmd = new SqlCommand(Sorgu, scn, trn);
          try
          {
              // Runs inside the caller's transaction; any error from the query is swallowed, and
              // the method then returns 0.
              objSonuc = cmd.ExecuteScalar();
          }
          catch
          {
              objSonuc = null;
          }
          cmd.Dispose();

          // SUM over no rows gives DBNull, which also ends up as 0, so a 0 result cannot tell an
          // empty match apart from a failed query.
          if ((objSonuc != null) && (objSonuc != System.DBNull.Value))
          {
              Donen = Convert.ToDouble(objSonuc);
          }

          return Donen;
      }

      // Kayıt sayısını geri döndüren fonksyon.
      internal static Int64 SayiGetir(SqlConnection scn, SqlTransaction trn, string Tablo, string Kosul)
      {
          object objSonuc = null;
          Int64 Donen = 0;

          // Uses the same text-building and error-swallowing rules as ToplamGetir, so a failed
          // query counts as 0.
          string Sorgu = "select count(*) from " + Tablo;
          if (Kosul != "")
          {
              Sorgu = Sorgu + " where " + Kosul;
          }

          SqlCommand cmd = new SqlCommand(Sorgu, scn, trn);
          try
          {
              objSonuc = cmd.ExecuteScalar();
          }
          catch
          {
              objSonuc = null;
          }
          cmd.Dispose();

          if ((objSonuc != null) && (objSonuc != System.DBNull.Value))
          {
              Donen = Convert.ToInt64(objSonuc);
          }

          return Donen;
      }

      // Türkçe karakterleri İngilizce notasyona çevirir, büyütür ve geri döndürür.
      internal static string MetinBuyutEN(string Metin)
      {
          // Turkish letters, including lowercase i and dotless ı, are replaced with ASCII
          // uppercase before ToUpper runs, so the result does not depend on culture-specific
          // casing of i. For example "çiğdem" becomes "CIGDEM".
          return Metin.ToString().Replace("ı", "I").Replace("ğ", "G").Replace("ü", "U").Replace("ş", "S").Replace("i", "I").Replace("ö", "O").Replace("ç", "C").Replace("Ğ", "G").Replace("Ü", "U").Replace("Ş", "S").Replace("İ", "I").Replace("Ö", "O").Replace("Ç", "C").ToUpper();
      }

      // Nesneyi datatable çeviren
      internal static DataTable NesnedenTabloOlustur(object Nesne, string TabloAdi)
      {
          // An empty TabloAdi gives null. The name is also used as the table's Namespace, which
          // shows up when the table is written as XML.
          if ((Nesne == null) || (TabloAdi == "")) { return null; }

          DataTable dt = new DataTable();

          dt.TableName = TabloAdi;
          dt.Namespace = TabloAdi;

         DataRow dr;

         //creating columns in DataTaDataset
         foreach (System.Reflection.PropertyInfo propertyInfo in Nesne.GetType().GetProperties())
         {
             // DataColumn cannot hold a Nullable type, so nullable properties get a column of
             // their underlying type, and null values are stored as DBNull.
             dt.Columns.Add(propertyInfo.Name, Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType);
         }
         dt.AcceptChanges();

         dr = dt.NewRow();

         foreach (System.Reflection.PropertyInfo propertyInfo in Nesne.GetType().GetProperties())
         {
               dr[propertyInfo.Name] = propertyInfo.GetValue(Nesne, null) ?? DBNull.Value;
         }

         dt.Rows.Add(dr);
         // Accepting changes leaves the single row Unchanged, so the table reads as loaded data
         // rather than pending inserts.
         dt.AcceptChanges();

         return dt;
  }


      // Nesnelerden Liste oluşturan ve datatable çeviren
      internal static DataTable NesnedenTabloOlustur(List<object> NesneListe, string TabloAdi)
      {
          if ((NesneListe == null) || (TabloAdi == "")) { return null; }
          // An empty list gives null, not an empty table.
          if (NesneListe.Count<=0) { return null; }
          DataTable dt = new DataTable();

          dt.TableName = TabloAdi;
          dt.Namespace = TabloAdi;

          //creating columns in DataTaDataset
          foreach (System.Reflection.PropertyInfo propertyInfo in NesneListe.ToArray()[0].GetType().GetProperties())
          {
              dt.Columns.Add(propertyInfo.Name, Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType);
          }
          dt.AcceptChanges();

          foreach (object Nesne in NesneListe)
          {
              DataRow dr;
              dr = dt.NewRow();

              foreach (System.Reflection.PropertyInfo propertyInfo in Nesne.GetType().GetProperties())
              {
                  dr[propertyInfo.Name] = propertyInfo.GetValue(Nesne, null) ?? DBNull.Value;
              }

              dt.Rows.Add(dr);
          }

          dt.AcceptChanges();

          return dt;
      }

      // Özel kod kriter tablosuna göre koşul belirleme
      internal static string OzelKodKosul(DataTable KriterTablo, string KayitTip)
      {
          // Returns an empty string when no row applies; otherwise the result is SQL conditions
          // joined by " and ", with no leading WHERE.
          string Donen = "";
          if (KriterTablo == null) { return Donen; }
          // Only rows whose KayitTip matches are used. Each row needs the columns KayitTip, Saha,
          // Baslangic and Bitis.
          foreach (DataRow dr in KriterTablo.Rows)
          {
              if (dr["KayitTip"].ToString() == KayitTip)
              {
                  string Saha = dr["Saha"].ToString();
                  string Baslangic = dr["Baslangic"].ToString();
                  string Bitis = dr["Bitis"].ToString();

                  // For CariKart OdemeGun, Baslangic holds a comma list of values and Bitis is
                  // ignored. "5" gives OdemeGun='5', and "1,15" gives (OdemeGun='1' or
                  // OdemeGun='15'). Items are not trimmed, so spaces after commas stay in the
                  // values.
                  if ((KayitTip == "CariKart") && (Saha == "OdemeGun"))
                  {
                      if (Baslangic != "")
                      {
                          string[] GunF = Baslangic.Split(',');
                          if (GunF.Length == 1)
                          {
                              if (Donen != "") { Donen += " and "; }
                              Donen = Donen + Saha + "='" + GunF[0].Replace("'", "''") + "'";
                          }
                          else if (GunF.Length > 1)
                          {

                              if (Donen != "") { Donen += " and "; }
                              Donen +="(";
                              for(int i=0;i<GunF.Length;i++)
                              {
                                  // The first value after "(" gets no " or "; this still holds
                                  // when " and (" was just added after earlier conditions.
                                  if (!Donen.EndsWith("("))
                                  {
                                      Donen += " or ";
                                  }
                                  Donen = Donen + Saha + "='" + GunF[i].Replace("'", "''") + "'";
                                  
                              }
                              Donen += ")";
                          }
                      }
                  }
                  else if ((Baslangic != "")||(Bitis !=""))
                  {
                      if (Saha != "")
                      {
                          // Single quotes in the values are doubled so they stay inside the SQL
                          // string literals; Saha goes into the text as given.
                          string BaslangicSql = Baslangic.Replace("'", "''");
                          string BitisSql = Bitis.Replace("'", "''");

                          if (Donen != "") { Donen += " and "; }
                          // Only a start gives >=, only an end gives <=, equal start and end give
                          // =, and anything else gives BETWEEN. Values are always quoted, so the
                          // database converts them to the column's type.
                          if ((Baslangic != "") && (Bitis == ""))
                          {
                              Donen = Donen + "(" + Saha + ">='" + BaslangicSql + "')";
                          }
                          if ((Baslangic == "") && (Bitis != ""))
                          {
                              Donen = Donen + "(" + Saha + "<='" + BitisSql + "')";
                          }
                          if ((Baslangic != "") && (Bitis != ""))
                          {
                              if (Baslangic.ToString() == Bitis.ToString())
                              {
                                  Donen = Donen + "(" + Saha + "='" + BaslangicSql + "')";
                              }
                              else
                              {
                                  Donen = Donen + "(" + Saha + " between '" + BaslangicSql + "' and '" + BitisSql + "')";
                              }
                          }
                      }
                  }
              }
          }

          return Donen;
      }

      // CSV Satırındaki sahaları dizi olarak dönen fonksyon
      internal static string[] CSVSahaGetir(string Satir, string SahaAyrac, string MetinBelirtec)
      {
          // Scans one character at a time. SahaAyrac and MetinBelirtec are compared with single
          // characters, so longer strings never match.
          List<string> Liste = new List<string>();

          string olusanSaha = "";
          bool MetinSahasi = false;

          for (int i = 0; i < Satir.Length; i++)
          {
              string Karekter = Satir.Substring(i, 1);

              // A separator outside a quoted section ends the field, so `x,"a,b",y` splits into x,
              // a,b and y.
              if ((Karekter == SahaAyrac) && (MetinSahasi == false))
              {
                  Liste.Add(olusanSaha);
                  olusanSaha = "";
              }
              else
              {
                  // A quote opens a quoted section only at the start of a field; a quote later in
                  // an unquoted field is kept as a literal character.
                  if ((MetinSahasi == false) && (Karekter == MetinBelirtec) && (olusanSaha == ""))
                  {
                      MetinSahasi = true;
                  }
                  else if ((MetinSahasi == true) && (Karekter == MetinBelirtec))
                  {
                      // The closing quote is blanked so it is not added to the field; the opening
                      // quote is skipped by the check below.
                      MetinSahasi = false;
                      Karekter = "";
                  }

                  if ((MetinSahasi == false) || ((MetinSahasi == true) && (Karekter != MetinBelirtec)))
                  {
                      olusanSaha = olusanSaha + Karekter;
                  }
              }
          }
          // The final field is added after the loop, so "a,b," yields three fields with the last
          // one empty, while an empty line yields no fields.
          if (Satir != "")
          {
              Liste.Add(olusanSaha);
          }

          return Liste.ToArray();
      }

      internal static byte[] SerializeDateTable(DataTable dt)
      {
          if (dt == null) { return new byte[0]; }

          DataTable tablo = dt;
          // Writing with a schema needs a table name, so an unnamed table is copied and the copy
          // is named "Tablo", which leaves the caller's table unchanged.
          if (string.IsNullOrEmpty(tablo.TableName))
          {
              tablo = dt.Copy();
              tablo.TableName = "Tablo";
          }

          MemoryStream ms = new MemoryStream();
          // The schema is written into the XML so that DeserializeDateTable can rebuild the
          // columns and their types without any prior setup.
          tablo.WriteXml(ms, XmlWriteMode.WriteSchema);
          return ms.ToArray();
      }

      internal static DataTable DeserializeDateTable(byte[] ba)
      {
          // Null or empty input gives null. This matches SerializeDateTable, which returns an
          // empty array for a null table.
          if ((ba == null) || (ba.Length == 0)) { return null; }

          MemoryStream ms = new MemoryStream(ba);
          XmlReaderSettings ayarlar = new XmlReaderSettings();
          // Input containing a DTD is rejected by the reader, and no external resources are
          // resolved while reading.
          ayarlar.DtdProcessing = DtdProcessing.Prohibit;
          ayarlar.XmlResolver = null;

          DataTable dt = new DataTable();
          using (XmlReader xr = XmlReader.Create(ms, ayarlar))
          {
              // ReadXml builds the columns from the inline schema that SerializeDateTable wrote.
              dt.ReadXml(xr);
          }
          return dt;
      }

      internal static Hashtable ObjectToHashTable(object obj)
      {
          if (obj == null) { return null; }

          Hashtable Donen = new Hashtable();
          foreach (PropertyInfo propInfo in obj.GetType().GetProperties())
          {
              // Skips arrays and any property whose type name, with the generic arity suffix
              // removed, ends with "List", so both List`1 and any other type named like that are
              // left out.
              if ((!propInfo.PropertyType.Name.Split('`')[0].EndsWith("List"))&&(!propInfo.PropertyType.IsArray))// Sadece Liste olmayanlar
              {
                  if (propInfo.PropertyType.IsEnum)
                  {
                      // Enums are stored as their Int32 value and DateTime values as "yyyy-MM-dd
                      // HH:mm:ss" text. A DateTime? property does not equal typeof(DateTime), so
                      // it is stored as is.
                      Donen[propInfo.Name] = Convert.ToInt32(propInfo.GetValue(obj, null));
                  }
                  else if (propInfo.PropertyType == typeof(DateTime))
                  {
                      Donen[propInfo.Name] = Convert.ToDateTime(propInfo.GetValue(obj, null)).ToString("yyyy-MM-dd HH:mm:ss");
                  }
                  else
                  {
                      Donen[propInfo.Name] = propInfo.GetValue(obj, null);
                  }
              }
          }
          return Donen;
      }
    }
}
