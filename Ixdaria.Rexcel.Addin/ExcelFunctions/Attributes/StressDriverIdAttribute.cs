/*
 * Required ID of a pre-defined stress driver used as the basis for the simulation.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class StressDriverIdAttribute : ElExcelArgumentAttribute
    {
        public StressDriverIdAttribute() : base("StressDriverID",
            "The ID of a pre-defined stress driver to serve as the basis for the simulation") { }
    }
}
