/*
 * Optional scaling horizon whose default is described as derived from RiskHorizon rather than
 * given as a value.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ScalingHorizonAttribute : ElExcelArgumentAttribute
    {
        public ScalingHorizonAttribute() : base("ScalingHorizon",
            "The Scaling Horizon used to compute the risk at custom risk horizon",
            optional: true,
            defaultValue: "Value based on RiskHorizon") { }
    }
}
