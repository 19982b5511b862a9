/*
 * Turns metric results from the risk service into Excel cell values: either a portfolio value with
 * a status flag, one value per position, or a table of taxon values. Results are first indexed by
 * key, keeping the first result for any duplicate key, and then looked up for each requested
 * asset. ExtractMetricValue prefers summed risk-factor values, then a 2xx value, and otherwise
 * falls back to an error. Failures such as #N/A, an AssetNotFoundInUniverseException or a
 * ServerException are returned as cell values instead of being thrown.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Services.Universe;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Recco2.Dto;
using Ixdaria.Rexcel.Recco2.Enums;
using ExcelDna.Integration;
using System;
using System.Collections.Generic;
using CurrentMeasureResult = Ixdaria.Rexcel.Recco2.Dto.CurrentMeasure.CurrentMeasureResponse.CurrentMeasureResult;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.OutputBuilders
{
	public static class MetricOutputBuilder
	{
		/// <summary>
		/// Portfolio-level calculations give a two-cell value/status pair, while other levels give
		/// one cell per resource in input order.
		/// </summary>
		public static object[] BuildOutput(CalculationLevel calculationLevel, IEnumerable<AssetResource> resources, IEnumerable<MetricResult> results)
		{
			return calculationLevel.IsPortfolio()
				? BuildPortfolioOutput(resources, results)
				: BuildPositionsOutput(resources, results);
		}

		public static object[,] BuildTaxonsOutput(IEnumerable<MetricResultTaxons> results, Portfolio portfolio, bool showAggregatedWeights = false)
		{
			// Each taxonomy becomes its own block of rows, keeping only entries of type Taxon; a
			// row is key and value, then the weight if requested, then "Partial" for status 206,
			// so rows have two to four cells.
			var outputForAllTaxonomies = results.Select(taxonsResults =>
				taxonsResults.Results.Where(result => result.Type.Equals(MetricResultTaxonsType.Taxon))
					.Select((result) => {
						var taxonResult = new List<object> {result.Key, ExtractMetricValue(result)};
						if (showAggregatedWeights)
						{
							taxonResult.Add(CalculateWeightForTaxon(taxonsResults.Taxonomy, result.Key, portfolio));
						}

						if (result.Status.Code == 206)
						{
							taxonResult.Add("Partial");
						}

						return taxonResult.ToArray();
					}).ToList()
				).ToList();

			// Blocks are joined with a one-cell empty-string row between them, so blocks of 3 and
			// 2 rows give 6 rows; Aggregate adds onto the first block's list. No taxonomies gives
			// a 0x0 array.
			return outputForAllTaxonomies.Any() 
				? outputForAllTaxonomies
					.Aggregate((acc, list) => {
						acc.Add(new object[] { string.Empty });
						acc.AddRange(list);
						return acc;
					})
					.ToArray()
					.ToTable()
				: new object[0,0];
		}

		public static object[] BuildPortfolioOutput(IEnumerable<AssetResource> resources, IEnumerable<MetricResult> results)
		{
			var resultByResource = ToDictionary(results);
			// The indexer throws KeyNotFoundException if no result is keyed "portfolio".
			var metricResult = resultByResource["portfolio"];
			var value = ExtractMetricValue(metricResult);
			var resourcesList = resources.ToList();

			// The output is marked partial if the server answered 206 or UniverseService reports
			// any resource outside the universe.
			var hasPartialResults = metricResult.Status.Code == 206 || UniverseService.Instance.HasElementsOutsideUniverse(resourcesList);

			if (hasPartialResults)
			{
				// If every resource is null, the value is blanked but "Partial" is still shown.
				var hasElements = resourcesList.Count(resource => resource != null) > 0;
				return new[] { hasElements ? value : "", "Partial" };
			}

			return new[] { value, "" };
		}

		public static object[] BuildPositionsOutput(IEnumerable<AssetResource> resources, IEnumerable<MetricResult> results, bool assetNameAsKey = false)
		{
			var resultMap = ToDictionary(results);
			// Null resources pass a null key; BuildMetricOutput handles them before any lookup.
			return resources.Select((assetResource) => BuildMetricOutput(assetResource, assetNameAsKey ? assetResource?.Resource : assetResource?.Key, resultMap))
				.ToArray();
		}

		private static object BuildMetricOutput(AssetResource assetResource, string key, IReadOnlyDictionary<string, MetricResult> resultByResource)
		{
			// This check must come before ContainsKey, which throws on a null key.
			if (assetResource == null)
			{
				return "";
			}

			if (resultByResource.ContainsKey(key))
			{
				return ExtractMetricValue(resultByResource[key]);
			}

			return UniverseService.Instance.IsInUniverse(assetResource)
				? (object)ExcelError.ExcelErrorNA
				: new AssetNotFoundInUniverseException(assetResource.Resource);
		}

		/// <summary>
		/// Checks run in a fixed order: risk-factor sum first, then a value with a 2xx status, then
		/// #N/A if there is no usable message, else a server error.
		/// </summary>
		private static object ExtractMetricValue(MetricResult result)
		{
			if (result.HasRiskFactorValues())
			{
				return result.CalculateRiskFactorSum();
			}

			if (result.Value != null && 200 <= result.Status.Code && result.Status.Code < 300)
			{
				return result.Value.Value;
			}

			// Only the first message is tested, so a list whose first entry is empty yields #N/A
			// even if later entries have text.
			if (result.Status.Messages == null || result.Status.Messages.Count == 0 || string.IsNullOrEmpty(result.Status.Messages[0]))
			{
				return ExcelError.ExcelErrorNA;
			}

			return new ServerException(string.Join(".", result.Status.Messages));
		}

		private static bool HasRiskFactorValues(this MetricResult result) 
			=> result is CurrentMeasureResult currentMeasureResult && currentMeasureResult.RiskFactorValues != null && currentMeasureResult.RiskFactorValues.Count > 0;

		/// <summary>
		/// Null risk-factor values count as zero, so [1.5, null, 2] sums to 3.5. The cast is only
		/// reached after HasRiskFactorValues has confirmed the type.
		/// </summary>
		private static double CalculateRiskFactorSum(this MetricResult result)
			=> ((CurrentMeasureResult) result).RiskFactorValues.Select(riskFactorValue => riskFactorValue.Value ?? 0).Aggregate(0.0, (sum, current) => sum + current);

		/// <summary>
		/// For a duplicate key, the first result wins.
		/// </summary>
		private static Dictionary<string, MetricResult> ToDictionary(IEnumerable<MetricResult> results)
			=> results.GroupBy(result => result.Key).ToDictionary(grp => grp.Key, grp => grp.First());

		/// <summary>
		/// Sums the position amounts whose taxon equals the given one or lies below it in the "/"
		/// path; "Europe" matches "Europe/France" but not "Europeans". Null amounts count as zero.
		/// </summary>
		private static double CalculateWeightForTaxon(string taxonomy, string taxon, Portfolio portfolio) =>
			portfolio.Positions
				.Where(position => position.Taxons.Any(t => t.Taxonomy.Equals(taxonomy) && (t.Taxon.Equals(taxon) || t.Taxon.StartsWith(taxon + "/"))))
				.Sum(position => position.Amount.GetValueOrDefault());
	}
}
