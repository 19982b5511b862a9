/*
 * Asset identifier argument whose name and description both depend on the multiple flag.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class AssetIdsAttribute : ElExcelArgumentAttribute
    {
        public AssetIdsAttribute(bool multiple = true) : base(GetAttributeName(multiple),
            "Single " + (multiple ? "or multiple " : "")
                      + "asset identifier" + (multiple ? "s" : "")
                      + " (ISIN, FIGI, currency ISO, Ixdaria ID)") { }

        /// <summary>
        /// true gives "AssetIDs" and false gives "AssetID". The description likewise drops "or
        /// multiple" and the plural "s" when multiple is false.
        /// </summary>
        private static string GetAttributeName(bool multiple) => "AssetID" + (multiple ? "s" : "");
    }
}
