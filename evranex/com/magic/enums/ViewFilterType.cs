namespace evranex.com.magic.enums
{
    /// <summary>
    /// Enumeration to hold library view filter types
    /// </summary>
    public enum ViewFilterType
    {
        /// <summary>
        /// Values are explicit from 1 to 3, so the default 0 is none of these filters.
        /// </summary>
        ALL_PRODUCTS = 1,
        PENDING_DOWNLOADS = 2,
        DOWNLOADED_PRODUCTS = 3
    }
}
