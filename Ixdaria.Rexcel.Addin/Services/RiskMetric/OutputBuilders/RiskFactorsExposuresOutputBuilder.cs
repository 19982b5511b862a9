/*
 * Formats risk-factor exposure results as jagged arrays for Excel. BuildAggregatedOutput gives one
 * row of four totals per asset. For a single asset, BuildDetailedOutput gives a table with one row
 * per currency, issuer or underlying and one column per requested exposure type. The aggregated
 * path turns a missing or failed asset into a one-cell row holding #N/A or an exception object.
 * The detailed path throws those errors instead. The detailed path first merges every exposure
 * list into OutputRow entries keyed by identifier in BuildOutputMap, then projects each entry
 * through BuildRow for each requested type.
 */
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Models;
using Ixdaria.Rexcel.Addin.Services.Universe;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Recco2.Dto.RiskFactorsExposures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.OutputBuilders
{
	public static class RiskFactorsExposuresOutputBuilder
	{
		/// <summary>
		/// The column order must match the array built in ExtractAggregatedValue.
		/// </summary>
		private static readonly object[] AggregatedHeader = { "RiskFreeZCBonds", "RiskyZCBonds", "Underlyings", "Cash" };

		public static object[][] BuildAggregatedOutput(IEnumerable<AssetResource> resources, IEnumerable<RiskFactorsExposuresResult> results, bool addHeaderRow)
		{
			var resultMap = results.ToDictionary();
			var outputs = resources.Select((assetResource) => BuildSingleResult(assetResource, resultMap)).ToList();

			if (addHeaderRow)
			{
				// The header is inserted after the data rows are built, so error rows stay one
				// cell wide under a four-column header.
				outputs.Insert(index: 0, AggregatedHeader);
			}

			return outputs.ToArray();
		}

		public static object[][] BuildDetailedOutput(IEnumerable<AssetResource> resources, IEnumerable<RiskFactorsExposuresResult> results, IEnumerable<ExposureType> exposureTypes)
		{
			// Single throws unless there is exactly one resource; the same holds for the results
			// below.
			var assetResource = resources.Single();
			if (!UniverseService.Instance.IsInUniverse(assetResource))
			{
				throw new AssetNotFoundInUniverseException(assetResource.Resource);
			}

			var result = results.Single();
			// Only an exact 200 is accepted here, so a 206 also throws.
			if (result.Status.Code != 200)
			{
				throw new ServerException(string.Join(". ", result.Status.Messages));
			}

			var finalResults = new List<object[]>();
			var outputMap = BuildOutputMap(result);
			var types = exposureTypes.ToList();

			// A row is dropped when every requested column is null. For example, a currency that
			// has only cash is dropped when only bond types are requested.
			foreach (var output in outputMap)
			{
				var subResults = types.Select((type) => BuildRow(type, output.Value)).ToList();
				if (subResults.All((column) => column == null))
				{
					continue;
				}
				
				subResults.Insert(0, output.Key);
				// The name falls back to the row key when no public name was set.
				subResults.Insert(1, output.Value.Name ?? output.Key);
				finalResults.Add(subResults.ToArray());
			}


			// The header holds the resource name, then "Name", then one column per exposure type
			// in the requested order.
			var header = types.Select((type) => type.Name).ToList<object>();
			header.Insert(0, assetResource.Resource);
			header.Insert(1, "Name");
			finalResults.Insert(0, header.ToArray());

			return finalResults.ToArray();
		}

		private static object[] BuildSingleResult(AssetResource assetResource, IReadOnlyDictionary<string, RiskFactorsExposuresResult> resultByResource)
		{
			if (assetResource == null)
			{
				// An empty or error result is a single-element row, which is shorter than a full
				// result row.
				return string.Empty.ToObjectArray();
			}

			if (resultByResource.ContainsKey(assetResource.Key))
			{
				return ExtractAggregatedValue(resultByResource[assetResource.Key]);
			}

			return UniverseService.Instance.IsInUniverse(assetResource)
				? ExcelDna.Integration.ExcelError.ExcelErrorNA.ToObjectArray()
				: new AssetNotFoundInUniverseException(assetResource.Resource).ToObjectArray();
		}

		private static object[] ExtractAggregatedValue(RiskFactorsExposuresResult result)
		{
			if (result.Status.Code != 200)
			{
				return new ServerException(string.Join(". ", result.Status.Messages)).ToObjectArray();
			}
			
			// Each underlying adds its spot and its volatility into a single combined total.
			return new object[] {
				result.RiskFreeZCBonds.OrEmpty().Aggregate(0D, (sum, riskFreeZcBond) => sum + riskFreeZcBond.Value),
				result.RiskyZCBonds.OrEmpty().Aggregate(0D, (sum, riskyZcBond) => sum + riskyZcBond.Value),
				result.Underlyings.OrEmpty().Aggregate(0D, (sum, underlying) => sum + underlying.Spot + underlying.Volatility),
				result.Cash.Value
			};

		}

		/// <summary>
		/// Entries from different lists that share a key merge into one row. Because Name is
		/// reassigned on every risky bond and underlying, the last entry written for a key sets it,
		/// even to null.
		/// </summary>
		private static Dictionary<string, OutputRow> BuildOutputMap(RiskFactorsExposuresResult result)
		{
			var outputRows = new Dictionary<string, OutputRow>();
			foreach (var riskFreeZcBond in result.RiskFreeZCBonds.OrEmpty())
			{
				outputRows.GetOrCreate(riskFreeZcBond.Currency).RiskFreeZcBonds = riskFreeZcBond.Value;
			}

			foreach (var riskyZcBond in result.RiskyZCBonds.OrEmpty())
			{
				// The key is the prefixed public id when ids exist, otherwise the raw issuer
				// string.
				var key = riskyZcBond.PublicIds != null ? riskyZcBond.PublicIds.ToIdWithPrefix() : riskyZcBond.Issuer;
				outputRows.GetOrCreate(key).Name = riskyZcBond.PublicIds?.Name;
				outputRows.GetOrCreate(key).RiskyZcBonds = riskyZcBond.Value;
			}

			foreach (var underlying in result.Underlyings.OrEmpty())
			{
				var key = underlying.PublicIds != null ? underlying.PublicIds.ToIdWithPrefix() : underlying.Underlying;
				outputRows.GetOrCreate(key).Name = underlying.PublicIds?.Name;
				outputRows.GetOrCreate(key).UnderlyingsSpot = underlying.Spot;
				outputRows.GetOrCreate(key).UnderlyingsVolatility = underlying.Volatility;
			}

			// Cash always adds or updates a row keyed by its currency, merging with any risk-free
			// bond row in that currency.
			outputRows.GetOrCreate(result.Cash.Currency).Cash = result.Cash.Value;

			return outputRows;
		}

		/// <summary>
		/// Returns null for a field that was never set, which is what lets BuildDetailedOutput skip
		/// empty rows. An unlisted exposure type throws.
		/// </summary>
		private static object BuildRow(ExposureType type, OutputRow row)
		{
			if (type.Equals(ExposureType.RiskFreeZcBonds))
			{
				return row.RiskFreeZcBonds;
			}

			if (type.Equals(ExposureType.RiskyZcBonds))
			{
				return row.RiskyZcBonds;
			}

			if (type.Equals(ExposureType.UnderlyingsSpot))
			{
				return row.UnderlyingsSpot;
			}

			if (type.Equals(ExposureType.UnderlyingsVolatility))
			{
				return row.UnderlyingsVolatility;
			}

			if (type.Equals(ExposureType.Cash))
			{
				return row.Cash;
			}

			throw new RexcelUnexpectedException("Unsupported exposure type");
		}

		/// <summary>
		/// ISIN takes precedence over LEI, so Isin "X" gives "isin/X". With neither set, the Name
		/// is returned, which may be null.
		/// </summary>
		private static string ToIdWithPrefix(this PublicIds id) {
			if (id.Isin != null) {
				return $"isin/{id.Isin}";
			}

			if (id.Lei != null) {
				return $"lei/{id.Lei}";
			}

			return id.Name;
		}

		private static Dictionary<string, RiskFactorsExposuresResult> ToDictionary(this IEnumerable<RiskFactorsExposuresResult> results)
			=> results.GroupBy(result => result.Key).ToDictionary(group => group.Key, group => group.First());

		private static object[] ToObjectArray(this object obj) => new[] {obj};

		/// <summary>
		/// Fields are typed object so that unset exposures stay null rather than defaulting to
		/// zero.
		/// </summary>
		private class OutputRow
		{
			public object Name { get; set; }
			public object RiskFreeZcBonds { get; set; }
			public object RiskyZcBonds { get; set; }
			public object UnderlyingsSpot { get; set; }
			public object UnderlyingsVolatility { get; set; }
			public object Cash { get; set; }
		}
	}
}
