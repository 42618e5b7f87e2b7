using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Program.Tests
{
    // ContentDeleter run as a user runs it. On Linux the shared documents folder resolves to an
    // empty path, so the program looks for "\<name>" relative to its working directory.
    public class ContentDeleterTests
    {
        private static string Run(string workDir)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "ContentDeleter.dll");
            // The quotes keep a temporary path with spaces as one argument to dotnet.
            ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
            {
                WorkingDirectory = workDir,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using (Process p = Process.Start(psi))
            {
                // Output is read to the end before WaitForExit, because waiting first can block on
                // a full output pipe.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        private static string NewWorkDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void DeletesTheReadersContentFolder()
        {
            string work = NewWorkDir();
            // On Linux the backslash is an ordinary character, so this names a folder "\LANLARIA
            // Press Trove" inside the working directory.
            string content = Path.Combine(work, "\\LANLARIA Press Trove");
            Directory.CreateDirectory(Path.Combine(content, "resources", "db"));
            File.WriteAllText(Path.Combine(content, "Log.txt"), "x");
            File.WriteAllText(Path.Combine(content, "resources", "db", "db.sqlite"), "x");

            Run(work);

            Assert.False(Directory.Exists(content));
            // Only the content folder goes; the working directory it was found in stays.
            Assert.True(Directory.Exists(work));
        }

        [Fact]
        public void WithoutTheFolderItSaysSoAndDeletesNothing()
        {
            string work = NewWorkDir();
            string other = Path.Combine(work, "other.txt");
            File.WriteAllText(other, "keep");

            string output = Run(work);

            Assert.Contains("Application directory not found!", output);
            Assert.True(File.Exists(other));
        }
    }
}
