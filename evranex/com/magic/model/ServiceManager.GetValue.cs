
/*
 * Returns the given string unchanged, or string.Empty when it is null or empty.
 */
namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        private string GetValue(string str)
        {
            if (!string.IsNullOrEmpty(str)) return str;
            // A null input ends here, so callers never receive null.
            return string.Empty;
        }
    }
}
