using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;
using Ixdaria.Rexcel.Common.Config;
using log4net;

namespace Ixdaria.Rexcel.Addin.Gui.Components
{
    /// <summary>Side panel showing the sign-in pages; raises AuthCodeReady when redirected to https://{authDomain}/mobile?code=…</summary>
    [ComVisible(true)]
    public class OAuthWebComponent : UserControl
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly WebBrowser _webBrowser;
        public delegate void AuthCodeReadyEventHandler(object sender, string authCode);
        public event AuthCodeReadyEventHandler AuthCodeReady;

        public OAuthWebComponent()
        {
            // Drag-and-drop, the context menu and browser shortcuts are disabled, and script error
            // dialogs are not shown.
            _webBrowser = new WebBrowser
            {
                Dock = DockStyle.Fill,
                AllowWebBrowserDrop = false,
                IsWebBrowserContextMenuEnabled = false,
                WebBrowserShortcutsEnabled = false,
                ScriptErrorsSuppressed = true
            };
            Controls.Add(_webBrowser);
        }

        /// <summary>Ctrl +/- and Ctrl + wheel zoom (browser shortcuts).</summary>
        public bool IsZoomEnabled
        {
            // This toggles all browser shortcuts, not only zoom.
            set => _webBrowser.WebBrowserShortcutsEnabled = value;
        }

        /// <summary>Starts watching the navigation for the redirect that carries the authorization code.</summary>
        public void Init()
        {
            // Call once, because each call adds another handler. A matching redirect is cancelled,
            // so its page is never loaded.
            _webBrowser.Navigating += (sender, e) => e.Cancel = HandleNavigation(e.Url);
        }

        public void Navigate(Uri uri)
        {
            _webBrowser.Navigate(uri);
        }

        /// <summary>Raises AuthCodeReady and returns true when the url is the sign-in redirect with a code.</summary>
        public bool HandleNavigation(Uri url)
        {
            var authDomain = Configuration.Instance.GetAuthDomain();
            // Authority includes any non-default port, so the configured domain must match both
            // host and port. "/mobile/" is accepted like "/mobile".
            if (!string.Equals(url.Authority, authDomain, StringComparison.OrdinalIgnoreCase)
                || url.AbsolutePath.TrimEnd('/') != "/mobile")
            {
                return false;
            }

            // For example, ?code=abc&state=x gives "abc". A missing or empty code lets the
            // navigation continue.
            var authCode = HttpUtility.ParseQueryString(url.Query)["code"];
            if (string.IsNullOrEmpty(authCode))
            {
                return false;
            }

            // Only the arrival is logged, never the code itself.
            Log.Debug("Authorization code received");
            AuthCodeReady?.Invoke(this, authCode);
            return true;
        }
    }
}
