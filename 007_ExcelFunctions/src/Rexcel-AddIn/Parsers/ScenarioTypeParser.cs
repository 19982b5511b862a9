using System;
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class ScenarioTypeParser
    {
        private static readonly List<ScenarioType> ScenarioTypes = new List<ScenarioType>
            { ScenarioType.HistoricalInnovations, ScenarioType.HistoricalReturns };

        public static ScenarioType Parse(object rawValue)
        {
            if (ExcelUtils.IsEmpty(rawValue)) return null;

            var value = rawValue.ToString().Trim();

            var scenarioType = ScenarioTypes.FirstOrDefault(type => type.Name.Equals(value, StringComparison.InvariantCultureIgnoreCase));

            return scenarioType
                   ?? throw new InvalidParameterException(Parameters.ScenarioType, rawValue.ToString());
        }
    }
}
