/*
 * Enum written to and read from JSON by name, as "Position" or "Taxon".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Ixdaria.Rexcel.Recco2.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MetricResultTaxonsType
    {
        Position,
        Taxon
    }
}
