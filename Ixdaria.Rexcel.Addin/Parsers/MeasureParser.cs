/*
 * Reads a mandatory measure argument and returns its text trimmed, checking it against
 * Parameters.Measure unless another attribute is given.
 */
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class MeasureParser
    {
        public static string Parse(object measure, ElExcelArgumentAttribute parameterAttribute = default)
        {
            ExcelUtils.CheckMandatoryParameter(measure, parameterAttribute ?? Parameters.Measure);

            return measure.ToString()?.Trim();
        }
    }
}
