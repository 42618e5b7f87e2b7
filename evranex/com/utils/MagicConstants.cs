namespace evranex.com.utils
{
    public static class MagicConstants
    {
        /// <summary>
        /// Has no leading dot, unlike what Path.GetExtension returns.
        /// </summary>
        public const string PDF_EXTENSION = "pdf";
    }
}
