-- The reader's SQLite tables (resources\db\db.sqlite is made from this file when there is none).
-- Columns stand in the order the INSERTs without a column list write them. Values are TEXT
-- ('True'/'False', 'YES'/'NO', encrypted strings) except the numbers the code reads as numbers.

CREATE TABLE Products (ProductId TEXT PRIMARY KEY, ProductType TEXT, Title TEXT, Author TEXT,
    ListThumbnailPath TEXT, GridThumbnailPath TEXT, ThumbnailHeight TEXT, ThumbnailWidth TEXT,
    MetaData TEXT, Version TEXT, ISBN10 TEXT, ISBN13 TEXT, ReadingLevel TEXT, IsProductDownloaded TEXT,
    ProductServerPath TEXT, UDID TEXT, Downloaded TEXT, TotalSize REAL, modified_date TEXT, Subject TEXT,
    Subject2 TEXT, RenderMetadata TEXT, SysDate TEXT, SubStartDate TEXT, SubExpiryDate TEXT,
    ProductOrder TEXT, OptionalUpdate TEXT, ForceUpdate TEXT, KeyWords TEXT, ReaderThemeID TEXT,
    ResourceType TEXT, ThumbnailVersion TEXT, LaunchToolId TEXT, LaunchToolType TEXT, Folder TEXT,
    Parent TEXT, Favourite TEXT, Assigned TEXT, Genre TEXT, LexileLevel TEXT, DraReadingLevel TEXT,
    GuidedReadingLevel TEXT, Language TEXT, GradeFrom TEXT, GradeTo TEXT, GradeLevel TEXT, BookType TEXT,
    Publisher TEXT, ReadingEarly TEXT, TCMReadingLevel TEXT, AgeFrom TEXT, AgeTo TEXT, CourseId TEXT,
    IsPrintable TEXT, IsDownloadable TEXT, ProductPath TEXT, isProductExtracted TEXT, ProductAuth TEXT);

CREATE TABLE ProductFilters (ProductID TEXT, FilterName TEXT, FilterRange TEXT);

CREATE TABLE ExploreProductInfo (UserId TEXT, ProductId TEXT, IsDownloaded TEXT, IsAssigned TEXT,
    IsSynced TEXT, IsFavourite TEXT, FavouriteModifiedTime TEXT);

CREATE TABLE PurchasedProducts (ID TEXT);

CREATE TABLE Product_Collection (COLLECTION_ID INTEGER PRIMARY KEY, Collection_Name TEXT, IS_EDITABLE INTEGER);

CREATE TABLE Product_Collection_Details (COLLECTION_ID INTEGER, PRODUCT_ID TEXT);

CREATE TABLE ProductTinCanInformation (Transaction_ID TEXT, TinCanObject TEXT, additionalInfo TEXT);

CREATE TABLE ProductInformation (Transaction_ID TEXT, Login_ID TEXT, ProductID TEXT, Page_Num TEXT,
    Product_Data_Type TEXT, Product_Data TEXT, CreatedDate TEXT, LastModified TEXT, Action TEXT, isDirty TEXT);

CREATE TABLE AnnotationFilesData (userID TEXT, productID TEXT, objectID TEXT, transactionID TEXT,
    pageTitle TEXT, fileDownloadPath TEXT, fileLocalPath TEXT, fileChecksum TEXT, actionType TEXT,
    resourceType TEXT, isDirty TEXT);

CREATE TABLE AnnotationFilesDataTeacherSubmission (userID TEXT, productID TEXT, objectID TEXT,
    hotSpotID TEXT, transactionID TEXT, pageTitle TEXT, fileDownloadPath TEXT, fileLocalPath TEXT,
    fileChecksum TEXT, actionType TEXT, resourceType TEXT, resourceStatus TEXT, isDirty TEXT);

CREATE TABLE AssignmentDetails (AssignmentID TEXT, LoginID TEXT, ProductID TEXT, Title TEXT,
    Description TEXT, DueDate TEXT, Status TEXT, LearnerResponseText TEXT, DueStatus TEXT,
    TeacherProfileImagePath TEXT, TeacherProfilepictureAdded TEXT, TeacherFirstName TEXT,
    TeacherUserName TEXT, SubmittedDate TEXT, ModifiedDate TEXT, StatusValue TEXT, hasAttachment TEXT,
    TransactionID TEXT, TinCanObject TEXT);

CREATE TABLE AttachmentDetails (AssignmentID TEXT, LoginID TEXT, AttachmentURL TEXT, isDirty TEXT);

CREATE TABLE LanguageApplied (Name TEXT, Language TEXT);

CREATE TABLE Crypto (key TEXT);

CREATE TABLE ReaderThemeInfo (ReaderThemeID TEXT, ReaderThemeVersion TEXT);

CREATE TABLE AutoLogoutInfo (LoginTime TEXT, LastAppUsedTime TEXT);

CREATE TABLE CourseTOC (CourseId TEXT, CourseTocJson TEXT);

CREATE TABLE PDFTronData (AnnotationId TEXT, AnnotationType TEXT, DocumentSource TEXT, PageNumber TEXT,
    PdftronAnnotation TEXT, ProductId TEXT, CourseId TEXT, CourseArtifactId TEXT, Action TEXT,
    CreatedAt TEXT, ModifiedAt TEXT, LoginId TEXT, IsDirty TEXT);

CREATE TABLE LocalizationInfo (Version TEXT);
