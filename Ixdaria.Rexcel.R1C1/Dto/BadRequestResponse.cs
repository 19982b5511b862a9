/*
 * Error body fields; the client throws a known exception only when Detail is non-blank.
 */
namespace Ixdaria.Rexcel.R1C1.Dto
{
    public class BadRequestResponse
    {
        public string Title { get; set; }
        public int Status { get; set; }
        public string Detail { get; set; }
    }
}
