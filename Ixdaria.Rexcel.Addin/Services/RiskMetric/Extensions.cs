/*
 * Turns lists of asset resources, with optional per-row amounts and taxon lists, into request
 * portfolios. BuildPositions is the shared core. It pairs each resource with the amount at the
 * same index and converts metal quantities to troy ounces. It then drops resources outside the
 * universe or without a resource, and keeps each resource's Key. The public builders wrap those
 * positions in one portfolio, split them into several through Batch, or attach taxons found by
 * parsing each Key as an index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes.Parameters;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Services.Universe;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Recco2.Dto;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric
{
    public static class Extensions
    {
        /// <summary>
        /// Passes no position limit, so Batch yields exactly one batch, even an empty one, and
        /// First always finds a portfolio.
        /// </summary>
        public static Portfolio BuildPortfolioWith(this IEnumerable<AssetResource> resources, List<double?> amounts = null, Currency currency = null,
            AmountScheme amountScheme = null)
        {
            return resources.BuildMultiplePortfolioWith(amounts, currency, amountScheme).First();
        }

        public static IEnumerable<Portfolio> BuildMultiplePortfolioWith(this IEnumerable<AssetResource> resources, List<double?> amounts = null,
            Currency currency = null,
            AmountScheme amountScheme = null, int? positionsLimit = null)
        {
            // ToList enumerates the lazy positions once, so the universe checks run a single time.
            // With a limit the list is cut into chunks: 5 positions with limit 2 give portfolios
            // of 2, 2 and 1, and an empty list gives no portfolio at all.
            var positionBatches = BuildPositions(resources, amounts, amountScheme).ToList().Batch(positionsLimit).Select(batch => batch.ToList());

            foreach (var positions in positionBatches)
            {
                yield return new Portfolio
                {
                    Currency = currency?.Name,
                    AmountScheme = amountScheme?.Name,
                    Positions = positions
                };
            }
        }

        public static Portfolio BuildTaxonsPortfolioWith(this IEnumerable<AssetResource> resources, List<List<TaxonItem>> taxons, List<double?> amounts = null, Currency currency = null,
            AmountScheme amountScheme = null)
        {
            // Every remaining position must find its taxons, or AttributeException aborts the
            // whole build.
            var positions = BuildPositions(resources, amounts, amountScheme).ToList();
            return new Portfolio
            {
                Currency = currency?.Name,
                AmountScheme = amountScheme?.Name,
                Positions = AddTaxonsToPosition(positions, taxons)
            };
        }
        
        public static List<TResult> AggregateResults<TResult, TResponse>(this IEnumerable<TResponse> responses, Func<TResponse, IEnumerable<TResult>> resultsExtractor)
        {
            // One list instance is threaded through as the accumulator, so results follow response
            // order and then each response's own order.
            return responses.Aggregate(new List<TResult>(), (list, response) =>
            {
                list.AddRange(resultsExtractor(response));
                return list;
            });
        }
        
        private static IEnumerable<Position> BuildPositions(IEnumerable<AssetResource> resources, List<double?> amounts, AmountScheme amountScheme)
        {
            var metalUnit = Configuration.Instance.GetMetalUnit();
            var assetResources = resources.ToList();
            
            // Counted on the full input before any filtering, and passed with the weight check to
            // the universe test.
            var isSingleResourceQuery = assetResources.Count == 1;

            // The index i counts input resources, not surviving positions, so amounts stay aligned
            // with the caller's rows even when earlier resources are filtered out. The query is
            // lazy: the universe service runs only when the result is enumerated.
            return assetResources.Select((assetResource, i) =>
            {
                var rawPosition = new
                {
                    Resource = assetResource?.Resource,
                    Amount = amounts?.GetAmount(i).ConvertQuantityIfResourceIsMetal(assetResource, amountScheme, metalUnit),
                    Key = assetResource?.Key,
                    IsInUniverse = UniverseService.Instance.IsInUniverse(assetResource, (amountScheme != null && amountScheme.IsWeight()) || isSingleResourceQuery)
                };

                return rawPosition;
            })
                .Where(rawPosition => rawPosition.IsInUniverse)
                .Where(rawPosition => rawPosition.Resource != null)
                .Select(rawPosition =>
                    new Position
                    {
                        Key = rawPosition.Key,
                        Asset = rawPosition.Resource,
                        Amount = rawPosition.Amount
                    });
        }
        
        private static List<Position> AddTaxonsToPosition(IEnumerable<Position> positions, List<List<TaxonItem>> allTaxons)
        {
            return positions.Select(position => new Position
                {
                    Key = position.Key,
                    Asset = position.Asset,
                    Amount = position.Amount,
                    Taxons = AddTaxonItems(GetTaxons(allTaxons, position), position.Asset)
                })
                .ToList();
        }

        private static List<TaxonItem> AddTaxonItems(List<TaxonItem> taxons, string asset)
        {
            var taxonList = new List<TaxonItem>();
            foreach (var taxonItem in taxons)
            {
                if (taxonItem == null)
                {
                    throw new AttributeException(
                        $"Position {asset} must have a taxon value for all taxonomies.",
                        null, ExcelFunctions.Attributes.Parameters.Taxons, null);
                }

                taxonList.Add(taxonItem);
            }

            return taxonList;
        }
        
        private static double? GetAmount(this List<double?> amounts, int i)
        {
            // A missing or short list yields null instead of throwing, so rows without an amount
            // become positions with no amount.
            return amounts?.Count > i ? amounts[i] : null;
        }
        
        private static List<TaxonItem> GetTaxons(this List<List<TaxonItem>> allTaxons, Position position)
        {
            // Key is expected to be the decimal row index into allTaxons; int.Parse throws on any
            // other text.
            var index = int.Parse(position.Key);
            // A row counts as missing when it lies past the end or has no non-null taxon, empty
            // rows included. A row with only some nulls passes here and is rejected by
            // AddTaxonItems with a different message: [A, null] fails there, [null, null] fails
            // here.
            if (index >= allTaxons.Count || !CheckNonNullTaxons(allTaxons[index]))
            {
                throw new AttributeException($"Taxons are missing for position {position.Asset}",
                    null, ExcelFunctions.Attributes.Parameters.Taxons, null);
            }

            return allTaxons[index];
        }

        private static bool CheckNonNullTaxons(List<TaxonItem> taxons)
        {
            return taxons.Any(taxon => taxon != null);
        }
        
        private static double? ConvertQuantityIfResourceIsMetal(this double? quantity, AssetResource resource, AmountScheme amountScheme, MetalUnit unit)
        {
            if (!quantity.HasValue)
            {
                return null;
            }

            // Converts only for quantity schemes, metal resources and a configured unit other than
            // troy ounce. A null scheme counts as quantity through IsQuantity, and other schemes
            // pass through unchanged.
            return amountScheme.IsQuantity() && !unit.IsTroyOunce() && resource.IsMetalResource()
                ? unit.ConvertQuantityToTroyOunces(quantity.Value)
                : quantity;
        }
        
        private static bool IsQuantity(this AmountScheme amountScheme)
        {
            return amountScheme == null || amountScheme.Equals(AmountScheme.Quantity);
        }

        private static bool IsMetalResource(this AssetResource resource)
        {
            return resource != null && resource.IsMetal();
        }
        
        /// <summary>
        /// A null limit puts the whole list, even an empty one, into a single batch.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> Batch<T>(this List<T> items ,int? maxItems)
        {
            if (maxItems.HasValue)
            {
                return items.Batch(maxItems.Value);
            }

            return new[] {items};
        }

        public static IEnumerable<IEnumerable<T>> Batch<T>(this List<T> items,
            int maxItems)
        {
            for (var i = 0; i < items.Count; i += maxItems)
            {
                // The last batch holds the remainder, so no batch exceeds maxItems.
                yield return items.GetRange(i, Math.Min(maxItems, items.Count - i));
            }
        }
        
        public static string FormatDate(this DateTime date)
        {
            // Fixed year-month-day pattern with two-digit month and day.
            return date.ToString("yyyy-MM-dd");
        }
    }
}
