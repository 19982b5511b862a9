using System;

namespace Ixdaria.Rexcel.Common.Error
{
    /// <summary>Thrown while an asynchronous call is still running (the cell shows #GETTING_DATA).</summary>
    public class GettingDataException : Exception
    {
        /// <summary>
        /// Fixed message; AsyncHelper throws this while the Excel-DNA call is still pending.
        /// </summary>
        public GettingDataException() : base("Getting data")
        {
        }
    }
}
