/*
 * Turns a single bond's price into a yield-solving request holding a one-item asset list. It does
 * not derive from the shared base class and does no validation.
 */
using System;
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Recco2.Dto.SolvingBondYield;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    public class YieldSolvingParameters
    {
        public string Measure { get; set; }

        public AssetResource Asset { get; set; }

        public double Price { get; set; }

        public string PriceType { get; set; }
        
        public DateTime? ValueDate { get; set; }
        
        public Currency Currency { get; set; }
        
        public SolvingBondYieldRequest ToSolvingBondYieldRequest()
        {
            // Asset.Resource is used as both the asset and its key. Asset and Currency must be
            // non-null because their members are read directly. A null ValueDate is sent as null,
            // and a set one is formatted with ToIso8601.
            var assets = new List<SolvingBondYieldRequest.BondYieldAsset>
            { 
                new SolvingBondYieldRequest.BondYieldAsset
                {
                    Asset = Asset.Resource,
                    Key = Asset.Resource,
                    Price = Price,
                    PriceType = PriceType,
                    Currency = Currency.Name,
                    ValueDate = ValueDate?.ToIso8601()
                }
            };

            return new SolvingBondYieldRequest
            {
                Assets = assets
            };
        }
    }
}
