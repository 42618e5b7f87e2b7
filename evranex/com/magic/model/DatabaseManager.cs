using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using evranex.com.magic.enums;
using evranex.com.magic.vo;
using evranex.com.magic.config;
using evranex.com.utils;
using csecure.com.security;
using model.com.magic.model;

namespace evranex.com.magic.model
{
    /// <summary>
    /// Single gateway to the local database: the private constructor and the Instance property keep
    /// one object, which owns the common connection, the list of every connection it has opened,
    /// and the optional securer that encrypts and decrypts stored product text.
    /// </summary>
    public class DatabaseManager
    {
        //Database Tables
        public const string PRODUCTS_TABLE = "Products";
        /// <summary>
        /// These names do two jobs: some are spliced into SQL text, and most are passed to
        /// DataAdapter.Fill as the DataSet table name, so a caller reading Tables[name] must use
        /// the same constant that the fetch method used, or the lookup finds no table.
        /// </summary>
        public const string PRODUCT_FILTERS = "ProductFilters";
        /// <summary>
        /// Private, because it is used only inside this class, as the DataSet table name in
        /// GetPurchasedProductsCount.
        /// </summary>
        private const string PURCHASED_PRODUCTS_TABLE = "PurchasedProducts";
        /// <summary>
        /// Private, and used by AddProductCollection, FetchAllProductCollections and
        /// IsCollectionNameExist both in SQL text and as the DataSet table name.
        /// </summary>
        private const string PRODUCT_COLLECTION_TABLE = "Product_Collection";
        public const string PRODUCT_COLLECTION_DETAIL_TABLE = "Product_Collection_Details";
        public const string TINCAN_TABLE = "ProductTinCanInformation";
        public const string PRODUCT_INFORMATION_TABLE = "ProductInformation";
        public const string ANNOTATION_FILES_DATA = "AnnotationFilesData";
        public const string ANNOTATION_FILES_DATA_TEACHER_SUBMISSION = "AnnotationFilesDataTeacherSubmission";
        public const string ASSIGNMENTS_DETAILS = "AssignmentDetails";
        public const string ATTACHMENT_DETAILS = "AttachmentDetails";
        public const string TEACHER_RESPONSE_DETAILS = "TeacherResponseDetails";
        public const string READER_TYPES_TABLES = "Reader_Types";
        public const string LANGUAGE_APPLIED_TABLE = "LanguageApplied";
        public const string CRYPTO_TABLE = "Crypto";
        public const string READER_THEME_INFO = "ReaderThemeInfo";
        public const string EXPLORE_PRODUCT_INFO = "ExploreProductInfo";
        public const string AUTO_LOGOUT_INFO_TABLE = "AutoLogoutInfo";
        /// <summary>
        /// Passed as the key argument to StringCipher.Encrypt for both AutoLogoutInfo time columns,
        /// in the insert and in the update.
        /// </summary>
        public const string ENCRYPT_DECRYPT_KEY = "ENCRYPTION_KEY_PLACEHOLDER";
        public const string COURSETOC_TABLE = "CourseTOC";
        public const string PDFTRONDATA_TABLE = "PDFTronData";
        public const string LOCALIZATION_INFO_TABLE = "LocalizationInfo";
        

        //DatabaseManager object
        private SQLiteConnection _objDBConnection;
        /// <summary>
        /// Set once by Instance on first access; the constructor checks it so that a second object
        /// is refused.
        /// </summary>
        private static DatabaseManager _objInstance;
        /// <summary>
        /// Stays null until SetContentSecurer runs. While it is null, EncodeString and DecodeData
        /// return their input unchanged, so rows written before the securer is set hold plain text
        /// and rows written after hold its encrypted form.
        /// </summary>
        private SecurityManager _objContentSecurer;
        /// <summary>
        /// Every connection opened by OpenConnection or CreateDBConn is added here and removed
        /// again when it is closed, so CloseAllConnections can reach whatever is still open, the
        /// common connection included.
        /// </summary>
        private readonly List<SQLiteConnection> _objOpenConnections;


        /// <summary>
        /// Constructor
        /// </summary>
        private DatabaseManager()
        {
            // Instance calls the constructor only while _objInstance is null, so this guard throws
            // only when the private constructor is reached some other way, such as through
            // reflection.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("DatabaseManager can only be instantiated once");
            }
            // Created here because the field is readonly; it holds connections, not the object
            // itself, so an empty list means nothing is open yet.
            _objOpenConnections = new List<SQLiteConnection>();
        }

        /// <summary>
        /// Gets DatabaseManager instance.
        /// </summary>
        public static DatabaseManager Instance
        {
            get
            {
                // The first access creates the object and later accesses return the same one.
                // Opening the database is a separate step, so a caller must still run
                // OpenConnection before any query.
                if (_objInstance == null)
                {
                    _objInstance = new DatabaseManager();
                }
                return _objInstance;
            }
        }

        /// <summary>
        /// Opens the common connection only when none is held, so a second call does nothing. If
        /// Open throws, the error is logged but the field already holds the new object, so a later
        /// call does not try again because the field is no longer null.
        /// </summary>
        public void OpenConnection()
        {
            if (_objDBConnection == null)
            {
                // The data source is taken from Config.DatabasePath each time a connection is
                // created here or in CreateDBConn, so both kinds of connection point at the same
                // file.
                string strConnection = "Data Source=" + Config.DatabasePath;
                try
                {
                    _objDBConnection = new SQLiteConnection(strConnection);
                    _objDBConnection.Open();
                    // The SQLite library in use takes "..." as a name unless told otherwise; the
                    // ExploreProductInfo statements give their values in double quotes.
                    _objDBConnection.SetConfigurationOption(SQLiteConfigDbOpsEnum.SQLITE_DBCONFIG_DQS_DML, true);
                    // Added to the list only after Open and the option call succeed, so a
                    // connection that failed to open is never tracked.
                    _objOpenConnections.Add(_objDBConnection);
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "OpenConnection() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }

        /// <summary>
        /// Closes and forgets the common connection, so a following OpenConnection creates a fresh
        /// one. Unlike CloseAllConnections it closes without calling Dispose and leaves the other
        /// tracked connections alone.
        /// </summary>
        public void CloseConnection()
        {
            if (_objDBConnection != null)
            {
                _objDBConnection.Close();
                _objOpenConnections.Remove(_objDBConnection);
                _objDBConnection = null;
            }
        }

        /// <summary>
        /// Closes and disposes every tracked connection, common or extra, then clears the list and
        /// the common field so that OpenConnection will open a new one. Calling any query after
        /// this and before OpenConnection passes a null connection to the command.
        /// </summary>
        public void CloseAllConnections()
        {
            _objOpenConnections.ForEach((objConn) => { objConn.Close(); objConn.Dispose(); });
            _objDBConnection = null;
            _objOpenConnections.Clear();
        }

        /// <summary>
        /// Set the "ContentSecurer", used to encrypt the product data
        /// </summary>
        /// <param name="objContentSecurer"></param>
        public void SetContentSecurer(SecurityManager objContentSecurer)
        {
            // Replacing the securer changes how EncodeString and DecodeData treat every later
            // write and read; passing null switches both back to passing text through unchanged.
            _objContentSecurer = objContentSecurer;
        }

        #region Product Table CRUD

        /// <summary>
        /// Add a product
        /// </summary>
        /// <param name="objProduct"></param>
        public void Add(Product objProduct)
        {
            // Inserts one Products row with values given by position, so the values must stay in
            // the same order as the column list, and adding a column means adding its value at the
            // same place. IsProductDownloaded always starts as the literal NO. A null text
            // property throws NullReferenceException while the string is being built; it is caught
            // and logged, so no row is written and the caller is not told.
            try 
            {          
                // Single quotes are doubled before encoding, directly for Name, Author,
                // Description and ReadingLevel and through ReplaceExtraCharacters for the subject,
                // keyword and level fields. With a securer set, the encrypted form of the doubled
                // text is stored, so FetchUpdatedProduct reverses the doubling after decoding: for
                // example O'Neil becomes O''Neil, is encrypted, and reads back as O''Neil and then
                // O'Neil. TotalSize and ProductOrder are written without quotes, as numbers.
                string DML = "Insert into Products (ProductId, ProductType, Title, Author, ListThumbnailPath, GridThumbnailPath, ThumbnailHeight, ThumbnailWidth, MetaData,Version, ISBN10, ISBN13, ReadingLevel, IsProductDownloaded, ProductServerPath, UDID, Downloaded, TotalSize, modified_date,Subject,Subject2, RenderMetadata, SysDate, SubStartDate, SubExpiryDate, ProductOrder, OptionalUpdate, ForceUpdate, KeyWords, ReaderThemeID, ResourceType, ThumbnailVersion, LaunchToolId, LaunchToolType,folder,parent,Favourite,Assigned,Genre,LexileLevel,DraReadingLevel,GuidedReadingLevel,Language,GradeFrom,GradeTo,GradeLevel,BookType,Publisher,ReadingEarly,TCMReadingLevel,AgeFrom,AgeTo,CourseId,IsPrintable,IsDownloadable) Values ('" + objProduct.ID + "' , '" + EncodeString(Convert.ToInt32(objProduct.Type).ToString()) +
                            "', '" + EncodeString(objProduct.Name.Replace("'", "''")) + "' , '" + EncodeString(objProduct.Author.Replace("'", "''")) + "' , '" +
                            EncodeString(objProduct.ListImagePath) + "' , '" + EncodeString(objProduct.GridImagePath) + "' , '" + EncodeString(objProduct.ThumbnailHeight.ToString()) + "' , '" + EncodeString(objProduct.ThumbnailWidth.ToString()) + "' , '" +
                            EncodeString(objProduct.Description.Replace("'", "''")) + "' , '" + objProduct.Version.ToString() + "' , '" + EncodeString(objProduct.ISBN10) + "' , '" + EncodeString(objProduct.ISBN13) + "'" +
                            " , '" + EncodeString(objProduct.ReadingLevel.Replace("'", "''")) + "', 'NO'" +
                            ", '" + EncodeString(objProduct.ProductServerPath) + "', '" + EncodeString(objProduct.UDID) + "'" +
                            ", '" + EncodeString(objProduct.DownloadedSize.ToString()) + "'," + objProduct.TotalSize.ToString() +
                            ", '" + EncodeString(objProduct.ModifiedDate) + "','" + EncodeString(ReplaceExtraCharacters(objProduct.Subject)) + "' , '" + EncodeString(ReplaceExtraCharacters(objProduct.Subject2)) + "' , '" +
                            EncodeString(objProduct.RenderMetadata) + "', '" + EncodeString(objProduct.SysDate) + "', '" + EncodeString(objProduct.SubStartDate) + "', '" + EncodeString(objProduct.SubExpiryDate) + "', " + objProduct.ProductOrder + ", '" + EncodeString(objProduct.OptionalUpdate.ToString()) + "', '" +
                            EncodeString(objProduct.ForceUpdate.ToString()) + "', '" + EncodeString(ReplaceExtraCharacters(objProduct.KeyWords.ToString())) + "', '"
                            + objProduct.ReaderThemeID.ToString() + "', '" + EncodeString(objProduct.ResourceType.ToString()) + "', '"
                            + EncodeString(objProduct.ThumbnailVersion.ToString()) + "', '"
                            + EncodeString(objProduct.LaunchToolId.ToString()) + "', '"
                            + EncodeString(objProduct.LaunchToolType.ToString()) + "', '"
                            + objProduct.Folder.ToString() + "', '"
                            + objProduct.Parent.ToString() + "', '"
                            + objProduct.Favourite.ToString() + "', '"
                            + objProduct.Assigned.ToString() + "', '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.Genre)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.LexileLevel)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.DraReadingLevel)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.GuidedReadingLevel)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.Language)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.GradeFrom)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.GradeTo)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.GradeLevel)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.BookType)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.Publisher)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.ReadingEarly)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.TCMReadingLevel)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.AgeFrom)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.AgeTo)) + "' , '"
                            + EncodeString(ReplaceExtraCharacters(objProduct.CourseId)) + "' , '"
                            + EncodeString(objProduct.IsPrintable.ToString()) + "', '"
                            + EncodeString(objProduct.IsDownloadable.ToString()) + "')";
                // true picks the common connection, so the insert is committed on _objDBConnection
                // and becomes visible to the queries that use it.
                ExecuteCommand(DML, true);
            } catch(NullReferenceException ex) {
                // Logged the same way as the general catch below; the message only names the
                // method, not the product.
                HandleException.ExceptionLogging(Config.LogFile, "Add()DatabaseManager", ex.Message, Config.WriteLog);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile,"Add()DatabaseManager",ex.Message, Config.WriteLog);
            }
        }

        /// <summary>
        /// Rewrites the catalogue columns of the row whose ProductId matches, taking both update
        /// flags from the arguments rather than from objProduct. Download state, Downloaded,
        /// TotalSize, ProductPath, ProductAuth, ThumbnailVersion and isProductExtracted are not in
        /// the statement, so a refreshed catalogue entry keeps its local download status and key.
        /// </summary>
        public void UpdateProductInfo(Product objProduct, bool bOptionalUpdate, bool bForceUpdate)
        {
            try
            {
                string strUpdate = string.Empty;
                    // Subject and Subject2 are encoded here without doubling their quotes, while
                    // the other free-text fields are doubled first; ProductOrder is written quoted
                    // here but unquoted in Add.
                    strUpdate = "UPDATE Products set ProductType = '" + EncodeString(Convert.ToInt32(objProduct.Type).ToString()) +
                    "', Title = '" + EncodeString(objProduct.Name.Replace("'", "''")) + "', Author = '" + EncodeString(objProduct.Author.Replace("'", "''")) + "', ListThumbnailPath = '" +
                    EncodeString(objProduct.ListImagePath) + "', GridThumbnailPath = '" + EncodeString(objProduct.GridImagePath) + "', ThumbnailHeight = '" + EncodeString(objProduct.ThumbnailHeight.ToString())
                    + "', ThumbnailWidth = '" + EncodeString(objProduct.ThumbnailWidth.ToString()) + "', MetaData = '" +
                    EncodeString(objProduct.Description.Replace("'", "''")) + "', ISBN10 = '" + EncodeString(objProduct.ISBN10) + "', ISBN13 = '" + EncodeString(objProduct.ISBN13) + "'" +
                    ", ReadingLevel = '" + EncodeString(objProduct.ReadingLevel.Replace("'", "''")) +
                    "', ProductServerPath = '" + EncodeString(objProduct.ProductServerPath) + "'" +
                    ", UDID = '" + EncodeString(objProduct.UDID) + "', Subject = '" + EncodeString(objProduct.Subject) + "', Subject2 = '" + EncodeString(objProduct.Subject2) + "', RenderMetadata = '" +
                    EncodeString(objProduct.RenderMetadata) + "', SysDate = '" + EncodeString(objProduct.SysDate) + "', SubStartDate = '" + EncodeString(objProduct.SubStartDate) + "', SubExpiryDate = '" + EncodeString(objProduct.SubExpiryDate) + "'" +
                    ", modified_date = '" + EncodeString(objProduct.ModifiedDate) + "', ProductOrder = '" + objProduct.ProductOrder + "', OptionalUpdate = '" + EncodeString(bOptionalUpdate.ToString())
                    + "', ForceUpdate = '" + EncodeString(bForceUpdate.ToString()) + "', Version = '" + objProduct.Version.ToString() + "', KeyWords = '" + EncodeString(ReplaceExtraCharacters(objProduct.KeyWords.ToString()))
                    + "', ReaderThemeID = '" + objProduct.ReaderThemeID.ToString() + "', ResourceType = '" + EncodeString(objProduct.ResourceType.ToString()) + "', Folder = '"
                    + objProduct.Folder.ToString() + "', Parent = '" + EncodeString(objProduct.Parent.ToString()) + "', LaunchToolId = '"
                    + EncodeString(objProduct.LaunchToolId.ToString()) + "', LaunchToolType = '"
                    + EncodeString(objProduct.LaunchToolType.ToString()) + "', Favourite = '"
                    + objProduct.Favourite.ToString() + "', Assigned = '"
                    + objProduct.Assigned.ToString() + "', Genre = '" + EncodeString(objProduct.Genre.Replace("'", "''")) + "', LexileLevel = '" + EncodeString(objProduct.LexileLevel.Replace("'", "''"))
                    + "', DraReadingLevel = '" + EncodeString(objProduct.DraReadingLevel.ToString()) + "', GuidedReadingLevel = '" + EncodeString(objProduct.GuidedReadingLevel.Replace("'", "''"))
                    + "', Language = '" + EncodeString(objProduct.Language.Replace("'", "''")) + "', GradeFrom = '" + EncodeString(objProduct.GradeFrom.Replace("'", "''"))
                    + "', GradeTo = '" + EncodeString(objProduct.GradeTo.Replace("'", "''")) + "', GradeLevel = '" + EncodeString(objProduct.GradeLevel.Replace("'", "''"))
                    + "', BookType = '" + EncodeString(objProduct.BookType.Replace("'", "''")) + "', Publisher = '" + EncodeString(objProduct.Publisher.Replace("'", "''"))
                    + "', ReadingEarly = '" + EncodeString(objProduct.ReadingEarly.Replace("'", "''")) + "', TCMReadingLevel = '" + EncodeString(objProduct.TCMReadingLevel.Replace("'", "''"))
                    + "', AgeFrom = '" + EncodeString(objProduct.AgeFrom.Replace("'", "''")) + "', AgeTo = '" + EncodeString(objProduct.AgeTo.Replace("'", "''"))
                    + "', CourseId = '" + EncodeString(objProduct.CourseId.Replace("'", "''")) + "', IsPrintable = '" + EncodeString(objProduct.IsPrintable.ToString())
                    + "', IsDownloadable = '" + EncodeString(objProduct.IsDownloadable.ToString()) + "' where ProductId = '" + objProduct.ID + "'";
                // A product id that matches no row changes nothing and raises no error, so this
                // cannot be used to create a missing product.
                ExecuteCommand(strUpdate, true);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateProductInfo()DatabaseManager", ex.Message, Config.WriteLog);
            }
        }

        /// <summary>
        /// Fetch the updated product, which has respect to its id.
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        public Product FetchUpdatedProduct(string strID)
        {
            // strID is placed inside an IN list, so it may hold one id or several separated by
            // commas, but only the first row returned is read below.
            DataSet objDataSet = FetchProductInfo(strID);
            Product objProduct = null;
            // The id must name an existing product: with no row, Rows[0] throws, and since this
            // line is outside the try the exception goes to the caller.
            DataRow objRow = objDataSet.Tables[PRODUCTS_TABLE].Rows[0];
            // The row indexer gives DBNull.Value rather than null for an empty column, so this
            // test passes for any row that was found.
            if (objRow["PRODUCTID"] != null)
            {
                // Any failure while converting the row, such as a number that will not parse, a
                // missing column or a value that will not decode, goes to the catch below, which
                // deletes the product row and then returns the partly filled object.
                try
                {
                    objProduct = new Product();
                    objProduct.ID = objRow["PRODUCTID"].ToString();
                    // Reverses the quote doubling done by Add and the update methods for Title,
                    // Author, MetaData and ReadingLevel.
                    objProduct.Name = DecodeData(objRow["Title"].ToString()).Replace("''","'");
                    objProduct.Author = DecodeData(objRow["Author"].ToString()).Replace("''", "'");
                    objProduct.ListImagePath = DecodeData(objRow["ListThumbnailPath"].ToString());
                    objProduct.GridImagePath = DecodeData(objRow["GridThumbnailPath"].ToString());
                    // Thumbnail sizes are stored as encoded text; an empty value makes
                    // Convert.ToInt32 throw FormatException, which goes to the catch and deletes
                    // the row.
                    objProduct.ThumbnailHeight = Convert.ToInt32(DecodeData(objRow["ThumbnailHeight"].ToString()));
                    objProduct.ThumbnailWidth = Convert.ToInt32(DecodeData(objRow["ThumbnailWidth"].ToString()));
                    objProduct.Description = DecodeData(objRow["MetaData"].ToString()).Replace("''", "'");
                    objProduct.ISBN10 = DecodeData(objRow["ISBN10"].ToString());
                    objProduct.ISBN13 = DecodeData(objRow["ISBN13"].ToString());
                    objProduct.ReadingLevel = DecodeData(objRow["ReadingLevel"].ToString()).Replace("''","'");
                    // True only when the level has some non-whitespace text; for example a level
                    // of two spaces gives false.
                    objProduct.ShowReadingLevelInfo = objProduct.ReadingLevel != null && !objProduct.ReadingLevel.Trim().Equals(string.Empty);
                    objProduct.UDID = DecodeData(objRow["UDID"].ToString());
                    objProduct.ProductServerPath = DecodeData(objRow["ProductServerPath"].ToString());
                    objProduct.Subject = DecodeData(objRow["Subject"].ToString());
                    objProduct.Subject2 = DecodeData(objRow["Subject2"].ToString());
                    objProduct.RenderMetadata = DecodeData(objRow["RenderMetadata"].ToString());
                    // The downloaded flag is compared as raw text, case-insensitively, because Add
                    // and UpdateIsProductDownloaded store it without EncodeString; YES or yes both
                    // give true, and anything else gives false.
                    objProduct.IsDownloaded = objRow["isProductDownloaded"].ToString().ToLower() == "yes";
                    // isProductExtracted is also raw text, written by UpdateIsProductUpzipped and
                    // reset to NO by UpdateIsProductDownloaded.
                    objProduct.IsProductExtracted = objRow["isProductExtracted"].ToString().ToLower() == "yes";
                    objProduct.ProductPath = DecodeData(objRow["ProductPath"].ToString());
                    // The product menu shows only when the decoded ProductPath is exactly unzipped
                    // or themed in any case; a real file path gives false.
                    objProduct.ProductMenuVisibility = (DecodeData(objRow["ProductPath"].ToString()).ToLower() == "unzipped" || 
                        DecodeData(objRow["ProductPath"].ToString()).ToLower() == "themed");
                    // Downloaded is stored as encoded text while TotalSize is read straight from
                    // the column, matching Add, which writes TotalSize as a plain unquoted number.
                    objProduct.DownloadedSize = Convert.ToDouble(DecodeData(objRow["downloaded"].ToString()));
                    objProduct.TotalSize = Convert.ToDouble(objRow["totalSize"]);
                    // The type is stored as the encoded integer value of the enum, so it is
                    // decoded, parsed and then cast back.
                    objProduct.Type = (ProductType)Convert.ToInt32(DecodeData(objRow["ProductType"].ToString()));
                    // Must run before the next line, which lowercases LaunchToolType;
                    // UpdateLaunchToolIdAndType makes sure the property holds text even when the
                    // columns cannot be read.
                    UpdateLaunchToolIdAndType(objProduct, objRow);
                    // The password-update option shows only for SSO_APP products whose launch tool
                    // type is not sso tile in any case; for example SSO Tile gives false.
                    objProduct.PssUpdatePswdVisibility = objProduct.Type.Equals(ProductType.SSO_APP) && (!objProduct.LaunchToolType.ToLower().Equals("sso tile"));
                    // Both book-info buttons need a BOOK product and the matching
                    // ComponentVisibilityManager switch; either one being false hides the button.
                    objProduct.BookInfoAnalyticsVisbility = objProduct.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnalyticsButtonVisibility;
                    objProduct.BookInfoAnnotationVisbility = objProduct.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnnotationStatsVisibility;
                    objProduct.ModifiedDate = DecodeData(objRow["modified_date"].ToString());
                    objProduct.IsArchivable = true;
                    objProduct.ManageSessionData = true;
                    objProduct.CollectionChangable = true;
                    objProduct.SysDate = DecodeData(objRow["SysDate"].ToString());
                    objProduct.SubStartDate = DecodeData(objRow["SubStartDate"].ToString());
                    objProduct.SubExpiryDate = DecodeData(objRow["SubExpiryDate"].ToString());
                    // ProductAuth holds the product key in encoded form; UpdateIsProductDownloaded
                    // clears it to an empty string when a product is marked as not downloaded.
                    objProduct.Key = DecodeData(objRow["ProductAuth"].ToString());
                    // Must follow the DownloadedSize and TotalSize assignments, because the
                    // percentage is computed from them.
                    UpdateDownloadedPercentage(objProduct);
                    objProduct.ProductOrder = objRow["ProductOrder"].ToString();
                    // Each update flag is true only when the stored text decodes to true in any
                    // case and Config.ContentUpdateNotification is on, so turning notifications
                    // off hides both flags without changing the rows.
                    objProduct.OptionalUpdate = DecodeData(objRow["OptionalUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
                    objProduct.ForceUpdate = DecodeData(objRow["ForceUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
                    objProduct.UpdateType = ContentUpdateType.UPDATE_VERIFICATION;  
                    
                    // Version and ReaderThemeID are read without decoding, matching Add and
                    // UpdateProduct, which write them raw.
                    objProduct.Version = objRow["Version"].ToString();
                    objProduct.KeyWords = DecodeData(objRow["KeyWords"].ToString());
                    objProduct.ReaderThemeID = objRow["ReaderThemeID"].ToString();
                    objProduct.ReaderThemeVersion = "0";
                    objProduct.ThumbnailVersion = DecodeData(objRow["ThumbnailVersion"].ToString());
                    // Needs objProduct.ID already set, and issues a second query, against
                    // ProductFilters, for this product.
                    UpdateListProductFilters(objProduct);
                    UpdateResourceType(objProduct, objRow);
                    // Folder, Favourite and Assigned are stored as True or False text; other text,
                    // or a null column, makes Convert.ToBoolean throw and sends control to the
                    // catch.
                    objProduct.Folder = Convert.ToBoolean(objRow["Folder"]);
                    objProduct.Parent = objRow["Parent"].ToString();
                    objProduct.Favourite = Convert.ToBoolean(objRow["Favourite"]);
                    objProduct.Assigned = Convert.ToBoolean(objRow["Assigned"]);
                    // Convert.ToString turns a DBNull column into an empty string, which
                    // DecodeData returns unchanged, so these optional text columns can be empty
                    // without failing.
                    objProduct.Genre = DecodeData(Convert.ToString(objRow["Genre"]));
                    objProduct.LexileLevel = DecodeData(Convert.ToString(objRow["LexileLevel"]));
                    objProduct.DraReadingLevel = DecodeData(Convert.ToString(objRow["DraReadingLevel"]));
                    objProduct.GuidedReadingLevel = DecodeData(Convert.ToString(objRow["GuidedReadingLevel"]));
                    objProduct.Language = DecodeData(Convert.ToString(objRow["Language"]));
                    objProduct.GradeFrom = DecodeData(Convert.ToString(objRow["GradeFrom"]));
                    objProduct.GradeTo = DecodeData(Convert.ToString(objRow["GradeTo"]));
                    objProduct.GradeLevel = DecodeData(Convert.ToString(objRow["GradeLevel"]));
                    objProduct.BookType = DecodeData(Convert.ToString(objRow["BookType"]));
                    objProduct.Publisher = DecodeData(Convert.ToString(objRow["Publisher"]));
                    objProduct.ReadingEarly = DecodeData(Convert.ToString(objRow["ReadingEarly"]));
                    objProduct.TCMReadingLevel = DecodeData(Convert.ToString(objRow["TCMReadingLevel"]));
                    objProduct.AgeFrom = DecodeData(Convert.ToString(objRow["AgeFrom"]));
                    objProduct.AgeTo = DecodeData(Convert.ToString(objRow["AgeTo"]));
                    objProduct.CourseId = DecodeData(Convert.ToString(objRow["CourseId"]));
                    // The printable and downloadable flags are encoded text that must decode to
                    // True or False; anything else throws and goes to the catch.
                    objProduct.IsPrintable = Convert.ToBoolean(DecodeData(objRow["IsPrintable"].ToString()));
                    objProduct.IsDownloadable = Convert.ToBoolean(DecodeData(objRow["IsDownloadable"].ToString()));
                }
                catch
                {
                    // Removes a row that could not be read. Convert.ToInt32 throws FormatException
                    // when strID is not a single number, for example 12,15, and that exception
                    // escapes this method.
                    DeleteProduct(Convert.ToInt32(strID));
                }
            }
            // Returns the filled product, or, after the catch has deleted its row, an object
            // filled only up to the field that failed.
            return objProduct;
        }

        /// <summary>
        /// Sets ResourceType only when the decoded text equals one of three enum names exactly,
        /// case included; any other value leaves the property as it already was.
        /// </summary>
        private void UpdateResourceType(Product objProduct, DataRow objRow)
        {
            // The column is decoded again for each comparison, so with a securer set a
            // non-matching value can be decrypted up to three times.
            if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.CLASS_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.CLASS_RESOURCE;
            }else if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.TEACHER_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.TEACHER_RESOURCE;
            }
            else if(DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.MY_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.MY_RESOURCE;
            }
        }

        /// <summary>
        /// Replaces ListProductFilters with one ProductFilters object per matching row, so a
        /// product with no filters gets an empty list. When the fetch failed and returned null, the
        /// existing list is left unchanged.
        /// </summary>
        private void UpdateListProductFilters(Product objProduct)
        {
            DataSet objDataSet = FetchProductFilterInfo(objProduct.ID);
            if (objDataSet != null)
            {
                objProduct.ListProductFilters = new List<ProductFilters>();
                foreach (DataRow objRow in objDataSet.Tables[PRODUCT_FILTERS].Rows)
                {
                    // Filter names and ranges are read raw, without DecodeData, matching
                    // InsertProductFilterInfo and UpdateProductFilterInfo, which store them as
                    // given.
                    ProductFilters objProductFilters = new ProductFilters(objRow["FilterName"].ToString(),objRow["FilterRange"].ToString());
                    objProduct.ListProductFilters.Add(objProductFilters);
                }
            }
        }

        /// <summary>
        /// Works out a whole-number download percentage. A positive total gives the floored ratio,
        /// zero gives 0, and a negative total, such as the -1 that
        /// FetchExploreLibraryUserProductIds treats as a special size, leaves DownloadedPercentage
        /// unchanged.
        /// </summary>
        private void UpdateDownloadedPercentage(Product objProduct)
        {
            if (objProduct.TotalSize > 0)
            {  
                // Flooring before the conversion keeps the value below 100 until the download is
                // complete: 149.9 of 150 gives 99.93 and then 99, and 37.5 of 150 gives 25.
                objProduct.DownloadedPercentage = Convert.ToInt32(Math.Floor((objProduct.DownloadedSize / objProduct.TotalSize) * 100));
            }
            else if (objProduct.TotalSize == 0)
            {
                //The total size of a quiz can be 0. 
                //Hence setting DownloadedPercentage to 0
                objProduct.DownloadedPercentage = 0;
            }
        }

        /// <summary>
        /// If either column is missing or cannot be decoded, both values fall back to the text 0,
        /// so later code that lowercases LaunchToolType gets text rather than an exception.
        /// </summary>
        private void UpdateLaunchToolIdAndType(Product objProduct, DataRow objRow)
        {
            try
            {
                objProduct.LaunchToolId = DecodeData(objRow["LaunchToolId"].ToString());
                objProduct.LaunchToolType = DecodeData(objRow["LaunchToolType"].ToString());
            }
            catch
            {
                objProduct.LaunchToolId = "0";
                objProduct.LaunchToolType = "0";
            }
        }

        /// <summary>
        /// Doubles every single quote so the text can sit inside a quoted SQL literal; for example
        /// Year's becomes Year''s. Unlike EscapeQuotes, a null argument throws
        /// NullReferenceException.
        /// </summary>
        private string ReplaceExtraCharacters(string data)
        {
            data = data.Replace("'", "''");
            return data;
        }

        /// <summary>
        /// Doubles quotes like ReplaceExtraCharacters, but lets null through. C# concatenation
        /// turns a null into nothing, so a null value is written as an empty literal.
        /// </summary>
        private static string EscapeQuotes(string data)
        {
            return data == null ? null : data.Replace("'", "''");
        }

        /// <summary>
        /// Update product encryption key
        /// </summary>
        /// <param name="objProduct"></param>
        /// <returns></returns>
        public void UpdateProductEncryptionKey(Product objProduct)
        {
            // Writes the product key, encoded, to ProductAuth together with the current Version; a
            // null product is ignored. This method has no try, so a null Version throws to the
            // caller.
            if (objProduct != null)
            {
                string strUpdate = string.Empty;
                strUpdate = "update Products set ProductAuth ='" + EncodeString(objProduct.Key) + "', Version = '" + objProduct.Version.ToString() + "'  where ProductId = '" + objProduct.ID + "'";

                ExecuteCommand(strUpdate, true);
            }
        }

        /// <summary>
        /// Insert product filter info in database.
        /// </summary>
        /// <param name="strValues"></param>
        public void InsertProductFilterInfo(string strValues)
        {
            // strValues must already be one or more bracketed, quoted value tuples joined by
            // commas; the text is appended after values unchanged, so the caller supplies the
            // quoting and the column order.
            if (!string.IsNullOrEmpty(strValues))
            {
                string strInsert = "insert into ProductFilters values" + strValues + ";";
                ExecuteCommand(strInsert, true);
            }
        }

        /// <summary>
        /// Checks if explore library user product entry exists in database
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public bool IsProductExistForUserInExploreProductInfo(string userId, string productId)
        {

            // Stays false unless the count finds a row, and is also returned as false when the
            // query fails.
            bool isProductExist = false;
            string strQuery = string.Empty;

            try
            {
                // The query runs when at least one of the two ids is non-empty; only when both are
                // empty does the method return false without querying.
                if (!string.IsNullOrEmpty(userId) || !string.IsNullOrEmpty(productId))
                {
                    // Values are written in double quotes, which this connection accepts as string
                    // literals because OpenConnection and CreateDBConn switch on the DQS option.
                    strQuery = "SELECT count(*) as ProductCount from ExploreProductInfo where UserId=\"" + userId + "\" AND ProductId=\"" + productId + "\";";

                    SQLiteCommand cmd = new SQLiteCommand(strQuery, _objDBConnection);
                    cmd.CommandText = strQuery;

                    // ExecuteScalar returns the single count value; anything above zero means at
                    // least one row for this user and product.
                    int count = Convert.ToInt32(cmd.ExecuteScalar());

                    if (count > 0)
                    {
                        isProductExist = true;
                    }
                }
            }
            catch (Exception)
            {
                // Logs the query text and the current result instead of the exception message.
                HandleException.ExceptionLogging(Config.LogFile, "IsProductExistForUserInExploreProductInfo() "+strQuery , "isProductExist :  "+isProductExist.ToString(), Config.WriteLog);
            }

            return isProductExist;
        }

        /// <summary>
        /// Fetch Explore Library user product ids
        /// </summary>
        /// <returns></returns>
        public DataSet FetchExploreLibraryUserProductIds(string userId)
        {

            // Returns a DataSet whose ProductIds table has one row and one column: the matching
            // product ids joined by commas, for example 12,15,40, or a null value when nothing
            // matches.
            DataSet objDataSet = null;
            string strQuery = string.Empty;

            try
            {
                // make a same as in single library
                strQuery = "select group_concat(ep.ProductId, ',') as ProductIds from ExploreProductInfo ep inner join Products p on ep.productid = p.productId where ep.UserId=\"" + userId + "\" AND (ep.IsDownloaded=\"True\" OR ep.IsAssigned=\"True\" OR ep.IsFavourite=\"True\" OR p.TotalSize!=\"-1\");";
                SQLiteCommand command = new SQLiteCommand(strQuery, _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, "ProductIds");

            }
            catch (Exception)
            {
                // Logs the query and the row count of the DataSet in place of the exception
                // message.
                HandleException.ExceptionLogging(Config.LogFile, "FetchExploreLibraryUserProductIds() " + strQuery, "objDataSet :  " + objDataSet.Tables[0].Rows.Count.ToString(), Config.WriteLog);
            }
            return objDataSet;
        }


        /// <summary>
        /// Add ExploreProductInfo to Explore product info table.
        /// </summary>
        /// <param name="objEUPInfo"></param>
        public void AddExploreProductInfo(ExploreUserProductInfo objEUPInfo)
        {
            if (objEUPInfo != null)
            {
                // Values go in by position, all seven in table order, in double quotes; the flags
                // are written with bool.ToString, so they read True or False, which is the exact
                // case the other Explore queries compare against.
                string strValues = "\"" + objEUPInfo.UserId + "\"" +
                    ",\"" + objEUPInfo.ProductId + "\"" +
                    ",\"" + objEUPInfo.IsDownloaded.ToString() + "\"" +
                    ",\"" + objEUPInfo.IsAssigned.ToString() + "\"" +
                    ",\"" + objEUPInfo.IsSynced.ToString() + "\"" +
                    ",\"" + objEUPInfo.IsFavourite.ToString() + "\"" +
                    ",\"" + objEUPInfo.FavouriteModifiedTime + "\"";

                string strInsert = "insert into ExploreProductInfo values(" + strValues + ");";
                ExecuteCommand(strInsert, true);
            }
        }

        /// <summary>
        /// Returns every Products column for each product the user has an Explore entry for, plus
        /// that entry's three flags. A null or empty userId returns null without querying.
        /// </summary>
        public DataSet GetDownloadedStatusOfExploreUserProduct(string userId)
        {
            DataSet objDataSet = null;
            if (!string.IsNullOrEmpty(userId))
            {
                string strQuery = string.Empty;

                try
                {
                    // The Explore IsDownloaded column is renamed EPIsDownloaded so that callers
                    // can tell it apart from the Products columns in the same row.
                    strQuery = "select distinct p.*, ep.IsDownloaded as \"EPIsDownloaded\", ep.IsAssigned, ep.IsFavourite from Products p inner join ExploreProductInfo ep on p.productid = ep.productId where ep.UserId=\"" + userId + "\";";
                    objDataSet = GetDataSet(strQuery);

                }
                catch (Exception)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "FetchExploreLibraryUserProductIds() " + strQuery, "objDataSet :  " + objDataSet.Tables[0].Rows.Count.ToString(), Config.WriteLog);
                }
            }
            return objDataSet;
        }

        /// <summary>
        /// Shared by several Explore reads. It fills a table named Product, not PRODUCTS_TABLE, so
        /// callers must read Tables[Product] or Tables[0], and it has no catch, so errors reach the
        /// caller's own handler.
        /// </summary>
        private DataSet GetDataSet(string strQuery)
        {
            SQLiteCommand command = new SQLiteCommand(strQuery, _objDBConnection);

            SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
            dataAdapter.SelectCommand = command;

            DataSet objDataSet = new DataSet();
            dataAdapter.Fill(objDataSet, "Product");
            return objDataSet;
        }

        /// <summary>
        /// Get all offline updated explore library user product entries in the Database.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataSet GetOfflineUpdatedExploreUserProduct(string userId)
        {
            // Returns the user's Explore rows still awaiting sync, meaning IsSynced is False; a
            // null or empty userId returns null without querying.
            DataSet objDataSet = null;
            if (!string.IsNullOrEmpty(userId))
            {
                string strQuery = string.Empty;

                try
                {
                    // == in SQLite compares the same way as =, so this matches the exact text
                    // False written by bool.ToString.
                    strQuery = "select distinct * from ExploreProductInfo where UserId=\"" + userId + "\" AND IsSynced ==\"False\";";
                    SQLiteCommand command = new SQLiteCommand(strQuery, _objDBConnection);

                    SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                    dataAdapter.SelectCommand = command;

                    objDataSet = new DataSet();
                    dataAdapter.Fill(objDataSet, "Product");

                }
                catch (Exception)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "FetchExploreLibraryUserProductIds() " + strQuery, "objDataSet :  " + objDataSet.Tables[0].Rows.Count.ToString(), Config.WriteLog);
                }
            }
            return objDataSet;
        }

        /// <summary>
        /// Returns the all records for Explore user product.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataSet GetUpdatedExploreUserProduct(string userId)
        {
            // Returns every Explore row of the user, synced or not; a null or empty userId returns
            // null.
            DataSet objDataSet = null;
            if (!string.IsNullOrEmpty(userId))
            {
                string strQuery = string.Empty;

                try
                {
                    strQuery = "select distinct * from ExploreProductInfo where UserId=\"" + userId + "\";";
                    objDataSet = GetDataSet(strQuery);
                }
                catch (Exception)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "FetchExploreLibraryUserProductIds() " + strQuery, "objDataSet :  " + objDataSet.Tables[0].Rows.Count.ToString(), Config.WriteLog);
                }
            }
            return objDataSet;
        }

        /// <summary>
        /// Return all the entries in the dataset.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataSet GetAllDistinctExploreUserProduct(string userId)
        {

            // Like GetUpdatedExploreUserProduct but with single-quoted values; DISTINCT removes
            // only rows that match in every column.
            DataSet objDataSet = null;
            if (!string.IsNullOrEmpty(userId))
            {
                string strQuery = string.Empty;

                try
                {
                    strQuery = "select distinct * from ExploreProductInfo where UserId = '" + userId + "'";
                    objDataSet = GetDataSet(strQuery);
                }
                catch (Exception)
                {
                    HandleException.ExceptionLogging(Config.LogFile,
                        "GetAllDistinctExploreUserProduct() " + strQuery,
                        "objDataSet :  " + objDataSet.Tables[0].Rows.Count.ToString(),
                        Config.WriteLog);
                }
            }
            return objDataSet;
        }

        /// <summary>
        /// Remove not downloaded, not assigned and not favourite entries from table.
        /// </summary>
        /// <param name="userId"></param>
        public void DeleteUnusedExploreUserProduct(string userId)
        {
            // Removes the user's Explore rows that carry no state, meaning not downloaded, not
            // assigned and not favourite. Rows still awaiting sync, with IsSynced False, are kept
            // even when all three flags are False, so GetOfflineUpdatedExploreUserProduct can
            // still return them.
            string strDelete = "delete from ExploreProductInfo where UserId = '" + userId + "' and IsDownloaded = 'False' and IsAssigned = 'False' and IsFavourite = 'False' and IsSynced = 'True'";
            ExecuteCommand(strDelete, true);
        }

        /// <summary>
        /// Update Explore Library User product info.
        /// </summary>
        /// <param name="objEUPInfo"></param>
        public void UpdateExploreProductInfo(ExploreUserProductInfo objEUPInfo)
        {
            if (objEUPInfo != null)
            {
                // Overwrites all four flags and the favourite time of the row matching both ids;
                // an unmatched pair changes nothing, and no row is inserted.
                string strUpdate = "update ExploreProductInfo set IsDownloaded=\"" + objEUPInfo.IsDownloaded.ToString() + "\"" +
                                ", IsAssigned=\"" + objEUPInfo.IsAssigned.ToString() + "\"" +
                                ", IsSynced=\"" + objEUPInfo.IsSynced.ToString() + "\"" +
                                ", IsFavourite=\"" + objEUPInfo.IsFavourite.ToString() + "\"" +
                                ", FavouriteModifiedTime=\"" + objEUPInfo.FavouriteModifiedTime + "\" where UserId=\"" + objEUPInfo.UserId + "\" and ProductId=\"" + objEUPInfo.ProductId + "\";";
                ExecuteCommand(strUpdate, true);
            }
        }

        /// <summary>
        /// Update: Explore Library User product info in Explore Product Info table.
        /// </summary>
        /// <param name="objEUPInfo"></param>
        public void UpdateExploreProductInfoOffline(ExploreUserProductInfo objEUPInfo)
        {
            if (objEUPInfo != null)
            {
                // Builds the same statement as UpdateExploreProductInfo; the offline case differs
                // only in the IsSynced value the caller passes, and False makes the row show up in
                // GetOfflineUpdatedExploreUserProduct.
                string strUpdate = "update ExploreProductInfo set IsDownloaded=\"" + objEUPInfo.IsDownloaded.ToString() + "\"" +
                                ", IsAssigned=\"" + objEUPInfo.IsAssigned.ToString() + "\"" +
                                ", IsSynced=\"" + objEUPInfo.IsSynced.ToString() + "\"" +
                                ", IsFavourite=\"" + objEUPInfo.IsFavourite.ToString() + "\"" +
                                ", FavouriteModifiedTime=\"" + objEUPInfo.FavouriteModifiedTime + "\" where UserId=\"" + objEUPInfo.UserId + "\" and ProductId=\"" + objEUPInfo.ProductId + "\";";
                ExecuteCommand(strUpdate, true);
            }
        }

        /// <summary>
        /// Update Thumbnail version of product record in database.
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="strThumbnailVersion"></param>
        public void UpdateThumbnailVersion(string strID, string strThumbnailVersion)
        {
            // An empty version leaves the row unchanged; otherwise the value is written exactly as
            // given, without EncodeString.
            if (!string.IsNullOrEmpty(strThumbnailVersion))
            {
                string strUpdate = "update Products set ThumbnailVersion = '" + strThumbnailVersion + "' where ProductId = '" + strID + "';";
                ExecuteCommand(strUpdate, true);
            }
        }

        /// <summary>
        /// Update product filter info in database.
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="objProductFilters"></param>
        public void UpdateProductFilterInfo(string strID, ProductFilters objProductFilters)
        {
            if (objProductFilters != null)
            {
                // Matches on both the product id and the filter name; if no such filter row exists
                // nothing changes, and none is inserted.
                string strUpdate = "update ProductFilters set FilterRange = '" + objProductFilters.Range + "' where ProductID = '" + strID + "' and FilterName = '" + objProductFilters.Name + "';";
                ExecuteCommand(strUpdate, true);
            }
        }

        /// <summary>
        /// Update product favourite info in database
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="isFavourite"></param>
        public void UpdateProductFavouriteInfo(string productId, bool isFavourite)
        {
            if (!string.IsNullOrEmpty(productId))
            {
                // Stores True or False text, which FetchUpdatedProduct reads back with
                // Convert.ToBoolean; an empty id is ignored.
                string strUpdate = "update Products set Favourite = '" + isFavourite.ToString() + "' where ProductID = '" + productId + "';";
                ExecuteCommand(strUpdate, true);
            }
        }

        /// <summary>
        /// Update Explore Library User product Favourite info
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="productId"></param>
        /// <param name="isFavourite"></param>
        public void UpdateExploreUserProductFavouriteInfo(string userId, string productId, bool isFavourite)
        {
            if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(productId))
            {
                // Changes only the Explore favourite flag; IsSynced and FavouriteModifiedTime are
                // left as they were, and an empty id skips the update.
                string strUpdate = "update ExploreProductInfo set IsFavourite = '" + isFavourite.ToString() + "' where UserId = '" + userId + "' AND ProductID = '" + productId + "';";
                ExecuteCommand(strUpdate, true);
            }
        }

        /// <summary>
        /// fetch productfilter info
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="strFilterName"></param>
        /// <returns></returns>
        public DataSet FetchProductFilterInfo(string strID, string strFilterName = "")
        {
            // With no filter name, returns every filter of the product; with one, only that
            // filter. Returns null on failure, which UpdateListProductFilters checks for.
            DataSet objDataSet = null;
            try
            {
                string strQuery = string.Empty;
                if (string.IsNullOrEmpty(strFilterName))
                {
                    strQuery = "select * from ProductFilters where ProductID = '" + strID + "';";
                }
                else
                {
                    strQuery = "select * from ProductFilters where ProductID = '" + strID + "' and FilterName = '" + strFilterName + "';";
                }
                SQLiteCommand command = new SQLiteCommand(strQuery, _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCT_FILTERS);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DtabaseManager :: FetchProductFilterInfo() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return objDataSet;
        }

        /// <summary>
        /// Update the corresponding product
        /// </summary>
        /// <param name="optionalUpdate"></param>
        /// <param name="forceUpdate"></param>
        /// <param name="contentVersion"></param>
        /// <param name="readerThemeID"></param>
        /// <param name="productId"></param>
        public void UpdateProduct(bool optionalUpdate, bool forceUpdate, string contentVersion, string readerThemeID, string productId)
        {
            // The two flags are encoded as FetchUpdatedProduct expects, while Version and
            // ReaderThemeID are written raw, the same form in which Add stores and
            // FetchUpdatedProduct reads them.
            string updateQuery = "UPDATE Products set ForceUpdate = '" + EncodeString(forceUpdate.ToString()) +
                        "', OptionalUpdate = '" + EncodeString(optionalUpdate.ToString()) + "', Version = '"
                        + contentVersion + "', ReaderThemeID = '" + readerThemeID + "' where ProductId = '" + productId + "'";

            ExecuteCommand(updateQuery, true);
        }

        public void UpdateIsProductDownloaded(string id, string isProductDownloaded, double Downloaded, double TotalSize, string strProductPath = null)
        {
            //Using OptionalUpdate  = False and ForceUpdate = false, when downloading the product, or when content is downloaded already. 
            //This value will be changed after validating the data with server.

            string strUpdate = string.Empty;
            // Marking a product as not downloaded (NO in any case, for example no) also clears
            // ProductAuth and resets isProductExtracted to NO, so the product's stored key is
            // dropped and it is no longer marked as extracted. Any other value, including null,
            // takes the shorter statement. Both branches reset the two update flags to an encoded
            // False.
            if (!string.IsNullOrEmpty(isProductDownloaded) && 
                isProductDownloaded.ToUpper().Equals("NO"))
            {
                // A null strProductPath passes through EncodeString as null and is written as an
                // empty literal; TotalSize is unquoted, so it is stored as a number.
                strUpdate = "UPDATE Products set isProductDownloaded = '" + isProductDownloaded
                    + "', Downloaded = '" + EncodeString(Downloaded.ToString())
                    + "', TotalSize = " + TotalSize.ToString()
                    + ", ProductPath = '" + EncodeString(strProductPath) + "', OptionalUpdate = '" + EncodeString( "False") 
                    + "', ForceUpdate = '" + EncodeString("False")
                    + "', ProductAuth = '', isProductExtracted = 'NO' where ProductId = '" + id + "'";
            }
            else
            {
                strUpdate = "UPDATE Products set isProductDownloaded = '" + isProductDownloaded
                    + "', Downloaded = '" + EncodeString(Downloaded.ToString())
                    + "', TotalSize = " + TotalSize.ToString()
                    + ", ProductPath = '" + EncodeString(strProductPath) + "', OptionalUpdate = '" + EncodeString("False")
                    + "', ForceUpdate = '" + EncodeString("False")
                    + "' where ProductId = '" + id + "'";
            }

            ExecuteCommand(strUpdate, true);
        }

        public void UpdateIsExploreProductDownloaded(string userId, string productId, string isProductDownloaded)
        {
            string strUpdate = string.Empty;
            // The statement is built only when all three arguments are non-empty; otherwise an
            // empty command text reaches ExecuteCommand, which changes no row and logs any error
            // it raises.
            if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(productId) && !string.IsNullOrEmpty(isProductDownloaded))
            {
                strUpdate = "UPDATE ExploreProductInfo set IsDownloaded = '" + isProductDownloaded
                    + "' where UserId = '" + userId + "' AND ProductId = '" + productId + "'";
            }
            ExecuteCommand(strUpdate, true);
        }



        public void UpdateIsProductUpzipped(string strID, string strIsUnzipped, string strProductPath)
        {
            // The extraction flag is stored raw and the path encoded; FetchUpdatedProduct shows
            // the product menu when the decoded path equals unzipped or themed.
            string strUpdate = "UPDATE Products set isProductExtracted = '" + strIsUnzipped + "', ProductPath = '" + EncodeString(strProductPath) + "' where ProductId = '" + strID + "'";
            ExecuteCommand(strUpdate, true);
        }

        /// <summary>
        /// Get the Product info, which is of the passed product id list.
        /// </summary>
        /// <param name="strProductIDs"></param>
        /// <returns></returns>
        public DataSet GetProductInfo(string strProductIDs)
        {
            // Builds a chain of OR conditions from a comma-separated id list; for example 12,15
            // gives select * from Products where productid='12' or productid='15';. An empty
            // string becomes productid='' and matches nothing, and a null list throws inside the
            // try, so the method returns null.
            DataSet objDataSet = null;

            try
            {
                string[] strProducts = strProductIDs.Split(',');
                StringBuilder strBqlQuery = new StringBuilder();
                strBqlQuery.Append("select * from ");
                strBqlQuery.Append(PRODUCTS_TABLE);
                strBqlQuery.Append(" where");
                for (int i = 0; i < strProducts.Count();i++ )
                {
                    strBqlQuery.Append(" productid='");
                    strBqlQuery.Append(strProducts[i]);
                    if(i < strProducts.Count() - 1)
                    {
                        strBqlQuery.Append("' or");
                    }
                    else
                    {
                        strBqlQuery.Append("';");
                    }
                }

                SQLiteCommand command = new SQLiteCommand(strBqlQuery.ToString(), _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCTS_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DtabaseManager :: GetProductInfo() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return objDataSet;
        }

        /// <summary>
        /// Returns every product row as stored, still encoded, under PRODUCTS_TABLE; callers decode
        /// columns with DecodeData.
        /// </summary>
        public DataSet FetchAllProducts()
        {
            DataSet objDataSet = null;

            try
            {
                SQLiteCommand command = new SQLiteCommand("select * from Products;", _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCTS_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DtabaseManager :: FetchAllProducts() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return objDataSet;
        }

        /// <summary>
        /// Fetch Product info from Database
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        public DataSet FetchProductInfo(string strID)
        {
            DataSet objDataSet = null;
            string strQuery = string.Empty;

            try
            {
                // The ids are placed unquoted inside the IN list, so each one must be a numeric
                // literal; for example 12,15 gives in(12,15).
                strQuery = "select * from Products where ProductId in(" + strID + ");";
                SQLiteCommand command = new SQLiteCommand(strQuery, _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCTS_TABLE);
            }
            catch (Exception)
            {
                // Logs the query and the row count of the DataSet in place of the exception
                // message.
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductInfo() " + strQuery, "DB Rows Count :  " + objDataSet.Tables[PRODUCTS_TABLE].Rows.Count.ToString(), Config.WriteLog);
            }

            return objDataSet;
        }

        public void UpdateModifiedDate(string stID, string strDateTime)
        {

            // The date is stored encoded, matching the modified_date column that
            // FetchUpdatedProduct decodes.
            string strUpdate = "UPDATE Products set modified_date = '" + EncodeString(strDateTime) + "' where ProductId = '" + stID + "'";

            ExecuteCommand(strUpdate, true);
        }

        public void UpdateSecureProductMetaData(Product objProduct)
        {
            // Rewrites the text metadata, ProductPath and Downloaded of an existing row, but not
            // TotalSize, ProductOrder, ReaderThemeID, ProductAuth or the grade, genre and level
            // columns. This method has no try, so a null Name, Author, Description, ReadingLevel
            // or KeyWords throws to the caller.
            StringBuilder strUpdate = new StringBuilder();

            strUpdate.Append("update ");
            strUpdate.Append(PRODUCTS_TABLE);
            strUpdate.Append(" set ProductType='");
            strUpdate.Append(EncodeString(Convert.ToInt32(objProduct.Type).ToString()));
            strUpdate.Append("',Title='");
            // Quotes in Name, Author, Description and ReadingLevel are doubled before encoding, as
            // in Add; KeyWords on the line for that column is encoded without doubling.
            strUpdate.Append(EncodeString(objProduct.Name.Replace("'", "''")));
            strUpdate.Append("',Author='");
            strUpdate.Append(EncodeString(objProduct.Author.Replace("'", "''")));
            strUpdate.Append("',ListThumbnailPath='");
            strUpdate.Append(EncodeString(objProduct.ListImagePath));
            strUpdate.Append("',GridThumbnailPath='");
            strUpdate.Append(EncodeString(objProduct.GridImagePath));
            strUpdate.Append("',ThumbnailHeight='");
            strUpdate.Append(EncodeString(objProduct.ThumbnailHeight.ToString()));
            strUpdate.Append("',ThumbnailWidth='");
            strUpdate.Append(EncodeString(objProduct.ThumbnailWidth.ToString()));
            strUpdate.Append("', MetaData='");
            strUpdate.Append(EncodeString(objProduct.Description.Replace("'", "''")));
            strUpdate.Append("', ISBN10='");
            strUpdate.Append(EncodeString(objProduct.ISBN10));
            strUpdate.Append("', ISBN13='");
            strUpdate.Append(EncodeString(objProduct.ISBN13));
            strUpdate.Append("', ReadingLevel='");
            strUpdate.Append(EncodeString(objProduct.ReadingLevel.Replace("'", "''")));
            strUpdate.Append("', ProductServerPath='");
            strUpdate.Append(EncodeString(objProduct.ProductServerPath));
            strUpdate.Append("', UDID='");
            strUpdate.Append(EncodeString(objProduct.UDID));
            strUpdate.Append("', Downloaded='");
            strUpdate.Append(EncodeString(objProduct.DownloadedSize.ToString()));
            strUpdate.Append("', modified_date='");
            strUpdate.Append(EncodeString(objProduct.ModifiedDate));
            strUpdate.Append("', RenderMetadata='");
            strUpdate.Append(EncodeString(objProduct.RenderMetadata));
            strUpdate.Append("', SysDate='");
            strUpdate.Append(EncodeString(objProduct.SysDate));
            strUpdate.Append("', SubStartDate='");
            strUpdate.Append(EncodeString(objProduct.SubStartDate));
            strUpdate.Append("', SubExpiryDate='");
            strUpdate.Append(EncodeString(objProduct.SubExpiryDate));
            strUpdate.Append("', ProductPath='");
            strUpdate.Append(EncodeString(objProduct.ProductPath));
            strUpdate.Append("', OptionalUpdate='");
            strUpdate.Append(EncodeString(objProduct.OptionalUpdate.ToString()));
            strUpdate.Append("', ForceUpdate='");
            strUpdate.Append(EncodeString(objProduct.ForceUpdate.ToString()));
            strUpdate.Append("', Folder='"); 
            // Folder, Favourite and Assigned are written as raw True or False text, so
            // FetchUpdatedProduct can convert them without decoding.
            strUpdate.Append(objProduct.Folder.ToString());
            strUpdate.Append("', Parent='"); 
            // A null or empty Parent or Version is written as an empty string rather than throwing
            // on ToString.
            strUpdate.Append(EncodeString(string.IsNullOrEmpty(objProduct.Parent) ? string.Empty : objProduct.Parent.ToString()));
            strUpdate.Append("', Version='");
            strUpdate.Append(EncodeString(string.IsNullOrEmpty(objProduct.Version) ? string.Empty : objProduct.Version.ToString()));
            strUpdate.Append("', KeyWords='");
            strUpdate.Append(EncodeString(objProduct.KeyWords.ToString()));
            strUpdate.Append("', ResourceType='");
            strUpdate.Append(EncodeString(objProduct.ResourceType.ToString()));
            strUpdate.Append("', Favourite='");
            strUpdate.Append(objProduct.Favourite.ToString());
            strUpdate.Append("', Assigned='");
            strUpdate.Append(objProduct.Assigned.ToString());
            strUpdate.Append("' where ProductId='");
            strUpdate.Append(objProduct.ID);
            strUpdate.Append("';");

            ExecuteCommand(strUpdate.ToString(), true);

        }
        #endregion

        #region CourseToc Table CRUD
        /// <summary>
        /// Add a CourseToc Json
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="courseJson"></param>
        public void AddCourseTocProducts(string courseId, string courseJson)
        {
            try
            {
                // The course JSON has its quotes doubled before encoding, like the product title
                // in Add; a null courseJson throws NullReferenceException, which is caught and
                // logged, so no row is written.
                string DML = "Insert into CourseTOC (CourseId, CourseTocJson) Values ('" + EncodeString(courseId) +
                            "' , '" + EncodeString(courseJson.Replace("'", "''")) + "')";

                ExecuteCommand(DML, true);
            }
            catch (NullReferenceException ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddCourseTocProducts()", ex.Message, Config.WriteLog);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddCourseTocProducts()", ex.Message, Config.WriteLog);
            }
        }

        /// <summary>
        /// Update a CourseToc Json
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="courseJson"></param>
        public void UpdateCourseTocProducts(string courseId, string courseJson)
        {
            try
            {
                // Replaces only the JSON; a course id with no row changes nothing, so
                // AddCourseTocProducts must have run first.
                string strUpdate = "UPDATE CourseTOC set CourseTocJson = '" + EncodeString(courseJson.Replace("'", "''")) +
                    "' where CourseId = '" + courseId + "'";
                ExecuteCommand(strUpdate, true);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateCourseTocProducts()", ex.Message, Config.WriteLog);
            }
        }

        /// <summary>
        /// Fetch CourseToc from Database
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        public DataSet FetchCourseToc(string courseId)
        {
            // Returns the rows as stored, under COURSETOC_TABLE; the JSON is still encoded and
            // still has doubled quotes when a securer was set at write time.
            DataSet objDataSet = null;

            try
            {
                SQLiteCommand command = new SQLiteCommand("select * from CourseTOC where CourseId = '" + courseId + "'", _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, COURSETOC_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: FetchCourseToc()", e.Message, Config.WriteLog);
            }

            return objDataSet;
        }
        #endregion

        #region PDFTronData Table CRUD
        /// <summary>
        /// Add a PDFTronAnnotation entry
        /// </summary>
        /// <param name="data"></param>
        public void AddPDFTronAnnotation(PDFTronData data)
        {
            try
            {
                // Every value is encoded, and the annotation text has its quotes doubled first
                // through ReplaceExtraCharacters, which throws on a null annotation; that
                // exception is caught and logged, so no row is written.
                string DML = "Insert into PDFTronData (AnnotationId, AnnotationType, DocumentSource, PageNumber, PdftronAnnotation, "
                            + "ProductId, CourseId, CourseArtifactId, Action, CreatedAt, ModifiedAt, LoginId, IsDirty) Values ('"
                            + EncodeString(data.AnnotationId) + "' , '"
                            + EncodeString(data.AnnotationType) + "', '"
                            + EncodeString(data.DocumentSource) + "', '"
                            + EncodeString(data.PageNumber) + "', '"
                            + EncodeString(ReplaceExtraCharacters(data.PdftronAnnotation)) + "', '"
                            + EncodeString(data.ProductId) + "', '"
                            + EncodeString(data.CourseId) + "', '"
                            + EncodeString(data.CourseArtifactId) + "', '"
                            + EncodeString(data.Action) + "', '"
                            + EncodeString(data.CreatedAt) + "', '"
                            + EncodeString(data.ModifiedAt) + "', '"
                            + EncodeString(data.LoginId) + "', '"
                            + EncodeString(data.IsDirty) + "')";
                ExecuteCommand(DML, true);
            }
            catch (NullReferenceException ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddPDFTronAnnotation()", ex.Message, Config.WriteLog);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddPDFTronAnnotation()", ex.Message, Config.WriteLog);
            }
        }

        /// <summary>
        /// Update the Annotation
        /// </summary>
        /// <param name="data"></param>
        public void UpdatePDFTronAnnotation(PDFTronData data)
        {
            try
            {
                // Updates the annotation text, dirty flag, time and action of the row matching
                // AnnotationId, which is matched as given rather than encoded.
                string strUpdate = "UPDATE PDFTronData set PdftronAnnotation = '" + EncodeString(data.PdftronAnnotation.Replace("'", "''")) +
                    "' , IsDirty = '" + EncodeString(data.IsDirty) + "' , ModifiedAt = '" + EncodeString(data.ModifiedAt) +
                    "' , Action = '" + EncodeString(data.Action) +
                    "' where AnnotationId = '" + data.AnnotationId + "'";
                ExecuteCommand(strUpdate, true);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdatePDFTronAnnotation()", ex.Message, Config.WriteLog);
            }
        }

        /// <summary>
        /// Delete the deleted or synced Annotations
        /// </summary>
        public void DeleteSyncedPDFTronAnnotations(string productId, string courseId, string artifactId, string libraryType, string loginId)
        {
            // Removes the rows that are either marked True (synced) or carry a DELETE action. When
            // a course table of contents is open and the library is kea_library, rows are picked
            // by course and artifact; in every other case they are picked by product.
            string strDelete = string.Empty;
            try
            {
                if (Config.IsCourseTocOpen)
                {
                    // A null libraryType throws here only when a course table of contents is open;
                    // the exception is caught and logged, and nothing is deleted.
                    if (libraryType.Equals("kea_library"))
                    {
                        strDelete = "delete from PDFTronData where (IsDirty = 'True' or Action = 'DELETE') and LoginId = '" + loginId + "' and CourseId = '" + courseId + "' and CourseArtifactId = '" + artifactId + "' ";
                    }
                    else
                    {
                        strDelete = "delete from PDFTronData where (IsDirty = 'True' or Action = 'DELETE') and LoginId = '" + loginId + "' and ProductId = '" + productId + "' ";
                    }
                }
                else
                {
                    strDelete = "delete from PDFTronData where (IsDirty = 'True' or Action = 'DELETE') and LoginId = '" + loginId + "' and ProductId = '" + productId + "' ";
                }
                ExecuteCommand(strDelete, true);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteSyncedPDFTronAnnotations()", ex.Message, Config.WriteLog);
            }
        }

        /// <summary>
        /// Fetch the out-of-sync Annotations from Database
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="courseId"></param>
        /// <param name="artifactId"></param>
        /// <param name="libraryType"></param>
        /// <param name="loginId"></param>
        /// <returns>Dataset of the Out-of-Sync Annotations</returns>
        public DataSet FetchOutOfSyncPDFTronAnnotations(string productId, string courseId, string artifactId, string libraryType, string loginId)
        {
            DataSet objDataSet = null;
            // Returns null without querying only when productId, courseId and libraryType are all
            // null; a single missing value still builds a query.
            if (productId == null && courseId == null && libraryType == null)
            {
                return null;
            }
            try
            {
                string strQuery = string.Empty;
                if (Config.IsCourseTocOpen)
                {
                    if (libraryType.Equals("kea_library"))
                    {
                        // In this table IsDirty False marks rows not yet synced, which is why the
                        // out-of-sync fetch selects False while DeleteSyncedPDFTronAnnotations
                        // removes True.
                        strQuery = "select * from PDFTronData where IsDirty = 'False' and LoginId = '" + loginId + "' and CourseId = '" + courseId + "' and CourseArtifactId = '" + artifactId + "' ";
                    }
                    else
                    {
                        strQuery = "select * from PDFTronData where IsDirty = 'False' and LoginId = '" + loginId + "' and ProductId = '" + productId + "' ";
                    }
                }
                else
                {
                    strQuery = "select * from PDFTronData where IsDirty = 'False' and LoginId = '" + loginId + "' and ProductId = '" + productId + "' ";
                }
                SQLiteCommand command = new SQLiteCommand(strQuery, _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PDFTRONDATA_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchOutOfSyncPDFTronAnnotations()", e.Message, Config.WriteLog);
            }
            return objDataSet;
        }

        /// <summary>
        /// Fetch the Annotations from Database
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="courseId"></param>
        /// <param name="artifactId"></param>
        /// <param name="libraryType"></param>
        /// <param name="loginId"></param>
        /// <returns>Dataset of the Annotations</returns>
        public DataSet FetchPDFTronAnnotations(string productId, string courseId, string artifactId, string libraryType, string loginId)
        {
            // Same row selection as FetchOutOfSyncPDFTronAnnotations, but without the IsDirty
            // filter, so synced and unsynced annotations are both returned.
            DataSet objDataSet = null;

            try
            {
                string strQuery = string.Empty;
                if (Config.IsCourseTocOpen)
                {
                    if (libraryType.Equals("kea_library"))
                    {
                        strQuery = "select * from PDFTronData where LoginId = '" + loginId + "' and CourseId = '" + courseId + "' and CourseArtifactId = '" + artifactId + "' ";
                    }
                    else
                    {
                        strQuery = "select * from PDFTronData where LoginId = '" + loginId + "' and ProductId = '" + productId + "' ";
                    }
                }
                else
                {
                    strQuery = "select * from PDFTronData where LoginId = '" + loginId + "' and ProductId = '" + productId + "' ";
                }
                SQLiteCommand command = new SQLiteCommand(strQuery, _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PDFTRONDATA_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchPDFTronAnnotations()", e.Message, Config.WriteLog);
            }
            return objDataSet;
        }

        /// <summary>
        /// Fetch a Single Annotation from Database
        /// </summary>
        /// <param name="loginId"></param>
        /// <param name="annotationId"></param>
        /// <returns></returns>
        public DataSet FetchPDFTronAnnotation(string loginId, string annotationId)
        {
            // Looks up one annotation by login and id; the result is a table with zero or one row,
            // depending on whether that annotation is stored.
            DataSet objDataSet = null;

            try
            {
                SQLiteCommand command = new SQLiteCommand("select * from PDFTronData where LoginId = '" + loginId + "' and AnnotationId = '" + annotationId + "' ", _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PDFTRONDATA_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchPDFTronAnnotation()", e.Message, Config.WriteLog);
            }

            return objDataSet;
        }

        /// <summary>
        /// Update the IsDirty parameter in Database
        /// </summary>
        /// <param name="annotationId"></param>
        /// <param name="isDirty"></param>
        public void UpdatePDFTronAnnotationsIsDirty(string annotationId, string isDirty)
        {
            try
            {
                // Only the flag value is encoded; the annotation id is matched as given.
                string strUpdate = "UPDATE PDFTronData set IsDirty = '" + EncodeString(isDirty) +
                    "' where AnnotationId = '" + annotationId + "'";
                ExecuteCommand(strUpdate, true);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdatePDFTronAnnotationsIsDirty()", ex.Message, Config.WriteLog);
            }
        }
        #endregion

        /// <summary>
        /// Returns count of purchased products by the teacher
        /// </summary>
        /// <returns></returns>
        public int GetPurchasedProductsCount()
        {
            // Counts every PurchasedProducts row; count of a constant string counts rows
            // regardless of column values.
            DataSet objDataSet = null;

            try
            {
                SQLiteCommand command = new SQLiteCommand("select count('ID') from PurchasedProducts", _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PURCHASED_PRODUCTS_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: GetPurchasedProductsCount() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            // Outside the try, so a failed query surfaces here as an exception to the caller.
            // Convert.ToInt16 throws OverflowException for counts above 32767.
            return Convert.ToInt16(objDataSet.Tables[PURCHASED_PRODUCTS_TABLE].Rows[0].ItemArray[0]);
        }

        /// <summary>
        /// Add a product collection entry to the DB
        /// </summary>
        /// <param name="collectionName"></param>
        /// <returns></returns>
        public int AddProductCollection(string collectionName)
        {
            // Adds an editable collection and returns its new id, or -1 on any failure.
            try
            {
                string DML = "Insert into Product_Collection ( Collection_Name, is_editable ) Values ('" +
                            collectionName.Replace("'", "''") + "',1 )";
                // true matters here: last_insert_rowid is kept per connection, so the insert must
                // run on the same common connection that the following select uses.
                ExecuteCommand(DML, true);
                DataSet objDataSet = null;
                // The FROM clause repeats the same rowid once per collection row, and only the
                // first is read. In read-only mode no insert happens, so the select returns the
                // earlier rowid, or no rows when the table is empty, and Rows[0] then throws,
                // which gives -1.
                SQLiteCommand command = new SQLiteCommand("select last_insert_rowid() from " + PRODUCT_COLLECTION_TABLE, _objDBConnection);
                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;
                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCT_COLLECTION_TABLE);
                // An id above 32767 overflows Int16 and also ends in the catch, returning -1.
                return Convert.ToInt16(objDataSet.Tables[PRODUCT_COLLECTION_TABLE].Rows[0][0]);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Fetch all product collections list
        /// </summary>
        /// <returns></returns>
        public DataSet FetchAllProductCollections()
        {
            DataSet objDataSet = null;

            try
            {
                SQLiteCommand command = new SQLiteCommand("select * from Product_Collection", _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCT_COLLECTION_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: FetchAllProductCollections() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return objDataSet;
        }

        /// <summary>
        /// Check if the same collection name already exists in record list. 
        /// </summary>
        /// <param name="collectionName"></param>
        /// <returns></returns>
        public bool IsCollectionNameExist(string collectionName)
        {
            // The name is a bound parameter, and both sides are lowercased, so Maths and maths
            // count as the same name.
            DataSet objDataSet = null;

            try
            {
                SQLiteCommand command = new SQLiteCommand("select count('COLLECTION_ID') from " + PRODUCT_COLLECTION_TABLE + " where Lower(COLLECTION_NAME) = @CollectionName", _objDBConnection);
                command.Parameters.AddWithValue("@CollectionName", collectionName.ToLower());

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCT_COLLECTION_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: IsCollectionNameExist() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            // Outside the try, so when the query fails this line throws to the caller instead of
            // returning a result.
            if (Convert.ToInt16(objDataSet.Tables[PRODUCT_COLLECTION_TABLE].Rows[0][0]) == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Deletes the product based on ID
        /// </summary>
        /// <param name="ID"></param>
        public void DeleteProduct(int ID)
        {
            // The numeric id is compared as quoted text.
            string strDelete = "delete from Products where productid = '" + ID.ToString() + "'";
            ExecuteCommand(strDelete, true);
        }

        /// <summary>
        /// Deletes product collection
        /// </summary>
        /// <param name="collectionId"></param>
        public void DeleteProductCollection(int collectionId)
        {
            // Deletes the collection's product links first and then the collection itself, inside
            // one transaction on the common connection, so both deletes are committed together. It
            // runs directly rather than through the dispatcher, and any error is thrown to the
            // caller before Commit.
            if (Config.ReadOnlyMode)
                return;
            string strDeleteProducts = "delete from Product_Collection_Details where collection_id = '" + collectionId.ToString() + "'";
            string strDelete = "delete from Product_Collection where collection_id = '" + collectionId.ToString() + "'";
            SQLiteTransaction myTransaction = _objDBConnection.BeginTransaction();
            SQLiteCommand objCommand = new SQLiteCommand(strDeleteProducts, _objDBConnection);
            SQLiteCommand objCommand2 = new SQLiteCommand(strDelete, _objDBConnection);
            objCommand.ExecuteNonQuery();
            objCommand2.ExecuteNonQuery();
            myTransaction.Commit();
        }

        /// <summary>
        /// Get the Products of the collection
        /// </summary>
        /// <param name="iCollectionID"></param>
        /// <returns></returns>
        public DataSet GetProductsForCollection(int iCollectionID)
        {
            DataSet objDataSet = null;
            try
            {
                // The collection id is an integer, so it is written unquoted.
                SQLiteCommand command = new SQLiteCommand("select * from " + PRODUCT_COLLECTION_DETAIL_TABLE + " where collection_id=" + iCollectionID.ToString(), _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCT_COLLECTION_DETAIL_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetProductsForCollection(): " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        /// <summary>
        /// Update the Editable collection
        /// </summary>
        /// <param name="objList"></param>
        public void UpdateEditableCollectionItems(List<KeyValuePair<int,string>> objList)
        {
            // Writes every pair as an editable collection with REPLACE, which deletes any row the
            // new one would clash with on a unique key and then inserts. For example (3, Math) and
            // (5, Art) give VALUES ('3','Math', 1),('5','Art', 1). A null name becomes empty; an
            // empty list leaves the statement ending at VALUES, which fails, and the error is
            // logged inside ExecuteCommand.
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("REPLACE INTO Product_Collection (COLLECTION_ID, Collection_name, IS_EDITABLE) VALUES ");
            for (int i = 0; i < objList.Count; i++)
            {
                KeyValuePair<int, string> item = objList[i];
                strQuery.Append("('" + item.Key.ToString() + "','" + (item.Value ?? string.Empty).Replace("'", "''") + "', 1)");
                if (i < (objList.Count - 1))
                {
                    strQuery.Append(",");
                }
            }
            ExecuteCommand(strQuery.ToString(), true);
        }

        /// <summary>
        /// Add the product to collection
        /// </summary>
        /// <param name="objList"></param>
        /// <param name="iCollectionID"></param>
        public void AddProductsToCollection(List<string> objList, int iCollectionID)
        {
            // Adds each product once: every SELECT inserts only if the pair is missing, and UNION
            // merges repeated items in the list. For example collection 2 with items 7 and 9 gives
            // SELECT '2', '7' WHERE NOT EXISTS (...) UNION SELECT '2', '9' WHERE NOT EXISTS (...).
            // An empty list leaves an incomplete INSERT, which fails and is logged.
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("INSERT INTO Product_Collection_Details ");
            for (int i = 0; i < objList.Count; i++)
            {
                string item = objList[i];
                if (i == 0)
                {
                    strQuery.Append("SELECT '" + iCollectionID.ToString() + "', '" + item + "' WHERE NOT EXISTS (SELECT COLLECTION_ID FROM Product_Collection_Details WHERE COLLECTION_ID='" + iCollectionID.ToString() + "' and PRODUCT_ID='" + item + "' )");
                }
                else {
                    strQuery.Append(" UNION SELECT '" + iCollectionID.ToString() + "', '" + item + "' WHERE NOT EXISTS (SELECT COLLECTION_ID FROM Product_Collection_Details WHERE COLLECTION_ID='" + iCollectionID.ToString() + "' and PRODUCT_ID='" + item + "' )");
                }
            }
            ExecuteCommand(strQuery.ToString(), true);
        }

        /// <summary>
        /// Move the products of the collection to new collection
        /// </summary>
        /// <param name="objList"></param>
        /// <param name="iOldCollectionID"></param>
        /// <param name="iNewCollectionID"></param>
        public void MoveProductsToNewCollection(List<string> objList, int iOldCollectionID, int iNewCollectionID)
        {
            // The removal and the add are two separate statements, each committed on its own, so
            // if the add fails the products are left out of both collections. An empty list gives
            // where () and fails, and the add that follows fails too.
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("delete from Product_Collection_Details where (");
            for (int i = 0; i < objList.Count; i++)
            {
                strQuery.Append("PRODUCT_ID='" + objList[i] + "'");
                if (i < (objList.Count - 1))
                {
                    strQuery.Append(" or ");
                }
            }
            strQuery.Append(") and COLLECTION_ID='" + iOldCollectionID.ToString() + "'");
            ExecuteCommand(strQuery.ToString(), true);
            AddProductsToCollection(objList, iNewCollectionID);
        }
        

        /// <summary>
        /// Fetch the dirty data from DB
        /// </summary>
        /// <param name="strUserName"></param>
        /// <param name="strProductID"></param>
        /// <returns></returns>
        public DataSet FetchDirtyData(string strUserName, string strProductID)
        {
            // Returns the product data of rows still to be sent, meaning isDirty is false, for one
            // product and one login. The two values are put in by text replacement, without
            // escaping.
            DataSet objDataSet = null;

            try
            {
                StringBuilder sbFetch = new StringBuilder();
                sbFetch.Append("select Product_data from ");
                sbFetch.Append(PRODUCT_INFORMATION_TABLE);
                sbFetch.Append(" where isDirty = 'false' and ProductID='[ProductID]' and Login_ID='[Login_ID]'");
                sbFetch.Replace("[ProductID]", strProductID);
                sbFetch.Replace("[Login_ID]", strUserName);

                SQLiteCommand command = new SQLiteCommand(sbFetch.ToString(), _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCT_INFORMATION_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchDirtyData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        /// <summary>
        /// Update the synced data to the DB
        /// </summary>
        /// <param name="objTransactionIDs"></param>
        public void UpdateDirtyData(List<string> objTransactionIDs)
        {
            // Marks the given transactions as synced by setting isDirty to true; for example a1
            // and b2 give where Transaction_Id='a1'  or Transaction_Id='b2' ;. An empty list
            // leaves where ; which fails, and the error is logged inside ExecuteCommand.
            try
            {
                StringBuilder sbUpdate = new StringBuilder();
                sbUpdate.Append("UPDATE ");
                sbUpdate.Append(PRODUCT_INFORMATION_TABLE);
                sbUpdate.Append(" set isDirty = 'true' where ");
                for (int i = 0; i < objTransactionIDs.Count; i++)
                {
                    sbUpdate.Append("Transaction_Id='");
                    sbUpdate.Append(objTransactionIDs[i]);
                    sbUpdate.Append("' ");
                    if (i < objTransactionIDs.Count - 1)
                    {
                        sbUpdate.Append(" or ");
                    }
                }
                sbUpdate.Append(";");
                ExecuteCommand(sbUpdate.ToString(), true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateDirtyData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Delete all synced data of the product
        /// </summary>
        /// <param name="strProductID"></param>
        /// <param name="strLogInID"></param>
        public void DeleteAllSyncedDataForProduct(string strProductID, string strLogInID)
        {
            // Removes only synced rows, where isDirty is true, so entries still to be sent
            // survive. COLLATE NOCASE applies to the login comparison only.
            try
            {
                StringBuilder sbDelete = new StringBuilder();
                sbDelete.Append("DELETE from ");
                sbDelete.Append(PRODUCT_INFORMATION_TABLE);
                sbDelete.Append(" where ProductID = '");
                sbDelete.Append(strProductID);
                sbDelete.Append("' and Login_ID = '");
                sbDelete.Append(strLogInID);
                sbDelete.Append("' COLLATE NOCASE and isDirty='true'");

                ExecuteCommand(sbDelete.ToString(), true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "SyncUserProductDataReceivedFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Every value has its quotes escaped but is stored without EncodeString; a null field
        /// becomes an empty literal. A null objData throws to the caller, since there is no try.
        /// </summary>
        public void InsertDataInProductsInfoTable(ProductData objData)
        {
            string strInsert = "Insert into ProductInformation (Transaction_ID, Login_ID, ProductID, Page_Num, Product_Data_Type, Product_Data, CreatedDate, LastModified, Action, isDirty) Values ('" + EscapeQuotes(objData.TransactionID) +
                            "' , '" + EscapeQuotes(objData.LoginID) + "' , '" + EscapeQuotes(objData.ProductID) +
                            "' , '" + EscapeQuotes(objData.PageNum) + "' , '" + EscapeQuotes(objData.DataType) +
                            "' , '" + EscapeQuotes(objData.Data) +
                            "' , '" + EscapeQuotes(Convert.ToString(objData.CreatedData)) + "' , "
                            + "'" + EscapeQuotes(objData.LastModifiedDate) + "' , '" + EscapeQuotes(objData.Action)
                            + "' , '" + EscapeQuotes(objData.IsDirty) + "')";
            ExecuteCommand(strInsert, true);
        }

        public void UpdateDataInProductsInfoTable(ProductData objData)
        {
            StringBuilder sbUpdate = new StringBuilder();
            sbUpdate.Append("update ");
            sbUpdate.Append(PRODUCT_INFORMATION_TABLE);
            // Each placeholder is replaced by an escaped value. StringBuilder.Replace accepts null
            // as the new value and removes the placeholder, so null fields become empty strings.
            sbUpdate.Append(" set Login_ID='[Login_ID]', ProductID='[ProductID]', Page_Num='[Page_Num]', Product_Data_Type='[Product_Data_Type]', Product_Data='[Product_Data]', LastModified='[LastModified]', Action='[Action]', isDirty='[isDirty]' WHERE Transaction_ID='[Transaction_ID]'");
            sbUpdate.Replace("[Login_ID]", EscapeQuotes(objData.LoginID));
            sbUpdate.Replace("[ProductID]", EscapeQuotes(objData.ProductID));
            sbUpdate.Replace("[Page_Num]", EscapeQuotes(objData.PageNum));
            sbUpdate.Replace("[Product_Data_Type]", EscapeQuotes(objData.DataType));
            sbUpdate.Replace("[Product_Data]", EscapeQuotes(objData.Data));
            sbUpdate.Replace("[LastModified]", EscapeQuotes(objData.LastModifiedDate));
            sbUpdate.Replace("[Action]", EscapeQuotes(objData.Action));
            sbUpdate.Replace("[isDirty]", EscapeQuotes(objData.IsDirty));
            sbUpdate.Replace("[Transaction_ID]", EscapeQuotes(objData.TransactionID));

            ExecuteCommand(sbUpdate.ToString(), true);
        }

        /// <summary>
        /// Returns the login's rows of one data type for one product, leaving out rows whose Action
        /// is exactly delete; the login match ignores case and the values are not escaped.
        /// </summary>
        public DataSet FetchDataFromProductsInfoTable(ProductData objData)
        {
            DataSet objDataSet = null;
            try
            {
                StringBuilder sbFetch = new StringBuilder();
                sbFetch.Append("select * from ");
                sbFetch.Append(PRODUCT_INFORMATION_TABLE);
                sbFetch.Append(" where Login_ID='[Login_ID]' COLLATE NOCASE AND ProductID='[ProductID]' AND Product_Data_Type='[Product_Data_Type]' AND Action<>'delete';");
                sbFetch.Replace("[Login_ID]", objData.LoginID);
                sbFetch.Replace("[ProductID]", objData.ProductID);
                sbFetch.Replace("[Product_Data_Type]", objData.DataType);

                SQLiteCommand command = new SQLiteCommand(sbFetch.ToString(), _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCT_INFORMATION_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchDataFromProductsInfoTable() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public void InsertTincanTransaction(TinCanTransaction objTransaction)
        {
            // The id, data and extra info are written raw, without escaping or encoding.
            string strInsert = "Insert into ProductTinCanInformation (Transaction_ID, TinCanObject, additionalInfo) Values ('" + objTransaction.ID +
                            "' , '" + objTransaction.Data + "' , '" + objTransaction.AdditionalInfo + "')";
            ExecuteCommand(strInsert, true);
        }

        /// <summary>
        /// Returns every stored TinCan row under TINCAN_TABLE, or null when the query fails.
        /// </summary>
        public DataSet FetchAllAnalyticsData()
        {
            DataSet objDataSet = null;

            try
            {
                SQLiteCommand command = new SQLiteCommand("select * from ProductTinCanInformation", _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, TINCAN_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchAllAnalyticsData() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return objDataSet;
        }

        /// <summary>
        /// Deletes a single TinCan row by transaction id; an id with no row changes nothing.
        /// </summary>
        public void DeleteTinCanTransaction(string strTransactionID)
        {
            try
            {
                StringBuilder sbDelete = new StringBuilder();
                sbDelete.Append("delete from ");
                sbDelete.Append(TINCAN_TABLE);
                sbDelete.Append(" where Transaction_ID = '");
                sbDelete.Append(strTransactionID);
                sbDelete.Append("';");

                ExecuteCommand(sbDelete.ToString(), true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteTinCanTransaction() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        public int GetAssignmentsCount(string strUserName)
        {
            // SQLite names an unaliased result column by its expression, which is why the next
            // line reads count(AssignmentID). QueryDB has no catch, so query errors reach the
            // caller.
            string strQuery = "select count(AssignmentID) FROM AssignmentDetails where LoginID='" + strUserName + "';";
            DataSet objDataSet = QueryDB(strQuery, ASSIGNMENTS_DETAILS);
            return int.Parse(objDataSet.Tables[DatabaseManager.ASSIGNMENTS_DETAILS].Rows[0]["count(AssignmentID)"].ToString());
        }

        public DataSet FetchAssignmentsInfo(string strUserName)
        {
            DataSet objDataSet = null;
            try
            {
                StringBuilder sbData = new StringBuilder();
                sbData.Append("select * from ");
                sbData.Append(ASSIGNMENTS_DETAILS);

                // A null user name drops the filter and returns the assignments of every login.
                if (strUserName != null)
                {
                    sbData.Append(" where LoginID='");
                    sbData.Append(strUserName);
                    sbData.Append("'");
                }
                sbData.Append(";");

                objDataSet = QueryDB(sbData.ToString(), ASSIGNMENTS_DETAILS);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager.cs :: FetchAssignmentInfo1() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public DataSet FetchAssignmentInfo(string strUserName, string strAssignmentID, bool bHavingTinCanStatement)
        {
            DataSet objDataSet = null;
            try
            {

                StringBuilder sbData = new StringBuilder();
                sbData.Append("select * from ");
                sbData.Append(ASSIGNMENTS_DETAILS);
                sbData.Append(" where LoginID='");
                sbData.Append(strUserName);
                sbData.Append("' and AssignmentID='");
                sbData.Append(strAssignmentID);
                sbData.Append("'");
                // Leaves out rows whose TinCanObject is null or empty, so only assignments that
                // already hold a statement are returned.
                if (bHavingTinCanStatement)
                {
                    sbData.Append(" and ifnull(TinCanObject , '') != ''");
                }
                sbData.Append(";");

                objDataSet = QueryDB(sbData.ToString(), ASSIGNMENTS_DETAILS);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager.cs :: FetchAssignmentInfo2() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public void InsertAssignmentDetails(string strUserName, AssignmentDetailVO objAssignmentInfo)
        {
            // The assignment row is written with bound parameters and then updated and extended by
            // the calls below; objAssignmentInfo.Response must be non-null, and its ModifiedDate
            // is read twice.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("Insert into ");
            sbQuery.Append(ASSIGNMENTS_DETAILS);
            sbQuery.Append(" ( AssignmentID, LoginID, ProductID, Title, Description, DueDate, Status, LearnerResponseText, DueStatus, TeacherProfileImagePath, TeacherProfilepictureAdded, TeacherFirstName, TeacherUserName, SubmittedDate, ModifiedDate, StatusValue ) Values ");
            sbQuery.Append("(@AssignmentID, @LoginID, @ProductID, @Title, @Description, @DueDate, @Status, @LearnerResponseText, @DueStatus, @TeacherProfileImagePath, @TeacherProfilepictureAdded, @TeacherFirstName, @TeacherUserName, @SubmittedDate, @ModifiedDate, @StatusValue);");

            SQLiteCommand objCommand = new SQLiteCommand(sbQuery.ToString(), _objDBConnection);

            SQLiteParameter param = new SQLiteParameter("@AssignmentID", objAssignmentInfo.ID);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@LoginID", strUserName);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@ProductID", objAssignmentInfo.ProductID);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@Title", objAssignmentInfo.Title);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@Description", objAssignmentInfo.Description);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@DueDate", objAssignmentInfo.DueOn);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@Status", objAssignmentInfo.Response.Status);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@LearnerResponseText", objAssignmentInfo.Response.ResponseText); // Learner response message
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@DueStatus", objAssignmentInfo.DueStatus); 
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@TeacherProfileImagePath", objAssignmentInfo.TeacherProfileImagePath); // Image
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@TeacherProfilepictureAdded", objAssignmentInfo.TeacherProfilepictureAdded); // HasCustomImage
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@TeacherFirstName", objAssignmentInfo.TeacherFirstName);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@TeacherUserName", objAssignmentInfo.TeacherUserName);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@SubmittedDate", objAssignmentInfo.Response.SubmittedDate);
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@ModifiedDate", objAssignmentInfo.Response.ModifiedDate.ToString());
            objCommand.Parameters.Add(param);

            param = new SQLiteParameter("@StatusValue", objAssignmentInfo.StatusValue);
            objCommand.Parameters.Add(param);

            // The SQLiteCommand overload runs on the common connection without the dispatcher and
            // without a catch, so an insert error reaches the caller and the follow-up calls are
            // skipped.
            ExecuteCommand(objCommand);

            // When TinCanTransactionInfo is set, this update also overwrites ModifiedDate with the
            // invariant text pattern that has a literal T and Z and milliseconds, replacing the
            // default-format text that was just inserted; when it is null the call does nothing.
            InsertTincanTransactionInAssignmentsTable(strUserName, objAssignmentInfo.ID, objAssignmentInfo.TinCanTransactionInfo,
                objAssignmentInfo.Response.ModifiedDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture));

            foreach (AssignmentAttachment objAttachment in objAssignmentInfo.Response.Attachments)
            {
                // Each attachment's IsDirty is passed on, and InsertAttachmentData stores its
                // inverse.
                InsertAttachmentData(strUserName, objAssignmentInfo.ID, objAttachment.URL, objAttachment.IsDirty);
            }
        }

        public void UpdateAssignmentStatus(string strUserName, string strID, string strStatusValue)
        {
            // The single-argument ExecuteCommand opens a separate connection for this statement
            // and closes it again afterwards.
            string strUpdate = "update " + ASSIGNMENTS_DETAILS + " set StatusValue = '" + strStatusValue + "' where AssignmentID = '" + strID + "' and LoginID = '" + strUserName + "';";
            ExecuteCommand(strUpdate);
        }

        public void UpdateAssignmentDetails(string strUpdateCommand)
        {
            // Runs the caller's SQL text as given, on a separate connection.
            ExecuteCommand(strUpdateCommand);
        }

        /// <summary>
        /// Returns the first non-empty teacher image path found among rows with this assignment id,
        /// across all logins, or an empty string when none exists or the query fails.
        /// </summary>
        public string FetchTeacherProfileImagePath(string strID)
        {
            string strImagePath = string.Empty;
            try
            {
                string strQuery = "select TeacherProfileImagePath from " + ASSIGNMENTS_DETAILS + " where AssignmentID = '" + strID + "'";
                DataSet objDataSet = QueryDB(strQuery, ASSIGNMENTS_DETAILS);
                if (objDataSet.Tables[DatabaseManager.ASSIGNMENTS_DETAILS].Rows.Count > 0)
                {
                    for (int i = 0; i < objDataSet.Tables[DatabaseManager.ASSIGNMENTS_DETAILS].Rows.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(objDataSet.Tables[DatabaseManager.ASSIGNMENTS_DETAILS].Rows[i]["TeacherProfileImagePath"].ToString()))
                        {
                            strImagePath = objDataSet.Tables[DatabaseManager.ASSIGNMENTS_DETAILS].Rows[i]["TeacherProfileImagePath"].ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager.cs :: FetchTeacherProfileImagePath() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return (!string.IsNullOrEmpty(strImagePath)) ? strImagePath : "";
        }

        /// <summary>
        /// Deletes the assignment row, matching the login without regard to case, and then all of
        /// its attachments, as two separately committed statements.
        /// </summary>
        public void DeleteAssignment(string strUserName, AssignmentDetailVO objAssignment)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("delete from ");
            sbQuery.Append(ASSIGNMENTS_DETAILS);
            sbQuery.Append(" where AssignmentID='");
            sbQuery.Append(objAssignment.ID);
            sbQuery.Append("' and LoginID='");
            sbQuery.Append(strUserName);
            sbQuery.Append("' COLLATE NOCASE;");
            ExecuteCommand(sbQuery.ToString());

            DeteleAllUserAttachments(strUserName, objAssignment.ID);
        }

        /// <summary>
        /// Placeholders are filled after the statement is built. The stored isDirty is the inverse
        /// of bIsDirty: true is stored as false, which GetDirtyAttachmentsCount counts as still to
        /// be uploaded.
        /// </summary>
        public void InsertAttachmentData(string strUserName, string strAssignmentID, string strFileName, bool bIsDirty)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("Insert into AttachmentDetails (AssignmentID, LoginID, AttachmentURL, isDirty) values ('");
            sbQuery.Append("[AssignmentID]"); //strAssignmentID
            sbQuery.Append("', '");
            sbQuery.Append("[LoginID]"); //strUserName
            sbQuery.Append("', '");
            sbQuery.Append("[AttachmentURL]"); //strFileName
            sbQuery.Append("', '");
            sbQuery.Append("[isDirty]"); // bIsDirty
            sbQuery.Append("');");

            sbQuery.Replace("[AssignmentID]", strAssignmentID);
            sbQuery.Replace("[LoginID]", strUserName);
            sbQuery.Replace("[AttachmentURL]", strFileName);
            // For example bIsDirty true writes 'false' and bIsDirty false writes 'true'.
            sbQuery.Replace("[isDirty]", (bIsDirty) ? "false" : "true");
            
            ExecuteCommand(sbQuery.ToString());
        }

        /// <summary>
        /// Returns the attachment rows of every login and assignment under ATTACHMENT_DETAILS, or
        /// null on failure.
        /// </summary>
        public DataSet FetchAllAttachmentsDetails()
        {
            DataSet objDataSet = null;
            try
            {

                StringBuilder sbData = new StringBuilder();
                sbData.Append("select * from ");
                sbData.Append(ATTACHMENT_DETAILS);
                sbData.Append(";");

                objDataSet=QueryDB(sbData.ToString(), ATTACHMENT_DETAILS);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager FetchAllAttachment() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        /// <summary>
        /// Returns one login's attachments for one assignment; the login match ignores case and the
        /// assignment id must match exactly.
        /// </summary>
        public DataSet FetchAttachmentDetails(string strUserName, string strAssignmentID)
        {

            DataSet objDataSet = null;
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("select * from ");
                sbQuery.Append(ATTACHMENT_DETAILS);
                sbQuery.Append(" where LoginID='");
                sbQuery.Append(strUserName);
                sbQuery.Append("' COLLATE NOCASE and AssignmentID='");
                sbQuery.Append(strAssignmentID);
                sbQuery.Append("';");
                
                objDataSet = QueryDB(sbQuery.ToString(), ATTACHMENT_DETAILS);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager FetchAttachmentDetails() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public void DeteleAllUserAttachments(string strUserName, string strAssignmentID)
        {
            // A null file name makes DeteleAttachment leave out the URL condition, so every
            // attachment of the assignment goes.
            DeteleAttachment(strUserName, strAssignmentID, null);
        }

        public void DeteleAttachment(string strUserName, string strAssignmentID, string strFileName)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("delete from AttachmentDetails where LoginID='[LoginID]' COLLATE NOCASE and AssignmentID='[AssignmentID]'");
            // The URL condition is added only for a non-empty file name; when it is absent, the
            // later replacement of its placeholder finds nothing to change.
            if (!string.IsNullOrEmpty(strFileName))
            {
                sbQuery.Append(" and AttachmentURL='[AttachmentURL]'");
            }
            sbQuery.Append(";");

            sbQuery.Replace("[LoginID]", strUserName);
            sbQuery.Replace("[AttachmentURL]", strFileName);
            sbQuery.Replace("[AssignmentID]", strAssignmentID);
            ExecuteCommand(sbQuery.ToString());

        }

        public void InsertTincanTransactionInAssignmentsTable(string strUserName, string strAssignmentID, TinCanTransaction objTransaction)
        {
            // Passing null makes the full overload stamp the current UTC time.
            InsertTincanTransactionInAssignmentsTable(strUserName, strAssignmentID, objTransaction, null);
        }

        public void InsertTincanTransactionInAssignmentsTable(string strUserName, string strAssignmentID, TinCanTransaction objTransaction, string strModifiedDate)
        {
            // A null transaction leaves the assignment row untouched.
            if (null == objTransaction)
            {
                return;
            }

            if (strModifiedDate == null)
            {
                // The invariant culture keeps the digits and separators the same whatever the
                // machine's culture is.
                strModifiedDate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
            }

            StringBuilder sbQuery = new StringBuilder();
            // Besides the TinCan data, this always sets hasAttachment to true and replaces
            // ModifiedDate.
            sbQuery.Append("update AssignmentDetails set hasAttachment='true', ModifiedDate='[ModifiedDate]', TransactionID='[TransactionID]', TinCanObject='[TinCanObject]' where LoginID='[LoginID]' and AssignmentID='[AssignmentID]';");

            sbQuery.Replace("[LoginID]", strUserName);
            sbQuery.Replace("[ModifiedDate]", strModifiedDate);
            sbQuery.Replace("[AssignmentID]", strAssignmentID);
            sbQuery.Replace("[TransactionID]", objTransaction.ID);
            sbQuery.Replace("[TinCanObject]", objTransaction.Data);

            ExecuteCommand(sbQuery.ToString());
        }

        /// <summary>
        /// Update the attachment info
        /// </summary>
        /// <param name="strUserName"></param>
        /// <param name="strAssignmentID"></param>
        /// <param name="strAttachmentURL"></param>
        /// <param name="strIsDirty"></param>
        public void UpdateAttachmentInfo(string strUserName, string strAssignmentID, string strAttachmentURL, string strIsDirty)
        {
            // The caller passes the stored text directly here, unlike InsertAttachmentData, which
            // stores the inverse of a bool.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("update AttachmentDetails set isDirty='[isDirty]' where LoginID='[LoginID]' and AssignmentID='[AssignmentID]' and AttachmentURL='[AttachmentURL]';");
            sbQuery.Replace("[isDirty]", strIsDirty);
            sbQuery.Replace("[LoginID]", strUserName);
            sbQuery.Replace("[AssignmentID]", strAssignmentID);
            sbQuery.Replace("[AttachmentURL]", strAttachmentURL);
            ExecuteCommand(sbQuery.ToString());
        }

        /// <summary>
        /// Get the Dirty count of attachments
        /// </summary>
        /// <param name="strUserName"></param>
        /// <param name="strAssignmentID"></param>
        /// <returns></returns>
        public int GetDirtyAttachmentsCount(string strUserName, string strAssignmentID)
        {
            // Counts the attachments stored with isDirty false, meaning still to be uploaded. It
            // returns 0 both when none exist and when the query or parse fails.
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("select count(AssignmentID) from AttachmentDetails where isDirty='false' and LoginID='[LoginID]' and AssignmentID='[AssignmentID]';");
                sbQuery.Replace("[LoginID]", strUserName);
                sbQuery.Replace("[AssignmentID]", strAssignmentID);
                
                DataSet objDataSet = QueryDB(sbQuery.ToString(),ATTACHMENT_DETAILS);
                return int.Parse(objDataSet.Tables[DatabaseManager.ATTACHMENT_DETAILS].Rows[0]["count(AssignmentID)"].ToString());
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DBMgr GetDirtyAttachmentsCount() :: " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return 0;
        }

        public void SetTinCanInfoForAssignment(string strUserName, string strAssignmentID, string strTinCanID, string strTinCanObject)
        {
            StringBuilder sbQuery = new StringBuilder();
            // Unlike InsertTincanTransactionInAssignmentsTable, this leaves hasAttachment and
            // ModifiedDate alone and matches the login without regard to case.
            sbQuery.Append("update assignmentdetails set TransactionID='[TransactionID]', TinCanObject='[TinCanObject]' where LoginID='[LoginID]' COLLATE NOCASE and AssignmentID='[AssignmentID]'");
            sbQuery.Replace("[LoginID]", strUserName);
            sbQuery.Replace("[TransactionID]", strTinCanID);
            sbQuery.Replace("[TinCanObject]", strTinCanObject);
            sbQuery.Replace("[AssignmentID]", strAssignmentID);

            ExecuteCommand(sbQuery.ToString());
        }

        /// <summary>
        /// Looks up, by transaction id, which assignment and login a TinCan statement belongs to.
        /// </summary>
        public DataSet GetAssignmentAndUserID(string strTransactionID)
        {
            DataSet objDataSet = null;
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("select AssignmentID, LoginID from ");
                sbQuery.Append(ASSIGNMENTS_DETAILS);
                sbQuery.Append(" where TransactionID='");
                sbQuery.Append(strTransactionID);
                sbQuery.Append("';");

                objDataSet = QueryDB(sbQuery.ToString(), ASSIGNMENTS_DETAILS);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager GetTincanTransactionID() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        /// <summary>
        /// The key text is stored exactly as given, without EncodeString or escaping.
        /// </summary>
        public void SaveMasterKey(string strKey)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("insert into ");
            sbQuery.Append(CRYPTO_TABLE);
            sbQuery.Append(" (key) values ('");
            sbQuery.Append(strKey);
            sbQuery.Append("');");
            ExecuteCommand(sbQuery.ToString());
        }

        /// <summary>
        /// There is no WHERE clause, so every Crypto row receives the new key.
        /// </summary>
        public void UpdateMasterKey(string strKey)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("update ");
            sbQuery.Append(CRYPTO_TABLE);
            sbQuery.Append(" set key='");
            sbQuery.Append(strKey);
            sbQuery.Append("';");
            ExecuteCommand(sbQuery.ToString());
        }

        /// <summary>
        /// Returns all Crypto rows; QueryDB has no catch, so errors reach the caller.
        /// </summary>
        public DataSet GetMasterKey()
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("select * from ");
            sbQuery.Append(CRYPTO_TABLE);
            sbQuery.Append(";");
            return QueryDB(sbQuery.ToString(),CRYPTO_TABLE);
        }

        /// <summary>
        /// Returns every ProductInformation row still to be sent, for all logins and products.
        /// </summary>
        public DataSet FetchDirtyDataOfAnnotation()
        {
            DataSet objDataSet = null;

            try
            {
                SQLiteCommand command = new SQLiteCommand("select * from ProductInformation where isDirty ='false'", _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, PRODUCT_INFORMATION_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchDirtyDataOfAnnotation() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public void InsertProductResourcesTeacherSubmissionData(string strUserID, string strProductID,
            string strObjectID, string strHotSpotID, string strtransactionID,
            string strPageTitle, string strFileDownloadPath, string strFileLocalPath,
            string strCheckSum, string strActionType, string strResourceType, string strStatus, string strIsDirty)
        {
            try
            {
                // Only the page title and the two paths are escaped. Backslashes in the local path
                // become forward slashes, so C:\a\b.pdf is stored as C:/a/b.pdf. A null local path
                // throws here and is caught and logged, so no row is written.
                string strQuery = "insert into " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + "(userID, productID, objectID, hotSpotID, transactionID, pageTitle, fileDownloadPath, fileLocalPath, fileChecksum, actionType, resourceType, resourceStatus, isDirty) values('" + strUserID + "', '" + strProductID + "', '" + strObjectID + "', '" + strHotSpotID + "', '" + strtransactionID + "', '" + EscapeQuotes(strPageTitle)
                    + "', '" + EscapeQuotes(strFileDownloadPath) + "', '" + EscapeQuotes(strFileLocalPath.Replace("\\", "/")) + "', '" + strCheckSum + "', '" + strActionType + "', '" + strResourceType + "', '" + strStatus + "', '" + strIsDirty + "')";

                ExecuteCommand(strQuery, true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "InsertProductResourcesTeacherSubmissionData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        public void InsertProductResourcesData(string strUserID, string strProductID, string strObjectID,
            string strtransactionID, string strPageTitle, string strFileDownloadPath, string strFileLocalPath,
            string strCheckSum, string strActionType, string strResourceType, string strIsDirty)
        {
            try
            {
                // Values are positional, eleven in table order; every value is escaped and the
                // local path is stored with forward slashes.
                string strQuery = "insert into " + ANNOTATION_FILES_DATA + " values('" + EscapeQuotes(strUserID) + "', '" + EscapeQuotes(strProductID) + "', '" + EscapeQuotes(strObjectID) + "', '" + EscapeQuotes(strtransactionID) + "', '" + EscapeQuotes(strPageTitle)
                + "', '" + EscapeQuotes(strFileDownloadPath) + "', '" + EscapeQuotes(strFileLocalPath.Replace("\\", "/")) + "', '" + EscapeQuotes(strCheckSum) + "', '" + EscapeQuotes(strActionType) + "', '" + EscapeQuotes(strResourceType) + "', '" + EscapeQuotes(strIsDirty) + "')";

                ExecuteCommand(strQuery, true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "InsertProductResourcesData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        public DataSet FetchProductResourceData(string strProductID, string strUserID, string strIsDirty)
        {
            DataSet objDataSet = null;

            try
            {
                string strQuery = string.Empty;
                // An empty strIsDirty returns every file row of the product and user; otherwise
                // only rows whose isDirty text matches exactly.
                if (string.IsNullOrEmpty(strIsDirty))
                {
                    strQuery = "select * from " + ANNOTATION_FILES_DATA + " where productID = '" + strProductID + "' and userID = '" + strUserID + "'";
                }
                else
                {
                    strQuery = "select * from " + ANNOTATION_FILES_DATA + " where productID = '" + strProductID + "' and userID = '" + strUserID + "' and isDirty = '" + strIsDirty + "'";
                }
         

                SQLiteCommand command = new SQLiteCommand(strQuery, _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, ANNOTATION_FILES_DATA);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductResourceData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public DataSet FetchProductResourceTeacherSubmissionData(string strProductID, string strUserID, string strIsDirty)
        {
            DataSet objDataSet = null;

            try
            {
                string strQuery = string.Empty;
                // Same choice as FetchProductResourceData, applied to the teacher-submission
                // table.
                if (string.IsNullOrEmpty(strIsDirty))
                {
                    strQuery = "select * from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where productID = '" + strProductID + "' and userID = '" + strUserID + "'";
                }
                else
                {
                    strQuery = "select * from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where productID = '" + strProductID + "' and userID = '" + strUserID + "' and isDirty = '" + strIsDirty + "'";
                }
               

                SQLiteCommand command = new SQLiteCommand(strQuery, _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, ANNOTATION_FILES_DATA_TEACHER_SUBMISSION);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductResourceTeacherSubmissionData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public void UpdateOnProductResourceUploaded(string strUserID, string strProductID,
            string strPageTitle, string strActionType, string strResourceType, string strFileLocalPath, string strObjectID)
        {
            // Setting isDirty to true marks the matching file rows as uploaded;
            // UpdateProductResource sets false again when a file changes.
            string strUpdate = "update " + ANNOTATION_FILES_DATA + " set isDirty = 'true' where userID = '" + strUserID +
                "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and pageTitle = '" + EscapeQuotes(strPageTitle) +
                "' and actionType = '" + strActionType + "' and resourceType = '" + strResourceType + "'";

            ExecuteCommand(strUpdate, true);
        }

        public void UpdateOnProductResourceTeacherSubmissionUploaded(string strUserID, string strProductID,
            string strActionType, string strResourceType, string strFileLocalPath, string strObjectID, string strHotSpotID)
        {
            // The teacher-submission rows are identified by hot spot id where the other table uses
            // the page title.
            string strUpdate = "update " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " set isDirty = 'true' where userID = '" + strUserID +
                "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID +
                 "' and actionType = '" + strActionType + "' and resourceType = '" + strResourceType + "'";

            ExecuteCommand(strUpdate, true);
        }

        public DataSet FetchProductResources(string strUserID, string strProductID,
            string strObjectID, string strPageTitle, string strResourceType)
        {
            DataSet objDataSet = null;

            try
            {

                // Matches on user, product, object and resource type only, so rows for every page
                // title of that object are returned.
                SQLiteCommand command = new SQLiteCommand("select * from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID +
                    "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and resourceType = '" + strResourceType + "'"
                , _objDBConnection);


                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, ANNOTATION_FILES_DATA);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductResource() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public DataSet FetchProductResourcesTeacherSubmission(string strUserID, string strProductID,
            string strObjectID, string strHotSpotID, string strPageTitle, string strResourceType)
        {
            DataSet objDataSet = null;

            try
            {

                // Matches on user, product, object, hot spot and resource type.
                SQLiteCommand command = new SQLiteCommand("select * from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID +
                    "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and resourceType = '" + strResourceType + "'"
                , _objDBConnection);


                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, ANNOTATION_FILES_DATA_TEACHER_SUBMISSION);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductResourcesTeacherSubmission() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public bool UpdateProductResource(string strUserID, string strProductID,
            string strObjectID, string strPageTitle, string strResourceType, string strActionType)
        {
            bool blnRet = false;
            try
            {
                // Resets isDirty to false, meaning to be uploaded, and records the new action for
                // the matching rows.
                string strUpdate = "update " + ANNOTATION_FILES_DATA + " set isDirty = 'false', actionType = '" + strActionType + "' where userID = '" + strUserID +

                    "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and pageTitle = '" + EscapeQuotes(strPageTitle) +
                    "' and resourceType = '" + strResourceType + "'";

                ExecuteCommand(strUpdate, true);
                // true means only that the statement was handed to ExecuteCommand, which returns
                // without writing in read-only mode and logs SQL errors itself; false comes only
                // from an exception thrown here.
                blnRet = true;
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateProductResource() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return blnRet;
        }

        public bool UpdateProductResourceTeacherSubmission(string strUserID, string strProductID,
            string strObjectID, string strHotSpotID, string strResourceType, string strActionType)
        {
            bool blnRet = false;
            try
            {
                // Same as UpdateProductResource, but matched by hot spot id rather than page
                // title.
                string strUpdate = "update " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " set isDirty = 'false', actionType = '" + strActionType + "' where userID = '" + strUserID +

                    "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + 
                     "' and resourceType = '" + strResourceType + "'";

                ExecuteCommand(strUpdate, true);
                blnRet = true;
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateProductResourceTeacherSubmission() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return blnRet;
        }

        public bool DeleteProductResource(string strUserID, string strProductID, string strObjectID, string strResourceType,
            bool bDeletedfromServer, bool bCheckActionType = true)
        {
            bool blnRet = false;
            try
            {
                string strDelete = string.Empty;
                // Three cases. With bCheckActionType false, every matching row goes whatever its
                // action. With bDeletedfromServer, only rows already marked DELETE go, clearing a
                // removal the server has confirmed. Otherwise only rows not marked DELETE go, so a
                // pending DELETE is kept for the next sync.
                if (!bCheckActionType)
                {
                    strDelete = "delete from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID + "' and productID = '" + strProductID +
                    "' and objectID = '" + strObjectID + "' and resourceType = '" + strResourceType + "'";
                }
                else if (bDeletedfromServer)
                {
                    strDelete = "delete from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID + "' and productID = '" + strProductID +
                    "' and objectID = '" + strObjectID + "' and resourceType = '" + strResourceType + "' and actionType = 'DELETE'";
                }
                else
                {
                    strDelete = "delete from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID + "' and productID = '" + strProductID
                        + "' and objectID = '" + strObjectID + "' and resourceType = '" + strResourceType + "' and actionType != 'DELETE'";
                }
                ExecuteCommand(strDelete, true);
                blnRet = true;
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteProductResource() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return blnRet;
        }

        public bool DeleteProductResourceTeacherSubmission(string strUserID, string strProductID, 
            string strObjectID, string strHotSpotID, string strResourceType,
            bool bDeletedfromServer, bool bCheckActionType = true)
        {
            bool blnRet = false;
            try
            {
                string strDelete = string.Empty;
                // Same three cases as DeleteProductResource, with the hot spot id added to each
                // filter.
                if (!bCheckActionType)
                {
                    strDelete = "delete from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID + "' and productID = '" + strProductID +
                    "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and resourceType = '" + strResourceType + "'";
                }
                else if (bDeletedfromServer)
                {
                    strDelete = "delete from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID + "' and productID = '" + strProductID +
                    "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and resourceType = '" + strResourceType + "' and actionType = 'DELETE'";
                }
                else
                {
                    strDelete = "delete from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID + "' and productID = '" + strProductID
                        + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and resourceType = '" + strResourceType + "' and actionType != 'DELETE'";
                }
                ExecuteCommand(strDelete, true);
                blnRet = true;
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteProductResourceTeacherSubmission() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return blnRet;
        }

        public void DeleteProductResources(string strUserID, string strProductID)
        {

            try
            {
                // Removes every file row of the user and product, whatever its action or dirty
                // state.
                string strDelete = "delete from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID + "' and productID = '" + strProductID + "'";

                ExecuteCommand(strDelete, true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteProductResource() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        public void DeleteProductResourcesTeacherSubmission(string strUserID, string strProductID)
        {

            try
            {
                // Removes every teacher-submission row of the user and product.
                string strDelete = "delete from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID + "' and productID = '" + strProductID + "'";

                ExecuteCommand(strDelete, true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteProductResourceTeacherSubmission() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        public bool UpdateResourceSubmitStatus(string strUserID, string strProductID,
            string strObjectID, string strHotSpotID, string strStatus)
        {
            bool blnRet = false;

            // There is no try here; the result is true once ExecuteCommand returns, even when it
            // skipped the write or logged an error.
            string strUpdate = "update " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " set resourceStatus = '" + strStatus +
                "' where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + 
                "' and hotSpotID = '" + strHotSpotID + "'";

            ExecuteCommand(strUpdate, true);
            blnRet = true;

            return blnRet;
        }

        public DataSet FetchAppliedLanguage()
        {
            DataSet objDataSet = null;

            try
            {
                // Returns every LanguageApplied row, or null when the query fails.
                SQLiteCommand command = new SQLiteCommand("select * from LanguageApplied", _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, LANGUAGE_APPLIED_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchAppliedLanguage() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        public void DeleteLanguage()
        {
            // Removes every row; InsertLanguage adds one, and nothing in this class stops several
            // rows from building up between the two.
            string strDelete = "delete from LanguageApplied";

            ExecuteCommand(strDelete, true);
        }

        public void InsertLanguage(string strName, string strLanguage)
        {
            // Two positional values in table order, written raw.
            string strInsert = "insert into LanguageApplied values('" + strName + "', '" + strLanguage + "');";

            ExecuteCommand(strInsert, true);
        }

        #region AutoLogoutInfo Table CRUD

        /// <summary>
        /// Insert data into auto logout info table.
        /// </summary>
        /// <param name="loginDate"></param>
        /// <param name="lastAppUsedTime"></param>
        public void InsertDataInAutoLogoutInfoTable(string loginDate, string lastAppUsedTime)
        {
            // Both times are encrypted with StringCipher under ENCRYPT_DECRYPT_KEY before storing,
            // not through the product securer.
            string strInsert = "Insert into AutoLogoutInfo (LoginTime, LastAppUsedTime) Values ('" + StringCipher.Encrypt(loginDate,ENCRYPT_DECRYPT_KEY) +
                            "' , '" + StringCipher.Encrypt(lastAppUsedTime,ENCRYPT_DECRYPT_KEY) + "')";
            ExecuteCommand(strInsert, true);
        }

        /// <summary>
        /// Delete data from auto logout info table.
        /// </summary>
        public void DeleteDataFromAutoLogoutInfoTable()
        {
            // Clears every auto-logout row.
            string strDelete = "delete from AutoLogoutInfo";
            ExecuteCommand(strDelete, true);
        }

        /// <summary>
        /// Update time in the auto logout info table.
        /// </summary>
        /// <param name="lastAppUsedTime"></param>
        public void UpdateLastAppUsedTime(string lastAppUsedTime)
        {
            // There is no WHERE clause, so every AutoLogoutInfo row gets the new encrypted time.
            string strUpdate = "update AutoLogoutInfo set LastAppUsedTime ='" + StringCipher.Encrypt(lastAppUsedTime,ENCRYPT_DECRYPT_KEY) + "'";
            ExecuteCommand(strUpdate, true);
        }

        /// <summary>
        /// Fetch data from auto logout info table.
        /// </summary>
        /// <returns></returns>
        public DataSet FetchDataFromAutoLogoutInfoTable()
        {
            DataSet objDataSet = null;

            try
            {
                SQLiteCommand command = new SQLiteCommand("select * from AutoLogoutInfo;", _objDBConnection);

                // The adapter is disposed by the using block after Fill; the filled DataSet is
                // kept and returned.
                using (SQLiteDataAdapter objDataAdapter = new SQLiteDataAdapter())
                {
                    objDataAdapter.SelectCommand = command;

                    objDataSet = new DataSet();
                    objDataAdapter.Fill(objDataSet, AUTO_LOGOUT_INFO_TABLE);
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager.cs :: FetchDataFromAutoLogoutInfoTable() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Encrypt the string data, with respect to product specific key.
        /// </summary>
        /// <param name="strData">Data, which should be encrypted</param>
        /// <returns>encrypted data</returns>
        private string EncodeString(string strData)
        {
            // Leaves data unchanged when no securer is set or the text is null or empty. A null
            // result concatenates into SQL as nothing, so the column receives an empty literal.
            if (_objContentSecurer == null)
            {
                return strData;
            }
            if (string.IsNullOrEmpty(strData))
            {
                return strData;
            }
            return _objContentSecurer.EncryptString(strData);
        }

        /// <summary>
        /// Decrypt the string data, with respect to product specific key.
        /// </summary>
        /// <param name="strData">Data which should be decrypted</param>
        /// <returns>decrypted data</returns>
        public string DecodeData(string strData)
        {
            // Public so that callers can decode the raw columns of DataSets returned by the fetch
            // methods; it has the same passthrough cases as EncodeString.
            if (_objContentSecurer == null)
            {
                return strData;
            }
            if (string.IsNullOrEmpty(strData))
            {
                return strData;
            }
            return _objContentSecurer.DecryptString(strData);
        }

        /// <summary>
        /// Like GetDataSet but with a caller-chosen table name; it has no catch, so errors reach
        /// the caller.
        /// </summary>
        private DataSet QueryDB(string strQuery, string strTableName)
        {
            DataSet objData = null;
            SQLiteCommand objCommand = new SQLiteCommand(strQuery, _objDBConnection);
            SQLiteDataAdapter objDataAdapter = new SQLiteDataAdapter();
            objDataAdapter.SelectCommand = objCommand;
            objData = new DataSet();
            objDataAdapter.Fill(objData, strTableName);
            return objData;
        }

        /// <summary>
        /// Passing false makes the main overload open a separate connection for the statement and
        /// close it afterwards.
        /// </summary>
        private void ExecuteCommand(string strCommand)
        {
            ExecuteCommand(strCommand, false);
        }

        /// <summary>
        /// Runs a prepared, parameterized command on the common connection inside a new
        /// transaction, directly on the calling thread. There is no catch, so an error reaches the
        /// caller before Commit.
        /// </summary>
        private void ExecuteCommand(SQLiteCommand objCommand)
        {
            if (Config.ReadOnlyMode)
                return;
            SQLiteTransaction objTransaction = _objDBConnection.BeginTransaction();
            objCommand.ExecuteNonQuery();
            objTransaction.Commit();
        }

        /// <summary>
        /// Every string write in the class ends here. In read-only mode it returns at once without
        /// touching the database; otherwise the work runs synchronously on the application
        /// dispatcher, so a call from another thread waits until it has finished.
        /// </summary>
        private void ExecuteCommand(string strCommand, bool bUseCommonConnection)
        {
            if (Config.ReadOnlyMode)
                return;
            //// Runs on the thread that owns the application dispatcher
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                SQLiteConnection objConn;
                // The common connection stays open after the statement; the separate one is opened
                // now and closed in DisposeResources.
                if (bUseCommonConnection) // use common connection, where no separate commit transactions required
                {
                    objConn = _objDBConnection;
                }
                else //old approach requires separate commit transactions. so need new connection.
                {
                    objConn = CreateDBConn();
                }

                // CreateDBConn returns null when opening fails, and the statement is then skipped
                // with only that failure logged.
                if (objConn != null)
                {
                    SQLiteTransaction objTransaction = null;
                    SQLiteCommand cmdNew = null;
                
                    try
                    {
                        // Each statement gets its own transaction, so a statement is either fully
                        // applied or not applied at all.
                        objTransaction = objConn.BeginTransaction();

                        cmdNew = new SQLiteCommand(strCommand, objConn);
                        cmdNew.ExecuteNonQuery();

                        objTransaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // The error is logged rather than rethrown; the transaction is not
                        // committed, and disposing it in DisposeResources without Commit rolls it
                        // back.
                        HandleException.ExceptionLogging(Config.LogFile, "ExecuteCommand() " + e.Message, e.StackTrace, Config.WriteLog);
                    }
                    finally
                    {
                        this.DisposeResources(cmdNew, objTransaction, bUseCommonConnection, objConn);
                    }
                }
            }));
        }

        /// <summary>
        /// Always releases the command and the transaction, but closes the connection only when it
        /// was the separate one, so the common connection stays open for later calls.
        /// </summary>
        private void DisposeResources(SQLiteCommand cmd, SQLiteTransaction tr, bool bUseCommonConnection, SQLiteConnection objConn)
        {
            if (cmd != null)
            {
                cmd.Dispose();
            }

            if (tr != null)
            {
                tr.Dispose();
            }

            if (!bUseCommonConnection)
            {
                CloseDBConn(objConn);
            }
        }

        /// <summary>
        /// Opens an extra connection with the same DQS option as OpenConnection, so double-quoted
        /// values behave alike on both. Returns null when opening fails.
        /// </summary>
        private SQLiteConnection CreateDBConn()
        {
            string strConnection = "Data Source=" + Config.DatabasePath;
            SQLiteConnection objDBConnection = null;
            try
            {
                //// Runs on the thread that owns the application dispatcher
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    objDBConnection = new SQLiteConnection(strConnection);
                    objDBConnection.Open();
                    objDBConnection.SetConfigurationOption(SQLiteConfigDbOpsEnum.SQLITE_DBCONFIG_DQS_DML, true);
                    _objOpenConnections.Add(objDBConnection);
                }));
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateIsProductDownloaded() OpenNewConnection " + e.Message, e.StackTrace, Config.WriteLog); 
            }
            return objDBConnection;
        }

        /// <summary>
        /// Closes without Dispose and drops the connection from the tracking list, so
        /// CloseAllConnections will not touch it again.
        /// </summary>
        private void CloseDBConn(SQLiteConnection objDBConnection)
        {
            if (objDBConnection != null)
            {
                objDBConnection.Close();
                _objOpenConnections.Remove(objDBConnection);
            }
        }

        /// <summary>
        /// Fetch reader theme info for reader theme id
        /// </summary>
        /// <param name="strReaderThemeID"></param>
        /// <returns></returns>
        public DataSet FetchReaderThemeInfo(string strReaderThemeID)
        {
            // An empty theme id returns null without querying; otherwise the rows come back under
            // READER_THEME_INFO.
            DataSet objDataSet = null;

            try
            {
                if (!string.IsNullOrEmpty(strReaderThemeID))
                {
                    SQLiteCommand command = new SQLiteCommand("select * from ReaderThemeInfo where ReaderThemeID = '"
                            + strReaderThemeID + "'", _objDBConnection);

                    SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                    dataAdapter.SelectCommand = command;

                    objDataSet = new DataSet();
                    dataAdapter.Fill(objDataSet, READER_THEME_INFO);
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager.cs :: FetchReaderThemeInfo() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objDataSet;
        }

        /// <summary>
        /// Delete reader theme info for given theme id
        /// </summary>
        /// <param name="strReaderThemeID"></param>
        public void DeleteReaderTheme(string strReaderThemeID)
        {
            try
            {
                // Removes the rows for this theme id; errors are logged by ExecuteCommand, so this
                // catch only sees failures that happen before it.
                string strDelete = "delete from ReaderThemeInfo where ReaderThemeID = '" + strReaderThemeID + "'";
                ExecuteCommand(strDelete, true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager.cs :: DeleteReaderTheme() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }
      
        #endregion

        public void InsertLocalizationFileVersion(double strValues)
        {
            // double.ToString uses the current culture, so 1.5 is stored as 1,5 where the decimal
            // separator is a comma.
            string strInsert = "insert into LocalizationInfo (Version) Values ('" + strValues.ToString() +
                           "')";
            ExecuteCommand(strInsert, true);
        }

        public void UpdateLocalizationFileVersion(double strValue)
        {
           // There is no WHERE clause, so every LocalizationInfo row gets the new version,
           // formatted with the current culture as in the insert.
           string strUpdate = "UPDATE LocalizationInfo set Version = '" + strValue.ToString() + "' ";
           ExecuteCommand(strUpdate, true);
        }

        /// <summary>
        /// Fetch Localization Json File version from Database
        /// </summary>
        /// <returns></returns>
        public DataSet FetchLocalizationFileVersion()
        {
            DataSet objDataSet = null;

            try
            {
                // Returns only the Version column, under LOCALIZATION_INFO_TABLE, or null when the
                // query fails.
                SQLiteCommand command = new SQLiteCommand("select Version from LocalizationInfo", _objDBConnection);

                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
                dataAdapter.SelectCommand = command;

                objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet, LOCALIZATION_INFO_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchLocalizationFileVersion()", e.Message, Config.WriteLog);
            }
            return objDataSet;
        }

        /// <summary>
        /// Insert reader theme version for given theme id
        /// </summary>
        /// <param name="strReaderThemeID"></param>
        /// <param name="strReaderThemeVersion"></param>
        public void InsertReaderThemeInfo(string strReaderThemeID, string strReaderThemeVersion)
        {
            try
            {
                // Both values are written raw into the two named columns; adding the same theme id
                // twice is not prevented here.
                string strInsert = "insert into ReaderThemeInfo(ReaderThemeID, ReaderThemeVersion) values('"
                    + strReaderThemeID + "', '" + strReaderThemeVersion + "');";
                ExecuteCommand(strInsert, true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager.cs :: InsertReaderThemeInfo() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

    }
}
