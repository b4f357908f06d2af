/*
 * Answers permission checks for a user and menu code, running every command on the caller's
 * connection and transaction. SonIslem and SonGHK return the latest NesneIslem date, the latter
 * only for GHK-prefixed sources. The dated Yetki overload uses SonGHK to choose between a
 * permission property and its Gecmis counterpart on KullaniciYetki, read by reflection from the
 * YetkiIslem name.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;


namespace fenbeRel
{
    internal class YetkiKontrol
    {
        internal static DateTime SonIslem(SqlConnection scn, SqlTransaction trn)
        {
            DateTime x = new DateTime(1900, 1, 1, 0, 0, 0);
            SqlCommand oCmd = new SqlCommand("select max(Tarih) from NesneIslem", scn, trn);
            try
            {
                Object o = oCmd.ExecuteScalar();
                // MAX over no rows yields DBNull, so an empty table keeps the 1900-01-01 fallback.
                if (o != DBNull.Value && o != null)
                {
                    x = Convert.ToDateTime(o);
                }
            }
            finally
            {
                oCmd.Dispose();
            }
            // Time of day is dropped, so callers compare whole days.
            return x.Date;


        }
        internal static DateTime SonGHK(SqlConnection scn, SqlTransaction trn)
        {
            DateTime x = new DateTime(1900, 1, 1, 0, 0, 0);
            SqlCommand oCmd = new SqlCommand("select max(Tarih) from NesneIslem where KaynakTip like 'GHK%'", scn, trn);
            try
            {
                Object o = oCmd.ExecuteScalar();
                if (o != DBNull.Value && o != null)
                {
                    x = Convert.ToDateTime(o);
                }
            }
            finally
            {
                oCmd.Dispose();
            }
            return x.Date;


        }
        internal static Boolean Yetki(SqlConnection scn, SqlTransaction trn, Int64 KullaniciID, String MenuKod, YetkiIslem Islem)
        {
            Boolean x = false;

            // Zero or negative IDs are denied without touching the database.
            if (KullaniciID > 0)
            {
                // Built outside the try, so constructor errors reach the caller instead of
                // becoming a denial.
                KullaniciYetki kY = new KullaniciYetki(scn, trn, KullaniciID, MenuKod);
                try
                {
                    
                    // The lookup covers public and non-public members named exactly like the enum
                    // value, e.g. "YeniKayit"; an absent property leaves access denied.
                    PropertyInfo pInf = kY.GetType().GetProperty(Islem.ToString(), BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

                    if (pInf != null)
                    {
                        Boolean b = false;
                        // The value is parsed from its text, so only "True" or "False" in any case
                        // counts; a null value throws and the catch turns it into a denial.
                        if (!Boolean.TryParse(pInf.GetValue(kY, null).ToString(), out b))
                            return false;
                        x = b;
                    }
                }
                catch (Exception)
                {
                    x = false;
                }
              
            }

            return x;
        }
        internal static Boolean Yetki(SqlConnection scn, SqlTransaction trn, Int64 KullaniciID, String MenuKod, YetkiIslem Islem, DateTime Tarih)
        {
            Boolean x = false;

            if (KullaniciID > 0)
            {
                // Queried on every call and outside the try, so its database errors propagate.
                DateTime sonGHK = SonGHK(scn, trn);
                KullaniciYetki kY = new KullaniciYetki(scn, trn, KullaniciID, MenuKod);
                try
                {
                    // If the last GHK day is day 10, a Tarih on day 9 reads YeniKayitGecmis, while
                    // day 10 or later reads YeniKayit.
                    if (Tarih.Date < sonGHK.Date)
                    {
                        // Static members are not searched here, and a missing property throws,
                        // which the catch maps to false.
                        x = Convert.ToBoolean(kY.GetType().GetProperty(Islem.ToString() + "Gecmis", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(kY, null));
                    }
                    else
                    {
                        x = Convert.ToBoolean(kY.GetType().GetProperty(Islem.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(kY, null));
                    }
                }
                catch (Exception)
                {
                    x = false;
                }                
            }
            return x;
        }

    }
}
