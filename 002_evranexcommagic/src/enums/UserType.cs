namespace evranex.com.magic.enums
{
    /// <summary>
    /// Enumeration to hold different user roles
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// LEARNER is 1 and ANONYMOUS 7. An unset UserType is 0, not ANONYMOUS.
        /// </summary>
        LEARNER = 1,
        TEACHER,
        PUBLISHER,
        AUTHOR,
        SCHOOL_ADMIN,
        DISTRICT_ADMIN,
        ANONYMOUS
    }
}
