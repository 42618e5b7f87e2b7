using System;
using System.IO;
using evranex;
using evranex.com.magic.config;
using Xunit;

namespace Program.Tests
{
    // Opening what the library holds, below the views (WPF) and CommonUtil, whose type needs WPF:
    // the decrypting launch paths, the video player, the course view, an assessment's launch, the
    // help tile's launch and a book's close (ProductResourcesManager holds a WPF MediaPlayer) run through those, so they
    // have no test here.
    public class ReadingTests
    {
        // D13: the page the Help tile opens (Config.HelpReaderPath) is in the data folder once App
        // has put the shipped files in place.
        [Fact]
        public void HelpBookPageIsInstalledWhereTheHelpTileOpensIt()
        {
            string strShipped = Path.Combine(AppContext.BaseDirectory, "resources");
            string strData = Path.Combine(Path.GetTempPath(), "help-" + Guid.NewGuid().ToString("N"));
            try
            {
                Installer.InstallMissingFiles(strShipped, strData, Path.Combine(strData, "db", "db.sqlite"));
                // Config's paths are Windows paths under the data folder that holds TenantInfo.json.
                string strDataFolder = Config.TenantInfo.Substring(0, Config.TenantInfo.Length - "TenantInfo.json".Length);
                Assert.StartsWith(strDataFolder, Config.HelpReaderPath);
                string strPage = Path.Combine(strData, Config.HelpReaderPath.Substring(strDataFolder.Length).Replace('\\', Path.DirectorySeparatorChar));
                Assert.Contains("<h1>Help</h1>", File.ReadAllText(strPage));
            }
            finally
            {
                Directory.Delete(strData, true);
            }
        }

        // F4: the nuclei bundle that MReadBrowser points the reader at (nucleiPath) lies outside the
        // content folder that NucleiBundleVM unzips into and clears after each move, and the start deletes.
        [Fact]
        public void NucleiBundleLiesOutsideTheContentFolderThatIsCleared()
        {
            Assert.False(Config.NucleiBundlePath.StartsWith(Config.EvraNexContent + "\\", StringComparison.OrdinalIgnoreCase), Config.NucleiBundlePath);
        }
    }
}
