namespace evranex.com.magic.enums
{
    /// <summary>
    /// Enumeration to hold grade filter types
    /// </summary>
    public enum GradeFilter
    {
        /// <summary>
        /// For ONE to TWELVE the value is the grade plus two: FIVE is 7 and TWELVE is 14. OTHERS
        /// sits apart at -5.
        /// </summary>
        OTHERS = -5,
        PREK = 1,
        K = 2,
        ONE = 3,
        TWO = 4,
        THREE = 5,
        FOUR = 6,
        FIVE = 7,
        SIX = 8,
        SEVEN = 9,
        EIGHT = 10,
        NINE = 11,
        TEN = 12,
        ELEVEN = 13,
        TWELVE = 14
    }
}
