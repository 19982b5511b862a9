/*
 * Scenario-generation argument allowing the HistoricalInnovations and HistoricalReturns names. It
 * states HistoricalInnovations as the default, yet optional stays false, so no "(Optional)" prefix
 * appears.
 */
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ScenarioTypeAttribute : ElExcelArgumentAttribute
    {
        public ScenarioTypeAttribute() : base("ScenarioType",
            "How the possible scenarios for the asset prices are computed",
            defaultValue: ScenarioType.HistoricalInnovations.Name,
            allowedValues: new[] { ScenarioType.HistoricalInnovations.Name, ScenarioType.HistoricalReturns.Name })
        { }
    }
}
