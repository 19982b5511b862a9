/*
 * Holds the message read from the body of a failed universe service call.
 */
namespace Ixdaria.Rexcel.Copernic.Dto
{
    public class BadRequestResponseBody
    {
        public string Message { get; set; }
    }
}
