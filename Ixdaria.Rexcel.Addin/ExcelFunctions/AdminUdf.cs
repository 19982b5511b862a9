/*
 * Worksheet functions for administration, plus the add-in's load and unload hooks. AdmelSetApiKey
 * and AdmelSetJwt write credentials into the shared Configuration singleton inside ExecuteSafe, so
 * a missing argument becomes an error cell rather than an exception reaching Excel. The two hidden
 * functions flip the universe limiter flag and then re-run UniverseService.Instance.Init. AutoOpen
 * configures logging before anything else logs. It then loads asset proxies, cleans old logs and
 * starts the error helper, template watcher and authentication, tying universe initialisation to
 * the AuthenticationReady event.
 */
using System;
using System.Net;
using System.Reflection;
using log4net;
using ExcelDna.Integration;
using ExcelDna.IntelliSense;
using log4net.Config;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Common.Config.AssetProxy;
using Ixdaria.Rexcel.Common.Utils;
using Ixdaria.Rexcel.Addin.Gui;
using Ixdaria.Rexcel.Addin.Services.Authentication;
using Ixdaria.Rexcel.Addin.Services.Universe;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions
{
    public class AdminUdf : BaseUdf
    {
        // The logger for the AdminUDF class obtained from log4net.
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Expression-bodied property: each access builds a new LogsCleaner rather than reusing
        /// one.
        /// </summary>
        private static LogsCleaner LogsCleaner => new LogsCleaner();

        [AdminFunction("admelSetApiKey", "Set the API key")]
        public static object[,] AdmelSetApiKey([ApiKey] object apiKey)
        {
            return ExecuteSafe(() =>
            {
                // A missing key throws here, before the configuration is touched, and ExecuteSafe
                // turns the exception into an #N/A cell or an error message.
                ExcelUtils.CheckMandatoryParameter(apiKey, Parameters.ApiKey);

                Configuration.Instance.SetApiKey(apiKey.ToString());

                return new object[,] { { $"update key, new value is {apiKey}" } };
            }, Log);
        }

        [AdminFunction("admelSetJwt", "Set the JWT token")]
        public static object[,] AdmelSetJwt([JwtToken] object jwtToken)
        {
            return ExecuteSafe(() =>
            {
                ExcelUtils.CheckMandatoryParameter(jwtToken, Parameters.JwtToken);

                Configuration.Instance.SetJwt(jwtToken.ToString());

                return new object[,] { { "JWT updated" } };
            }, Log);
        }

        [ExcelFunction(IsHidden =true)]
        public static void AdmelDisableUniverseLimiter()
        {
            Configuration.Instance.SetUniverseLimiterEnabled(false);
            // Init runs again right after the flag changes; these hidden functions have no
            // ExecuteSafe wrapper, so an exception from either call is not converted into a cell
            // value.
            UniverseService.Instance.Init();
        }

        [ExcelFunction(IsHidden = true)]
        public static void AdmelEnableUniverseLimiter()
        {
            Configuration.Instance.SetUniverseLimiterEnabled(true);
            UniverseService.Instance.Init();
        }

        /// <summary>
        /// Performs pre-processing operations such as log initialization required when the Excel Add-In is loaded.
        /// </summary>
        /// <remarks>
        /// The <c>AutoOpen</c> method is automatically executed by Excel on loading of an Excel Add-In.
        /// </remarks>
        public override void AutoOpen()
        {
            XmlConfigurator.Configure();
            Log.Debug("Add-in started...");

            IntelliSenseServer.Install();
            AssetProxyConfig.Instance.LoadAssets();

            LogNetworkConnectionInfo();

            LogsCleaner.CleanOldLogs();

            ErrorHelper.Instance.Init();

            TemplatesWatcher.Instance.Init();

            // The handler is attached before Init runs, so a ready event raised by Init or later
            // starts the universe service.
            Services.Authentication.AuthenticationManager.Instance.AuthenticationReady += sender => { UniverseService.Instance.Init(); };

            Services.Authentication.AuthenticationManager.Instance.Init();

            Log.Debug("Add-in loaded " + Configuration.Instance.GetVersion());
        }

        public override void AutoClose()
        {
            IntelliSenseServer.Uninstall();
            base.AutoClose();
        }

        private static void LogNetworkConnectionInfo()
        {
            // The null-conditional chain yields null when no proxy is configured or ToProxy
            // returns something other than a WebProxy, and both cases log the no-proxy message.
            Uri proxyEndpoint = (Configuration.Instance.GetWebProxy()?.ToProxy() as WebProxy)?.Address;
            string message = proxyEndpoint == null
                ? "No proxy server configured"
                : $"Using proxy at {proxyEndpoint}";
            Log.Info(message);
        }
    }
}
