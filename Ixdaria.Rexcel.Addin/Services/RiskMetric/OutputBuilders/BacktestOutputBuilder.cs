/*
 * Turns backtest responses into row arrays for Excel, each row a date and value pair or one error
 * cell. BuildOutput picks a portfolio or per-position layout from the calculation level, and both
 * layouts share ExtractResult for status checks and timeseries rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.Services.Universe;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Error;
using static Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures.BacktestResponse;
using Ixdaria.Rexcel.Recco2.Enums;
using ExcelDna.Integration;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.OutputBuilders
{
    public static class BacktestOutputBuilder
    {
        public static object[][] BuildOutput(CalculationLevel calculationLevel,
            IEnumerable<AssetResource> resources,
            IEnumerable<BacktestsResult> results)
        {
            return calculationLevel.IsPortfolio() ? BuildPortfolioOutput(resources, results) : BuildPositionsOutput(resources, results);
        }

        private static object[][] BuildPortfolioOutput(IEnumerable<AssetResource> resources,
            IEnumerable<BacktestsResult> results)
        {
            // First throws if no result has the key "portfolio".
            var backtestsResult = results.First(result => result.Key.Equals("portfolio"));
            var extractedResult = ExtractResult(backtestsResult);

            var resourcesList = resources.ToList();

            // && binds before ||, so rows stay unmarked on a status of 400 or more, or on a
            // non-206 status with every resource inside the universe; a 206, or a 200 with assets
            // outside, is marked partial below. Error rows hold one cell, so they must leave
            // before the indexing below.
            if (backtestsResult.Status.Code >= 400 || backtestsResult.Status.Code != 206 &&
                !UniverseService.Instance.HasElementsOutsideUniverse(resourcesList))
                return extractedResult.ToArray();

            var resultList = extractedResult.ToList();
            // The first row gains a third cell, "Partial", beside its date and value.
            if (resourcesList.Count(resource => resource != null) > 0 && resultList.Count > 0)
                resultList[0] = new object[] { resultList[0][0], resultList[0][1], "Partial" };

            return resultList.ToArray();
        }

        private static object[][] BuildPositionsOutput(IEnumerable<AssetResource> resources,
            IEnumerable<BacktestsResult> results)
        {
            // ToDictionary throws on a duplicate key, and each resource may add several rows in
            // input order.
            var resultMap = results.ToDictionary(result => result.Key, result => result);

            return resources.Aggregate(new List<object[]>(), (list, assetResource) =>
            {
                list.AddRange(BuildSingleResult(assetResource, resultMap));
                return list;
            }).ToArray();
        }

        private static IEnumerable<object[]> BuildSingleResult(AssetResource assetResource, IReadOnlyDictionary<string, BacktestsResult> resultByResource)
        {
            // A null resource still takes one row, holding an empty string.
            if (assetResource == null)
                return string.Empty.ToObjectList();

            if (resultByResource.ContainsKey(assetResource.Key))
                return ExtractResult(resultByResource[assetResource.Key]);

            // An asset with no result gives #N/A if it is in the universe, otherwise an error
            // object.
            return UniverseService.Instance.IsInUniverse(assetResource)
                ? ExcelError.ExcelErrorNA.ToObjectList()
                : new AssetNotFoundInUniverseException(assetResource.Resource).ToObjectList();
        }

        private static IEnumerable<object[]> ExtractResult(BacktestsResult result)
        {
            if (result.Status.Code >= 400)
                return new ServerException(string.Join(". ", result.Status.Messages)).ToObjectList();

            // Only the first Values entry is read, and First throws if there are none.
            return result.Values.First().Timeseries.Select(timeseriesEntry => new object[]
            {
                timeseriesEntry.Date,
                timeseriesEntry.Value
            });
        }

        private static IEnumerable<object[]> ToObjectList(this object obj)
        {
            return new List<object[]> { new object[] { obj } };
        }
    }
}
