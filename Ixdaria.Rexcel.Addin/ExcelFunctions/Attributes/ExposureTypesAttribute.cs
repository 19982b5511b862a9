/*
 * Optional argument for exposure types as a comma-separated list, whose allowed list comes from
 * five ExposureType names.
 */
using Ixdaria.Rexcel.Addin.Models;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ExposureTypesAttribute : ElExcelArgumentAttribute
    {
        /// <summary>
        /// The attribute only describes the comma-separated format and does no splitting itself.
        /// Its default is descriptive text, not one of the listed names.
        /// </summary>
        public ExposureTypesAttribute() : base("ExposureTypes",
            "Types of exposure to get (comma separated)",
            optional: true,
            defaultValue: "returns all types",
            allowedValues: new[]
            {
                ExposureType.RiskFreeZcBonds.Name,
                ExposureType.RiskyZcBonds.Name,
                ExposureType.UnderlyingsSpot.Name,
                ExposureType.UnderlyingsVolatility.Name,
                ExposureType.Cash.Name,
            })
        { }
    }
}
