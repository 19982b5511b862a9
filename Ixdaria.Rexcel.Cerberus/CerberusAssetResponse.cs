/*
 * Wraps a map from asset id string to its bulk entry, which may be null.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Cerberus
{
	public class CerberusAssetResponse
	{
		public Dictionary<string, BulkAssetEntity> Assets { get; }

		public CerberusAssetResponse(Dictionary<string, BulkAssetEntity> assets)
		{
			Assets = assets;
		}
	}
}
