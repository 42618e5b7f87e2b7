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
        NONE = 3
    }
}
