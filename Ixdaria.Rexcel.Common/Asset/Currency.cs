using System.Collections.Generic;

namespace Ixdaria.Rexcel.Common.Asset
{
    /// <summary>ISO 4217 currency (or metal) code; <see cref="Local"/> means the instrument's own currency.</summary>
    public class Currency
    {
        /// <summary>
        /// Local is a marker, not an ISO code, and is not in IsoCurrencies.
        /// </summary>
        public static readonly Currency Local = new Currency("local");

        /// <summary>
        /// This must stay above IsoCurrencies. Static initializers run in text order, and
        /// IsoCurrencies copies this set when it is built.
        /// </summary>
        internal static readonly HashSet<string> Metals = new HashSet<string> { "XAU", "XAG", "XPT", "XPD" };

        /// <summary>
        /// Lookups are case-sensitive, so callers upper-case codes first, as AssetResource does.
        /// </summary>
        public static readonly HashSet<string> IsoCurrencies = new HashSet<string>(Metals)
        {
            "AED", "AFN", "ALL", "AMD", "ANG", "AOA", "ARS", "AUD", "AWG", "AZN", "BAM", "BBD", "BDT", "BGN", "BHD",
            "BIF", "BMD", "BND", "BOB", "BRL", "BSD", "BTN", "BWP", "BYN", "BZD", "CAD", "CDF", "CHF", "CLP", "CNY",
            "COP", "CRC", "CUP", "CVE", "CZK", "DJF", "DKK", "DOP", "DZD", "EGP", "ERN", "ETB", "EUR", "FJD", "FKP",
            "GBP", "GEL", "GHS", "GIP", "GMD", "GNF", "GTQ", "GYD", "HKD", "HNL", "HTG", "HUF", "IDR", "ILS", "INR",
            "IQD", "IRR", "ISK", "JMD", "JOD", "JPY", "KES", "KGS", "KHR", "KMF", "KPW", "KRW", "KWD", "KYD", "KZT",
            "LAK", "LBP", "LKR", "LRD", "LSL", "LYD", "MAD", "MDL", "MGA", "MKD", "MMK", "MNT", "MOP", "MRU", "MUR",
            "MVR", "MWK", "MXN", "MYR", "MZN", "NAD", "NGN", "NIO", "NOK", "NPR", "NZD", "OMR", "PAB", "PEN", "PGK",
            "PHP", "PKR", "PLN", "PYG", "QAR", "RON", "RSD", "RUB", "RWF", "SAR", "SBD", "SCR", "SDG", "SEK", "SGD",
            "SHP", "SLE", "SOS", "SRD", "SSP", "STN", "SVC", "SYP", "SZL", "THB", "TJS", "TMT", "TND", "TOP", "TRY",
            "TTD", "TWD", "TZS", "UAH", "UGX", "USD", "UYU", "UZS", "VES", "VND", "VUV", "WST", "XAF", "XCD", "XOF",
            "XPF", "YER", "ZAR", "ZMW", "ZWL"
        };

        public string Name { get; }

        /// <summary>
        /// Any string is accepted as the name, and nothing is checked against IsoCurrencies.
        /// </summary>
        public Currency(string isoCode)
        {
            Name = isoCode;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
