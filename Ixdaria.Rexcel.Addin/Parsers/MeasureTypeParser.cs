/*
 * Reads a measure type by name, Absolute or Relative, or failing that as a boolean flag;
 * Defaults.MeasureType is used when the argument is empty.
 */
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Services;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class MeasureTypeParser
    {
        private static readonly Dictionary<string, MeasureType> MeasureTypes;

        /// <summary>
        /// Keys are lower-cased names to match the lowered input.
        /// </summary>
        static MeasureTypeParser()
        {
            MeasureTypes = new Dictionary<string, MeasureType>();

            MeasureTypes.Add(MeasureType.Absolute.Name.ToLowerInvariant(), MeasureType.Absolute);
            MeasureTypes.Add(MeasureType.Relative.Name.ToLowerInvariant(), MeasureType.Relative);
        }

        public static MeasureType Parse(object rawMeasureType)
        {
            if (ExcelUtils.IsEmpty(rawMeasureType)) return Defaults.MeasureType;

            var trimmedMeasureType = rawMeasureType.ToString().Trim().ToLowerInvariant();

            if (MeasureTypes.ContainsKey(trimmedMeasureType)) return MeasureTypes[trimmedMeasureType];

            // Input that is not a name is read as a boolean: a value read as true gives Relative,
            // false gives Absolute, and a null result also gives Relative.
            var isRelativeMeasure = rawMeasureType.ToBoolOrNull(Parameters.MeasureType) ?? true;

            return isRelativeMeasure ? MeasureType.Relative : MeasureType.Absolute;
        }
    }
}
