/*
 * Reference-currency argument. It is optional, with Defaults.Currency as its default, unless the
 * required flag is set.
 */
using Ixdaria.Rexcel.Addin.Services;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class CurrencyAttribute : ElExcelArgumentAttribute
    {
        /// <summary>
        /// With required=true, the help loses the "local" sentence, the "(Optional)" prefix and the
        /// "Default value" line.
        /// </summary>
        public CurrencyAttribute(bool required = false) : base("Currency",
            "The ISO code of the reference currency for deriving the calculation results"
            + (required ? "" : " .Specify \"local\" to use the instruments native currency where appropriate"),
            optional: !required,
            defaultValue: (required ? null : Defaults.Currency.Name)
        ){ }
    }
}
