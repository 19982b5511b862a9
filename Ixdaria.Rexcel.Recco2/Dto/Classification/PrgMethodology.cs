/*
 * Methodology description keyed by Currency rather than an Id, with bounds given as points instead
 * of intervals.
 */
using System.Collections.Generic;
// ReSharper disable InconsistentNaming
// ReSharper disable CollectionNeverUpdated.Global

namespace Ixdaria.Rexcel.Recco2.Dto.Classification
{
    public class PrgMethodology
    {
        public string Currency;
        public string Measure;
        public PrgMethodologyContext Context;
        public PrgMethodologyScenarios Scenarios;
        public PrgMethodologyBounds Bounds;
        public bool Default;
    }
    
    public class PrgMethodologyContext
    {
        public string MeasureType;
        /// <summary>
        /// Unlike PrcMethodologyContext, ConfidenceLevel is nullable here and a LiquidityAdjusted
        /// flag is added.
        /// </summary>
        public double? ConfidenceLevel;
        public bool Annualized;
        public bool LiquidityAdjusted;
    }
    
    public class PrgMethodologyScenarios
    {
        public string Type;
        public int TimeHorizon;
    }

    public class PrgMethodologyBounds
    {
        public string Type;
        public List<Point> Points;
    }
    
    /// <summary>
    /// Each Point pairs a double Grade with a double Value, so grades here need not be whole
    /// numbers.
    /// </summary>
    public class Point
    {
        public double Grade;
        public double Value;
    }
}
