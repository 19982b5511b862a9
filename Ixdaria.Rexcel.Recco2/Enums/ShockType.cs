namespace Ixdaria.Rexcel.Recco2.Enums
{
    /// <summary>Type of a stress-driver shock; Name is sent as Shock.Type.</summary>
    public class ShockType
    {
        public static readonly ShockType Relative = new ShockType("relative");
        public static readonly ShockType Absolute = new ShockType("absolute");

        public string Name { get; }

        /// <summary>
        /// Private, so Relative and Absolute are the only values; Name is the word sent to the API.
        /// </summary>
        private ShockType(string name)
        {
            Name = name;
        }

        public override string ToString() => Name;
    }
}
