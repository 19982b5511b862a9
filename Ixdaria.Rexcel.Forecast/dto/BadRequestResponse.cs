/*
 * Error body read from a failed call; only Detail is surfaced.
 */
namespace Ixdaria.Rexcel.Forecast.dto
{
    public class BadRequestResponse
    {
        public string Title { get; set; }
        public int Status { get; set; }
        public string Detail { get; set; }
    }
}
