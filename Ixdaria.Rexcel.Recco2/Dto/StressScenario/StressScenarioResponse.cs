/*
 * Response of the stress scenario and scenario distribution calls. Each result carries a key, a
 * status and a list of scenario values identified by id, and any value may be null.
 */
using System.Collections.Generic;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Recco2.Dto.StressScenario {
    public class StressScenarioResponse {
        public IReadOnlyList<ScenarioResult> Results { get; set; }
        
        public class ScenarioResult {
            public string Key { get; set; }
            public Status Status { get; set; }
            public IReadOnlyList<ScenarioValue> Scenarios { get; set; }

            public class ScenarioValue {
                public string Id { get; set; }
                public double? Value { get; set; }
            }
        }
    }

}
