namespace evranex.com.magic.enums
{
    /// <summary>
    /// The different type of content updates
    /// </summary>
    public enum ContentUpdateType
    {
        /// <summary>
        /// Values start at 1, so an unset field holds 0, which matches none of FORCE, OPTIONAL or
        /// NONE.
        /// </summary>
        FORCE = 1,
        OPTIONAL = 2,
        NONE = 3,
        // Values callers name that no value above means.
        UPDATE_VERIFICATION = 4,
        OFF = 5,
        DOWNLOADED = 6,
        FILEREFRESH = 7,
        DELETE_CONTENT = 8,
        BOTH = 9,
        Download = 10,
        AWS3 = 11,
        THEME = 12,
        READER_RESOURCE_FILE = 13,
        Normal = 14,
        FORCE_RELOAD = 15
    }
}
