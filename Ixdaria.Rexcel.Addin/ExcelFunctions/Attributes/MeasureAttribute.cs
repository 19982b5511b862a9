
/*
 * Subclass that forwards every argument unchanged. It gives the measure arguments a shared type
 * and supplies "Measure" and "The measure to compute" as default name and description.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class MeasureAttribute : ElExcelArgumentAttribute
    {
        /// <summary>
        /// Because every parameter has a default, subclasses pass only what differs, such as
        /// allowedValues by name.
        /// </summary>
        public MeasureAttribute(
            string name = "Measure",
            string description = "The measure to compute",
            bool optional = false,
            string defaultValue = null,
            string[] allowedValues = null
        )
            : base(
                name,
                description,
                optional,
                defaultValue,
                allowedValues
            )
        {
        }
    }
}
