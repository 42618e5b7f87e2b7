using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using csecure.com.security;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;
using model.com.magic.model;
using Xunit;

namespace Program.Tests
{
    // DatabaseManager is one shared instance; the tests that point it at a database run one at a time.
    [CollectionDefinition("Database", DisableParallelization = true)]
    public class DatabaseCollection
    {
    }

    // DatabaseManager's writes run on the WPF dispatcher (absent here): the rows are written with
    // the statements its methods issue, and read back through its own methods.
    [Collection("Database")]
    public class DatabaseSchemaTests
    {
        /// <summary>
        /// Shared by OpenSchemaDatabase and Execute; the non-parallel collection keeps another test
        /// from replacing it mid-run.
        /// </summary>
        private static string _strDb;

        // A database made from the shipped schema.sql and the rows given in a temporary folder,
        // opened by DatabaseManager (the other "Database" tests' too).
        internal static void OpenSchemaDatabase(string strRows = "")
        {
            string dir = Path.Combine(Path.GetTempPath(), "db-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            _strDb = Path.Combine(dir, "db.sqlite");
            // Schema and rows run as one batch, so rows must follow the tables they fill. The
            // default "" runs the schema alone.
            Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "resources", "db", "schema.sql")) + strRows);
            // Config's private field is set by name. If the field is renamed, GetField gives null
            // and this line throws NullReferenceException.
            typeof(Config).GetField("_strDatabasePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _strDb);
            DatabaseManager.Instance.OpenConnection();
        }

        private static void Execute(string strSql, params object[] values)
        {
            // Each Execute opens its own connection and closes it before DatabaseManager reads, so
            // its writes are committed.
            using (SQLiteConnection c = new SQLiteConnection("Data Source=" + _strDb))
            {
                c.Open();
                // Double-quoted values allowed, as on DatabaseManager's connections.
                c.SetConfigurationOption(SQLiteConfigDbOpsEnum.SQLITE_DBCONFIG_DQS_DML, true);
                SQLiteCommand objCommand = new SQLiteCommand(strSql, c);
                for (int i = 0; i < values.Length; i++)
                {
                    // Parameters are named by position, so the first value binds to @p0.
                    objCommand.Parameters.AddWithValue("@p" + i, values[i]);
                }
                objCommand.ExecuteNonQuery();
            }
        }

        [Fact]
        public void AProductIsReadBackDecodedArchivedAndDeleted()
        {
            OpenSchemaDatabase();
            SecurityManager objSecurer = new SecurityManager(SecurityType.REPOSITORY);
            objSecurer.SetMasterKey("test master key", false);
            Func<string, string> E = objSecurer.EncryptString;
            // DecodeData below decodes with this securer, so it is set before any read and cleared
            // in the finally.
            DatabaseManager.Instance.SetContentSecurer(objSecurer);
            try
            {
                // As Add writes it: encoded text, 'NO', a bare TotalSize and ProductOrder, 'True'/'False'.
                Execute("Insert into Products (ProductId, ProductType, Title, ThumbnailHeight, IsProductDownloaded, Downloaded, TotalSize, ProductOrder, SubExpiryDate, Folder, Favourite, Assigned, IsPrintable, IsDownloadable) Values ('7', @p0, @p1, @p2, 'NO', @p3, 2048, 3, @p4, 'False', 'True', 'False', @p5, @p6)",
                    E("1"), E("A book"), E("240"), E("0"), E("01-31-2030 10:00:00"), E("True"), E("False"));
                Execute("insert into ProductFilters values('7', 'grade', '3-5'),('7', 'language', 'en');");

                DataRow objRow = DatabaseManager.Instance.FetchProductInfo("7").Tables["Products"].Rows[0];
                // DataRow lookup ignores case when only one column matches, so "PRODUCTID" and
                // "totalSize" find their columns.
                Assert.Equal("7", objRow["PRODUCTID"].ToString());
                Assert.Equal("A book", DatabaseManager.Instance.DecodeData(objRow["Title"].ToString()));
                Assert.Equal(240, Convert.ToInt32(DatabaseManager.Instance.DecodeData(objRow["ThumbnailHeight"].ToString())));
                Assert.Equal("01-31-2030 10:00:00", DatabaseManager.Instance.DecodeData(objRow["SubExpiryDate"].ToString()));
                // TotalSize is written bare rather than encoded, so it is read without DecodeData.
                Assert.Equal(2048, Convert.ToDouble(objRow["totalSize"]));
                Assert.True(Convert.ToBoolean(objRow["Favourite"]) && !Convert.ToBoolean(objRow["Folder"]));
                Assert.Equal("3", objRow["ProductOrder"].ToString());
                DataTable objFilters = DatabaseManager.Instance.FetchProductFilterInfo("7", "language").Tables["ProductFilters"];
                Assert.Equal("en", objFilters.Rows[0]["FilterRange"].ToString());

                // Archived as UpdateIsProductDownloaded does it, then deleted as DeleteProduct does.
                Execute("UPDATE Products set isProductDownloaded = 'NO', Downloaded = @p0, TotalSize = -1, ProductPath = @p1, ProductAuth = '', isProductExtracted = 'NO' where ProductId = '7'", E("0"), E("archived"));
                objRow = DatabaseManager.Instance.FetchProductInfo("7").Tables["Products"].Rows[0];
                Assert.Equal(-1, Convert.ToDouble(objRow["totalSize"]));
                Assert.Equal("archived", DatabaseManager.Instance.DecodeData(objRow["ProductPath"].ToString()));
                Assert.Equal("NO", objRow["isProductExtracted"].ToString());
                Execute("delete from Products where productid = '7'");
                Assert.Equal(0, DatabaseManager.Instance.FetchAllProducts().Tables["Products"].Rows.Count);
            }
            finally
            {
                // Cleared so that later tests in the collection do not decode with this key.
                DatabaseManager.Instance.SetContentSecurer(null);
                DatabaseManager.Instance.CloseConnection();
            }
        }

        [Fact]
        public void RowsInsertedWithoutAColumnListLandInTheNamedColumns()
        {
            OpenSchemaDatabase();
            try
            {
                // Inserts without a column list fill columns in schema order, so a reordered
                // schema shifts these values. The double-quoted values need the option set in
                // Execute.
                Execute("insert into Products (ProductId, Title) Values ('8', 'x');"
                    + "insert into ExploreProductInfo values(\"u1\",\"8\",\"True\",\"False\",\"False\",\"True\",\"\");"
                    + "insert into AnnotationFilesData values('u1', '8', '12', 't1', 'page', 'http://h/f', 'C:/f', 'sum', 'ADD', 'audio', 'false');"
                    + "insert into LanguageApplied values('en-US', 'English');");

                DataRow objExplore = DatabaseManager.Instance.GetDownloadedStatusOfExploreUserProduct("u1").Tables[0].Rows[0];
                Assert.True(Convert.ToBoolean(objExplore["EPIsDownloaded"]) && !Convert.ToBoolean(objExplore["IsAssigned"]) && Convert.ToBoolean(objExplore["IsFavourite"]));
                DataRow objResource = DatabaseManager.Instance.FetchProductResourceData("8", "u1", "false").Tables["AnnotationFilesData"].Rows[0];
                Assert.Equal(12, Convert.ToInt32(objResource["objectID"]));
                Assert.Equal("audio", objResource["resourceType"].ToString());
                Assert.Equal("English", DatabaseManager.Instance.FetchAppliedLanguage().Tables[0].Rows[0]["Language"].ToString());
            }
            finally
            {
                DatabaseManager.Instance.CloseConnection();
            }
        }

        /// <summary>
        /// Hours are counted from now. No row counts as tampered. A login 49 hours ahead or a last
        /// use 25 hours ahead means the clock is behind them. Both an hour ago passes.
        /// </summary>
        [Theory]
        [InlineData(null, null, true)]
        [InlineData(-1, 25, true)]
        [InlineData(49, -1, true)]
        [InlineData(-1, -1, false)]
        public void ClockTamperWantsStoredTimesAndAClockNotBehindThem(int? iLoginHours, int? iLastUsedHours, bool bTampered)
        {
            OpenSchemaDatabase();
            try
            {
                // Null login hours mean no row at all; the last-used hours are read only when a
                // row is written.
                if (iLoginHours.HasValue)
                {
                    // As InsertDataInAutoLogoutInfoTable writes them, hours from now.
                    Func<int, string> T = h => StringCipher.Encrypt(DateTime.Now.AddHours(h).ToString("MM-dd-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), DatabaseManager.ENCRYPT_DECRYPT_KEY);
                    Execute("Insert into AutoLogoutInfo (LoginTime, LastAppUsedTime) Values (@p0, @p1)", T(iLoginHours.Value), T(iLastUsedHours.Value));
                }

                Assert.Equal(bTampered, ClockTamper.IsClockTampered());
            }
            finally
            {
                DatabaseManager.Instance.CloseConnection();
            }
        }
    }
}
