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
        ANONYMOUS,
        // Values callers name that no value above means.
        Parent = 8,
        All = 9,
        PAID_USER = 10,
        ADMINISTRATOR = 11,
        INDIVIDUAL = 12,
        Evaluator = 13,
        NONE = 14,
        KIOSKUSER = 15
    }
}
