/*
 * Holds the detail text read from the body of a failed HTTP response.
 */
namespace Ixdaria.Rexcel.Recco2.Dto
{
    public class BadRequestResponseBody
    {
        public string Detail { get; set; }
    }
}
