/*
 * Methodology description built from public fields: a measure with its context, scenario settings,
 * bounds given as graded value intervals, and a Default flag. No code here adds to the Intervals
 * list.
 */
using System.Collections.Generic;
// ReSharper disable InconsistentNaming
// ReSharper disable CollectionNeverUpdated.Global

namespace Ixdaria.Rexcel.Recco2.Dto.Classification
{
    public class PrcMethodology
    {
        public string Id;
        public string Measure;
        public PrcMethodologyContext Context;
        public PrcMethodologyScenarios Scenarios;
        public PrcMethodologyBounds Bounds;
        public bool Default;
    }
    
    public class PrcMethodologyContext
    {
        public string MeasureType;
        public double ConfidenceLevel;
        public bool Annualized;
    }
    
    public class PrcMethodologyScenarios
    {
        public string Type;
        public int TimeHorizon;
    }

    public class PrcMethodologyBounds
    {
        public string Type;
        public List<Interval> Intervals;
    }
    
    /// <summary>
    /// Each Interval ties an integer Grade to a MinValue–MaxValue range of doubles; nothing here
    /// checks their order or overlap.
    /// </summary>
    public class Interval
    {
        public int Grade;
        public double MinValue;
        public double MaxValue;
    }
}
