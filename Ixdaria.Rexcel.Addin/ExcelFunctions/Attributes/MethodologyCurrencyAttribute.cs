/*
 * Optional methodology argument whose default text says that an empty value gives a list of all
 * available methodologies.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class MethodologyCurrencyAttribute : ElExcelArgumentAttribute
    {
        public MethodologyCurrencyAttribute() : base(
            "MethodologyCurrency",
            "Get bounds for this methodology",
            true,
            "if empty, gets a list of all the available methodologies"
        )
        { }
    }
}
