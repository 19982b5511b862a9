/*
 * Closed set of three calculation levels, each wrapping its API word. The constructor is private,
 * so the statics are the only instances and the Is* checks compare references. ToString returns
 * the word, so an instance can be interpolated straight into a path.
 */
namespace Ixdaria.Rexcel.Recco2.Enums
{
    /// <summary>Granularity of a calculation; Name is the API word used in "granularities/{Name}".</summary>
    public class CalculationLevel
    {
        public static readonly CalculationLevel Positions = new CalculationLevel("positions");
        public static readonly CalculationLevel Portfolio = new CalculationLevel("portfolio");
        public static readonly CalculationLevel Contributions = new CalculationLevel("contributions");

        public string Name { get; }

        private CalculationLevel(string name)
        {
            Name = name;
        }

        public bool IsPositions() => this == Positions;

        public bool IsPortfolio() => this == Portfolio;

        public bool IsContributions() => this == Contributions;

        public override string ToString() => Name;
    }
}
