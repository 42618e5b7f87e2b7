namespace evranex.com.magic.enums
{
    /// <summary>
    /// Enumeration to hold product mode types
    /// </summary>
    public enum ProductMode
    {
        /// <summary>
        /// Values start at 1, so the default 0 is neither mode.
        /// </summary>
        SELECT = 1,
        DOWNLOAD_AND_LAUNCH = 2,
        // Values callers name that no value above means.
        ONLINE = 3,
        NORMAL = 4,
        Mobi = 5,
        MyDownloads = 6,
        Upgrade = 7,
        Preview = 8
    }
}
