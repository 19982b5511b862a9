/*
 * Required ISO code of the currency in which the overall portfolio value is given.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class PortfolioCurrencyAttribute : ElExcelArgumentAttribute
    {
        public PortfolioCurrencyAttribute() : base("PortfolioCurrency",
            "The ISO code of the currency in which the overall portfolio value is specified") { }
    }
}
