namespace evranex.com.magic.enums
{
    /// <summary>
    /// Enumeration to hold subject types
    /// </summary>
    public enum SubjectType
    {
        /// <summary>
        /// Values count up from 1, so MATH is 2 and BLANK 7. Adding members before BLANK moves it.
        /// </summary>
        LANGUAGE_ARTS=1,
        MATH,
        SCIENCE,
        GENERAL_STUDIES,
        SOCIAL_STUDIES,
        HEALTH_SPORTS,
        BLANK
    }
}
