// Stands in for Excel-DNA's ExcelDna.Integration (not the real package): the types the add-in uses,
// backed by the in-memory Excel of ExcelStandIn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ExcelDna.Integration
{
    public enum ExcelError
    {
        ExcelErrorNull = 0,
        ExcelErrorDiv0 = 7,
        ExcelErrorValue = 15,
        ExcelErrorRef = 23,
        ExcelErrorName = 29,
        ExcelErrorNum = 36,
        ExcelErrorNA = 42,
        ExcelErrorGettingData = 43
    }

    public sealed class ExcelMissing
    {
        public static readonly ExcelMissing Value = new ExcelMissing();

        private ExcelMissing()
        {
        }
    }

    public sealed class ExcelEmpty
    {
        public static readonly ExcelEmpty Value = new ExcelEmpty();

        private ExcelEmpty()
        {
        }
    }

    public interface IExcelAddIn
    {
        void AutoOpen();
        void AutoClose();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionAttribute : Attribute
    {
        public string Name;
        public string Description;
        public string Category;
        public string HelpTopic;
        public bool IsMacroType;
        public bool IsExceptionSafe;
        public bool IsThreadSafe;
        public bool IsVolatile;
        public bool IsHidden;

        public ExcelFunctionAttribute()
        {
        }

        public ExcelFunctionAttribute(string description)
        {
            Description = description;
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class ExcelArgumentAttribute : Attribute
    {
        public string Name;
        public string Description;

        public ExcelArgumentAttribute()
        {
        }

        public ExcelArgumentAttribute(string description)
        {
            Description = description;
        }
    }

    public static class ExcelDnaUtil
    {
        /// <summary>The Microsoft.Office.Interop.Excel.Application of the running stand-in.</summary>
        public static object Application { get; internal set; }
    }

    public delegate object ExcelFunc();

    public static class ExcelAsyncUtil
    {
        private class AsyncCall
        {
            public readonly List<ExcelReference> Callers = new List<ExcelReference>();
            public object Result;
            public bool Done;
            public bool Delivering;
        }

        private static readonly Dictionary<string, AsyncCall> Calls = new Dictionary<string, AsyncCall>();

        /// <summary>#N/A while the function runs on a background thread; the calling cells are then recalculated and get its result.</summary>
        public static object Run(string callerFunctionName, object callerParameters, ExcelFunc function)
        {
            var key = callerFunctionName + ":" + Canonical(callerParameters);
            var caller = ExcelStandIn.Caller;
            AsyncCall call;
            lock (Calls)
            {
                if (Calls.TryGetValue(key, out call))
                {
                    if (call.Done)
                    {
                        if (!call.Delivering)
                        {
                            Calls.Remove(key);
                        }
                        return call.Result;
                    }
                    if (caller != null && !call.Callers.Any(c => c.Equals(caller)))
                    {
                        call.Callers.Add(caller);
                    }
                    return ExcelError.ExcelErrorNA;
                }
                call = new AsyncCall();
                if (caller != null)
                {
                    call.Callers.Add(caller);
                }
                Calls.Add(key, call);
            }
            ExcelStandIn.AsyncStarted();
            Task.Run(() =>
            {
                object result;
                try
                {
                    result = function();
                }
                catch (Exception)
                {
                    result = ExcelError.ExcelErrorValue;
                }
                try
                {
                    ExcelStandIn.OnExcel(() =>
                    {
                        List<ExcelReference> callers;
                        lock (Calls)
                        {
                            call.Result = result;
                            call.Done = true;
                            call.Delivering = true;
                            callers = call.Callers.ToList();
                        }
                        try
                        {
                            ExcelStandIn.Recalculate(callers);
                        }
                        finally
                        {
                            lock (Calls)
                            {
                                call.Delivering = false;
                                if (callers.Count > 0)
                                {
                                    Calls.Remove(key);
                                }
                            }
                        }
                        return 0;
                    });
                }
                finally
                {
                    ExcelStandIn.AsyncFinished();
                }
            });
            return ExcelError.ExcelErrorNA;
        }

        private static string Canonical(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string s:
                    return "\"" + s.Replace("\"", "\"\"") + "\"";
                case object[,] grid:
                    return "{" + string.Join(";", Enumerable.Range(0, grid.GetLength(0)).Select(r =>
                        string.Join(",", Enumerable.Range(0, grid.GetLength(1)).Select(c => Canonical(grid[r, c]))))) + "}";
                case Array array:
                    return "[" + string.Join(",", array.Cast<object>().Select(Canonical)) + "]";
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }

    public static class XlCall
    {
        public const int xlfCaller = 89;
        public const int xlSheetNm = 0x4000 | 5;

        public static object Excel(int xlFunction, params object[] parameters)
        {
            switch (xlFunction)
            {
                case xlfCaller:
                    return ExcelStandIn.Caller ?? throw new XlCallException("No cell is being calculated");
                case xlSheetNm:
                    var sheet = ExcelStandIn.SheetOf((ExcelReference)parameters[0]);
                    return "[" + sheet.Parent.Name + "]" + sheet.Name;
                default:
                    throw new XlCallException("XlCall " + xlFunction + " is not known to the stand-in");
            }
        }
    }

    public class ExcelReference
    {
        public ExcelReference(int rowFirst, int rowLast, int columnFirst, int columnLast, IntPtr sheetId)
        {
            RowFirst = rowFirst;
            RowLast = rowLast;
            ColumnFirst = columnFirst;
            ColumnLast = columnLast;
            SheetId = sheetId;
        }

        public int RowFirst { get; }
        public int RowLast { get; }
        public int ColumnFirst { get; }
        public int ColumnLast { get; }
        public IntPtr SheetId { get; }

        public override bool Equals(object obj)
        {
            return obj is ExcelReference other && other.SheetId == SheetId && other.RowFirst == RowFirst && other.RowLast == RowLast
                   && other.ColumnFirst == ColumnFirst && other.ColumnLast == ColumnLast;
        }

        public override int GetHashCode()
        {
            return (RowFirst * 16384 + ColumnFirst) ^ SheetId.GetHashCode();
        }
    }

    public class XlCallException : Exception
    {
        public XlCallException(string message) : base(message)
        {
        }
    }
}
