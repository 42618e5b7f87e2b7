namespace evranex.com.magic.enums
{
    /// <summary>
    /// Level of a course table-of-contents entry (CourseToc.ContentLevel): the root entries are 0
    /// </summary>
    public enum ContentLevel
    {
        LEVEL1,
        LEVEL2,
        LEVEL3
    }
}
