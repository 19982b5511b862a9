/*
 * Request body for a stress driver call. Scenarios holds a list of keyed stress items. Each item
 * names a driver by id and gives one shock, made of a type string and a numeric value. The context
 * carries only the measure type, and the portfolio is sent alongside.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.StressDriver {
    public class StressDriverRequest {
        public StressScenarioContext Context { get; set; }
        public StressDrivers Scenarios { get; set; }
        public Portfolio Portfolio { get; set; }

        public class StressScenarioContext {
            public string MeasureType { get; set; }
        }

        public class StressDrivers {
            public List<StressDriverItem> Stresses { get; set; }
        }

        public class StressDriverItem {
            public string Key { get; set; }
            public StressDriver StressDriver { get; set; }
        }

        public class StressDriver {
            public string Id { get; set; }
            public Shock Shock { get; set; }
        }

        public class Shock {
            public string Type { get; set; }
            public double Value { get; set; }
        }
    }
}
