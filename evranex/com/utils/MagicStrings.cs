namespace evranex.com.utils
{
    public static class MagicStrings
    {
        public const string FULLSTOP = ".";
        /// <summary>
        /// Its value repeats the constant's own name.
        /// </summary>
        public const string PLEASE_WAIT_MSG = "PLEASE_WAIT_MSG";
        public const string VISIBLE_PROPERTY = "Visible";
        public const string CUSTOM_VISIBLE_PROPERTY = "CustomVisible";
        public const string ADOBE_READER = "Adobe Reader";
    }
}
