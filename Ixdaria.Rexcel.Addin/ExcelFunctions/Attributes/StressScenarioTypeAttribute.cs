/*
 * Optional stress scenario type with three allowed types, each kept as a public constant.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class StressScenarioTypeAttribute : ElExcelArgumentAttribute
    {
        public const string Historical = "historical";
        public const string Propagated = "propagated";
        public const string Simple = "simple";

        /// <summary>
        /// The default is text meaning all scenario types, not one of the three listed values.
        /// </summary>
        public StressScenarioTypeAttribute() : base(
            "StressScenarioType",
            "Type of stress scenario",
            optional: true,
            defaultValue: "all types of scenarios",
            allowedValues: new[] { Historical, Propagated, Simple })
        { }
    }
}
