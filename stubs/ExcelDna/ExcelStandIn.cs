// Stands in for Excel itself and for Excel-DNA's loader (not the real products): starts the in-memory Excel, loads an
// add-in from its .dna file, and drives cells, recalculation, asynchronous work and the ribbon for hosts and tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ExcelDna.Integration.CustomUI;
using Microsoft.Office.Interop.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace ExcelDna.Integration
{
    public static class ExcelStandIn
    {
        private static readonly object CalculationLock = new object();
        private static readonly object AsyncLock = new object();
        private static readonly Dictionary<string, MethodInfo> Functions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, RibbonControl> RibbonControls = new Dictionary<string, RibbonControl>();
        private static Control _excelWindow;
        private static Exception _windowError;
        private static int _pendingAsync;

        [ThreadStatic]
        private static ExcelReference _caller;

        /// <summary>The cell whose formula is being calculated on this thread, or null.</summary>
        internal static ExcelReference Caller
        {
            get => _caller;
            set => _caller = value;
        }

        private static Application App => (Application)ExcelDnaUtil.Application;
        private static Worksheet ActiveSheet => App.ActiveWorkbook.ActiveWorksheet;

        /// <summary>A new in-memory Excel with Book1/Sheet1 active; Excel's work runs on one UI thread when a display is there.</summary>
        public static Application Start()
        {
            StartExcelThread();
            Functions.Clear();
            RibbonControls.Clear();
            var application = new Application();
            ExcelDnaUtil.Application = application;
            application.Workbooks.Add();
            return application;
        }

        /// <summary>Does what Excel-DNA does with a .dna file: loads its ExternalLibrary, registers its functions,
        /// calls AutoOpen on its IExcelAddIn classes, then loads its ExcelRibbon classes with the CustomUI.</summary>
        public static void LoadAddIn(string dnaPath)
        {
            var dna = XDocument.Load(dnaPath).Root;
            var folder = Path.GetDirectoryName(Path.GetFullPath(dnaPath));
            var customUI = dna.Element("CustomUI")?.Elements().FirstOrDefault()?.ToString();
            foreach (var library in dna.Elements("ExternalLibrary"))
            {
                var assembly = Assembly.LoadFrom(Path.Combine(folder, (string)library.Attribute("Path")));
                var types = assembly.GetExportedTypes().Where(t => !t.ContainsGenericParameters).ToList();
                Register(types);
                // As Excel-DNA does, a failing AutoOpen or ribbon is logged (here to stderr) and loading goes on.
                foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(IExcelAddIn).IsAssignableFrom(t)))
                {
                    LogFailure("AutoOpen of " + type, () => ((IExcelAddIn)Activator.CreateInstance(type, true)).AutoOpen());
                }
                foreach (var type in types.Where(t => !t.IsAbstract && typeof(ExcelRibbon).IsAssignableFrom(t)))
                {
                    LogFailure("Loading the ribbon " + type, () =>
                    {
                        var ribbon = (ExcelRibbon)Activator.CreateInstance(type);
                        ribbon.DnaCustomUI = customUI;
                        var xml = ribbon.GetCustomUI("Microsoft.Excel.Workbook");
                        if (!string.IsNullOrEmpty(xml))
                        {
                            LoadRibbon(ribbon, XElement.Parse(xml));
                        }
                    });
                }
            }
        }

        /// <summary>Puts a formula or a constant into a cell of the active sheet and returns its result grid.</summary>
        public static object[,] Enter(string address, string formula)
        {
            return OnExcel(() =>
            {
                ActiveSheet.Range[address].Formula = formula;
                return GetGrid(address);
            });
        }

        /// <summary>The result grid of the formula in that cell (an array spills from it), else the cell's value.</summary>
        public static object[,] GetGrid(string address)
        {
            return OnExcel(() =>
            {
                var range = ActiveSheet.Range[address];
                return ActiveSheet.CellMap.TryGetValue((range.Row, range.Column), out var cell)
                    ? (object[,])cell.Grid.Clone()
                    : new[,] { { ActiveSheet.ValueAt(range.Row, range.Column) } };
            });
        }

        /// <summary>The addresses of the formula cells of the active sheet.</summary>
        public static string[] FormulaCells()
        {
            return OnExcel(() => ActiveSheet.CellMap.Where(p => p.Value.Formula != null).OrderBy(p => p.Key.Row).ThenBy(p => p.Key.Column)
                .Select(p => Range.CellAddress(p.Key.Row, p.Key.Column).Replace("$", "")).ToArray());
        }

        public static void Calculate()
        {
            App.CalculateFullRebuild();
        }

        /// <summary>Waits until no ExcelAsyncUtil work is running and the recalculations it triggered are done.</summary>
        public static bool WaitForAsync(int timeoutMs)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (AsyncLock)
            {
                while (_pendingAsync > 0)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        return false;
                    }
                    Monitor.Wait(AsyncLock, left);
                }
                return true;
            }
        }

        /// <summary>Invokes the onAction callback of a ribbon control, on Excel's thread.</summary>
        public static void Click(string controlId)
        {
            OnExcel(() =>
            {
                var control = RibbonControls[controlId];
                Callback(control.Ribbon, (string)control.Element.Attribute("onAction"), control);
            });
        }

        /// <summary>The result of a control's callback named by an attribute such as getVisible, getEnabled or getPressed
        /// (null when the control has no such attribute); kept until the ribbon is invalidated, as Excel does.</summary>
        public static object GetControlState(string controlId, string callbackAttr)
        {
            return OnExcel(() =>
            {
                var control = RibbonControls[controlId];
                if (!control.States.TryGetValue(callbackAttr, out var state))
                {
                    var callback = (string)control.Element.Attribute(callbackAttr);
                    state = callback == null ? null : Callback(control.Ribbon, callback, control);
                    control.States[callbackAttr] = state;
                }
                return state;
            });
        }

        /// <summary>Selects cells of the active sheet and raises SheetSelectionChange.</summary>
        public static void Select(string address)
        {
            OnExcel(() =>
            {
                var range = ActiveSheet.Range[address];
                ActiveSheet.Selection = range;
                App.RaiseSheetSelectionChange(ActiveSheet, range);
            });
        }

        /// <summary>A value as Excel shows it: #N/A for ExcelError.ExcelErrorNA, TRUE/FALSE, numbers in general format.</summary>
        public static string Text(object value)
        {
            switch (value)
            {
                case ExcelError error:
                    return error == ExcelError.ExcelErrorNA ? "#N/A" : error == ExcelError.ExcelErrorName ? "#NAME?" : "#VALUE!";
                case bool b:
                    return b ? "TRUE" : "FALSE";
                case ExcelEmpty _:
                case ExcelMissing _:
                    return "";
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        internal static MethodInfo FindFunction(string name)
        {
            lock (Functions)
            {
                return Functions.TryGetValue(name, out var method) ? method : null;
            }
        }

        internal static Worksheet SheetOf(ExcelReference reference) => Worksheet.FromId(reference.SheetId);

        internal static void Recalculate(IEnumerable<ExcelReference> cells)
        {
            foreach (var reference in cells)
            {
                var sheet = SheetOf(reference);
                if (sheet.CellMap.TryGetValue((reference.RowFirst + 1, reference.ColumnFirst + 1), out var cell) && cell.Formula != null)
                {
                    sheet.Evaluate(reference.RowFirst + 1, reference.ColumnFirst + 1, cell);
                }
            }
        }

        internal static void AsyncStarted()
        {
            lock (AsyncLock)
            {
                _pendingAsync++;
            }
        }

        internal static void AsyncFinished()
        {
            lock (AsyncLock)
            {
                _pendingAsync--;
                Monitor.PulseAll(AsyncLock);
            }
        }

        /// <summary>Runs Excel's work: on Excel's UI thread when there is one, never two at a time.</summary>
        internal static T OnExcel<T>(Func<T> work)
        {
            if (_excelWindow == null || !_excelWindow.InvokeRequired)
            {
                lock (CalculationLock)
                {
                    return work();
                }
            }
            var result = default(T);
            Exception error = null;
            _excelWindow.Invoke((MethodInvoker)(() =>
            {
                try
                {
                    result = OnExcel(work);
                }
                catch (Exception e)
                {
                    error = e;
                }
            }));
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        internal static void OnExcel(Action work)
        {
            OnExcel(() =>
            {
                work();
                return true;
            });
        }

        /// <summary>Runs window work on Excel's UI thread; throws when there is no display to show windows on.</summary>
        internal static T OnUi<T>(Func<T> work)
        {
            if (_excelWindow == null)
            {
                throw new InvalidOperationException("No display: the stand-in cannot show windows", _windowError);
            }
            return OnExcel(work);
        }

        internal static void OnUi(Action work)
        {
            OnUi(() =>
            {
                work();
                return true;
            });
        }

        private static void StartExcelThread()
        {
            if (_excelWindow != null || _windowError != null)
            {
                return;
            }
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                try
                {
                    // Excel's main thread has no WinForms synchronization context: add-in code that blocks on a task there must not deadlock
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    var window = new Control();
                    window.CreateControl();
                    _ = window.Handle;
                    _excelWindow = window;
                }
                catch (Exception e)
                {
                    _windowError = e;
                }
                ready.Set();
                if (_excelWindow != null)
                {
                    System.Windows.Forms.Application.Run();
                }
            }) { IsBackground = true, Name = "Excel" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
        }

        // Excel-DNA registers public static methods of public types: under the ExcelFunction name, else the method name.
        private static void Register(IEnumerable<Type> types)
        {
            foreach (var method in types.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)))
            {
                var attribute = method.GetCustomAttribute<ExcelFunctionAttribute>();
                if (method.IsSpecialName || method.IsGenericMethodDefinition
                    || !(method.ReturnType == typeof(void) || Formula.SupportedTypes.Contains(method.ReturnType))
                    || !method.GetParameters().All(p => Formula.SupportedTypes.Contains(p.ParameterType)))
                {
                    continue;
                }
                lock (Functions)
                {
                    Functions[attribute?.Name ?? method.Name] = method;
                }
            }
        }

        private static void LogFailure(string what, Action work)
        {
            try
            {
                OnExcel(work);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(what + " failed: " + (e is TargetInvocationException ? e.InnerException : e));
            }
        }

        private static void LoadRibbon(ExcelRibbon ribbon, XElement customUI)
        {
            var ribbonUi = new RibbonUI();
            foreach (var element in customUI.Descendants().Where(e => e.Attribute("id") != null))
            {
                var control = new RibbonControl(ribbon, element);
                RibbonControls[control.Id] = control;
                ribbonUi.Controls.Add(control);
            }
            var onLoad = (string)customUI.Attribute("onLoad");
            if (onLoad != null)
            {
                Callback(ribbon, onLoad, ribbonUi);
            }
            var loadImage = (string)customUI.Attribute("loadImage");
            foreach (var image in customUI.Descendants().Select(e => (string)e.Attribute("image")).Where(i => i != null && loadImage != null))
            {
                Callback(ribbon, loadImage, image);
            }
        }

        private static object Callback(ExcelRibbon ribbon, string name, params object[] arguments)
        {
            var method = ribbon.GetType().GetMethods().First(m => m.Name == name && m.GetParameters().Length == arguments.Length);
            try
            {
                return method.Invoke(ribbon, arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private class RibbonControl : IRibbonControl
        {
            public RibbonControl(ExcelRibbon ribbon, XElement element)
            {
                Ribbon = ribbon;
                Element = element;
            }

            public ExcelRibbon Ribbon { get; }
            public XElement Element { get; }
            public Dictionary<string, object> States { get; } = new Dictionary<string, object>();
            public string Id => (string)Element.Attribute("id");
        }

        private class RibbonUI : IRibbonUI
        {
            public List<RibbonControl> Controls { get; } = new List<RibbonControl>();

            public void Invalidate()
            {
                Controls.ForEach(c => c.States.Clear());
            }
        }
    }
}
