using ExcelDna.Integration;

namespace Ixdaria.Rexcel.Addin.Gui.Helpers
{
    /// <summary>Recalculation of the ribbon's refresh buttons: active sheet, active workbook, or everything.</summary>
    public static class RecalculationHelper
    {
        public static void RefreshActiveSheet()
        {
            dynamic app = ExcelDnaUtil.Application;
            app.ActiveSheet.Calculate();
        }

        public static void RefreshActiveBook()
        {
            dynamic app = ExcelDnaUtil.Application;
            foreach (var sheet in app.ActiveWorkbook.Worksheets)
            {
                sheet.Calculate();
            }
        }

        /// <summary>As Ctrl+Shift+Alt+F9.</summary>
        public static void RefreshAll()
        {
            dynamic app = ExcelDnaUtil.Application;
            app.CalculateFullRebuild();
        }
    }
}
