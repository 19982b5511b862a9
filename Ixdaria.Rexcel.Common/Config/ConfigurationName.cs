namespace Ixdaria.Rexcel.Common.Config
{
    /// <summary>Names of the add-in settings (keys in App.config appSettings and in the user settings file).</summary>
    public enum ConfigurationName
    {
        /// <summary>
        /// Member names are the storage keys in both files; renaming one orphans values already
        /// stored under the old name.
        /// </summary>
        IxdariaURL,
        WebProxy,
        DocumentationUrl,
        ApiKey,
        Jwt,
        AuthMethod,
        AuthDomain,
        ClientId,
        RefreshToken,
        MetalUnit,
        SynchronizationInterval,
        UniverseLimiterEnabled,
        RecentStressTests
    }
}
