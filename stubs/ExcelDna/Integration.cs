// Stands in for Excel-DNA's ExcelDna.Integration (not the real package): the types the add-in uses,
// backed by the in-memory Excel of ExcelStandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ExcelDna.Integration
{
    /// <summary>
    /// Only three of Excel-DNA's error values exist here; its others include #DIV/0!, #REF! and
    /// #NUM!. The numbers kept match Excel's error codes.
    /// </summary>
    public enum ExcelError
    {
        ExcelErrorValue = 15,
        ExcelErrorName = 29,
        ExcelErrorNA = 42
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
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class ExcelArgumentAttribute : Attribute
    {
        public string Name;
        public string Description;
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
        }

        private static readonly Dictionary<(string, object), AsyncCall> Calls = new Dictionary<(string, object), AsyncCall>();

        /// <summary>#N/A while the function runs on a background thread; the calling cells are then recalculated and get its result.</summary>
        public static object Run(string callerFunctionName, object callerParameters, ExcelFunc function)
        {
            var key = (callerFunctionName, callerParameters);
            var caller = ExcelStandIn.Caller;
            AsyncCall call;
            lock (Calls)
            {
                if (Calls.TryGetValue(key, out call))
                {
                    if (call.Done)
                    {
                        // kept while its calling cells are recalculated; a result for no cell is taken once
                        if (call.Callers.Count == 0)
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
                        lock (Calls)
                        {
                            call.Result = result;
                            call.Done = true;
                        }
                        try
                        {
                            ExcelStandIn.Recalculate(call.Callers);
                        }
                        finally
                        {
                            lock (Calls)
                            {
                                if (call.Callers.Count > 0)
                                {
                                    Calls.Remove(key);
                                }
                            }
                        }
                    });
                }
                finally
                {
                    ExcelStandIn.AsyncFinished();
                }
            });
            return ExcelError.ExcelErrorNA;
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
                // Any function number other than these two throws here, whereas Excel-DNA passes
                // the call on to Excel.
                default:
                    throw new XlCallException("XlCall " + xlFunction + " is not known to the stand-in");
            }
        }
    }

    /// <summary>A calling cell (0-based row and column).</summary>
    public class ExcelReference
    {
        /// <summary>
        /// Only a single cell is held: Excel-DNA's RowLast, ColumnLast and GetValue are absent.
        /// </summary>
        public ExcelReference(int row, int column, IntPtr sheetId)
        {
            RowFirst = row;
            ColumnFirst = column;
            SheetId = sheetId;
        }

        public int RowFirst { get; }
        public int ColumnFirst { get; }
        public IntPtr SheetId { get; }

        public override bool Equals(object obj)
        {
            return obj is ExcelReference other && other.SheetId == SheetId && other.RowFirst == RowFirst && other.ColumnFirst == ColumnFirst;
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
