using Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class InvalidParameterException : AttributeException
    {
        /// <summary>The allowed value closest to the given one, or null.</summary>
        public string SuggestedValue { get; }

        public InvalidParameterException(ElExcelArgumentAttribute attr, string value, string explanation = null)
            : this(attr, value, explanation, SuggestionHelper.FindSuggestion(value, attr.AllowedValues))
        {
        }

        private InvalidParameterException(ElExcelArgumentAttribute attr, string value, string explanation,
            string suggestedValue)
            : base("Invalid value " + value + " for parameter " + attr.Name,
                suggestedValue == null ? explanation : (explanation + " Did you mean " + suggestedValue + "?").TrimStart(),
                attr, value)
        {
            SuggestedValue = suggestedValue;
        }
    }
}
