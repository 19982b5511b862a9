/*
 * Required total portfolio value within which a target weight is to be reached.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class PortfolioValueAttribute : ElExcelArgumentAttribute
    {
        public PortfolioValueAttribute() : base("PortfolioValue",
            "The overall total value of the portfolio within which the desired weight should be achieved") { }
    }
}
