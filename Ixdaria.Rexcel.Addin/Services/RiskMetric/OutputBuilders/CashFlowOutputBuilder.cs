/*
 * Turns cash-flow results from the server into a jagged object grid for an Excel sheet.
 * BuildOutput takes one of two paths. The portfolio path reads only the result keyed "portfolio".
 * The positions path emits rows in the order of parameters.Resources. Both paths build date bucket
 * labels from the parameters and keep only labels that prefix a payment bucket, unless AllDates is
 * set. They then sum schedule values per bucket, and also per cash-flow type when
 * DisplayCashflowType is set, and can prepend a date header row. With RowDirection the grid is
 * returned as built; otherwise it is rotated.
 */
using Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters;
using Ixdaria.Rexcel.Addin.Services.Universe;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Recco2.Dto.CashFlow;
using ExcelDna.Integration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.OutputBuilders
{
    public static class CashFlowOutputBuilder
    {
        public static object[][] BuildOutput(CashFlowParameters parameters, IEnumerable<CashFlowResponse.CashFlowResult> results)
        {
            return parameters.CalculationLevel.IsPortfolio()
                ? BuildPortfolioOutput(parameters, results)
                : BuildPositionsOutput(parameters, results);
        }

        /// <summary>
        /// Rows follow the order of parameters.Resources, and results are looked up by key;
        /// ToDictionary throws if two results share a key.
        /// </summary>
        private static object[][] BuildPositionsOutput(CashFlowParameters parameters, IEnumerable<CashFlowResponse.CashFlowResult> results)
        {
            // Create a map for quick lookup
            var resultMap = results.ToDictionary(result => result.Key, result => result);

            // Get payment buckets from results
            var paymentBucketsInResults = resultMap.Values
                .Where(result => result.Schedule != null)
                .SelectMany(result => result.Schedule.Select(schedule => schedule.PaymentBucket))
                .Distinct()
                .OrderBy(pb => pb);

            // Generate all possible date buckets
            var dateBuckets = GenerateDateBuckets(parameters.StartDate, parameters.EndDate, parameters.TimeAggregation)
                .Where(bucket => parameters.AllDates || paymentBucketsInResults.Any(paymentBucket => paymentBucket.StartsWith(bucket)))
                .ToList();

            // Extract cash flow types (return null if not displaying cash flow type)
            var cashFlowTypes = parameters.DisplayCashflowType
                ? resultMap.Values.Where(result => result.Schedule != null).SelectMany(result => result.Schedule.Select(schedule => schedule.Type)).Distinct().OrderBy(type => type)
                : null;

            // Process results for each asset resource
            var resultAcc = parameters.Resources.Aggregate(new List<object[]>(), (list, assetResource) =>
            {
                // Null, missing and failed resources each still add a single-cell row, so their
                // rows stay in place among the others.
                list.AddRange(BuildSingleResult(assetResource, dateBuckets, cashFlowTypes, resultMap));
                return list;
            });

            // Insert date header if needed
            if (parameters.DisplayDates && dateBuckets.Count > 0)
            {
                if (parameters.DisplayCashflowType)
                {
                    // The blank cell sits above the type label column, so date i lines up with the
                    // sum at index i+1 of each typed row.
                    dateBuckets.Insert(0, string.Empty);
                }
                resultAcc.Insert(0, dateBuckets.Cast<object>().ToArray());
            }
            
            // The header condition is passed on so TransformToRows knows whether the first row
            // holds dates rather than data.
            return parameters.RowDirection ? resultAcc.ToArray() : TransformToRows(resultAcc.ToArray(), parameters.DisplayDates && dateBuckets.Count > 0, parameters.DisplayCashflowType);
        }

        private static object[][] BuildPortfolioOutput(CashFlowParameters parameters, IEnumerable<CashFlowResponse.CashFlowResult> results)
        {
            // First throws if no result has the key "portfolio"; every other result is ignored on
            // this path.
            var portfolioResult = results.First(result => result.Key.Equals("portfolio"));
            // A null schedule gives no payment buckets, so unless AllDates is set no date bucket
            // survives the filter below.
            IEnumerable<string> paymentBucketsInResults = portfolioResult.Schedule?.Select(schedule => schedule.PaymentBucket).Distinct().OrderBy(pb => pb) ?? Enumerable.Empty<string>();

            var dateBuckets = GenerateDateBuckets(parameters.StartDate, parameters.EndDate, parameters.TimeAggregation)
                .Where(bucket => parameters.AllDates || paymentBucketsInResults.Any(paymentBucket => paymentBucket.StartsWith(bucket)))
                .ToList();

            IEnumerable<string> cashFlowTypes = parameters.DisplayCashflowType
                ? portfolioResult.Schedule?.Select(schedule => schedule.Type).Distinct().OrderBy(type => type) ?? Enumerable.Empty<string>()
                : null;

            // Any status of 400 or more replaces the whole grid with one error cell joining the
            // server messages. A 206 passes and is flagged as partial below.
            if (portfolioResult.Status.Code >= 400)
            {
                return new ServerException(string.Join(". ", portfolioResult.Status.Messages)).ToObjectList().ToArray();
            }

            var resultAcc = cashFlowTypes == null
                ? ExtractResultWithoutType(portfolioResult, dateBuckets).ToList()
                : ExtractResultWithTypes(portfolioResult, dateBuckets, cashFlowTypes).ToList();

            // Partial means the server answered 206 or some requested resource lies outside the
            // universe.
            var partial = portfolioResult.Status.Code == 206 || UniverseService.Instance.HasElementsOutsideUniverse(parameters.Resources.ToList());

            if (parameters.DisplayDates && dateBuckets.Count > 0)
            {
                if (parameters.DisplayCashflowType)
                {
                    dateBuckets.Insert(0, string.Empty);
                }
                resultAcc.Insert(0, dateBuckets.Cast<object>().ToArray());
            }
            
            // The marker goes on the first row, which is the date header when dates are shown and
            // otherwise the first data row. It is only added when at least one non-null resource
            // was requested.
            if (partial && parameters.Resources.Count(resource => resource != null) > 0 && resultAcc.Count > 0)
            {
                var firstRow = resultAcc[0];
                var newFirstRow = new object[firstRow.Length + 1];
                Array.Copy(firstRow, newFirstRow, firstRow.Length);
                newFirstRow[firstRow.Length] = "Partial";
                resultAcc[0] = newFirstRow;
            }

            // Typed output is transposed as is here, so each type becomes a column headed by its
            // label. The longer first row caused by "Partial" becomes an extra last row padded
            // with nulls.
            return parameters.RowDirection ? resultAcc.ToArray() : Transpose(resultAcc.ToArray());
        }

        /// <summary>
        /// Produces the rows for one requested resource.
        /// </summary>
        private static IEnumerable<object[]> BuildSingleResult(AssetResource assetResource, IEnumerable<string> dateBuckets, IEnumerable<string> cashFlowTypes, IReadOnlyDictionary<string, CashFlowResponse.CashFlowResult> resultByResource)
        {
            if (assetResource == null)
            {
                // A one-cell placeholder keeps a row for an empty input slot.
                return string.Empty.ToObjectList();
            }

            if (resultByResource.ContainsKey(assetResource.Key))
            {
                var result = resultByResource[assetResource.Key];
                // Only 200 counts as success here, so a 206 on a single position shows as an error
                // cell, unlike on the portfolio path.
                if (result.Status.Code != 200)
                {
                    return new ServerException(string.Join(". ", result.Status.Messages)).ToObjectList();
                }
                return cashFlowTypes != null
                    ? ExtractResultWithTypes(result, dateBuckets, cashFlowTypes)
                    : ExtractResultWithoutType(result, dateBuckets);
            }

            // A resource with no result gets #N/A if it is in the universe, and a not-found error
            // cell otherwise.
            return UniverseService.Instance.IsInUniverse(assetResource, false) ? ExcelError.ExcelErrorNA.ToObjectList() : new AssetNotFoundInUniverseException(assetResource.Resource).ToObjectList();
        }

        /// <summary>
        /// Each cell sums the values of every schedule entry whose PaymentBucket starts with the
        /// bucket label, so a yyyy-MM label gathers all entries whose bucket begins with that
        /// month. A bucket with no match yields an empty string rather than zero.
        /// </summary>
        private static IEnumerable<object[]> ExtractResultWithoutType(CashFlowResponse.CashFlowResult result, IEnumerable<string> dateBuckets)
        {
            // Calculate sums for each date bucket
            var entries =
                dateBuckets
                    .Select(currentDate => (result.Schedule ?? new List<CashFlowResponse.CashFlowScheduleEntry>())
                        .Where(schedule => schedule.PaymentBucket.StartsWith(currentDate))
                        .Select(entry => entry.Value)
                        .ToList()
                    )
                    .Select(entries => entries.Any() ? (object)entries.Sum() : string.Empty)
                    .ToArray();
            return new List<object[]>() { entries };
        }

        /// <summary>
        /// Yields one row per type, in the order given. In the positions path the types are the
        /// union over all results, so an asset gets all-empty rows for types it lacks.
        /// </summary>
        private static IEnumerable<object[]> ExtractResultWithTypes(CashFlowResponse.CashFlowResult result, IEnumerable<string> dateBuckets, IEnumerable<string> cashFlowTypes)
        {
            var rowsByType = cashFlowTypes.Select(cashFlowType =>
            {
                var entries = dateBuckets
                    .Select(currentDate => (result.Schedule ?? new List<CashFlowResponse.CashFlowScheduleEntry>())
                        .Where(schedule => schedule.PaymentBucket.StartsWith(currentDate) && schedule.Type == cashFlowType)
                        .Select(entry => entry.Value)
                        .ToList()
                    )
                    .Select(entries => entries.Any() ? (object)entries.Sum() : string.Empty)
                    .ToList();
                // The label takes index 0, shifting bucket i to index i+1.
                entries.Insert(0, cashFlowType);

                return entries.ToArray();
            });

            return rowsByType.ToList();
        }

        /// <summary>
        /// The start defaults to the current moment and the end to two years after the start's
        /// date; Daily and Monthly are the only aggregations, and any other throws.
        /// </summary>
        private static IEnumerable<string> GenerateDateBuckets(DateTime? start, DateTime? end, CashFlowTimeAggregation timeAggregation)
        {
            // DateTime.Now carries the time of day, while the defaulted end is at midnight.
            var realStart = start ?? DateTime.Now;
            var realEnd = end ?? realStart.Date.AddYears(2);
            
            return timeAggregation switch
            {
                CashFlowTimeAggregation.Daily => GenerateDailyBuckets(realStart, realEnd),
                CashFlowTimeAggregation.Monthly => GenerateMonthlyBuckets(realStart, realEnd),
                _ => throw new RexcelUnexpectedException($"Unknown aggregation type {timeAggregation}")
            };
        }

        private static IEnumerable<string> GenerateDailyBuckets(DateTime start, DateTime end)
        {
            // Days drops partial days. A start at 15:00 with an end at midnight ten days later
            // gives 9 + 1 = 10 labels, starting on the start day. An end more than a day before
            // the start makes the count negative, and Range throws.
            return Enumerable.Range(0, (end - start).Days + 1)
                .Select(offset => start.AddDays(offset))
                .Select(date => date.ToString("yyyy-MM-dd"));
        }

        private static IEnumerable<string> GenerateMonthlyBuckets(DateTime start, DateTime end)
        {
            // The count is the whole-month distance plus one. A start in month 11 and an end in
            // month 2 of the next year give 12 + (2 - 11) + 1 = 4 labels: months 11, 12, 1 and 2.
            // AddMonths clamps day 31 to the month end, so each label stays in its own month.
            return Enumerable.Range(0, (end.Year - start.Year) * 12 + (end.Month - start.Month) + 1)
                .Select(offset => start.AddMonths(offset))
                .Select(date => date.ToString("yyyy-MM"));
        }

        // Helper extension method to convert a single object to a list of arrays
        private static IEnumerable<object[]> ToObjectList(this object obj)
        {
            // Wraps a single value as a one-row, one-cell grid so errors and placeholders can join
            // the row list.
            return new List<object[]> { new[] { obj } };
        }

        /// <summary>
        /// Used only by the positions path when RowDirection is false.
        /// </summary>
        private static object[][] TransformToRows(object[][] data, bool hasDateRow, bool hasTypes)
        {
            if (data == null || data.Length == 0)
                return Array.Empty<object[]>();

            // If there are types, we need custom handling
            if (hasTypes)
            {
                return TransformWithTypes(data, hasDateRow);
            }

            // Without types, simply transpose the data
            return Transpose(data);
        }

        /// <summary>
        /// Rows may differ in length; missing cells become null. Rows of lengths 3 and 1 become
        /// three rows of two cells, [a0,b0], [a1,null] and [a2,null].
        /// </summary>
        private static object[][] Transpose(object[][] matrix)
        {
            if (matrix == null || matrix.Length == 0)
                return Array.Empty<object[]>();

            // Find the maximum row length to handle uneven rows
            int maxRowLength = matrix.Max(row => row?.Length ?? 0);

            if (maxRowLength == 0)
                return Array.Empty<object[]>();

            // Create transposed array
            object[][] transposed = new object[maxRowLength][];

            for (int i = 0; i < maxRowLength; i++)
            {
                transposed[i] = new object[matrix.Length];

                for (int j = 0; j < matrix.Length; j++)
                {
                    // Handle cases where original rows don't have enough elements
                    transposed[i][j] = (matrix[j] != null && i < matrix[j].Length) ? matrix[j][i] : null;
                }
            }

            return transposed;
        }

        /// <summary>
        /// Transforms data when types are present, producing one row per non-empty value
        /// </summary>
        private static object[][] TransformWithTypes(object[][] input, bool hasHeaderRow)
        {
            if (input == null || input.Length == 0)
                return Array.Empty<object[]>();

            // Extract headers (if present) and data
            object[][] data = hasHeaderRow ? input.Skip(1).ToArray() : input;
            // The header row begins with a blank cell, so headers[col] names the same date as
            // row[col].
            object[] headers = hasHeaderRow ? input[0] : null;

            // An input holding only the header row yields an empty grid.
            if (data.Length == 0)
                return Array.Empty<object[]>();

            // Find the maximum number of columns
            int numCols = input.Max(row => row?.Length ?? 0);
            // Error cells are added first because single-cell rows have no column 1 and the loop
            // never reaches them. The string test drops the blank placeholders of null resources.
            var result = new List<object[]>();

            // Keep the single-cell rows of the assets in error (they have no label and no values)
            result.AddRange(data.Where(row => row?.Length == 1 && !(row[0] is string)));

            // Process each column (skipping the first, which contains labels)
            for (int col = 1; col < numCols; col++)
            {
                // Columns form the outer loop, so output is grouped by date. With header
                // ["",d1,d2] and rows [A,1,""] and [B,2,3], the result is [d1,A,1], [d1,B,2] and
                // [d2,B,3].
                foreach (var row in data)
                {
                    // Skip rows that don't have enough columns or have empty values
                    if (row == null || col >= row.Length || row[col] == null)
                        continue;
                    // Empty strings mark buckets with no entries, so they produce no row.
                    if (row[col] is string str && str == "")
                        continue;

                    // Create a row with optional date, label and value, only include non-null and non-empty values
                    var newRow = new List<object>();
                    
                    // Add date/header if available
                    if (hasHeaderRow && headers != null && col < headers.Length)
                    {
                        // Without a header row each output row is just [label, value].
                        newRow.Add(headers[col]);
                    }
                    
                    // Add label if available (label is usually the first column of each row)
                    if (row.Length > 0)
                    {
                        newRow.Add(row[0]);
                    }
                    
                    // Add value
                    newRow.Add(row[col]);
                    result.Add(newRow.ToArray());
                }
            }

            // Output rows are three cells wide when a header is present, and two when not.
            return result.ToArray();
        }
    }
}
