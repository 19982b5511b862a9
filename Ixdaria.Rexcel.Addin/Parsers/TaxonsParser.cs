/*
 * Turns a mandatory taxons argument into a list of taxon rows. A range becomes one list per row,
 * and a single text value becomes one row holding one item.
 */
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Dto;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class TaxonsParser
    {
        public static List<List<TaxonItem>> ParseAll(object allTaxons)
        {
            if (ExcelUtils.IsEmpty(allTaxons))
            {
                ExcelUtils.ThrowMissingParameter(Parameters.Taxons); 
            }

            switch (allTaxons)
            {
                case object[,] taxonsMatrix:
                    return ConvertToTaxonItems(taxonsMatrix);
                case string singleTaxon:
                    return new List<List<TaxonItem>>
                    {
                        new List<TaxonItem> { new TaxonItem("0", singleTaxon) }
                    };
                // Any other shape, such as a single numeric cell, is rejected.
                default:
                    throw new AttributeException("Taxons parameter is invalid", null, Parameters.Taxons);
            }
        }

        private static List<List<TaxonItem>> ConvertToTaxonItems(object[,] objects)
        {
            var taxons = new List<List<TaxonItem>>();

            for (var taxonIndex = 0; taxonIndex < objects.GetLength(0); taxonIndex++)
            {
                var taxonItems = new List<TaxonItem>();

                for (var taxonRowIndex = 0; taxonRowIndex < objects.GetLength(1); taxonRowIndex++)
                {
                    var taxonItem = objects[taxonIndex, taxonRowIndex];

                    // Each item's key is its column index as text, and a blank cell becomes null
                    // so positions stay aligned. A 2×3 range whose second cell in row one is blank
                    // gives a first list of ["0": A, null, "2": C].
                    if (!ExcelUtils.IsEmpty(taxonItem))
                        taxonItems.Add(new TaxonItem(taxonRowIndex.ToString(), taxonItem.ToString()));
                    else
                        taxonItems.Add(null);
                }

                taxons.Add(taxonItems);
            }

            return taxons;
        }
    }
}
