// Stand-in for the Ixdaria asset master data: the small asset table of data/assets.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace IxdariaApi
{
    /// <summary>
    /// Rows of data/assets.json keyed by id ("isin/…", "figi/…", "cash/…"). Fields: id, name, assetClass
    /// (equity|bond|cash|commodity), currency.id, price (own currency; bonds per 100 nominal, cash 1), volatility
    /// (annual), liquidityHorizon (days); bonds: coupon (annual rate), couponFrequency (per year), maturity
    /// (yyyy-MM-dd); cash and metals: usdRate (USD value of one unit); optional history (month-end prices from
    /// historyStart, the last one the current price; absent = flat at price).
    /// Top level: mainUniverse, historyStart, prcMethodologies, prgMethodologies (the recco/v2 DTO shapes).
    /// </summary>
    public class AssetTable
    {
        // an ISIN, a FIGI, an ISO currency or metal code
        private static readonly Dictionary<string, string> CodeFormats = new Dictionary<string, string>
        {
            ["isin"] = "^[A-Z]{2}[A-Z0-9]{9}[0-9]$", ["figi"] = "^BBG[A-Z0-9]{9}$", ["cash"] = "^[A-Z]{3}$"
        };

        private readonly Dictionary<string, JObject> _assets;

        public IReadOnlyList<string> MainUniverse { get; }

        public JArray PrcMethodologies { get; }

        public JArray PrgMethodologies { get; }

        /// <summary>Month-end dates of the history: historyStart and the 12 months after it.</summary>
        public IReadOnlyList<DateTime> HistoryDates { get; }

        public AssetTable(string path)
        {
            var data = JObject.Parse(File.ReadAllText(path));
            _assets = data["assets"].Cast<JObject>().ToDictionary(asset => (string)asset["id"]);
            MainUniverse = data["mainUniverse"].Values<string>().ToList();
            PrcMethodologies = (JArray)data["prcMethodologies"];
            PrgMethodologies = (JArray)data["prgMethodologies"];
            var start = (DateTime)data["historyStart"];
            HistoryDates = Enumerable.Range(0, 13).Select(month => start.AddMonths(month)).ToList();
        }

        /// <summary>"prefix/CODE" (prefix lower-, code upper-cased) for an id with a known prefix, else null (malformed).</summary>
        public static string Normalize(string id)
        {
            var slash = id?.IndexOf('/') ?? -1;
            if (slash <= 0 || slash == id.Length - 1)
            {
                return null;
            }

            var prefix = id.Substring(0, slash).Trim().ToLowerInvariant();
            var code = id.Substring(slash + 1).Trim().ToUpperInvariant();
            return CodeFormats.TryGetValue(prefix, out var format) && Regex.IsMatch(code, format) ? prefix + "/" + code : null;
        }

        /// <summary>The asset's prices (own currency) at <see cref="HistoryDates"/>.</summary>
        public static IReadOnlyList<double> History(JObject asset) =>
            asset["history"]?.Values<double>().ToList() ?? Enumerable.Repeat((double)asset["price"], 13).ToList();

        /// <summary>The asset row, or null for a malformed or unknown id.</summary>
        public JObject Find(string id)
        {
            var key = Normalize(id);
            return key != null && _assets.TryGetValue(key, out var asset) ? asset : null;
        }
    }
}
