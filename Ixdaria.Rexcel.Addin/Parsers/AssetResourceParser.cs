/*
 * Turns spreadsheet cell values into AssetResource objects, singly or as a list, and converts any
 * failure while building one into the add-in's parameter exceptions. ParseAll sends each item
 * through Parse with its zero-based position as the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Error;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class AssetResourceParser
    {
        public static List<AssetResource> ParseAll(IEnumerable<object> resources)
        {
            // A null sequence gives an empty list, and an item that ExcelUtils.IsEmpty accepts
            // gives a null entry, so positions stay aligned: three cells with the middle one blank
            // yield [r0, null, r2].
            return resources != null
                ? resources.Select((rawAsset, index) => Parse(rawAsset, index.ToString(), Parameters.AssetIds)).ToList()
                : new List<AssetResource>();
        }

        public static AssetResource Parse(object resource, string key = null, ElExcelArgumentAttribute parameterAttribute = null)
        {
            try
            {
                return ExcelUtils.IsEmpty(resource) ? null : new AssetResource(resource.ToString(), key);
            }
            catch (Exception exception)
            {
                var attribute = parameterAttribute ?? Parameters.AssetId;

                // An ExplainedException keeps its explanation in the AttributeException; any other
                // failure is reported by its message only.
                if (exception is ExplainedException explainedException)
                    throw new AttributeException(explainedException.Message, explainedException.Explanation, attribute);

                throw new InvalidParameterException(attribute, exception.Message);
            }
        }
    }
}
