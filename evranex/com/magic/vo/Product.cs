using System.Collections.Generic;
using System.Windows;
using evranex.com.magic.enums;
using evranex.com.magic.model;

namespace evranex.com.magic.vo
{
    /// <summary>
    /// A product of the library: filled from the server's product JSON and the Products table.
    /// </summary>
    public class Product
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
        public ProductType Type { get; set; }
        public ResourceType ResourceType { get; set; }
        public string LibraryType { get; set; }
        public string MBID { get; set; }
        public string TocID { get; set; }
        public string CourseId { get; set; }
        public string Parent { get; set; }
        public bool Folder { get; set; }
        public string ISBN10 { get; set; }
        public string ISBN13 { get; set; }
        public string Key { get; set; }
        public string KeyWords { get; set; }
        public string UDID { get; set; }
        public string Version { get; set; }
        public string ProductPath { get; set; }
        public string ProductServerPath { get; set; }
        public string GridImagePath { get; set; }
        public string ListImagePath { get; set; }
        public int ThumbnailHeight { get; set; }
        public int ThumbnailWidth { get; set; }
        public string ThumbnailVersion { get; set; }
        public double Height { get; set; }
        public string LaunchToolId { get; set; }
        public string LaunchToolType { get; set; }
        public string RenderMetadata { get; set; }
        public string ReaderThemeID { get; set; }
        public string ReaderThemeVersion { get; set; }
        public string ModifiedDate { get; set; }
        public string SysDate { get; set; }
        public string SubStartDate { get; set; }
        public string SubExpiryDate { get; set; }
        public string ExpirtyPeriod { get; set; }
        public bool ExpirtyPeriodVisibility { get; set; }
        public string ProductOrder { get; set; }
        public ContentUpdateType UpdateType { get; set; }
        public bool OptionalUpdate { get; set; }
        public bool ForceUpdate { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is never null unless replaced.
        /// </summary>
        public List<ProductFilters> ListProductFilters { get; set; } = new List<ProductFilters>();

        public string ReadingLevel { get; set; }
        public string LexileLevel { get; set; }
        public string DraReadingLevel { get; set; }
        public string GuidedReadingLevel { get; set; }
        public string TCMReadingLevel { get; set; }
        public string ReadingEarly { get; set; }
        public string Genre { get; set; }
        public string Language { get; set; }
        public string GradeFrom { get; set; }
        public string GradeTo { get; set; }
        public string GradeLevel { get; set; }
        public string AgeFrom { get; set; }
        public string AgeTo { get; set; }
        public string BookType { get; set; }
        public string Publisher { get; set; }
        public string Subject { get; set; }
        public string Subject2 { get; set; }

        public double TotalSize { get; set; }
        public double DownloadedSize { get; set; }
        public int DownloadedPercentage { get; set; }
        public bool IsDownloaded { get; set; }
        public bool IsDownloading { get; set; }
        public bool IsPaused { get; set; }
        public bool IsRedownloaded { get; set; }
        public bool IsPreProcessing { get; set; }
        public string PreProcessingMsg { get; set; }
        public bool IsReaderThemeDownloading { get; set; }
        public bool CancelLocalFileDownload { get; set; }
        public bool IsProductExtracted { get; set; }
        public bool IsArchivable { get; set; }
        public bool IsArchived { get; set; }
        public bool Archiving { get; set; }
        public bool IsDownloadable { get; set; }
        public bool IsPrintable { get; set; }
        public bool IsLocked { get; set; }

        public bool Favourite { get; set; }
        public bool Assigned { get; set; }
        public bool Selected { get; set; }
        public Visibility Visible { get; set; }
        public bool ShowAnimation { get; set; }
        public bool ProductMenuVisibility { get; set; }
        public bool BookInfoAnalyticsVisbility { get; set; }
        public bool BookInfoAnnotationVisbility { get; set; }
        public bool PssUpdatePswdVisibility { get; set; }
        public bool ShowReadingLevelInfo { get; set; }
        public bool ManageSessionData { get; set; }
        public bool CollectionChangable { get; set; }

        /// <summary>
        /// The order as a number for sorting; an empty or non-numeric order sorts last, as the
        /// server's missing order does (short.MaxValue).
        /// </summary>
        public int ProductOrderAsInteger
        {
            get { return ToSortNumber(ProductOrder); }
        }

        /// <summary>
        /// The reading level as a number for sorting; a level that is not a number sorts last.
        /// </summary>
        public int ReadingLevelAsInteger
        {
            get { return ToSortNumber(ReadingLevel); }
        }

        /// <summary>
        /// "12" gives 12 and " 7 " gives 7. Null, "", "abc" and values beyond int range all give
        /// 32767. A number above 32767, such as "40000", sorts after those non-numeric values.
        /// </summary>
        private static int ToSortNumber(string strValue)
        {
            int iValue;
            return int.TryParse(strValue, out iValue) ? iValue : short.MaxValue;
        }
    }//end of class
}//end of namespace
