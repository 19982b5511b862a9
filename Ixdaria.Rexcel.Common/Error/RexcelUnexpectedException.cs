/*
 * Carries only a message and does not derive from RexcelKnownException, so a handler that catches
 * RexcelKnownException does not catch it.
 */
using System;

namespace Ixdaria.Rexcel.Common.Error
{
    /// <summary>An internal or unexpected failure.</summary>
    public class RexcelUnexpectedException : Exception
    {
        public RexcelUnexpectedException(string message) : base(message)
        {
        }
    }
}
