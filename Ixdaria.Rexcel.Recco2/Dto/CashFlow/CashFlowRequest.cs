/*
 * Request for a portfolio's cash flows of one measure type over a start-to-end date window.
 */
namespace Ixdaria.Rexcel.Recco2.Dto.CashFlow
{
    public class CashFlowRequest
    {
        public CashFlowContext Context { get; set; }
        public Portfolio Portfolio { get; set; }

        public class CashFlowContext
        {
            public string MeasureType { get; set; }
            public CashFlowDates Dates { get; set; }
        }

        public class CashFlowDates
        {
            /// <summary>
            /// Dates stay strings, and nothing here parses or checks their format.
            /// </summary>
            public string Start { get; set; }
            public string End { get; set; }
        }
    }
}
