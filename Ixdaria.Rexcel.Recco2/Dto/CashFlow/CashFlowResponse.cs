/*
 * Response listing cash-flow results by key; each result holds its own Status and a schedule of
 * entries, each giving a payment bucket, value and type.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.CashFlow
{
    public class CashFlowResponse
    {
        public IReadOnlyList<CashFlowResult> Results { get; set; }

        public class CashFlowResult
        {
            public string Key { get; set; }
            public IReadOnlyList<CashFlowScheduleEntry> Schedule { get; set; }
            public Status Status { get; set; }
        }

        public class CashFlowScheduleEntry
        {
            public string PaymentBucket { get; set; }
            public double Value { get; set; }
            public string Type { get; set; }
            /// <summary>
            /// Conditional is nullable, so an entry may carry no conditional flag at all.
            /// </summary>
            public bool? Conditional { get; set; }
        }
    }
}
