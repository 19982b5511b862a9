/*
 * Carries one keyed metric result: a status and a value that may be null.
 */
namespace Ixdaria.Rexcel.Recco2.Dto
{
    public class MetricResult
    {
        public string Key { get; set; }
        public Status Status { get; set; }
        public double? Value { get; set; }
    }
}
