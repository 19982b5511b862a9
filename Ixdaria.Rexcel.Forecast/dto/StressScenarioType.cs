namespace Ixdaria.Rexcel.Forecast.dto
{
    /// <summary>Type of stress scenario; Name is the value of the stress-scenarios query parameter "type".</summary>
    public class StressScenarioType
    {
        public static readonly StressScenarioType Historical = new StressScenarioType("historical");
        public static readonly StressScenarioType Propagated = new StressScenarioType("propagated");
        public static readonly StressScenarioType Simple = new StressScenarioType("simple");

        public string Name { get; }

        /// <summary>
        /// Private constructor, so only Historical, Propagated and Simple exist and reference
        /// comparison holds.
        /// </summary>
        private StressScenarioType(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
