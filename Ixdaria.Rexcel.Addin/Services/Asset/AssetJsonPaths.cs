namespace Ixdaria.Rexcel.Addin.Services.Asset
{
    /// <summary>
    /// Paths are dotted, so "currency.id" reads the id inside the currency object.
    /// </summary>
    public static class AssetJsonPaths
    {
        /// <summary>
        /// Currency id property json path
        /// </summary>
        public const string Currency = "currency.id";

        /// <summary>
        /// Name property json path
        /// </summary>
        public const string Name = "name";
    }
}
