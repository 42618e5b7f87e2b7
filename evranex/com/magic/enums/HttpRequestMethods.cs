namespace evranex.com.magic.enums
{
    /// <summary>
    /// The different type of HTTP request method
    /// </summary>
    public enum HttpRequestMethods
    {
        /// <summary>
        /// Values are implicit, so GET is 0 and an unset field reads as GET.
        /// </summary>
        GET,
        POST
    }
}
