/*
 * Reads a nullable double by index, returning the fallback when the list is null, the index is
 * past the end, or the entry is null.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.RiskMetric
{
    internal static class Extensions
    {
        public static double? GetValueOrDefault(this List<double?> values, int i, double? defaultValue = null)
        {
            if (values == null || i >= values.Count || !values[i].HasValue)
            {
                return defaultValue;
            }

            return values[i].Value;
        }
    }
}
