namespace Ixdaria.Rexcel.Recco2.Enums
{
    /// <summary>Whether a measure is relative or absolute; Name is the API word.</summary>
    public class MeasureType
    {
        public static readonly MeasureType Relative = new MeasureType("relative");
        public static readonly MeasureType Absolute = new MeasureType("absolute");

        public string Name { get; }

        /// <summary>
        /// Private, so Relative and Absolute are the only instances; IsAbsolute compares
        /// references.
        /// </summary>
        private MeasureType(string name)
        {
            Name = name;
        }

        public bool IsAbsolute() => this == Absolute;

        public override string ToString() => Name;
    }
}
