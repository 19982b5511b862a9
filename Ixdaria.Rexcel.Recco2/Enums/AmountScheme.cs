namespace Ixdaria.Rexcel.Recco2.Enums
{
    /// <summary>How position amounts are given; Name is the API word sent as Portfolio.AmountScheme.</summary>
    public class AmountScheme
    {
        public static readonly AmountScheme Quantity = new AmountScheme("quantity");
        public static readonly AmountScheme Weight = new AmountScheme("weight");

        public string Name { get; }

        /// <summary>
        /// Private, so Quantity and Weight are the only instances and the reference test in
        /// IsWeight is enough.
        /// </summary>
        private AmountScheme(string name)
        {
            Name = name;
        }

        public bool IsWeight() => this == Weight;

        public override string ToString() => Name;
    }
}
