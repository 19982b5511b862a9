namespace Ixdaria.Rexcel.Common.Error
{
    /// <summary>A known error with a hint on how to fix it.</summary>
    public class ExplainedException : RexcelKnownException
    {
        public string Explanation { get; }

        /// <summary>
        /// Explanation holds the hint on how to fix the error, kept apart from the message.
        /// </summary>
        public ExplainedException(string message, string explanation) : base(message)
        {
            Explanation = explanation;
        }
    }
}
