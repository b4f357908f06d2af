/*
 * Holds static helpers for table defaults and for normalising document serial numbers. Serial text
 * becomes a letter prefix of fixed width followed by a zero-padded number: 3 plus 9 characters for
 * the irsfat form, 2 plus 6 otherwise. HavuzEvrakSNo picks between the two forms and shortens a
 * serial with no number to its prefix.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    internal class VeriAraclari
    #region Class_VeriAraclari
    {
        #region Tablo_Varsayılan
        /// <summary>
        /// Forbids nulls in every column and gives int, long, double, string and bool columns a
        /// zero, empty or false default. DateTime columns get a fixed date, so rows from NewRow can
        /// be read and cast without null checks.
        /// </summary>
        internal static void TabloVarsayilan(DataTable tablo)
        #region Method_Varsayilan
        {
            if (tablo == null)
                return;
            foreach (DataColumn clm in tablo.Columns)
            {
                clm.AllowDBNull = false;
                if (clm.DataType == typeof(int) || clm.DataType == typeof(int))
                    clm.DefaultValue = (int)0;
                if (clm.DataType == typeof(long) || clm.DataType == typeof(long))
                    clm.DefaultValue = (long)0;
                if (clm.DataType == typeof(double) || clm.DataType == typeof(double))
                    clm.DefaultValue = (double)0.0;
                if (clm.DataType == typeof(string) || clm.DataType == typeof(string))
                    clm.DefaultValue = "";
                if (clm.DataType == typeof(bool) || clm.DataType == typeof(bool))
                    clm.DefaultValue = false;
                if (clm.DataType == typeof(DateTime))
                    clm.DefaultValue = new DateTime(1900, 01, 01, 0, 0, 0);
            }
        }
        #endregion
        #endregion
        #region Seri No Formatı İçinde Nokta Olmayan Türkçe Karakterlerin ölçülmesi durumunda?

        /// <summary>
        /// Works on the text from Araclar.MetinBuyutEN. Listed characters seen before the first
        /// digit form the prefix, and every digit anywhere is collected, though only uppercase
        /// Latin letters, space, underscore and hyphen are kept. If the helper returns "AB-123",
        /// the prefix is "AB-" and the number 123, giving "AB-000000123". More than nine digits
        /// yield a zero number.
        /// </summary>
        internal static string IrsFatSeriNo(string sno)
        #region Method_IrsFatSeriNo
        {
            string slt = "";
            string nmr = "";
            string str = Araclar.MetinBuyutEN(sno);
            string nmrc = "0123456789";
            string hrf = " _-ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            bool nrm = false;
            char chr;
            for (int i = 0; i < str.Length; i++)
            {
                chr = str[i];
                if (nmrc.IndexOf(chr) >= 0)
                {
                    nmr += chr;
                    nrm = true;
                }
                else if (!nrm && hrf.IndexOf(chr) >= 0)
                    slt += chr;
            }
            if (nmr.Length > 9)
            {
                nmr = "000000000";
            }
            // The prefix is padded with spaces or cut so it is always exactly 3 characters.
            while (slt.Length < 3)
                slt += " ";
            if (slt.Length > 3)
                slt = slt.Substring(0, 3);
            long nmrlng = 0;
            long.TryParse(nmr, out nmrlng);
            return slt + nmrlng.ToString("000000000");
        }
        #endregion
        /// <summary>
        /// Same scan as IrsFatSeriNo but with a 2-character prefix and 6 digits. A number longer
        /// than six digits becomes zero. Example: "X5" gives "X " + "000005".
        /// </summary>
        internal static string EvrakSeriNo(string sno)
        #region Method_EvrakSeriNo
        {
            string slt = "";
            string nmr = "";
            string str = Araclar.MetinBuyutEN(sno);
            string nmrc = "0123456789";
            string hrf = " _-ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            bool nrm = false;
            char chr;
            for (int i = 0; i < str.Length; i++)
            {
                chr = str[i];
                if (nmrc.IndexOf(chr) >= 0)
                {
                    nmr += chr;
                    nrm = true;
                }
                else if (!nrm && hrf.IndexOf(chr) >= 0)
                    slt += chr;
            }
            if (nmr.Length > 6)
            {
                nmr = "000000000";
            }
            while (slt.Length < 2)
                slt += " ";
            if (slt.Length > 2)
                slt = slt.Substring(0, 2);
            long nmrlng = 0;
            long.TryParse(nmr, out nmrlng);
            return slt + nmrlng.ToString("000000");
        }
        #endregion
        #endregion
        /// <summary>
        /// An empty serial is returned unchanged. Otherwise it is normalised by the chosen form.
        /// </summary>
        internal static string HavuzEvrakSNo(string serino, bool irsfat)
        #region Method_HavuzEvrakSNo
        {
            string srn = serino;
            if (srn != "")
            {
                if (irsfat)
                    srn = IrsFatSeriNo(srn);
                else
                    srn = EvrakSeriNo(srn);
                if (srn == "") //Harf/Rakam Bulunamadı.
                    return "!";
            }
            // A serial with a zero number keeps only its prefix. For example, "AB" with no digits
            // becomes "AB " plus nine zeros, then "AB ".
            if (irsfat && srn.EndsWith("000000000") && srn.Length == 12)
            #region Rakamları_Sil/1.5.6.5_Güncelleme
                srn = srn.Substring(0, 3);
            #endregion
            if (!irsfat && srn.EndsWith("000000") && srn.Length == 8)
                srn = srn.Substring(0, 2);
            return srn;
        }
        #endregion
    }
    #endregion
}
