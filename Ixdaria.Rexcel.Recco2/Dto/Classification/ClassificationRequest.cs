/*
 * Base classification request holding only the portfolio; PrcRequest extends it.
 */
namespace Ixdaria.Rexcel.Recco2.Dto.Classification
{
    public class ClassificationRequest
    {
        public Portfolio Portfolio { get; set; }
    }
}
