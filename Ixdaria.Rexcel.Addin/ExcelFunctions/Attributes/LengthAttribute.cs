/*
 * Optional crop length for returned names. The full-name default is stated in the description, not
 * as a default value.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class LengthAttribute : ElExcelArgumentAttribute
    {
        public LengthAttribute() : base("Length",
            "The maximum length above which the returned name will be cropped. The default is to return the full name",
            true) { }
    }
}
