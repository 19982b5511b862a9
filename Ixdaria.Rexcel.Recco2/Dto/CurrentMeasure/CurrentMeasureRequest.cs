/*
 * Request for a portfolio's current measure, where the context names only the measure type.
 */
namespace Ixdaria.Rexcel.Recco2.Dto.CurrentMeasure
{
    public class CurrentMeasureRequest
    {
        public CurrentMeasureContext Context { get; set; }
        public Portfolio Portfolio { get; set; }

        public class CurrentMeasureContext
        {
            public string MeasureType { get; set; }
        }
    }
}
