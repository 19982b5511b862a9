/*
 * Optional argument choosing whether benchmark positions are given as quantities or weights,
 * allowing the two AmountScheme names.
 */
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class BenchmarkAmountSchemeAttribute : ElExcelArgumentAttribute
    {
        /// <summary>
        /// The default is descriptive text rather than one of the allowed names, and the help shows
        /// it word for word.
        /// </summary>
        public BenchmarkAmountSchemeAttribute() : base(
            name: "BenchmarkAmountScheme",
            description: "Indicates whether benchmark positions are specified by quantities or weights",
            optional: true,
            defaultValue: "the same as for portfolio",
            allowedValues: new[] { AmountScheme.Quantity.Name, AmountScheme.Weight.Name }
        ) { }
    }
}
