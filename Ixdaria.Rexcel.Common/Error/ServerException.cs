namespace Ixdaria.Rexcel.Common.Error
{
    /// <summary>An error message returned by the API.</summary>
    public class ServerException : RexcelKnownException
    {
        /// <summary>
        /// A known error, so the API's message reaches the user.
        /// </summary>
        public ServerException(string message) : base(message)
        {
        }
    }
}
