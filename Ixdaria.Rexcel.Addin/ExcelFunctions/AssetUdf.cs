/*
 * Market-data worksheet functions that read one field per asset. GetMarketData converts the raw id
 * cells with ToAssetResources, asks the shared AssetService from BaseUdf for the named field and
 * returns the values through ToColumn. Every public function runs inside ExecuteSafe, directly or
 * through ElMarketData, so failures become error cells. ElAssetName also shortens long names.
 */
using System.Linq;
using ExcelDna.Integration;
using log4net;
using System.Reflection;
using System;
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Addin.Parsers;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions
{
    public class AssetUdf : BaseUdf
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static object[,] GetMarketData(object[] assetsIds, string parameterName)
        {
            List<AssetResource> resources = assetsIds.ToAssetResources();
            return AssetService.GetAssetsField(resources, parameterName).ToArray().ToColumn();
        }

        [MarketDataFunction("elMarketData", "Get the asset liquidity horizon")]
        public static object[,] ElMarketData([AssetIds]object[] assetsIds, [ElExcelArgument("ParameterName", "The name of the parameter")] string parameterName)
        {
            // Calls the one-argument ExecuteSafe overload at the end of this class, which supplies
            // this class's logger.
            return ExecuteSafe(
                () =>
                {
                    return GetMarketData(assetsIds, parameterName);
                });
        }

        [MarketDataFunction("elAssetName", "Get the name of the instrument")]
        public static object[,] ElAssetName([AssetIds] object[] assetsIds, [Length] object lengthInput = null)
        {
            return ExecuteSafe(
                () =>
                {
                    int? length = PrimitiveParser.ParseInt(lengthInput, Parameters.Length);
                    // A null length becomes 0, which Truncate treats as no limit.
                    return Truncate(GetMarketData(assetsIds, "name"), length ?? 0);
                }, Log);
        }


        [MarketDataFunction("elAssetCurrency", "Get the underlying currency of the instrument")]
        public static object[,] ElAssetCurrency([AssetIds] object[] assetsIds)
        {
            return ElMarketData(assetsIds, "currency.id");
        }



        private static object[,] Truncate(object[,] array, int maxLength)
        {
            // Zero or negative means no limit, and the array is returned as it came.
            if (maxLength <= 0)
            {
                return array;
            }

            for (int i = 0; i < array.GetLength(0); i++)
            {
                for (int j = 0; j < array.GetLength(1); j++)
                {
                    // Only strings are shortened; other cells, including exception objects that
                    // ExecuteSafe later filters, pass through unchanged.
                    if (array[i, j] is string stringValue && stringValue.Length > maxLength)
                    {
                        // Edits the array in place and appends three dots, so with maxLength 5 the
                        // value "Exchange" becomes "Excha...", eight characters in total.
                        array[i, j] = stringValue.Substring(0, maxLength) + "...";
                    }
                }
            }

            return array;
        }

        private static object[,] ExecuteSafe(Func<object[,]> task)
        {
            return ExecuteSafe(task, Log);
        }
    }


}
