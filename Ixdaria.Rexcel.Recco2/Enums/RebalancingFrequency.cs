/*
 * Closed set of four re-balancing choices, each an instance holding its API word. ToString gives
 * that word, and because the constructor is private and no other instances exist, reference
 * equality identifies a choice.
 */
namespace Ixdaria.Rexcel.Recco2.Enums
{
    /// <summary>Portfolio re-balancing strategy; Name is the API word.</summary>
    public class RebalancingFrequency
    {
        public static readonly RebalancingFrequency None = new RebalancingFrequency("none");
        public static readonly RebalancingFrequency Monthly = new RebalancingFrequency("monthly");
        public static readonly RebalancingFrequency Quarterly = new RebalancingFrequency("quarterly");
        public static readonly RebalancingFrequency Annually = new RebalancingFrequency("annually");

        public string Name { get; }

        private RebalancingFrequency(string name)
        {
            Name = name;
        }

        public override string ToString() => Name;
    }
}
