// Stand-in for the Ixdaria asset master data: the small asset table of data/assets.json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IxdariaApi
{
    /// <summary>
    /// Rows of data/assets.json keyed by id ("isin/…", "figi/…", "cash/…"). Fields: id, name, assetClass
    /// (equity|bond|cash|commodity), currency.id, price (own currency; bonds per 100 nominal, cash 1), volatility
    /// (annual), liquidityHorizon (days); equities and bonds: sector, country; bonds: coupon (annual rate),
    /// couponFrequency (per year), maturity (yyyy-MM-dd); cash and metals: usdRate (USD value of one unit).
    /// </summary>
    public partial class AssetTable
    {
        private static readonly string[] Prefixes = { "isin", "figi", "cash" };

        private readonly Dictionary<string, JObject> _assets;

        public IReadOnlyList<string> MainUniverse { get; }

        public AssetTable(string path)
        {
            var data = JObject.Parse(File.ReadAllText(path));
            _assets = data["assets"].Cast<JObject>().ToDictionary(asset => (string)asset["id"]);
            MainUniverse = data["mainUniverse"].Values<string>().ToList();
        }

        public IEnumerable<JObject> All => _assets.Values;

        /// <summary>"prefix/CODE" (prefix lower-, code upper-cased) for an id with a known prefix, else null (malformed).</summary>
        public static string Normalize(string id)
        {
            var slash = id?.IndexOf('/') ?? -1;
            if (slash <= 0 || slash == id.Length - 1)
            {
                return null;
            }

            var prefix = id.Substring(0, slash).Trim().ToLowerInvariant();
            return Prefixes.Contains(prefix) ? prefix + "/" + id.Substring(slash + 1).Trim().ToUpperInvariant() : null;
        }

        /// <summary>The asset row, or null for a malformed or unknown id.</summary>
        public JObject Find(string id)
        {
            var key = Normalize(id);
            return key != null && _assets.TryGetValue(key, out var asset) ? asset : null;
        }
    }
}
