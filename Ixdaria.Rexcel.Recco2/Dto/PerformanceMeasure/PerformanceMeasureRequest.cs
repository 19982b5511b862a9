/*
 * Request for a portfolio's performance measure; the context names the measure type and the method
 * names the calculation by a Type string.
 */
namespace Ixdaria.Rexcel.Recco2.Dto.PerformanceMeasure
{
    public class PerformanceMeasureRequest
    {
        public PerformanceMeasureContext Context { get; set; }
        public PerformanceMeasureMethod Method { get; set; }
        public Portfolio Portfolio { get; set; }

        public class PerformanceMeasureContext
        {
            public string MeasureType { get; set; }
        }

        public class PerformanceMeasureMethod
        {
            public string Type { get; set; }
        }
    }
}
