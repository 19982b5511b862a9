/*
 * Exception that pairs a message and explanation, passed to ExplainedException, with the
 * ElExcelArgumentAttribute of the offending argument and, optionally, the string value received.
 */
using Ixdaria.Rexcel.Common.Error;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class AttributeException : ExplainedException
    {
        public ElExcelArgumentAttribute Attribute { get; }
        public string Value { get; }
        
        public AttributeException(string message, string explanation, ElExcelArgumentAttribute parameterAttribute,
            string value = null) : base(message, explanation)
        {
            Attribute = parameterAttribute;
            Value = value;
        }
    }
}
