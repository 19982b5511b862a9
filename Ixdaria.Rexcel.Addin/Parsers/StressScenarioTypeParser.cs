using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Forecast.dto;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class StressScenarioTypeParser
    {
        private static readonly Dictionary<string, StressScenarioType> StressScenarios =
            new Dictionary<string, StressScenarioType>
            {
                {"historical", StressScenarioType.Historical},
                {"propagated", StressScenarioType.Propagated},
                {"simple", StressScenarioType.Simple}
            };

        public static StressScenarioType Parse(object rawValue)
        {
            if (ExcelUtils.IsEmpty(rawValue)) return null;

            var value = rawValue.ToString().Trim().ToLowerInvariant();


            if(StressScenarios.TryGetValue(value, out var stressScenario))
            {
                return stressScenario;
            }

            throw new InvalidParameterException(Parameters.StressScenarioType, rawValue.ToString());
        }
    }
}
