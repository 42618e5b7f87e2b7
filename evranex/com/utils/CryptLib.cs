using System;
using System.Security.Cryptography;
using System.Text;

namespace evranex.com.utils
{
    /// <summary>
    /// AES-256-CBC string encryption with the key and IV given as text; the cipher text is base64.
    /// </summary>
    public class CryptLib
    {
        private const string RANDOM_IV_CHARACTERS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public string encrypt(string strPlainText, string strKey, string strIV)
        {
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(strPlainText), GetBytes(strKey, 32), GetBytes(strIV, 16), true));
        }

        public string decrypt(string strCipherText, string strKey, string strIV)
        {
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(strCipherText), GetBytes(strKey, 32), GetBytes(strIV, 16), false));
        }

        /// <summary>
        /// A random IV of iBytes letters and digits.
        /// </summary>
        public static string GenerateRandomIV(int iBytes)
        {
            StringBuilder sbIV = new StringBuilder();
            for (int i = 0; i < iBytes; i++)
            {
                sbIV.Append(RANDOM_IV_CHARACTERS[RandomNumberGenerator.GetInt32(RANDOM_IV_CHARACTERS.Length)]);
            }
            return sbIV.ToString();
        }

        /// <summary>
        /// The first iLength characters of the lower-case hex SHA-256 of the text.
        /// </summary>
        public static string getHashSha256(string strText, int iLength)
        {
            string strHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(strText))).ToLower();
            return strHash.Substring(0, Math.Min(iLength, strHash.Length));
        }

        /// <summary>
        /// Encrypts with a new random IV written in front of the cipher text.
        /// </summary>
        internal static byte[] EncryptWithIV(byte[] data, byte[] key)
        {
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            byte[] cipher = Transform(data, key, iv, true);
            byte[] result = new byte[iv.Length + cipher.Length];
            iv.CopyTo(result, 0);
            cipher.CopyTo(result, iv.Length);
            return result;
        }

        /// <summary>
        /// Decrypts data that starts with its 16-byte IV.
        /// </summary>
        internal static byte[] DecryptWithIV(byte[] data, byte[] key)
        {
            return Transform(data.AsSpan(16).ToArray(), key, data.AsSpan(0, 16).ToArray(), false);
        }

        internal static byte[] Transform(byte[] data, byte[] key, byte[] iv, bool bEncrypt)
        {
            using (Aes aes = Aes.Create())
            {
                using (ICryptoTransform objTransform = bEncrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv))
                {
                    return objTransform.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        /// <summary>
        /// The UTF-8 bytes of the text, cut or padded with zeros to iLength.
        /// </summary>
        private static byte[] GetBytes(string strText, int iLength)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(strText);
            Array.Resize(ref bytes, iLength);
            return bytes;
        }
    }
}
