namespace evranex.com.magic.enums
{
    /// <summary>
    /// The different type of java script property type
    /// </summary>
    public enum JSPropertyType
    {
        /// <summary>
        /// STRING is 1, INT 2, BOOL 3 and OBJECT 4. PropertyType puts OBJECT at 5, so do not cast
        /// between the two.
        /// </summary>
        STRING = 1,
        INT,
        BOOL,
        OBJECT,
        // Values callers name that no value above means.
        ARRAY = 5,
        NULL = 6
    }
}
