/*
 * Selects scenarios by a type string and an optional time horizon.
 */
namespace Ixdaria.Rexcel.Recco2.Dto
{
    public class ScenariosFilter
    {
        public string Type { get; set; }
        public int? TimeHorizon { get; set; }
    }
}
