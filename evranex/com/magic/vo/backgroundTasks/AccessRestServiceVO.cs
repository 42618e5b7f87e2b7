/*
 * Groups a URL, a Params string, a content type and a WebHeaderCollection of headers, none
 * validated or defaulted.
 */
using evranex.com.magic.constants;
using System.Net;

namespace evranex.com.magic.vo.backgroundTasks
{
    public class AccessRestServiceVO
    {
        public string URL { get; set; }
        public string Params { get; set; }
        public string ContentType { get; set; }
        
        public WebHeaderCollection Headers { get; set; }
    }
}
