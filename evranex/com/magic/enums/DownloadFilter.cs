namespace evranex.com.magic.enums
{
    /// <summary>
    /// Enumeration to hold download filter types
    /// </summary>
    public enum DownloadFilter
    {
        /// <summary>
        /// Values start at 1, so the default 0 matches neither filter.
        /// </summary>
        DOWNLOADED = 1,
        UNDOWNLOADED = 2
    }
}
