/*
 * Reads a date argument either as a spreadsheet serial number, as date text, or, when periods are
 * allowed, as a short period string relative to today. Parse and ParseOptional differ only in how
 * an empty value is handled. Both go through ParseDate, which turns format or range failures into
 * InvalidParameterException.
 */
using System;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class DateTimeParser
    {
        public static DateTime? ParseOptional(object rawDateTime, ElExcelArgumentAttribute parameterAttribute,
            bool allowPeriods = false)
        {
            if(ExcelUtils.IsEmpty(rawDateTime)) return default;

            return ParseDate(rawDateTime, parameterAttribute, allowPeriods);
        }

        public static DateTime Parse(object rawDateTime, ElExcelArgumentAttribute parameterAttribute, bool allowPeriods = false)
        {
            ExcelUtils.CheckMandatoryParameter(rawDateTime, parameterAttribute);

            return ParseDate(rawDateTime, parameterAttribute, allowPeriods);
        }

        private static DateTime ParseDate(object rawDateTime, ElExcelArgumentAttribute parameterAttribute,
            bool allowPeriods)
        {
            try
            {
                // A double is read as an OLE Automation date, the serial form spreadsheet dates
                // take; its fraction is the time of day, so .5 is noon.
                if (rawDateTime is double doubleValue)
                {
                    return DateTime.FromOADate(doubleValue);
                }

                var rawValue = rawDateTime.ToString()?.Trim();

                // Period strings are tried first. Anything TryParsePeriod rejects, such as "M" or
                // "Q1", goes to DateTime.Parse, which uses the current culture.
                return allowPeriods && TryParsePeriod(rawValue, out var date)
                    ? date
                    : DateTime.Parse(rawValue);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                // The exception filter also covers ArgumentOutOfRangeException from FromOADate or
                // from AddMonths with too large a count, e.g. "M200000".
                throw new InvalidParameterException(
                    parameterAttribute,
                    rawDateTime.ToString(),
                    "The field should contain a date" + (allowPeriods ? " or a valid period string" : "") + ".");
            }
        }

        /// <summary>
        /// Recognises M&lt;n&gt; and Y&lt;n&gt;, where n may be negative ("Y-1" is one year before
        /// today), and EOY for 31 December of the current year; every result falls at midnight.
        /// </summary>
        private static bool TryParsePeriod(string input, out DateTime result)
        {
            result = DateTime.MinValue;
            var referenceDate = DateTime.Today;

            if (string.IsNullOrEmpty(input)) return false;

            if (input.StartsWith("M", StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(input.Substring(1), out var months))
            {
                result = referenceDate.AddMonths(months);

                return true;
            }

            if (input.StartsWith("Y", StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(input.Substring(1), out var years))
            {
                result = referenceDate.AddYears(years);

                return true;
            }

            if (!input.Equals("EOY", StringComparison.OrdinalIgnoreCase)) return false;

            result = new DateTime(referenceDate.Year, 12, 31);

            return true;
        }
    }
}
