/*
 * Optional CS01 argument. The bare true makes it optional without a stated default.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class Cs01Attribute : ElExcelArgumentAttribute
    {
        public Cs01Attribute() : base(
            "CS01",
            "The CS01 of the asset: its sensitivity to 1 bp change in the credit curve.",
            true
        )
        {}
    }
}
