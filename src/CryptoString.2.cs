/*
 * Encrypts strings to Base64 with RC2 and TripleDES from System.Security.Cryptography and decrypts
 * them back, and also applies a hand-written RC4 keystream. Text is encoded as UTF-16, so each
 * character adds two bytes. The first 16 (RC2) or 24 (TripleDES) characters of the key string
 * become ASCII key bytes. The RC2 and TripleDES decryptors turn any failure inside their try
 * blocks into an empty string. The TripleDES pair share one static provider field, which each call
 * replaces before use.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace fenbeRel
{
    # region CryptoString

    partial class CryptoString
    {
        # region RC2

        /// <summary>
        /// Uses ECB mode with the default PKCS7 padding over 8-byte blocks. For example, "abc"
        /// gives 6 bytes, padded to 8, which Base64 writes as 12 characters.
        /// </summary>
        public static string EncryptRC2ECB(string text, string key)
        {
            // Null and empty text return early, before the key is read.
            if (text == "" || text == null) return "";

            RC2CryptoServiceProvider encProvider;
            encProvider = new RC2CryptoServiceProvider();
            encProvider.Mode = CipherMode.ECB;
            // A key shorter than 16 characters makes Substring throw; the 16 ASCII bytes form a
            // 128-bit key.
            encProvider.Key = Encoding.ASCII.GetBytes(key.Substring(0, 16));
            ICryptoTransform encryptTransform = encProvider.CreateEncryptor();
            MemoryStream outStream = new MemoryStream();
            CryptoStream csByte;
            byte[] plainbytes = System.Text.Encoding.Unicode.GetBytes(text);

            csByte = new CryptoStream(outStream,
              encryptTransform, CryptoStreamMode.Write);
            csByte.Write(plainbytes, 0, plainbytes.Length);
            // Closing flushes the final padded block into outStream, so it must happen before
            // ToArray.
            csByte.Close();

            string st64;
            st64 = System.Convert.ToBase64String(outStream.ToArray());
            outStream.Close();

            while (st64.Length % 4 > 0)
            {
                st64 += "=";
            }
            return st64;
        }

        public static string DecryptRC2ECB(string text, string key)
        {
            if (text == "" || text == null) return "";

            // Restores '=' padding that may have been stripped, so a length of 10 becomes 12 and
            // FromBase64String accepts it.
            while (text.Length % 4 > 0)
            {
                text += "=";
            }

            // A short key, malformed Base64 or a padding error from a wrong key all end here as an
            // empty string.
            try
            {
                RC2CryptoServiceProvider decProvider;
                decProvider = new RC2CryptoServiceProvider();
                decProvider.Mode = CipherMode.ECB;
                decProvider.Key = Encoding.ASCII.GetBytes(key.Substring(0, 16));
                ICryptoTransform decryptTransform = decProvider.CreateDecryptor();
                MemoryStream outStream;
                CryptoStream csByte;
                byte[] plainbytes1;

                plainbytes1 = System.Convert.FromBase64String(text);
                outStream = new MemoryStream(plainbytes1.Length);

                csByte = new CryptoStream(outStream,
                  decryptTransform, CryptoStreamMode.Write);
                csByte.Write(plainbytes1, 0, plainbytes1.Length);
                csByte.Close();
                string dummy;
                dummy = System.Text.Encoding.Unicode.GetString
                  (outStream.ToArray());
                outStream.Close();
                return dummy;
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region TripleDES

        private static TripleDESCryptoServiceProvider TDiesProvider;

        /// <summary>
        /// There is no empty check here. An empty value still yields one padded 8-byte block (12
        /// Base64 characters), and a null value throws.
        /// </summary>
        public static string EncryptTDES(string value, string key)
        {
            // Eight zero bytes, matching the 64-bit TripleDES block size; DecryptTDES uses the
            // same IV.
            byte[] IV = { 0, 0, 0, 0, 0, 0, 0, 0 };

            TDiesProvider = new TripleDESCryptoServiceProvider();
            // Needs at least 24 key characters, which give a 192-bit key.
            TDiesProvider.Key =
              Encoding.ASCII.GetBytes(key.Substring(0, 24));

            TDiesProvider.IV = IV;

            ICryptoTransform tCryptoTransform =
              TDiesProvider.CreateEncryptor();
            MemoryStream outStream = new MemoryStream();

            CryptoStream tCryptoStream;
            byte[] plainbytes = System.Text.Encoding.Unicode.GetBytes(value);

            tCryptoStream = new CryptoStream(outStream,
              tCryptoTransform, CryptoStreamMode.Write);
            tCryptoStream.Write(plainbytes, 0, plainbytes.Length);
            tCryptoStream.Close();

            string st64;
            st64 = System.Convert.ToBase64String(outStream.ToArray());
            outStream.Close();

            while (st64.Length % 4 > 0)
            {
                st64 += "=";
            }
            return st64;
        }

        public static string DecryptTDES(string text, string key)
        {
            byte[] IV = { 0, 0, 0, 0, 0, 0, 0, 0 };

            // Runs before the try, so a null text throws instead of returning an empty string.
            while (text.Length % 4 > 0)
            {
                text += "=";
            }

            try
            {
                TDiesProvider = new TripleDESCryptoServiceProvider();
                TDiesProvider.Key =
                  Encoding.ASCII.GetBytes(key.Substring(0, 24));

                TDiesProvider.IV = IV;

                ICryptoTransform tCryptoTransform =
                  TDiesProvider.CreateDecryptor();
                MemoryStream outStream;
                CryptoStream tCryptoStream;
                byte[] plainbytes1;

                plainbytes1 = System.Convert.FromBase64String(text);
                outStream = new MemoryStream(plainbytes1.Length);

                tCryptoStream = new CryptoStream(outStream,
                  tCryptoTransform, CryptoStreamMode.Write);
                tCryptoStream.Write(plainbytes1, 0, plainbytes1.Length);
                tCryptoStream.Close();
                string dummy;
                dummy = System.Text.Encoding.Unicode.GetString
                  (outStream.ToArray());
                outStream.Close();
                return dummy;
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region RC4

        /// <summary>
        /// XORs the UTF-16 bytes of text with an RC4 keystream and returns one char per byte, each
        /// from 0 to 255. So "ab" gives four chars, and the result is not Base64.
        /// </summary>
        public static string EncryptRC4(string text, string key)
        {
            StringBuilder result = new StringBuilder();
            byte[] textData = Encoding.Unicode.GetBytes(text);
            int textLength = textData.Length;
            int[] S = new int[256];
            int temp;
            int i = 0;
            while (i < 256) { S[i] = i; i++; }

            byte[] pass_data = Encoding.ASCII.GetBytes(key);
            int pass_length = pass_data.Length;

            i = 0;
            int j = 0;
            // Key scheduling: step i swaps S[i] with S[j], where j adds S[i] and key byte i modulo
            // the key length. A key starting with "K" (byte 75) first swaps S[0] and S[75]. An
            // empty key makes the modulo throw DivideByZeroException.
            while (i < 256) { j = (j + S[i] + pass_data[i % pass_length]) % 256; temp = S[i]; S[i] = S[j]; S[j] = temp; i++; }
            i = 0;
            j = 0;
            int text_index = 0;
            // Counting n from 1 makes i run 1, 2, ... and wrap to 0 after 255, as in the usual RC4
            // generator.
            int n = 1;
            int x;
            while (textLength > 0)
            {
                i = n % 256;
                j = (j + S[i]) % 256;
                temp = S[i];
                S[i] = S[j];
                S[j] = temp;
                x = (S[i] + S[j]) % 256;

                result.Append(Convert.ToChar(textData[text_index] ^ S[x]));

                text_index++;
                textLength--;
                n++;
            }

            return result.ToString();
        }

        public static string DecryptRC4(string text, string key)
        {
            string result = "";
            return result;
        }

        #endregion
    }

    # endregion
}
