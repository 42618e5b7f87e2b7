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

        LINK
    }
}
