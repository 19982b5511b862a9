/*
 * Required CalculationsLevel argument whose allowed list is built from CalculationLevel names.
 * Positions is always included; Portfolio and Contributions depend on constructor flags, and the
 * order is kept.
 */
using System.Collections.Generic;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class CalculationsLevelAttribute : ElExcelArgumentAttribute
    {
        public const string AttributeName = "CalculationsLevel";

        /// <summary>
        /// Appends names in the fixed order positions, portfolio, contributions. For example,
        /// (true, false, true) yields [Positions name, Contributions name].
        /// </summary>
        private static string[] GetAllowedList(bool positionsEnable, bool portfolioEnable, bool contributionsEnable)
        {
            var supported = new List<string>();

            if (positionsEnable)
            {
                supported.Add(CalculationLevel.Positions.Name);
            }

            if (portfolioEnable)
            {
                supported.Add(CalculationLevel.Portfolio.Name);
            }

            if (contributionsEnable)
            {
                supported.Add(CalculationLevel.Contributions.Name);
            }

            return supported.ToArray();
        }

        /// <summary>
        /// The constructor takes contributions before portfolio, but GetAllowedList takes portfolio
        /// before contributions. Positions is always passed as true.
        /// </summary>
        public CalculationsLevelAttribute(bool contributionsEnable = true, bool portfolioEnable = true)
            : base(AttributeName,
                "The granularity at which the results should be calculated",
                allowedValues: GetAllowedList(true, portfolioEnable, contributionsEnable))
        { }

        /// <summary>
        /// new CalculationsLevelAttribute() binds here rather than to the defaulted overload, and
        /// allows all three levels.
        /// </summary>
        public CalculationsLevelAttribute() : this(true, true) { }

    }
}
