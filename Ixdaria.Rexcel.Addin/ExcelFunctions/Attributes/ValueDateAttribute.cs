/*
 * Optional value date in ISO8601 date-time or Excel form. When it is left out, the help says the
 * current datetime is used.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ValueDateAttribute : ElExcelArgumentAttribute
    {
        public ValueDateAttribute() : base(
            name: "ValueDate",
            description: "The value date for the current price. " +
                         "Accepted formats: ISO8601 (YYYY-MM-DDThh:mm:ss) and Excel DateTime",
            optional: true,
            defaultValue: "current datetime"
        )
        { }
    }
}
