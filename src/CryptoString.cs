/*
 * Encrypts and decrypts strings and byte arrays with AES in CBC mode with PKCS7 padding, keyed
 * from a password. Every method derives the key the same way, so output from an EncryptAES
 * overload only decrypts with the matching DecryptAES overload and the same password. The string
 * overloads carry ciphertext as Base64 and plaintext as UTF-8.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace fenbeRel
{
    internal partial class CryptoString
    {
        /// <summary>
        /// Empty text returns an empty string, and an empty password returns the text unchanged; in
        /// both cases no ciphertext is produced.
        /// </summary>
        internal static string EncryptAES(string text, string password)
        {
            if (text == "")
            {
                return "";
            }
            if (password == "")
            {
                return text;
            }
            RijndaelManaged objMng;
            objMng = new RijndaelManaged();
            objMng.Mode = CipherMode.CBC;
            objMng.Padding = PaddingMode.PKCS7;
            objMng.KeySize = 128;
            objMng.BlockSize = 128;
            // The key is the password's UTF-8 bytes, cut or zero-filled to 16. For example, "abc"
            // fills bytes 0 to 2 and leaves 13 zero bytes, and any passwords sharing their first
            // 16 bytes give the same key.
            byte[] bytesPswd = System.Text.Encoding.UTF8.GetBytes(password);
            byte[] bytesKey = new Byte[16];
            int intLen = bytesPswd.Length;
            if (intLen > bytesKey.Length) { intLen = bytesKey.Length; }
            Array.Copy(bytesPswd, bytesKey, intLen);
            objMng.Key = bytesKey;
            // The same 16 bytes also serve as the IV, and decryption must repeat this to recover
            // the first block.
            objMng.IV = bytesKey;
            ICryptoTransform objCrp = objMng.CreateEncryptor();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
            // Padding rounds up to a multiple of 16 bytes, so a 5-byte text becomes 16 bytes (24
            // Base64 characters) and a 16-byte text becomes 32 bytes (44 characters).
            return Convert.ToBase64String(objCrp.TransformFinalBlock(bytes, 0, bytes.Length));
        }

        /// <summary>
        /// A null array yields null, and an empty password returns the same array. An empty array
        /// is still encrypted, giving one 16-byte padding block.
        /// </summary>
        internal static byte[] EncryptAES(byte[] bytes, string password)
        {
            if (bytes == null)
            {
                return null;
            }
            if (password == "")
            {
                return bytes;
            }
            RijndaelManaged objMng;
            objMng = new RijndaelManaged();
            objMng.Mode = CipherMode.CBC;
            objMng.Padding = PaddingMode.PKCS7;
            objMng.KeySize = 128;
            objMng.BlockSize = 128;
            byte[] bytesPswd = System.Text.Encoding.UTF8.GetBytes(password);
            byte[] bytesKey = new Byte[16];
            int intLen = bytesPswd.Length;
            if (intLen > bytesKey.Length) { intLen = bytesKey.Length; }
            Array.Copy(bytesPswd, bytesKey, intLen);
            objMng.Key = bytesKey;
            objMng.IV = bytesKey;
            ICryptoTransform objCrp = objMng.CreateEncryptor();
            return objCrp.TransformFinalBlock(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Undoes the string EncryptAES by decoding the Base64, decrypting, then decoding the
        /// UTF-8. Input that is not Base64 makes FromBase64String throw, and a wrong password
        /// normally fails the padding check with a CryptographicException.
        /// </summary>
        internal static string DecryptAES(string text, string password)
        {
            if (text == "")
            {
                return "";
            }
            if (password == "")
            {
                return text;
            }
            RijndaelManaged objMng;
            objMng = new RijndaelManaged();
            objMng.Mode = CipherMode.CBC;
            objMng.Padding = PaddingMode.PKCS7;
            objMng.KeySize = 128;
            objMng.BlockSize = 128;
            byte[] bytes = Convert.FromBase64String(text);
            byte[] bytesPswd = System.Text.Encoding.UTF8.GetBytes(password);
            byte[] bytesKey = new Byte[16];
            int intLen = bytesPswd.Length;
            if (intLen > bytesKey.Length) { intLen = bytesKey.Length; }
            Array.Copy(bytesPswd, bytesKey, intLen);
            objMng.Key = bytesKey;
            objMng.IV = bytesKey;
            ICryptoTransform objCrp = objMng.CreateDecryptor();
            byte[] bytesDet = objCrp.TransformFinalBlock(bytes, 0, bytes.Length);
            return System.Text.Encoding.UTF8.GetString(bytesDet);
        }

        /// <summary>
        /// Uses the same null and empty-password pass-through as the byte-array EncryptAES.
        /// </summary>
        internal static byte[] DecryptAES(byte[] bytes, string password)
        {
            if (bytes == null)
            {
                return null;
            }
            if (password == "")
            {
                return bytes;
            }
            RijndaelManaged objMng;
            objMng = new RijndaelManaged();
            objMng.Mode = CipherMode.CBC;
            objMng.Padding = PaddingMode.PKCS7;
            objMng.KeySize = 128;
            objMng.BlockSize = 128;
            byte[] bytesPswd = System.Text.Encoding.UTF8.GetBytes(password);
            byte[] bytesKey = new Byte[16];
            int intLen = bytesPswd.Length;
            if (intLen > bytesKey.Length) { intLen = bytesKey.Length; }
            Array.Copy(bytesPswd, bytesKey, intLen);
            objMng.Key = bytesKey;
            objMng.IV = bytesKey;
            ICryptoTransform objCrp = objMng.CreateDecryptor();
            return objCrp.TransformFinalBlock(bytes, 0, bytes.Length);
        }
    }
}
