// Stands in for the publisher's REST server: the protocol and data encodings it shares with the
// reader (sign-in fields as CryptLib encrypts them; product zips as SecurityManager.DeccryptFile reads them).
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

static class Crypt
{
    /// <summary>
    /// Reads a sign-in field: AES-256-CBC, base64; the key is the first 32 characters of the
    /// lower-case hex SHA-256 of the IV text, the IV is the IV text, both as UTF-8 cut or padded to size.
    /// </summary>
    public static string DecryptSignIn(string strCipher, string strIV)
    {
        string strKey = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(strIV))).ToLower().Substring(0, 32);
        using Aes aes = Aes.Create();
        byte[] cipher = Convert.FromBase64String(strCipher);
        return Encoding.UTF8.GetString(aes.CreateDecryptor(Sized(strKey, 32), Sized(strIV, 16)).TransformFinalBlock(cipher, 0, cipher.Length));
    }

    /// <summary>
    /// A zip whose entries are "id/relative path", each file encrypted as DeccryptFile reads it:
    /// a random 16-byte IV, then AES-256-CBC with the SHA-256 of the key text.
    /// </summary>
    public static byte[] BuildZip(string strFolder, string strId, string strKey)
    {
        using MemoryStream output = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(output, ZipArchiveMode.Create, true))
        {
            foreach (string strFile in Directory.GetFiles(strFolder, "*", SearchOption.AllDirectories).Order())
            {
                byte[] plain = File.ReadAllBytes(strFile);
                byte[] iv = RandomNumberGenerator.GetBytes(16);
                using Aes aes = Aes.Create();
                byte[] cipher = aes.CreateEncryptor(SHA256.HashData(Encoding.UTF8.GetBytes(strKey)), iv).TransformFinalBlock(plain, 0, plain.Length);
                using Stream entry = zip.CreateEntry(strId + "/" + Path.GetRelativePath(strFolder, strFile).Replace('\\', '/')).Open();
                entry.Write(iv);
                entry.Write(cipher);
            }
        }
        return output.ToArray();
    }

    private static byte[] Sized(string strText, int iLength)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(strText);
        Array.Resize(ref bytes, iLength);
        return bytes;
    }
}
