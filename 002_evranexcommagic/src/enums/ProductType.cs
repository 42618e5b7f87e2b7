namespace evranex.com.magic.enums
{
    /// <summary>
    /// The different product/media types falling under evranex
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// Values are explicit, so reordering lines changes nothing. INVALID takes 0, which is also
        /// the value of any unset ProductType.
        /// </summary>
        INVALID = 0,
        BOOK = 1,
        GAME = 2,
        AUDIO = 3,
        VIDEO = 4,
        SIMULATION = 5,
        PDF = 6,
        SCORM = 7,
        EXT_RESOURCE = 8,
        SCORM_COURSE = 9,
        WORD = 10,
        EXCEL = 11,
        PPT = 12,
        COURSE = 13,
        ASSESSMENT = 14,
        FOLDER = 15,
        LINK = 16,
        WEB_LINK = 17,
        LTI_TOOL = 18,
        KEA_COURSE = 19,
        IMAGE = 20,
        TEMPLATE = 21,
        ACTIVITY = 22,        
    }
}
