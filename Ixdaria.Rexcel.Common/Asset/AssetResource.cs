using System.Linq;
using System.Text.RegularExpressions;
using Ixdaria.Rexcel.Common.Config.AssetProxy;
using Ixdaria.Rexcel.Common.Error;

namespace Ixdaria.Rexcel.Common.Asset
{
    // Id sent to the API (Resource), from what the user types (trimmed, any case):
    //   ISIN (CH0012032048)                  -> isin/CH0012032048
    //   FIGI (BBG000BLNNH6)                  -> figi/BBG000BLNNH6
    //   currency or metal code (chf, XAU)    -> cash/CHF, cash/XAU
    //   Ixdaria id "<prefix>/<code>" with prefix isin, figi or cash -> taken as is (prefix lower-, code upper-cased)
    // Anything else throws ExplainedException. An asset listed in the asset-proxy file is replaced by its proxy.
    public class AssetResource
    {
        private static readonly Regex Isin = new Regex("^[A-Z]{2}[A-Z0-9]{9}[0-9]$");
        private static readonly Regex Figi = new Regex("^BBG[A-Z0-9]{9}$");
        private static readonly string[] Prefixes = { "isin", "figi", "cash" };
        private const string CashPrefix = "cash/";

        private readonly string _key;
        private readonly bool _isProxy;

        /// <summary>The id sent to the API.</summary>
        public string Resource { get; }

        /// <summary>Position of the input cell ("0", "1", ...), or the resource when none was given.</summary>
        public string Key => _key ?? Resource;

        /// <summary>
        /// A null resource throws from Trim before any proxy lookup.
        /// </summary>
        public AssetResource(string resource, string key = null)
        {
            var id = ToApiId(resource);
            var proxy = AssetProxyConfig.Instance.GetProxyAsset(id);
            // Equality and hashing use Resource, so two inputs with the same proxy are equal.
            Resource = proxy?.ProxyId ?? id;
            _isProxy = proxy != null;
            _key = key;
        }

        public bool IsProxyAsset()
        {
            return _isProxy;
        }

        public bool IsMetal()
        {
            // cash/XAU gives true and cash/CHF gives false. The check runs on the resource after
            // proxy replacement.
            return Resource.StartsWith(CashPrefix) && Currency.Metals.Contains(Resource.Substring(CashPrefix.Length));
        }

        /// <summary>Turns what the user typed into the API id (rules above), without proxy replacement.</summary>
        internal static string ToApiId(string resource)
        {
            var trimmed = resource.Trim();
            var upper = trimmed.ToUpperInvariant();
            var slash = trimmed.IndexOf('/');

            // The slash needs text on both sides, and the prefix must be known. Otherwise the
            // input falls through to the exception. "Isin/ch0012032048" becomes
            // "isin/CH0012032048".
            if (slash > 0 && slash < trimmed.Length - 1)
            {
                var prefix = trimmed.Substring(0, slash).ToLowerInvariant();
                if (Prefixes.Contains(prefix)) return prefix + "/" + upper.Substring(slash + 1);
            }
            else if (slash < 0)
            {
                // FIGI is tested first because a FIGI ending in a digit, such as BBG000BLNNH6,
                // also matches the ISIN pattern.
                if (Figi.IsMatch(upper)) return "figi/" + upper;
                if (Isin.IsMatch(upper)) return "isin/" + upper;
                if (Currency.IsoCurrencies.Contains(upper)) return CashPrefix + upper;
            }

            throw new ExplainedException($"The asset identifier [{trimmed}] is not valid",
                "Use an ISIN (CH0012032048), a FIGI (BBG000BLNNH6), a currency or metal code (CHF, XAU) or an Ixdaria id (isin/CH0012032048, cash/CHF).");
        }

        public override bool Equals(object obj)
        {
            return obj is AssetResource other && other.Resource == Resource;
        }

        public override int GetHashCode()
        {
            return Resource.GetHashCode();
        }

        public override string ToString()
        {
            return Resource;
        }
    }
}
