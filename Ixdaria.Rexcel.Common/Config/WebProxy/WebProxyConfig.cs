/*
 * Turns saved proxy settings into an IWebProxy for HTTP calls, returning null when no address is
 * set.
 */
using System.Net;

namespace Ixdaria.Rexcel.Common.Config.WebProxy
{
    /// <summary>Proxy server settings; without an address the system's default proxy is used.</summary>
    public class WebProxyConfig
    {
        public string Address { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        public IWebProxy ToProxy()
        {
            if (string.IsNullOrWhiteSpace(Address))
            {
                return null;
            }

            var proxy = new System.Net.WebProxy(Address);
            // Credentials are attached only when a user name is given; Password may then be null.
            if (!string.IsNullOrEmpty(User))
            {
                proxy.Credentials = new NetworkCredential(User, Password);
            }

            return proxy;
        }
    }
}
