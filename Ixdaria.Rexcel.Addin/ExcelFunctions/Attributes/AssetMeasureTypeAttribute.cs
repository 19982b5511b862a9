/*
 * Required argument named AssetMeasureType whose Excel help lists eight allowed measure codes.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class AssetMeasureTypeAttribute : MeasureAttribute
    {
        /// <summary>
        /// It is not optional and has no default, so the help shows only the description and the
        /// allowed list.
        /// </summary>
        public AssetMeasureTypeAttribute() : base("AssetMeasureType",
            "The risk measure to be computed",
            allowedValues: new[]
            {
                "autocall-on-next-observation",
                "current-yield",
                "expected-time-to-maturity",
                "no-autocall",
                "ytc",
                "ytp",
                "ytm",
                "barrier-hit"

            }){ }
    }
}
