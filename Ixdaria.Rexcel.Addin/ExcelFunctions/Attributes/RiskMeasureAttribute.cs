/*
 * Required "Measure" argument for risk measures computed on scenarios. Its allowed list can
 * include or leave out average-loss.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class RiskMeasureAttribute : MeasureAttribute
    {
        public const string Var = "var";
        public const string Es = "es";
        public const string Volatility = "volatility";
        public const string AverageLoss = "average-loss";

        /// <summary>
        /// Starts with var, es and volatility and appends average-loss when it is allowed, so false
        /// gives three values and true gives four.
        /// </summary>
        private static string[] GetAllowedList(bool averageLossAllowed = true)
        {
            var allowed = new List<string>() { Var, Es, Volatility };

            if (averageLossAllowed)
            {
                allowed.Add(AverageLoss);
            }

            return allowed.ToArray();
        }

        /// <summary>
        /// The default true keeps the four-value list. Parameters passes false for the form without
        /// average-loss.
        /// </summary>
        public RiskMeasureAttribute(bool averageLossAllowed = true) : base(
            "Measure",
            "The risk measure to be computed on the specified scenarios",
            allowedValues: GetAllowedList(averageLossAllowed))
        {
        }
    }
}
