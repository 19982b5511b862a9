/*
 * Holds one asset's integer status and JSON data object, both fixed at construction.
 */
using Newtonsoft.Json.Linq;

namespace Ixdaria.Rexcel.Cerberus
{
	public class BulkAssetEntity
	{
		public readonly int Status;
		public readonly JObject Data;

		public BulkAssetEntity(int status, JObject data)
		{
			Status = status;
			Data = data;
		}
	}
}
