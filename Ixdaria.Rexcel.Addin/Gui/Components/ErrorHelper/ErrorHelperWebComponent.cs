/*
 * Hosts an embedded WebBrowser that loads the error helper HTML page and passes data both ways. C#
 * calls named JavaScript functions through the loaded document. Because the control is ComVisible
 * and set as ObjectForScripting, the page script can call its public methods through
 * window.external, such as ShowErrorByIndex, OpenLink and LogMessage. Error data reaches the page
 * as one JSON string per call.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model;
using Ixdaria.Rexcel.Addin.Gui.Helpers;
using log4net;
using Newtonsoft.Json;

namespace Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper
{
    /** Do not forget to add the annotation ComVisible on the class */

    [ComVisible(true)]
    public class ErrorHelperWebComponent : UserControl
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private WebBrowser _helperWebPage;
        public delegate void NavigationEventHandler(object sender, int index);
        public event NavigationEventHandler NavigationClick;

        public ErrorHelperWebComponent()
        {
            // Drop, the context menu, browser shortcuts and script error dialogs are all turned
            // off, so the pane behaves like a fixed panel rather than a browser.
            _helperWebPage = new WebBrowser
            {
                Dock = DockStyle.Fill, 
                AllowWebBrowserDrop = false, 
                IsWebBrowserContextMenuEnabled = false, 
                WebBrowserShortcutsEnabled = false, 
                ObjectForScripting = this,
                ScrollBarsEnabled = false,
                ScriptErrorsSuppressed = true,
                DocumentText = GuiHelper.LoadHtml("ErrorHelper")
            };
            Controls.Add(_helperWebPage);
        }

        public void ShowError(ErrorWithPagination error)
        {
            try
            {
                // Any exception from serialization or from the script call is logged at info level
                // and not rethrown, so a page that fails to render leaves the caller running.
                InvokeJsFunction("showError", JsonConvert.SerializeObject(error));
            }
            catch (Exception e)
            {
                Log.Info(e);
            }
        }

        public void ShowSuccessMessage()
        {
            InvokeJsFunction("showSuccessMessage");
        }

        public void SetScale(double scale)
        {
            InvokeJsFunction("setScale", scale);
        }

        public void ShowErrorByIndex(int index)
        {
            // Called from page script; the index the page passes is forwarded unchanged to
            // NavigationClick subscribers.
            NavigationClick?.Invoke(this, index);
        }

        public void OpenLink(string url)
        {
            Process.Start(url);
        }

        public void RefreshWebPage()
        {
            _helperWebPage.Refresh();
        }

        public void LogMessage(string message)
        {
            Log.Info(message);
        }

        private void InvokeJsFunction(string functionName, params object[] parameters)
        {
            // When Document is null the call is skipped without error, so calls made before a
            // document is available are lost rather than queued.
            _helperWebPage.Document?.InvokeScript(functionName, parameters);
        }
    }
}
