/*
 * Required argument for the Ixdaria API key, with no default and no allowed-value list.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ApiKeyAttribute : ElExcelArgumentAttribute
    {
        public ApiKeyAttribute() : base("ApiKey", "The key used for connection to Ixdaria API")
        {
        }
    }
}
