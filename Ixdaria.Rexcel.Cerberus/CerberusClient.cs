/*
 * Fetches several assets in one POST to assets/bulk and maps the JSON reply onto the requested
 * ids. Null and duplicate resources are dropped first, and ids the reply lacks keep a null entry.
 * A 422 status becomes a ServerException; other GenericHttpClientException errors are rethrown.
 */
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Http;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Ixdaria.Rexcel.Cerberus
{
	public class CerberusClient
	{
		private const string DefaultBaseUrl = "/cerberus/";
		private readonly GenericHttpClient _httpClient;

		public CerberusClient(Configuration config, string baseUrl = DefaultBaseUrl)
		{
			_httpClient = new GenericHttpClient(config, baseUrl);
		}

		public async Task<CerberusAssetResponse> GetRawAssets(IEnumerable<AssetResource> assets)
		{
			// Keys are each resource's ToString() form; Distinct keeps ToDictionary from throwing
			// on duplicate ids.
			var assetsByIds = assets
				.Where(resource => resource != null)
				.Select(resource => resource.ToString())
				.Distinct()
				.ToDictionary(
					assetId => assetId,
					assetId => (BulkAssetEntity)null
				);
			try
			{
				var bulkAssets = (await _httpClient.DoPost<List<string>, JObject>(
					"assets/bulk",
					assetsByIds.Keys.ToList(),
					true
				)).Content;
				// Iterates over a copied key list because assigning into the dictionary while
				// enumerating its Keys would throw.
				foreach (var assetId in assetsByIds.Keys.ToList())
				{
					var asset = bulkAssets[assetId];
					if (asset != null)
					{
						assetsByIds[assetId] = new BulkAssetEntity(
							asset["status"].ToObject<int>(),
							asset["data"] as JObject
						);
					}
				}
			}
			catch (GenericHttpClientException e)
			{
				HandleError(e);
			}

			return new CerberusAssetResponse(assetsByIds);
		}

		private static void HandleError(GenericHttpClientException e)
		{
			switch (e.StatusCode)
			{
				case (HttpStatusCode)422:
					throw new ServerException("Identifier is wrongly formatted or not yet supported");
				default:
					throw e;
			}
		}
	}
}
