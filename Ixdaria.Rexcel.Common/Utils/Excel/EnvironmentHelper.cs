/*
 * Reads the running Excel's version string through Excel-DNA. Without an application object the
 * result holds null and reports Unknown.
 */
using ExcelDna.Integration;

namespace Ixdaria.Rexcel.Common.Utils.Excel
{
    public static class EnvironmentHelper
    {
        public static ExcelVersion FindExcelVersion()
        {
            dynamic application = ExcelDnaUtil.Application;
            return new ExcelVersion(application == null ? null : (string)application.Version);
        }
    }
}
