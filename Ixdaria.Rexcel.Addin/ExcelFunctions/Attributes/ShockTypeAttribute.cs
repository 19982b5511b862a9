/*
 * Required shock type limited to the ShockType Relative and Absolute names. The help points users
 * elsewhere for the types each driver supports.
 */
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ShockTypeAttribute : ElExcelArgumentAttribute
    {
        public ShockTypeAttribute() : base("ShockType",
            "The type of the shock. Please refer to the doc, the side panel stress tests or the functions elStressDriverIds to see which shock type is supported",
            allowedValues: new[] { ShockType.Relative.Name, ShockType.Absolute.Name }) { }
    }
}
