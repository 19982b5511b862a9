/*
 * Response of a stress driver call. Each result has a key, a status and a list of scenario values.
 * Each of those values is keyed and may be null.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.StressDriver
{
    public class StressDriverResponse {
        public IReadOnlyList<StressDriverResult> Results { get; set; }

        public class StressDriverResult {
            public string Key { get; set; }
            public Status Status { get; set; }
            public IReadOnlyList<StressDriverValue> Scenarios { get; set; }

            public class StressDriverValue {
                public string Key { get; set; }
                public double? Value { get; set; }
            }
        }
    }

}
