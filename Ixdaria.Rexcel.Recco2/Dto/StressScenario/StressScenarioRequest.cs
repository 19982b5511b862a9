/*
 * Request body for the stress scenario and scenario distribution calls. It declares its own nested
 * ScenariosFilter, which inside this class hides the shared Dto one. That nested filter adds a
 * list of scenario ids next to the type and the time horizon.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Recco2.Dto.StressScenario {
    public class StressScenarioRequest {
        public StressScenarioContext Context { get; set; }
        public ScenariosFilter Scenarios { get; set; }
        public Portfolio Portfolio { get; set; }
        
        public class StressScenarioContext {
            public string MeasureType { get; set; }
        }

        
        public class ScenariosFilter {
            /// <summary>
            /// When Newtonsoft.Json serializes this filter, null members are left out of the
            /// output. A filter can therefore send only ids, only a type, or any mix of the three.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public List<int> Ids { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string Type { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? TimeHorizon { get; set; }
        }

    }

}
