namespace Ixdaria.Rexcel.Recco2.Enums
{
    /// <summary>How the scenarios of asset prices are computed; Name is sent as ScenariosFilter.Type.</summary>
    public class ScenarioType
    {
        public static readonly ScenarioType HistoricalInnovations = new ScenarioType("historical-innovations");
        public static readonly ScenarioType HistoricalReturns = new ScenarioType("historical-returns");

        public string Name { get; }

        /// <summary>
        /// Private, so only the two static instances exist; Name is the hyphenated word sent as the
        /// filter type.
        /// </summary>
        private ScenarioType(string name)
        {
            Name = name;
        }

        public override string ToString() => Name;
    }
}
