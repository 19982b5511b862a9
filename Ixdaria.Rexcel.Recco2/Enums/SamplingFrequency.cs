/*
 * Four fixed sampling frequencies, weekly through annually, each wrapping the lowercase word sent
 * to the API. The private constructor limits instances to these statics, so they can be compared
 * by reference.
 */
namespace Ixdaria.Rexcel.Recco2.Enums
{
    /// <summary>Sampling frequency of a backtest; Name is the API word.</summary>
    public class SamplingFrequency
    {
        public static readonly SamplingFrequency Weekly = new SamplingFrequency("weekly");
        public static readonly SamplingFrequency Monthly = new SamplingFrequency("monthly");
        public static readonly SamplingFrequency Quarterly = new SamplingFrequency("quarterly");
        public static readonly SamplingFrequency Annually = new SamplingFrequency("annually");

        public string Name { get; }

        private SamplingFrequency(string name)
        {
            Name = name;
        }

        public override string ToString() => Name;
    }
}
