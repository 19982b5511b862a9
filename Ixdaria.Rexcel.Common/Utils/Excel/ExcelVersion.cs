using System.Collections.Generic;

namespace Ixdaria.Rexcel.Common.Utils.Excel
{
    /// <summary>Version of the running Excel ("16.0"), null when the add-in runs without Excel.</summary>
    public class ExcelVersion
    {
        /// <summary>
        /// Keys must match Excel's Version string exactly, e.g. "16.0".
        /// </summary>
        private static readonly Dictionary<string, string> ShortNames = new Dictionary<string, string>
        {
            { "12.0", "Excel2007" }, { "14.0", "Excel2010" }, { "15.0", "Excel2013" }, { "16.0", "Excel2016" }
        };

        private readonly string _version;

        public ExcelVersion(string version)
        {
            _version = version;
        }

        /// <summary>Platform word for the User-Agent and the templates query: Excel2016, ExcelXX.0 or Unknown.</summary>
        public string ToShortString()
        {
            if (_version == null)
            {
                return "Unknown";
            }

            // Unlisted versions become "Excel" plus the raw number, e.g. "11.0" gives "Excel11.0".
            return ShortNames.TryGetValue(_version, out var shortName) ? shortName : "Excel" + _version;
        }
    }
}
