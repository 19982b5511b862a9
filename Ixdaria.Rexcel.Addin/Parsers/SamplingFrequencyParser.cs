/*
 * Reads an optional sampling frequency, defaulting to Monthly when empty; only Weekly, Monthly,
 * Quarterly and Annually are accepted.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class SamplingFrequencyParser
    {
        private static readonly List<SamplingFrequency> SamplingFrequencies = new List<SamplingFrequency>
            { SamplingFrequency.Weekly, SamplingFrequency.Monthly, SamplingFrequency.Quarterly, SamplingFrequency.Annually };

        public static SamplingFrequency Parse(object rawValue)
        {
            if (ExcelUtils.IsEmpty(rawValue)) return SamplingFrequency.Monthly;

            var value = rawValue.ToString().Trim().ToLowerInvariant();

            // Matching is an exact == on Name after lower-casing the input, so capitals in the
            // argument never prevent a match, but a listed Name must be lower case to be found.
            var samplingFrequency = SamplingFrequencies.FirstOrDefault(frequency => frequency.Name == value);

            if(samplingFrequency is null) throw new InvalidParameterException(Parameters.SamplingFrequency, rawValue.ToString());

            return samplingFrequency;
        }
    }
}
