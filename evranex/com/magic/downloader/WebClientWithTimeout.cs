using System;
using System.Net;

namespace evranex.com.magic.downloader
{
    /// <summary>
    /// A WebClient whose requests time out after three minutes, as AccessRestService's do.
    /// </summary>
    public class WebClientWithTimeout : WebClient
    {
        private const int TIMEOUT = 3 * 60000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest objRequest = base.GetWebRequest(address);
            objRequest.Timeout = TIMEOUT;
            return objRequest;
        }
    }
}
