namespace evranex.com.magic.enums
{
    /// <summary>
    /// Contains different application property types 
    /// </summary>
    public enum PropertyType
    {
        /// <summary>
        /// VISIBILITY sits at 4, so OBJECT here is 5 while JSPropertyType.OBJECT is 4.
        /// </summary>
        STRING = 1,
        INT,
        BOOL,
        VISIBILITY,
        OBJECT,
        DOUBLE

    }
}
