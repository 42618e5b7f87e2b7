namespace evranex.com.magic.enums
{
    /// <summary>
    /// Contains different evranex component for resource manager
    /// </summary>
    public enum Component
    {

        /// <summary>
        /// Reference for main actor view
        /// </summary>
        SHELF,

        /// <summary>
        /// Reference for Web Reader
        /// </summary>
        WEB,

        /// <summary>
        /// Reference for PDF Reader
        /// </summary>
        PDF,

        /// <summary>
        /// Reference for Video Reader
        /// </summary>
        VIDEO,

        /// <summary>
        /// Reference for Assignment View
        /// </summary>
        ASSIGNMENT_VIEW,

        /// <summary>
        /// Reference for Core Reader Control
        /// </summary>
        STANDARD_READER,

        /// <summary>
        /// Reference for MRead Reader Control
        /// </summary>
        MREAD_READER,

        /// <summary>
        /// Members have no explicit values. SHELF is 0 and the default, DOCUMENT is 7 and LINK is
        /// 8. Inserting a member earlier renumbers every later one.
        /// </summary>
        DOCUMENT,

        LINK,
        // Values callers name that no value above means.
        LOGIN = 9,
        LockScreen = 10,
        NONE = 11,
        INITIALIZATION = 12,
        SYNC = 13,
        STUDENTVIEW = 14,
        TEACHERANDSAPRIMARYVIEW = 15,
        NOTIFICATION = 16,
        PRIMARY_VIEW = 17,
        KIOSKUSERVIEW = 18,
        ANONYMOUSUSERRVIEW = 19,
        ASSESSMENT_SHELF = 20,
        Menu = 21
    }
}
