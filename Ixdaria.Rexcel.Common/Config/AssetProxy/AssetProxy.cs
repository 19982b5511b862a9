namespace Ixdaria.Rexcel.Common.Config.AssetProxy
{
    /// <summary>One line of the asset-proxy file: the asset and the proxy asset used in its place.</summary>
    public class AssetProxy
    {
        public string AssetId { get; }
        public string ProxyId { get; }

        /// <summary>
        /// Ids are stored as given; AssetProxyConfig runs both through AssetResource.ToApiId before
        /// constructing one.
        /// </summary>
        public AssetProxy(string assetId, string proxyId)
        {
            AssetId = assetId;
            ProxyId = proxyId;
        }
    }
}
