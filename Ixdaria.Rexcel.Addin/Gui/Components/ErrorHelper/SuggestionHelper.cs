/*
 * Picks the allowed value that is closest to a given value by case-insensitive edit distance,
 * divided by the candidate's length. A candidate qualifies only when that ratio is at most
 * MaxDistance, and the lowest ratio wins. Ties keep the earlier candidate because OrderBy is
 * stable. Null inputs or no qualifying candidate give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper
{
    public static class SuggestionHelper
    {
        /// <summary>
        /// Example: "colr" against "color" needs one edit over five letters, a ratio of 0.2, so
        /// "color" is suggested; "cl" against "color" needs three edits, 0.6, and is rejected.
        /// </summary>
        private const double MaxDistance = 0.4;

        public static string FindSuggestion(string value, IEnumerable<string> allowedValues)
        {
            if (value == null || allowedValues == null)
            {
                return null;
            }

            return allowedValues.Select(allowedValue =>
                new {Suggestion = allowedValue, Distance = ComputeLevenshteinDistance(value.ToLower(), allowedValue.ToLower())})
                .Where(candidate => candidate.Distance <= MaxDistance)
                .OrderBy(candidate => candidate.Distance)
                .FirstOrDefault()?.Suggestion;
        }

        /// <summary>
        /// Return the Levenshtein distance divided by the second word length
        /// </summary>
        private static double ComputeLevenshteinDistance(string first, string second)
        {
            // An empty value returns the raw candidate length rather than a ratio, so it scores at
            // least 1 against any non-empty candidate and is never suggested for it.
            if (first.Length == 0)
            {
                return second.Length;
            }

            // An empty candidate returns the value length without dividing, which also avoids a
            // division by zero in the final step.
            if (second.Length == 0)
            {
                return first.Length;
            }

            // init distances array
            var distances = new int[first.Length + 1, second.Length + 1];  // matrix
            // The first column and the first row hold the cost of deleting or inserting every
            // character up to that position.
            for (var i = 0; i <= first.Length; distances[i, 0] = i++) { }
            for (var j = 0; j <= second.Length; distances[0, j] = j++) { }

            // get distance
            for (var i = 1; i <= first.Length; i++)
            {
                for (var j = 1; j <= second.Length; j++)
                {
                    var cost = second[j - 1] == first[i - 1] ? 0 : 1;
                    // Takes the cheapest of a deletion, an insertion, or a match or substitution,
                    // the last costing 0 for equal characters and 1 otherwise.
                    distances[i, j] = Min(distances[i - 1, j] + 1, distances[i, j - 1] + 1, distances[i - 1, j - 1] + cost);
                }
            }

            // Example: "colr" against "color" ends with 1 in the last cell, and 1 / 5 gives 0.2.
            return 1d * distances[first.Length, second.Length] / second.Length;
        }

        private static int Min(int first, int second, int third) => Math.Min(Math.Min(first, second), third);
    }
}
