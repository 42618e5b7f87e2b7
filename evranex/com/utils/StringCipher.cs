using System;
using System.Security.Cryptography;
using System.Text;

namespace evranex.com.utils
{
    /// <summary>
    /// AES encryption of a string with a pass phrase; the key comes from the pass phrase and a random
    /// salt (PBKDF2), and the salt and IV travel in front of the cipher text (base64).
    /// </summary>
    public static class StringCipher
    {
        private const int SALT_SIZE = 16;
        private const int ITERATIONS = 1000;

        public static string Encrypt(string strPlainText, string strPassPhrase)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SALT_SIZE);
            byte[] cipher = CryptLib.EncryptWithIV(Encoding.UTF8.GetBytes(strPlainText), GetKey(strPassPhrase, salt));
            byte[] result = new byte[SALT_SIZE + cipher.Length];
            salt.CopyTo(result, 0);
            cipher.CopyTo(result, SALT_SIZE);
            return Convert.ToBase64String(result);
        }

        public static string Decrypt(string strCipherText, string strPassPhrase)
        {
            byte[] data = Convert.FromBase64String(strCipherText);
            byte[] key = GetKey(strPassPhrase, data.AsSpan(0, SALT_SIZE).ToArray());
            return Encoding.UTF8.GetString(CryptLib.DecryptWithIV(data.AsSpan(SALT_SIZE).ToArray(), key));
        }

        private static byte[] GetKey(string strPassPhrase, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(strPassPhrase, salt, ITERATIONS, HashAlgorithmName.SHA256, 32);
        }
    }
}
