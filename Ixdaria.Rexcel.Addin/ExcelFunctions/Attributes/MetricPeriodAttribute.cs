/*
 * Optional horizon for the measure, with no stated default or allowed values.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class MetricPeriodAttribute : ElExcelArgumentAttribute
    {
        public MetricPeriodAttribute() : base(
            "MetricPeriod",
            "The horizon for the measure",
            optional: true)
        { }
    }
}
