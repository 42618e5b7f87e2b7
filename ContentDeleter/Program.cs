using System;
using System.Diagnostics;
using System.IO;

namespace ContentDeleter
{
    class Program
    {
        static void Main(string[] args)
        {
            string errorLogPath = string.Empty;
            try
            {
                errorLogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                string processName = "LANLARIA Press Trove";
                System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName(processName);
                if (procs != null && procs.Length > 0)
                {
                    for (int i = 0; i < procs.Length; i++)
                    {
                        // Every running copy is stopped first, so the reader does not hold files
                        // open in the folder being deleted.
                        procs[i].Kill();
                        procs[i].WaitForExit();
                    }
                }

                // The content folder in shared documents has the same name as the reader's
                // process, so one string serves both.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\" + processName;
                DirectoryInfo d = new DirectoryInfo(path);
                if (d.Exists)
                {
                    foreach (var file in d.EnumerateFiles())
                    {
                        file.Delete();
                    }
                    foreach (var dir in d.EnumerateDirectories())
                    {
                        dir.Delete(true);
                    }

                    Directory.Delete(path, true);
                }
                else
                {
                    Console.WriteLine("Application directory not found!");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only when the shared documents folder exists; otherwise they
                // are dropped without any record.
                if (Directory.Exists(errorLogPath))
                {
                    errorLogPath = errorLogPath + "\\Log.txt";
                    string errTxt = "Message" + ex.Message + "InnerException" + ex.InnerException + "StackTrace" + ex.StackTrace;
                    File.AppendAllText(errorLogPath, errTxt);
                }
            }
        }
    }
}
