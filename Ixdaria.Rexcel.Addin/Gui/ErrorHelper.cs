using System;
using System.Collections.Generic;
using System.Reflection;
using ExcelDna.Integration;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper;
using Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Error;
using log4net;
using Microsoft.Office.Interop.Excel;
using Error = Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model.Error;

namespace Ixdaria.Rexcel.Addin.Gui
{
    /// <summary>
    /// Records the calling cell of each function and turns its errors into entries of the error helper panel,
    /// one <see cref="WorkbookErrorContext"/> per workbook.
    /// </summary>
    public class ErrorHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [ThreadStatic] private static string _currentSheetName;
        [ThreadStatic] private static ExcelReference _currentCaller;

        private readonly Dictionary<string, WorkbookErrorContext> _workbookErrorContexts =
            new Dictionary<string, WorkbookErrorContext>();

        public static ErrorHelper Instance { get; } = new ErrorHelper();

        /// <summary>True once <see cref="Init"/> has run: known errors then show as #N/A plus a panel entry.</summary>
        public bool Enabled { get; private set; }

        public void Init()
        {
            var application = (Application)ExcelDnaUtil.Application;
            application.WorkbookActivate += workbook => GetWorkbookErrorContext(workbook.Name);
            application.WorkbookBeforeClose += OnWorkbookBeforeClose;
            Enabled = true;
        }

        /// <summary>Remembers the calling cell (start of every function) and removes its previous errors.</summary>
        public void SetCurrentExecutionContext()
        {
            _currentCaller = null;
            if (!Enabled)
            {
                return;
            }

            ExcelReference caller;
            try
            {
                caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            }
            catch (XlCallException)
            {
                // not called from a cell
                return;
            }

            if (caller == null)
            {
                return;
            }

            _currentSheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            _currentCaller = caller;
            var address = ToAddress(caller.RowFirst, caller.ColumnFirst);
            Update(_currentSheetName, (context, worksheetName) => context.SetCurrentExecutionContext(worksheetName, address));
        }

        /// <summary>Shows an error that is not known to the user (also one thrown instead of returned).</summary>
        public void ShowErrorMessage(Exception e)
        {
            var knownException = e as RexcelKnownException ?? e.GetBaseException() as RexcelKnownException;
            if (knownException != null)
            {
                ShowErrorMessage(knownException, 0, 0);
                return;
            }

            Log.Error(e);
            AddError(new Error {Message = "Unexpected error", Explanation = e.GetBaseException().Message}, 0, 0);
        }

        /// <summary>Shows a known error of the cell at (row, column) from the top-left calling cell.</summary>
        public void ShowErrorMessage(RexcelKnownException e, int row, int column)
        {
            AddError(new Error
            {
                Message = e.Message,
                Explanation = (e as ExplainedException)?.Explanation,
                Parameter = e is AttributeException attributeException ? GetParameter(attributeException) : null
            }, row, column);
        }

        public void ChangeTaskHelperVisibility()
        {
            var context = GetActiveWorkbookErrorContext();
            context.Execute(() => context.ChangeTaskHelperVisibility());
        }

        public void Refresh()
        {
            var context = GetActiveWorkbookErrorContext();
            context.Execute(context.Refresh);
        }

        /// <summary>
        /// The error the panel shows for a cell (A1 address, '$' ignored) of a sheet ("Sheet1" of the active
        /// workbook, or "[Book1]Sheet1"); null when the cell has none.
        /// </summary>
        public ErrorWithPagination GetError(string sheetName, string cellAddress)
        {
            if (!sheetName.StartsWith("["))
            {
                sheetName = "[" + ((Application)ExcelDnaUtil.Application).ActiveWorkbook.Name + "]" + sheetName;
            }

            var separator = sheetName.IndexOf(']');
            return GetWorkbookErrorContext(sheetName.Substring(1, separator - 1))
                .GetWorksheetErrorContext(sheetName.Substring(separator + 1))
                .GetError(cellAddress.Replace("$", ""));
        }

        private void AddError(Error error, int row, int column)
        {
            var caller = _currentCaller;
            if (caller == null)
            {
                return;
            }

            error.CallerAddress = ToAddress(caller.RowFirst, caller.ColumnFirst);
            error.CellAddress = ToAddress(caller.RowFirst + row, caller.ColumnFirst + column);
            error.DocumentationUrl = Configuration.Instance.GetDocumentationUrl();
            Update(_currentSheetName, (context, worksheetName) => context.AddError(worksheetName, error));
        }

        private static Parameter GetParameter(AttributeException e)
        {
            return new Parameter
            {
                Name = e.Attribute.Name,
                Description = e.Attribute.ShortDescription,
                Value = e.Value,
                SuggestedValue = (e as InvalidParameterException)?.SuggestedValue,
                AllowedValues = e.Attribute.AllowedValues
            };
        }

        /// <summary>Runs an operation on the context of a sheet named as Excel does: "[Book1]Sheet1".</summary>
        private void Update(string sheetName, Action<WorkbookErrorContext, string> action)
        {
            var separator = sheetName.IndexOf(']');
            var context = GetWorkbookErrorContext(sheetName.Substring(1, separator - 1));
            context.Execute(() => action(context, sheetName.Substring(separator + 1)));
        }

        private WorkbookErrorContext GetActiveWorkbookErrorContext()
        {
            return GetWorkbookErrorContext(((Application)ExcelDnaUtil.Application).ActiveWorkbook.Name);
        }

        private WorkbookErrorContext GetWorkbookErrorContext(string workbookName)
        {
            lock (_workbookErrorContexts)
            {
                if (!_workbookErrorContexts.TryGetValue(workbookName, out var context))
                {
                    var workbook = ((Application)ExcelDnaUtil.Application).Workbooks[workbookName];
                    context = new WorkbookErrorContext(workbook);
                    _workbookErrorContexts.Add(workbookName, context);
                }

                return context;
            }
        }

        private void OnWorkbookBeforeClose(Workbook workbook, ref bool cancel)
        {
            WorkbookErrorContext context;
            lock (_workbookErrorContexts)
            {
                if (!_workbookErrorContexts.TryGetValue(workbook.Name, out context))
                {
                    return;
                }

                _workbookErrorContexts.Remove(workbook.Name);
            }

            context.Execute(context.RemoveTaskHelper);
        }

        /// <summary>A1 address of a 0-based cell.</summary>
        private static string ToAddress(int row, int column)
        {
            var letters = "";
            for (var n = column + 1; n > 0; n = (n - 1) / 26)
            {
                letters = (char)('A' + (n - 1) % 26) + letters;
            }

            return letters + (row + 1);
        }
    }
}
