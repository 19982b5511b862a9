/*
 * Reads a comma-separated list of exposure type names into ExposureType values. Each piece is
 * trimmed and lower-cased, then looked up in a table the static constructor builds once.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Models;
using Ixdaria.Rexcel.Addin.Utils;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class ExposureTypesParser
    {
        private static readonly Dictionary<string, ExposureType> ExposureTypes;

        private const char Separator = ',';

        /// <summary>
        /// Keys are lower-cased names, so two names differing only in case would make Add throw and
        /// the type fail to initialise.
        /// </summary>
        static ExposureTypesParser()
        {
            ExposureTypes = new Dictionary<string, ExposureType>();

            ExposureTypes.Add(ExposureType.RiskFreeZcBonds.Name.ToLowerInvariant(), ExposureType.RiskFreeZcBonds);
            ExposureTypes.Add(ExposureType.RiskyZcBonds.Name.ToLowerInvariant(), ExposureType.RiskyZcBonds);
            ExposureTypes.Add(ExposureType.UnderlyingsSpot.Name.ToLowerInvariant(), ExposureType.UnderlyingsSpot);
            ExposureTypes.Add(ExposureType.UnderlyingsVolatility.Name.ToLowerInvariant(), ExposureType.UnderlyingsVolatility);
            ExposureTypes.Add(ExposureType.Cash.Name.ToLowerInvariant(), ExposureType.Cash);
        }

        public static List<ExposureType> Parse(object rawExposureTypes)
        {
            // An empty argument selects every type in the lookup.
            if (ExcelUtils.IsEmpty(rawExposureTypes)) return ExposureTypes.Select(type => type.Value).ToList();

            var splitValues = rawExposureTypes.ToString().Split(Separator);

            var types = new List<ExposureType>();

            // Duplicates are kept ("cash, Cash" gives Cash twice). An empty piece, such as one
            // after a trailing comma, is not a key and throws.
            foreach (var splitValue in splitValues)
            {
                var trimmedType = splitValue.Trim().ToLowerInvariant();

                if (ExposureTypes.ContainsKey(trimmedType))
                {
                    types.Add(ExposureTypes[trimmedType]);
                }
                else
                {
                    // The error quotes the whole raw list, not just the piece that failed to
                    // match.
                    throw new InvalidParameterException(Parameters.ExposureTypes, rawExposureTypes.ToString());
                }
            }


            return types;
        }
    }
}
