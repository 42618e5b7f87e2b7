using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.vo.backgroundTasks;
using Xunit;

namespace Program.Tests
{
    public class UnzipTests
    {
        [Fact]
        public void ExtractsIntoTheFolderThenDeletesTheZipAndCallsBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "unzip-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "src", "42"));
            File.WriteAllText(Path.Combine(dir, "src", "42", "book.html"), "<p>page</p>");
            string zip = Path.Combine(dir, "42.zip");
            ZipFile.CreateFromDirectory(Path.Combine(dir, "src"), zip);
            string target = Path.Combine(dir, "Products");
            ManualResetEventSlim done = new ManualResetEventSlim();

            new Unzip().StartTask(new UnzipTaskVO { ZipFilePath = zip, UnzipPath = target, DeleteZipAfterExtraction = true }, () => done.Set());

            Assert.True(done.Wait(20000));
            Assert.Equal("<p>page</p>", File.ReadAllText(Path.Combine(target, "42", "book.html")));
            Assert.False(File.Exists(zip));
        }
    }
}
