/*
 * Required DV01 argument. Unlike Convexity and CS01, it is not marked optional.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class Dv01Attribute : ElExcelArgumentAttribute
    {
        public Dv01Attribute() : base(
            "DV01",
            "The DV01 of the asset: its sensitivity to 1 bp change in interest rates."
        )
        {}
    }
}
