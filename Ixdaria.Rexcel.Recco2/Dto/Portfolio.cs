/*
 * Portfolio sent in request bodies: its currency, its amount scheme and its list of positions.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto
{
    public class Portfolio
    {
        public string Currency { get; set; }
        public string AmountScheme { get; set; }
        public List<Position> Positions { get; set; }
    }
}
