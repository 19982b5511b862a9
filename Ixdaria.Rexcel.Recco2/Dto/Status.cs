/*
 * Outcome of a result: a numeric code and a list of messages.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto
{
    public class Status
    {
        public int Code { get; set; }
        public IReadOnlyList<string> Messages { get; set; }
    }
}
