namespace evranex.com.magic.enums
{
    /// <summary>
    /// Enumeration to hold different sorting types
    /// </summary>
    public enum SortType
    {
        /// <summary>
        /// Values count up from 1: TITLE is 2, AUTHOR 3, RECENT 4 and LEXILE 5. 0 matches none.
        /// </summary>
        PRODUCT_ORDER = 1,
        TITLE,
        AUTHOR,
        RECENT,
        LEXILE,
        // Values callers name that no value above means.
        SortedByPrompt = 6,
        NameReverse = 7,
        RecentlyAssigned = 8,
        FRESH = 9,
        MyBooks_Asc = 10,
        Download = 11,
        DateAsc = 12,
        Theme = 13
    }
}
