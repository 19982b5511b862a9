/*
 * Optional argument choosing an absolute or relative result, with its default name taken from
 * Defaults.MeasureType.
 */
using Ixdaria.Rexcel.Addin.Services;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class MeasureTypeAttribute : ElExcelArgumentAttribute
    {
        /// <summary>
        /// Each allowed entry joins an enum name to a boolean alias. The help shows the relative
        /// name paired with TRUE and the absolute name paired with FALSE.
        /// </summary>
        public MeasureTypeAttribute()
            : base(
                "MeasureType",
                "Whether the result should be absolute/relative value",
                optional: true,
                defaultValue: Defaults.MeasureType.Name,
                allowedValues: new[]
                {
                    MeasureType.Relative.Name + "/" + BooleanTrue,
                    MeasureType.Absolute.Name + "/" + BooleanFalse,
                }
            ) { }
    }
}
