/*
 * Required argument for the JWT token used to connect to the Ixdaria API.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class JwtTokenAttribute : ElExcelArgumentAttribute
    {
        public JwtTokenAttribute() : base("JwtToken", "The JWT token used for connection to Ixdaria API")
        {
        }
    }
}
