/*
 * Plain data holder for a scenario: a numeric id, a name and a type string.
 */
namespace Ixdaria.Rexcel.Forecast.dto
{
    public class Scenario
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
