using System;
using System.Net;

namespace ElneRen.Common.Classes
{
    /// <summary>
    /// WebClient whose requests give up after the timeout, in milliseconds, given to the constructor.
    /// </summary>
    public class WebClient : System.Net.WebClient
    {
        private readonly int timeout;

        public WebClient(int timeout)
        {
            this.timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = timeout;
            return request;
        }
    }
}
