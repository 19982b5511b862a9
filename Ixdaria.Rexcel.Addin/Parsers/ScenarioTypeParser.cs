using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class ScenarioTypeParser
    {
        private static readonly List<ScenarioType> ScenarioTypes = new List<ScenarioType>
            { ScenarioType.HistoricalInnovations, ScenarioType.HistoricalReturns };

        public static ScenarioType Parse(object rawValue)
        {
            // Validation happens against Parameters.ScenarioType.AllowedValues. Empty input yields
            // null.
            var value = LimitedStringParameterParser.Parse(rawValue, Parameters.ScenarioType);

            // First throws InvalidOperationException if an allowed value has no matching
            // ScenarioType in this list.
            return value == null ? null : ScenarioTypes.First(type => type.Name == value);
        }
    }
}
