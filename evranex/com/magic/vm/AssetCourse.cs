namespace evranex.com.magic.vm
{
    /// <summary>
    /// The asset attached to a course entry, as CourseTocVM.GetAssetCourse reads it from the course
    /// service's JSON. AssetType is upper case; LibraryTypeEnum "mb_library" marks a library product
    /// (ProductId), anything else a course asset (Id).
    /// </summary>
    public class AssetCourse
    {
        public string Id { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedAt { get; set; }
        public string CreatedAt { get; set; }
        public string TenantId { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }
        public string AssetType { get; set; }
        /// <summary>
        /// Size, LikeCount and PageNumberCount are kept as text. Parse them before doing arithmetic
        /// or numeric comparisons.
        /// </summary>
        public string Size { get; set; }
        public string MimeType { get; set; }
        public string Path { get; set; }
        public string Filename { get; set; }
        public string OriginalFileName { get; set; }
        public string OriginalFileDownloadPath { get; set; }
        public string UploadStatusEnum { get; set; }
        public string LikeCount { get; set; }
        public string PageNumberCount { get; set; }
        public string OriginalAssetType { get; set; }
        public string OriginalMimeType { get; set; }
        public string WebSteamingPath { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string LibraryTypeEnum { get; set; }
        public string ProductId { get; set; }
        /// <summary>
        /// ContentVersion, ReaderThemeVersion and ThumbnailVersion are strings too. Comparing them
        /// orders by text, so "10" sorts before "9".
        /// </summary>
        public string ContentVersion { get; set; }
        public string ReaderThemeID { get; set; }
        public string ReaderThemeVersion { get; set; }
        public string ContentAesKey { get; set; }
        public string AesKey { get; set; }
        public string ThumbnailVersion { get; set; }
        public string LinkURL { get; set; }
        /// <summary>
        /// These flags are plain bools. An entry that never sets them reads as false: no forced
        /// update, not printable, not downloadable.
        /// </summary>
        public bool ForceUpdate { get; set; }
        public bool IsPrintable { get; set; }
        public bool IsDownloadable { get; set; }
    }
}
