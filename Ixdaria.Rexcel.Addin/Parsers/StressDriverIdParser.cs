/*
 * Reads a mandatory stress driver identifier, checked against Parameters.StressDriverId, and
 * returns it trimmed with its case kept.
 */
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class StressDriverIdParser
    {
        public static string Parse(object stressDriverId)
        {
            ExcelUtils.CheckMandatoryParameter(stressDriverId, Parameters.StressDriverId);

            return stressDriverId.ToString().Trim();
        }
    }
}
