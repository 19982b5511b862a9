using System;

namespace Ixdaria.Rexcel.Common.Error
{
    /// <summary>An error whose message is shown to the user.</summary>
    public class RexcelKnownException : Exception
    {
        /// <summary>
        /// The message is shown to the user; the service clients pass the server's text straight
        /// through.
        /// </summary>
        public RexcelKnownException(string message) : base(message)
        {
        }
    }
}
