/*
 * Reads an optional stress scenario type, returning null when empty, and looks up the trimmed,
 * lower-cased text among Historical, Propagated and Simple.
 */
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Forecast.dto;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class StressScenarioTypeParser
    {
        /// <summary>
        /// Keys are the Names as stored, and the dictionary uses the default case-sensitive
        /// comparer, so the lowered input finds only a Name that is itself lower case.
        /// </summary>
        private static readonly Dictionary<string, StressScenarioType> StressScenarioTypes =
            new Dictionary<string, StressScenarioType>
            {
                {StressScenarioType.Historical.Name, StressScenarioType.Historical},
                {StressScenarioType.Propagated.Name, StressScenarioType.Propagated},
                {StressScenarioType.Simple.Name, StressScenarioType.Simple}
            };

        public static StressScenarioType Parse(object rawValue)
        {
            if (ExcelUtils.IsEmpty(rawValue)) return null;

            var value = rawValue.ToString().Trim().ToLowerInvariant();


            if(StressScenarioTypes.TryGetValue(value, out var stressScenarioType))
            {
                return stressScenarioType;
            }

            throw new InvalidParameterException(Parameters.StressScenarioType, rawValue.ToString());
        }
    }
}
