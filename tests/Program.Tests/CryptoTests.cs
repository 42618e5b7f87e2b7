using System;
using System.Security.Cryptography;
using csecure.com.security;
using evranex.com.utils;
using Xunit;

namespace Program.Tests
{
    // CommonUtil.EncryptString/DecryptString are CryptLib wrapped in a try; CommonUtil itself
    // cannot load here (its type initializer needs WPF), so CryptLib is tested directly. A
    // product's content is decrypted in ServerJobTests.
    public class CryptoTests
    {
        private static void AssertWrongKeyFails(Func<string> decrypt, string plain)
        {
            try { Assert.NotEqual(plain, decrypt()); }
            catch (CryptographicException) { }
            catch (FormatException) { }
        }

        [Fact]
        public void CryptLibRoundTripsAndAWrongKeyFails()
        {
            string iv = CryptLib.GenerateRandomIV(16);
            string key = CryptLib.getHashSha256(iv, 32);
            Assert.Equal(16, iv.Length);
            Assert.Equal(32, key.Length);
            CryptLib lib = new CryptLib();
            string cipher = lib.encrypt("user name", key, iv);
            Assert.Equal("user name", lib.decrypt(cipher, key, iv));
            // Keys of other lengths are used as well (the persistent login file's key is short).
            Assert.Equal("<xml/>", lib.decrypt(lib.encrypt("<xml/>", "short", iv), "short", iv));
            AssertWrongKeyFails(() => lib.decrypt(cipher, CryptLib.getHashSha256("other", 32), iv), "user name");
        }

        [Fact]
        public void StringCipherRoundTripsAndAWrongKeyFails()
        {
            string cipher = StringCipher.Encrypt("01-02-2030 10:11:12", "pass");
            Assert.Equal("01-02-2030 10:11:12", StringCipher.Decrypt(cipher, "pass"));
            AssertWrongKeyFails(() => StringCipher.Decrypt(cipher, "other"), "01-02-2030 10:11:12");
        }

        [Fact]
        public void SecurityManagerUsesTheMasterKey()
        {
            SecurityManager manager = new SecurityManager(SecurityType.REPOSITORY);
            Assert.Equal("plain", manager.EncryptString("plain"));
            manager.SetMasterKey(manager.EncryptKey("master"), true);
            Assert.True(manager.IsKeySameAsMasterKey("master"));
            string cipher = manager.EncryptString("product title");
            Assert.Equal("product title", manager.DecryptString(cipher));
            SecurityManager other = new SecurityManager(SecurityType.REPOSITORY);
            other.SetMasterKey(other.EncryptKey("another"), true);
            AssertWrongKeyFails(() => other.DecryptString(cipher), "product title");
        }
    }
}
