using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using evranex.com.utils;

namespace csecure.com.security
{
    /// <summary>
    /// AES-256-CBC with the master key for the database values, and with a product's key for its
    /// downloaded content. The AES key is the SHA-256 of the key text; the 16-byte IV is written
    /// in front of the cipher text (base64 for strings). Without a master key, strings pass as they are.
    /// </summary>
    public class SecurityManager
    {
        private string _strMasterKey;

        /// <summary>
        /// Both security types use the same scheme.
        /// </summary>
        public SecurityManager(SecurityType objSecurityType)
        {
        }

        /// <summary>
        /// Sets the master key; an encoded key is the form EncryptKey returns and the Crypto table stores.
        /// </summary>
        public void SetMasterKey(string strKey, bool bIsEncoded)
        {
            _strMasterKey = bIsEncoded && strKey != null ? Encoding.UTF8.GetString(Convert.FromBase64String(strKey)) : strKey;
        }

        /// <summary>
        /// The form in which a key from the server is stored (base64).
        /// </summary>
        public string EncryptKey(string strKey)
        {
            return strKey == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(strKey));
        }

        public bool IsKeySameAsMasterKey(string strKey)
        {
            return string.Equals(strKey, _strMasterKey);
        }

        public string EncryptString(string strData)
        {
            if (string.IsNullOrEmpty(_strMasterKey))
            {
                return strData;
            }
            return Convert.ToBase64String(CryptLib.EncryptWithIV(Encoding.UTF8.GetBytes(strData), GetKey(_strMasterKey)));
        }

        public string DecryptString(string strData)
        {
            if (string.IsNullOrEmpty(_strMasterKey))
            {
                return strData;
            }
            return Encoding.UTF8.GetString(CryptLib.DecryptWithIV(Convert.FromBase64String(strData), GetKey(_strMasterKey)));
        }

        /// <summary>
        /// Decrypts a downloaded content file (its IV first) with the product's key into strOutputPath.
        /// </summary>
        public void DeccryptFile(string strInputPath, string strOutputPath, string strKey)
        {
            using (FileStream objInput = File.OpenRead(strInputPath))
            {
                byte[] iv = new byte[16];
                objInput.ReadExactly(iv);
                using (Aes aes = Aes.Create())
                using (CryptoStream objCryptoStream = new CryptoStream(objInput, aes.CreateDecryptor(GetKey(strKey), iv), CryptoStreamMode.Read))
                using (FileStream objOutput = File.Create(strOutputPath))
                {
                    objCryptoStream.CopyTo(objOutput);
                }
            }
        }

        private static byte[] GetKey(string strKey)
        {
            return SHA256.HashData(Encoding.UTF8.GetBytes(strKey));
        }
    }
}
