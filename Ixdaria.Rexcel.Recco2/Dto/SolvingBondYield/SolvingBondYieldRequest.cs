/*
 * Request body for solving bond yields. It holds a list of assets, and each asset has a key, a
 * price with its price type, a value date given as a string, and a currency.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.SolvingBondYield
{
    public class SolvingBondYieldRequest {
        public List<BondYieldAsset> Assets { get; set; }

        public class BondYieldAsset {
            public string Asset { get; set; }
            public string Key { get; set; }
            public double Price { get; set; }
            public string PriceType { get; set; }
            public string ValueDate { get; set; }
            public string Currency { get; set; }
        }
    }

}
