using System;
using System.Security.Cryptography;
using csecure.com.security;
using evranex.com.utils;
using Xunit;

namespace Program.Tests
{
    // The reader ciphers the sign-in fields and the persistent login file through
    // CommonUtil.EncryptString/DecryptString (CryptLib wrapped in a try). A product's content is
    // decrypted in ServerJobTests.
    public class CryptoTests
    {
        /// <summary>
        /// A wrong key may throw or decrypt to other text. Either way the check passes; only the
        /// original plaintext fails it.
        /// </summary>
        private static void AssertWrongKeyFails(Func<string> decrypt, string plain)
        {
            try { Assert.NotEqual(plain, decrypt()); }
            catch (CryptographicException) { }
            catch (FormatException) { }
        }

        [Fact]
        public void CommonUtilRoundTripsAndAWrongKeyFails()
        {
            string iv = CommonUtil.GenerateReandomIV(16);
            string key = CommonUtil.GenerateHashSha256(iv, 32);
            // The IV is 16 characters long and the hashed key is cut to 32.
            Assert.Equal(16, iv.Length);
            Assert.Equal(32, key.Length);
            string cipher = CommonUtil.EncryptString("user name", key, iv);
            Assert.NotEqual("user name", cipher);
            Assert.Equal("user name", CommonUtil.DecryptString(cipher, key, iv));
            // Keys of other lengths are used as well (the persistent login file's key is short).
            Assert.Equal("<xml/>", CommonUtil.DecryptString(CommonUtil.EncryptString("<xml/>", "short", iv), "short", iv));
            AssertWrongKeyFails(() => CommonUtil.DecryptString(cipher, CommonUtil.GenerateHashSha256("other", 32), iv), "user name");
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
            // Before a master key is set, EncryptString gives the text back unchanged.
            Assert.Equal("plain", manager.EncryptString("plain"));
            // The key arrives already passed through EncryptKey, with true. DatabaseSchemaTests
            // passes a plain string with false.
            manager.SetMasterKey(manager.EncryptKey("master"), true);
            Assert.True(manager.IsKeySameAsMasterKey("master"));
            string cipher = manager.EncryptString("product title");
            Assert.Equal("product title", manager.DecryptString(cipher));
            SecurityManager other = new SecurityManager(SecurityType.REPOSITORY);
            other.SetMasterKey(other.EncryptKey("another"), true);
            // A second instance with another master key must not read the first one's text.
            AssertWrongKeyFails(() => other.DecryptString(cipher), "product title");
        }
    }
}
