/*
 * Request listing assets; each Asset Id maps to the JSON name "asset" through Newtonsoft.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixdaria.Rexcel.Recco2.Dto.AssetMeasure
{
    public class AssetMeasureRequest
    {
        public List<Asset> Assets { get; set; }

        public class Asset
        {
            [JsonProperty("asset")]
            public string Id { get; set; }
        }
    }
}
