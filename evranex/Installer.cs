using System.Data.SQLite;
using System.IO;

namespace evranex
{
    /// <summary>
    /// The installer's part done at start: the files shipped beside the exe (resources\) are put in
    /// the data folder where they are missing, and db.sqlite is made from db\schema.sql when there is none.
    /// </summary>
    public static class Installer
    {
        public static void InstallMissingFiles(string strShippedPath, string strDataPath, string strDatabasePath)
        {
            foreach (string strFile in Directory.GetFiles(strShippedPath, "*", SearchOption.AllDirectories))
            {
                string strTarget = Path.Combine(strDataPath, Path.GetRelativePath(strShippedPath, strFile));
                if (!File.Exists(strTarget))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
                    File.Copy(strFile, strTarget);
                }
            }
            if (!File.Exists(strDatabasePath))
            {
                using (SQLiteConnection objConnection = new SQLiteConnection("Data Source=" + strDatabasePath))
                {
                    objConnection.Open();
                    new SQLiteCommand(File.ReadAllText(Path.Combine(strShippedPath, "db", "schema.sql")), objConnection).ExecuteNonQuery();
                }
            }
        }
    }
}
