/*
 * Required taxons, one for each asset id, in the same order.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class TaxonsAttribute : ElExcelArgumentAttribute
    {
        public TaxonsAttribute() : base("Taxons", "Taxons in the same order as the specified asset ids") { }
    }
}
