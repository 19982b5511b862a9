/*
 * Carries the single flag returned by the client's synchronization mode request.
 */
namespace Ixdaria.Rexcel.R1C1.Dto
{
    public class SynchronizationModeResponse   
    {
        public bool HasAutoSync { get; set; }
    }
}
