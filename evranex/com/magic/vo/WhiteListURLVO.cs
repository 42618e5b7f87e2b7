/*
 * Holds three strings: a tenant version, a school version and urls.
 */
namespace evranex.com.magic.vo
{
    public class WhiteListURLVO
    {
        public string tenantVersion { get; set; }
        public string schoolVersion { get; set; }
        public string urls { get; set; }
    }
}
