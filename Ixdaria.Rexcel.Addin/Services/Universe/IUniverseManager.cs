using System;
using Ixdaria.Rexcel.Common.Asset;

namespace Ixdaria.Rexcel.Addin.Services.Universe
{
    /// <summary>
    /// Collects and manages in-memory local cache of the user's universe held by the Copernic API
    /// </summary>
    public interface IUniverseManager : IDisposable
    {
        /// <summary>
        /// This may record the asset as a side effect. The auto-sync manager queues it and always
        /// answers true.
        /// </summary>
        bool IsInUniverse(AssetResource assetResource);

        /// <summary>
        /// Synchronizes the cache from server
        /// </summary>
        /// <returns>True if there was a change in the universe</returns>
        bool Synchronize();
    }
}
