namespace evranex.com.magic.enums
{
    /// <summary>
    /// Enumeration to hold different resource types
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// CLASS_RESOURCE is 1, TEACHER_RESOURCE 2 and MY_RESOURCE 3, so 0 is not a member.
        /// </summary>
        CLASS_RESOURCE = 1,
        TEACHER_RESOURCE,
        MY_RESOURCE,
        // Values callers name that no value above means.
        Product = 4
    }
}
