namespace Ixdaria.Rexcel.Addin.Models
{
    /// <summary>Column of the detailed risk factors exposures; Name is the allowed value and the header.</summary>
    public class ExposureType
    {
        public static readonly ExposureType RiskFreeZcBonds = new ExposureType("RiskFreeZCBonds");
        public static readonly ExposureType RiskyZcBonds = new ExposureType("RiskyZCBonds");
        public static readonly ExposureType UnderlyingsSpot = new ExposureType("UnderlyingsSpot");
        public static readonly ExposureType UnderlyingsVolatility = new ExposureType("UnderlyingsVolatility");
        public static readonly ExposureType Cash = new ExposureType("Cash");

        public string Name { get; }

        private ExposureType(string name)
        {
            Name = name;
        }
    }
}
