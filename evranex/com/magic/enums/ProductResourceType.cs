namespace evranex.com.magic.enums
{
    /// <summary>
    /// Contains different product resource types
    /// </summary>
    public enum ProductResourceType
    {
        /// <summary>
        /// AUDIO is 1 and the rest follow in order, so DOCUMENT is 5 and 0 is not a member.
        /// </summary>
        AUDIO = 1,

        VIDEO,

        IMAGE,

        LINK,

        DOCUMENT
    }
}
