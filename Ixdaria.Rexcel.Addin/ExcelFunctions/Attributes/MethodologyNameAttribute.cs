/*
 * Optional methodology name. The help says that when it is empty, all available methodologies are
 * listed.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class MethodologyNameAttribute : ElExcelArgumentAttribute
    {
        public MethodologyNameAttribute()
            : base("MethodologyName", "Get bounds for this methodology", true, "if empty, gets a list of all the available methodologies")
        { }
    }
}
