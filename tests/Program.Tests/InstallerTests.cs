using System;
using System.Data.SQLite;
using System.IO;
using evranex;
using evranex.com.magic.config;
using Xunit;

namespace Program.Tests
{
    public class InstallerTests
    {
        // A first start fills an empty data folder from the files beside the exe and makes the
        // database from the schema; a later start keeps what the data folder already holds.
        [Fact]
        public void MissingFilesAndDatabaseArePutInPlaceAndPresentOnesKept()
        {
            string strShipped = Path.Combine(AppContext.BaseDirectory, "resources");
            string strData = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
            string strDb = Path.Combine(strData, "db", "db.sqlite");

            Installer.InstallMissingFiles(strShipped, strData, strDb);
            Assert.Equal(File.ReadAllText(Path.Combine(strShipped, "TenantInfo.json")), File.ReadAllText(Path.Combine(strData, "TenantInfo.json")));
            Assert.True(File.Exists(Path.Combine(strData, "managers", "TinCan_Wrapper", "TinCanindex.html")));
            // The reader engine's stand-in, where Reader.Update unzips it from on a first start.
            Assert.True(Ionic.Zip.ZipFile.CheckZip(Path.Combine(strData, "downloadedData", "reader.zip")));
            // The page the Help tile opens (Config.HelpReaderPath, a Windows path under the
            // data folder that holds TenantInfo.json).
            string strDataFolder = Config.TenantInfo.Substring(0, Config.TenantInfo.Length - "TenantInfo.json".Length);
            Assert.Contains("<h1>Help</h1>", File.ReadAllText(Path.Combine(strData, Config.HelpReaderPath.Substring(strDataFolder.Length).Replace('\\', Path.DirectorySeparatorChar))));
            using (SQLiteConnection objConnection = new SQLiteConnection("Data Source=" + strDb))
            {
                objConnection.Open();
                Assert.Equal(0L, new SQLiteCommand("select count(*) from Products", objConnection).ExecuteScalar());
                new SQLiteCommand("insert into PurchasedProducts values('7')", objConnection).ExecuteNonQuery();
            }

            File.WriteAllText(Path.Combine(strData, "TenantInfo.json"), "{}");
            Installer.InstallMissingFiles(strShipped, strData, strDb);
            Assert.Equal("{}", File.ReadAllText(Path.Combine(strData, "TenantInfo.json")));
            using (SQLiteConnection objConnection = new SQLiteConnection("Data Source=" + strDb))
            {
                objConnection.Open();
                Assert.Equal(1L, new SQLiteCommand("select count(*) from PurchasedProducts", objConnection).ExecuteScalar());
            }
        }
    }
}
