/*
 * Reads settings by name from two layers. A value in the per-user JSON file wins; otherwise the
 * appSettings entry of the config file beside the assembly is converted to the requested type;
 * otherwise the type's default is used. Each setter writes the whole JSON object back to disk
 * under a lock and then raises ConfigurationChanged. The single instance is created lazily on
 * first use, which is the only time either file is read, so later edits to the files on disk are
 * not seen. Typed getters add their own fallbacks, such as troy ounce for an unknown metal unit or
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixdaria.Rexcel.Common.Config.WebProxy;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdaria.Rexcel.Common.Config
{
    /// <summary>
    /// The add-in's settings: defaults from the appSettings of the add-in's config file (next to the assembly),
    /// overridden by the values the user changed, kept in %APPDATA%/Ixdaria/Rexcel/settings.json.
    /// </summary>
    public class Configuration
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly Lazy<Configuration> LazyInstance = new Lazy<Configuration>(() => new Configuration());

        public static Configuration Instance => LazyInstance.Value;

        private readonly KeyValueConfigurationCollection _defaults;
        private readonly string _folder;
        private readonly string _settingsPath;
        /// <summary>
        /// In-memory copy of settings.json. After construction it is the only source for user
        /// values, and it is what Set writes back.
        /// </summary>
        private readonly JObject _userSettings;
        /// <summary>
        /// Serialises access to _userSettings and the file write so that concurrent Get and Set
        /// calls don't interleave.
        /// </summary>
        private readonly object _lock = new object();

        public event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;

        private Configuration()
        {
            var configFile = new ExeConfigurationFileMap { ExeConfigFilename = typeof(Configuration).Assembly.Location + ".config" };
            _defaults = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None).AppSettings.Settings;
            _folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ixdaria", "Rexcel");
            _settingsPath = Path.Combine(_folder, "settings.json");
            // A missing file means no overrides yet. A file that is not valid JSON throws here,
            // and Lazy then rethrows that exception on every later access to Instance.
            _userSettings = File.Exists(_settingsPath) ? JObject.Parse(File.ReadAllText(_settingsPath)) : new JObject();
        }

        public string GetIxdariaURL() => Get<string>(ConfigurationName.IxdariaURL)?.TrimEnd('/');

        public void SetIxdariaURL(string url) => Set(ConfigurationName.IxdariaURL, url.TrimEnd('/'));

        /// <summary>
        /// An absent setting gives an empty WebProxyConfig, whose ToProxy returns null.
        /// </summary>
        public WebProxyConfig GetWebProxy() => Get<WebProxyConfig>(ConfigurationName.WebProxy) ?? new WebProxyConfig();

        public void SetWebProxy(WebProxyConfig webProxy) => Set(ConfigurationName.WebProxy, webProxy);

        public string GetVersion() => typeof(Configuration).Assembly.GetName().Version.ToString();

        public string GetDocumentationUrl() => Get<string>(ConfigurationName.DocumentationUrl);

        public string GetApiKey() => Get<string>(ConfigurationName.ApiKey);

        public void SetApiKey(string apiKey) => Set(ConfigurationName.ApiKey, apiKey);

        public string GetJwt() => Get<string>(ConfigurationName.Jwt);

        public void SetJwt(string jwt) => Set(ConfigurationName.Jwt, jwt);

        public string GetAuthMethod() => Get<string>(ConfigurationName.AuthMethod);

        public void SetAuthMethod(string authMethod) => Set(ConfigurationName.AuthMethod, authMethod);

        public string GetAuthDomain() => Get<string>(ConfigurationName.AuthDomain);

        public string GetClientId() => Get<string>(ConfigurationName.ClientId);

        public string GetRefreshToken() => Get<string>(ConfigurationName.RefreshToken);

        public void SetRefreshToken(string refreshToken) => Set(ConfigurationName.RefreshToken, refreshToken);

        public MetalUnit GetMetalUnit()
        {
            var name = Get<string>(ConfigurationName.MetalUnit);
            // The unit is matched by Name. An absent or unrecognised stored name falls back to
            // troy ounce, so 'ounce' reads as TroyOunce.
            return MetalUnit.All.FirstOrDefault(unit => unit.Name == name) ?? MetalUnit.TroyOunce;
        }

        public void SetMetalUnit(MetalUnit metalUnit) => Set(ConfigurationName.MetalUnit, metalUnit.Name);

        /// <summary>
        /// When the setting is in neither layer this is 0; a default that is not numeric makes
        /// Convert.ChangeType throw.
        /// </summary>
        public int GetSynchronizationInterval() => Get<int>(ConfigurationName.SynchronizationInterval);

        public bool IsUniverseLimiterEnabled() => Get<bool>(ConfigurationName.UniverseLimiterEnabled);

        public void SetUniverseLimiterEnabled(bool enabled) => Set(ConfigurationName.UniverseLimiterEnabled, enabled);

        /// <summary>
        /// The list is freshly deserialized on each call, so changing it persists nothing until it
        /// is passed back through SetRecentStressTests.
        /// </summary>
        public List<string> GetRecentStressTests() => Get<List<string>>(ConfigurationName.RecentStressTests) ?? new List<string>();

        public void SetRecentStressTests(List<string> recentStressTests) => Set(ConfigurationName.RecentStressTests, recentStressTests);

        /// <summary>CSV file (AssetId,ProxyId per line) mapping assets to the proxies used in their place.</summary>
        public string GetAssetProxyConfigurationPath() => Path.Combine(_folder, "asset-proxies.csv");

        private T Get<T>(ConfigurationName name)
        {
            lock (_lock)
            {
                // A key saved as JSON null gives a JValue of type Null here, not C# null. Such a
                // setting therefore stays an override, and ToObject returns null for reference
                // types instead of falling back to the config file.
                var userValue = _userSettings[name.ToString()];
                if (userValue != null)
                {
                    return userValue.ToObject<T>();
                }
            }

            // Defaults are strings converted with the invariant culture, so '1.5' parses the same
            // on any locale. Types that are not IConvertible, such as List<string> or
            // WebProxyConfig, can only come from the user layer; an appSettings entry for them
            // makes Convert.ChangeType throw.
            var defaultValue = _defaults[name.ToString()]?.Value;
            return defaultValue == null ? default : (T)Convert.ChangeType(defaultValue, typeof(T), CultureInfo.InvariantCulture);
        }

        private void Set(ConfigurationName name, object value)
        {
            lock (_lock)
            {
                // A null value is stored as an explicit JSON null, which still shadows the default
                // (see Get).
                _userSettings[name.ToString()] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                // Creates the settings folder on the first save and does nothing when it already
                // exists.
                Directory.CreateDirectory(_folder);
                File.WriteAllText(_settingsPath, _userSettings.ToString(Formatting.Indented));
            }

            // Handlers run after the lock is released and after the file is written, so they see
            // the new value both in memory and on disk.
            Log.Info("Setting changed: " + name);
            ConfigurationChanged?.Invoke(this, new ConfigurationChangedEventArgs(name, value));
        }
    }
}
