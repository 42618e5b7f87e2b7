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
        HomeWork = 4,
        Recommended = 5,
        JsonObject = 6,
        TeachersParents = 7,
        DRM = 8,
        VDRM = 9,
        ENC = 10,
        OTHER = 11,
        REPLAY = 12,
        Url = 13,
        Local = 14,
        Manifest = 15,
        Book = 16,
        Language = 17,
        Media = 18,
        RESOURCEROOM = 19,
        SMARTONLINE = 20,
        EXTERNALLINK = 21,
        Library = 22,
        Smartshelf = 23,
        Assigned = 24,
        LINK = 25,
        Shared = 26,
        PENDING_DOWNLOADS = 27,
        Product = 28,
        QD = 29,
        FOLDER = 30,
        STUDENTS_RESOURCE = 31,
        COURSE = 32,
        Offline = 33,
        SharedFiles = 34
    }
}
