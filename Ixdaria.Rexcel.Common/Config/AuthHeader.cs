namespace Ixdaria.Rexcel.Common.Config
{
    /// <summary>HTTP header that authenticates every API call.</summary>
    public class AuthHeader
    {
        /// <summary>
        /// A plain settable pair. AuthenticationConfiguration keeps one instance as the current
        /// header.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
