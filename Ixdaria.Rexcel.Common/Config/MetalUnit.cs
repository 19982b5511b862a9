/*
 * Fixed set of mass units, each with its size in grams; a quantity entered in any of them is
 * converted to troy ounces by scaling through grams. The three statics are the only instances, so
 * reference equality identifies a unit.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Common.Config
{
    /// <summary>Unit in which the user gives quantities of metals; the API takes troy ounces.</summary>
    public class MetalUnit
    {
        private const double GramsPerTroyOunce = 31.1034768;

        public static readonly MetalUnit TroyOunce = new MetalUnit("troy ounce", GramsPerTroyOunce);
        public static readonly MetalUnit Gram = new MetalUnit("gram", 1);
        public static readonly MetalUnit Kilogram = new MetalUnit("kilogram", 1000);

        public static IReadOnlyList<MetalUnit> All { get; } = new[] { TroyOunce, Gram, Kilogram };

        public string Name { get; }

        private readonly double _grams;

        private MetalUnit(string name, double grams)
        {
            Name = name;
            _grams = grams;
        }

        public bool IsTroyOunce()
        {
            return this == TroyOunce;
        }

        public double ConvertQuantityToTroyOunces(double quantity)
        {
            // For example, 1 kilogram gives 1 × 1000 / 31.1034768 ≈ 32.15 troy ounces; for
            // TroyOunce the factor is exactly 1.
            return quantity * _grams / GramsPerTroyOunce;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
