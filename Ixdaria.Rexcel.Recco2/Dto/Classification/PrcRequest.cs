/*
 * Classification request that adds a Prc holding a methodology string.
 */
namespace Ixdaria.Rexcel.Recco2.Dto.Classification
{
    public class PrcRequest : ClassificationRequest
    {
        public Prc Prc { get; set; }
    }

    public class Prc
    {
        public string Methodology { get; set; }
    }
}
