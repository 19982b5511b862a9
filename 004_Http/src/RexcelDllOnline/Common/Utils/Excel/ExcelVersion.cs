using System.Collections.Generic;

namespace Ixdaria.Rexcel.Common.Utils.Excel
{
    /// <summary>Version of the running Excel ("16.0"), null when the add-in runs without Excel.</summary>
    public class ExcelVersion
    {
        private static readonly Dictionary<string, string> ShortNames = new Dictionary<string, string>
        {
            { "12.0", "Excel2007" }, { "14.0", "Excel2010" }, { "15.0", "Excel2013" }, { "16.0", "Excel2016" }
        };

        public string Version { get; }

        public ExcelVersion(string version)
        {
            Version = version;
        }

        /// <summary>Platform word for the User-Agent and the templates query: Excel2016, ExcelXX.0 or Unknown.</summary>
        public string ToShortString()
        {
            if (Version == null)
            {
                return "Unknown";
            }

            return ShortNames.TryGetValue(Version, out var shortName) ? shortName : "Excel" + Version;
        }
    }
}
