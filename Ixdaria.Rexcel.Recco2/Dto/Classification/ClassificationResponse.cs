/*
 * Response holding the classification results as a read-only MetricResult list.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.Classification
{
    public class ClassificationResponse
    {
        public IReadOnlyList<MetricResult> Results { get; set; }
    }
}
