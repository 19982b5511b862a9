/*
 * Plain data holder for a stress driver: a string id, a description and a list of shock type
 * names.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Forecast.dto
{
    public class StressDriver
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public List<string> ShockTypes { get; set; }
    }
}
