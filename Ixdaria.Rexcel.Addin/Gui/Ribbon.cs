/*
 * Implements the Excel-DNA ribbon controller, whose public methods Excel calls as ribbon control
 * callbacks for buttons, visibility and enabled state. The constructor subscribes to
 * configuration, universe-limiter and authentication events, and each handler invalidates the
 * stored ribbon so Excel calls the getter callbacks again and redraws the controls. Button
 * handlers either call into service singletons, open a file or web page, or open forms through
 * Show, which keeps one form instance per form type for each Excel main window and reuses it on
 * later clicks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ixdaria.Rexcel.Addin.Gui.Components;
using Ixdaria.Rexcel.Addin.Gui.Components.Library;
using Ixdaria.Rexcel.Addin.Gui.Forms;
using Ixdaria.Rexcel.Addin.Gui.Helpers;
using Ixdaria.Rexcel.Addin.Services.Authentication;
using Ixdaria.Rexcel.Addin.Services.Universe;
using Ixdaria.Rexcel.Common.Config;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using log4net;

namespace Ixdaria.Rexcel.Addin.Gui
{
    public class Ribbon
    {
        public Ribbon()
        {
        }

        /// <summary>
        /// The fixed Guid and ProgId identify this class as a COM component; changing them makes it
        /// register as a different component.
        /// </summary>
        [Guid("6919fb08-d984-4d8d-b56f-1fec22c56614")]
        [ProgId("EL.RiskAPI.Ribbon")]
        [ComVisible(true)]
        public class RibbonController : ExcelRibbon
        {
            private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            /// <summary>
            /// Stays null until Excel calls OnRibbonLoad, so each event handler uses ?. and ignores
            /// events raised before the ribbon exists.
            /// </summary>
            private IRibbonUI _ribbonUi;

            /// <summary>
            /// Outer key is the Excel main window handle, inner key is the form type's short name;
            /// each pair maps to one cached window.
            /// </summary>
            private readonly Dictionary<int, Dictionary<String, Window>> _windows 
                = new Dictionary<int, Dictionary<string, Window>>();

            /// <summary>
            /// The handlers only invalidate the ribbon, so they react to changes made anywhere in
            /// the add-in, not just through the ribbon.
            /// </summary>
            public RibbonController()
            {
                Application.EnableVisualStyles();
                Configuration.Instance.ConfigurationChanged += OnConfigurationChanged;
                UniverseService.Instance.UniverseLimiterStatusChanged += OnUniverseLimiterStatusChanged;
                AuthenticationManager.Instance.GetOAuthService().AuthenticationStatusChanged += OnAuthenticationStatusChanged;
            }

            /// <summary>
            /// Invalidate makes Excel re-query every getter callback, which switches the Login and
            /// Logout buttons after a login state change.
            /// </summary>
            private void OnAuthenticationStatusChanged(object sender)
            {
                _ribbonUi?.Invalidate();
            }

            private void OnUniverseLimiterStatusChanged(object sender)
            {
                _ribbonUi?.Invalidate();
            }

            /// <summary>
            /// Only an API key change refreshes the ribbon; changes to any other configuration name
            /// are ignored here.
            /// </summary>
            private void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs eventArgs)
            {
                if (eventArgs.Name == ConfigurationName.ApiKey)
                {
                    _ribbonUi?.Invalidate();
                }
            }

            public void OnRibbonLoad(IRibbonUI ribbonUi)
            {
                _ribbonUi = ribbonUi;
            }

            #region button handling

            public bool IsErrorHelperEnabled(IRibbonControl control)
            {
                return ErrorHelper.Instance.Enabled;
            }

            public bool IsUniverseLimiterEnabled(IRibbonControl control)
            {
                return UniverseService.Instance.IsManualSynchronizationEnabled();
            }

            public void ShowAuthenticationWindow(IRibbonControl control)
            {
                Show<AuthenticationForm>();
            }

            public void ShowSettingsWindow(IRibbonControl control)
            {
                Show<SettingsForm>();
            }

            public void Login(IRibbonControl control)
            {
                AuthenticationManager.Instance.GetOAuthService().OpenLoginSidePanel();
            }

            public void Logout(IRibbonControl control)
            {
                AuthenticationManager.Instance.GetOAuthService().Logout();
            }

            /// <summary>
            /// With OAuth and no session, Login is visible and Logout hidden; after login the two
            /// swap. Under the API key method both are hidden and IsApiKeyVisible returns true.
            /// </summary>
            public bool IsLoginVisible(IRibbonControl control)
            {
                return AuthenticationManager.Instance.GetCurrentAuthMethod() == AuthenticationManager.AuthMethod.OAuth
                    && !AuthenticationManager.Instance.GetOAuthService().IsLoggedIn();
            }

            public bool IsLogoutVisible(IRibbonControl control)
            {
                return AuthenticationManager.Instance.GetCurrentAuthMethod() == AuthenticationManager.AuthMethod.OAuth
                    && AuthenticationManager.Instance.GetOAuthService().IsLoggedIn();
            }

            public bool IsApiKeyVisible(IRibbonControl control)
            {
                return AuthenticationManager.Instance.GetCurrentAuthMethod() ==
                    AuthenticationManager.AuthMethod.ApiKey;
            }

            public void ShowAssetProxySettings(IRibbonControl control)
            {
                Show<AssetProxySetupForm>();
            }

            public void OpenAssetProxySettings(IRibbonControl control)
            {
                // Process.Start with a file path opens it in the program the shell associates with
                // that file type.
                System.Diagnostics.Process.Start(Configuration.Instance.GetAssetProxyConfigurationPath());
            }

            public void ShowHeliosWebPage(IRibbonControl control)
            {
                // The login page gets an oauth flag only when the current method is OAuth; under
                // the API key method the plain login page opens.
                var oAuthEnabled = AuthenticationManager.Instance.GetCurrentAuthMethod() ==
                    AuthenticationManager.AuthMethod.OAuth;
                var url = BuildHeliosUrl("https://portal.example/universe", oAuthEnabled);
                System.Diagnostics.Process.Start(url);
            }

            public void RefreshWorksheet(IRibbonControl control)
            {
                RecalculationHelper.RefreshActiveSheet();
            }

            public void RefreshCurrentFile(IRibbonControl control)
            {
                RecalculationHelper.RefreshActiveBook();
            }

            public void RefreshAllFiles(IRibbonControl control)
            {
                var response = MessageBox.Show(
                    "Refreshing the values in every opened Excel files can be time consuming and may block " +
                    "Excel for several minutes. We recommend using the other refresh buttons first. " +
                    "Please confirm that action by clicking OK.\n\nNote: this button is equivalent to pressing " +
                    "CTRL + SHIFT + ALT + F9",
                    "You are about to refresh all formulas in Excel",
                    MessageBoxButtons.OKCancel);
                // Cancel or closing the dialog returns without recalculating anything.
                if (response != DialogResult.OK)
                {
                    return;
                }

                RecalculationHelper.RefreshAll();
            }

            public void ShowAboutWindow(IRibbonControl control)
            {
                Show<AboutForm>();
            }

            public void ShowErrorHelper(IRibbonControl control)
            {
                ErrorHelper.Instance.ChangeTaskHelperVisibility();
            }

            public void ShowLibrary(IRibbonControl control)
            {
                LibraryManager.Instance.ChangeSidePanelVisibility();
            }

            public void RefreshErrorHelper(IRibbonControl control)
            {
                ErrorHelper.Instance.Refresh();
            }

            public void SynchronizeUniverse(IRibbonControl control)
            {
                // Synchronize reports failure as false, which the error message attributes to the
                // API key.
                var success = UniverseService.Instance.Synchronize();
                if (success)
                {
                    MessageBox.Show("Synchronization completed", "Universe",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Synchronization error. Check the API key and try again.", "Universe",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            /// <summary>
            /// Overrides the ExcelRibbon image loader: an image id maps to the embedded resource
            /// "&lt;id&gt;.png", and a missing one throws.
            /// </summary>
            public override Object LoadImage(string imageId)
            {
                return GuiHelper.LoadImage(imageId);
            }

            /// <summary>
            /// Example: portalUrl "P" gives "P/#/login" when oAuthEnabled is false and
            /// "P/#/login?oauth=true" when it is true.
            /// </summary>
            private string BuildHeliosUrl(string portalUrl, bool oAuthEnabled)
            {
                var url = portalUrl + "/#/login";
                
                if (oAuthEnabled)
                {
                    url += "?oauth=true";
                }

                return url;
            }
            #endregion

            #region Helpers

            /// <summary>
            /// Example: clicking Settings twice in the same Excel window reuses one SettingsForm
            /// instance, while an Excel window with a different handle gets its own. BeforeShow
            /// runs on every call, including reused windows, before Show.
            /// </summary>
            private void Show<T>() where T : Window, new()
            {
                // Application is late-bound through dynamic, so Hwnd is resolved at run time and
                // then used as the int key of _windows.
                dynamic app = ExcelDnaUtil.Application;
                var hWnd = app.Hwnd;
                Dictionary<string, Window> windowsForHWnd;
                if (!_windows.TryGetValue(hWnd, out windowsForHWnd))
                {
                    windowsForHWnd = new Dictionary<string, Window>();
                    _windows.Add(hWnd, windowsForHWnd);
                }

                var className = typeof(T).Name;
                // The form is created only on its first request for this window handle; later
                // requests return the cached instance.
                if (!windowsForHWnd.TryGetValue(className, out var window))
                {
                    window = new T();
                    windowsForHWnd.Add(className, window);
                }

                window.BeforeShow();
                window.Show();
            }

            #endregion
        }
    }
}
