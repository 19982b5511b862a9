/*
 * Optional horizon in business days. Its default text comes from Defaults.RiskHorizon.ToString(),
 * read when the attribute is constructed.
 */
using Ixdaria.Rexcel.Addin.Services;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class RiskHorizonAttribute : ElExcelArgumentAttribute
    {
        public RiskHorizonAttribute() : base("RiskHorizon",
            "The time interval (in business days) over which the risks are estimated (i.e. between now and now + risk-horizon)",
            optional: true,
            defaultValue: Defaults.RiskHorizon.ToString()) { }
    }
}
