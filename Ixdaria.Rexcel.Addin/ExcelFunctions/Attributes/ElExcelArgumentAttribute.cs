/*
 * Base class for the add-in's Excel-DNA argument attributes. It keeps the plain description and
 * the allowed values as properties and builds the full Excel help text. That text is made of an
 * optional marker, the description, the default and the allowed list, in that order.
 */
using System.Text;
using ExcelDna.Integration;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ElExcelArgumentAttribute : ExcelArgumentAttribute
    {
        /// <summary>
        /// The constants it references are compile-time values, so declaring them below does not
        /// leave this array with nulls. The order is TRUE then FALSE.
        /// </summary>
        protected static readonly string[] BooleanValues = new[] { BooleanTrue, BooleanFalse };

        protected const string BooleanTrue = "TRUE";
        protected const string BooleanFalse = "FALSE";

        /// <summary>
        /// Holds the description as passed in, without the optional marker, default or allowed list
        /// that are added to Description.
        /// </summary>
        public string ShortDescription { get; }

        public string[] AllowedValues { get; }

        public ElExcelArgumentAttribute(
            string name,
            string description,
            bool optional = false,
            string defaultValue = null,
            string[] allowedValues = null
        )
        {
            Name = name;
            AllowedValues = allowedValues;
            ShortDescription = description;
            // Example: ("X", "Pick one", true, "a", ["a","b"]) gives "(Optional) Pick
            // one.\r\nDefault value: a\r\nAllowed values: [a, b]".
            StringBuilder descriptionBuilder = new StringBuilder();
            if (optional)
            {
                descriptionBuilder.Append("(Optional) ");
            }

            // A null or empty description adds nothing, so no lone period appears.
            if (!string.IsNullOrEmpty(description))
            {
                descriptionBuilder.Append(description + ".");
            }

            // Only a non-null default adds a line. An empty string would still add "Default value:
            // " with nothing after it.
            if (defaultValue != null)
            {
                descriptionBuilder.Append("\r\nDefault value: " + defaultValue);
            }

            if (allowedValues != null)
            {
                descriptionBuilder.Append("\r\nAllowed values: [" + string.Join(", ", allowedValues) + "]");
            }

            Description = descriptionBuilder.ToString();
        }

    }
}
