using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using evranex;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using Xunit;

namespace Program.Tests
{
    // Opening what the library holds, below the views (WPF) and CommonUtil, whose type needs WPF:
    // the decrypting launch paths, the video player, the course view, the help tile's launch and a
    // book's close (ProductResourcesManager holds a WPF MediaPlayer) run through those, so they
    // have no test here.
    public class ReadingTests
    {
        private static object Call(Type type, object target, string strMethod, params object[] args)
        {
            return type.GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        // D9: the server's and the course's "assessmentv2" products are online assessments, so
        // LaunchProduct reaches their case.
        [Fact]
        public void AssessmentV2TypeIsMappedInTheLibraryAndTheCourse()
        {
            object manager = RuntimeHelpers.GetUninitializedObject(typeof(ServiceManager));
            object course = RuntimeHelpers.GetUninitializedObject(typeof(CourseTocVM));

            Assert.Equal(ProductType.ASSESSMENTV2, Call(typeof(ServiceManager), manager, "GetProductType", "assessmentv2"));
            Assert.Equal(ProductType.ASSESSMENTV2, Call(typeof(CourseTocVM), course, "GetProductType", "AssessmentV2"));
            Assert.Equal(ProductType.ASSESSMENT, Call(typeof(CourseTocVM), course, "GetProductType", "assessment"));
        }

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
    }
}
