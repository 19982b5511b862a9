/*
 * Required weights argument. Its description includes the 100% sum rule only when sumValidation is
 * true.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class WeightsAttribute : ElExcelArgumentAttribute
    {
        public WeightsAttribute(bool sumValidation = true) : base("Weights",
            "Asset weights expressed in percentage (a number between 0 and 1.0) "
            + "in the same order as the specified asset ids" +
            (sumValidation ? ". The sum of the weights should equal 100%" : "")) { }

        /// <summary>
        /// new WeightsAttribute() binds here rather than to the defaulted constructor, and forwards
        /// true.
        /// </summary>
        public WeightsAttribute() : this(true) { }
    }
}
