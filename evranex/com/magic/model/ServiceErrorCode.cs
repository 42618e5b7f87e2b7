using evranex.com.magic.constants;

namespace evranex.com.magic.model
{
    /// <summary>
    /// The errors ServiceManager reports through SendServiceError, as the Errors codes they show.
    /// </summary>
    public enum ServiceErrorCode
    {
        CONNECTION_ERROR = Errors.INTERNET_UNAVAILABLE,
        RUNTIME_ERROR = Errors.SOME_ERROR_OCCURRED
    }
}
