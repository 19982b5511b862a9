/*
 * Required ID of a pre-defined scenario used as the basis for the simulation.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ScenarioIdAttribute : ElExcelArgumentAttribute
    {
        public ScenarioIdAttribute() : base("ScenarioID",
            "The ID of a pre-defined scenario to serve as the basis for the simulation") { }
    }
}
