/*
 * Required shock value, with no default or allowed values.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ShockValueAttribute : ElExcelArgumentAttribute
    {
        public ShockValueAttribute() : base("ShockValue", "Value of the shock") { }
    }
}
