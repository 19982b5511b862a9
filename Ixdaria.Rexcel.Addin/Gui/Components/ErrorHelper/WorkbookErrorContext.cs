/*
 * Tracks errors per worksheet for one workbook and decides what the error helper task pane shows.
 * Errors for each sheet live in a WorksheetErrorContext kept in a dictionary under the sheet name,
 * and one context is held as current. Additions, removals, sheet activation and context changes
 * all lead to ShowNextError, which shows the error at the active cell, else a given error, else
 * the sheet's first error, and otherwise a success message. Clicks on the page's navigation are
 * turned into a cell address and raised again as DisplayedErrorChanged.
 */
using System.Collections.Generic;
using ExcelDna.Integration.CustomUI;
using Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model;
using Microsoft.Office.Interop.Excel;
using Ixdaria.Rexcel.Addin.Services.Worksheet;
using Error = Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model.Error;

namespace Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper
{
    public partial class WorkbookErrorContext
    {
        public delegate void DisplayedErrorChangedEventHandler(object sender, string address);
        public event DisplayedErrorChangedEventHandler DisplayedErrorChanged;
        private Workbook Workbook { get; }
        private readonly ErrorHelperWebComponent _errorHelperWebComponent;
        private readonly Dictionary<string, WorksheetErrorContext> _worksheetErrorContexts;
        private WorksheetErrorContext _currentWorksheetErrorContext;
        private CustomTaskPane _errorHelperTaskPane;
        private readonly double _scaleFactor;

        public void AddError(string worksheetName, Error error)
        {
            var worksheetErrorContext = GetWorksheetErrorContext(worksheetName);
            var errorWithPagination = worksheetErrorContext.AddError(error);
            // Only errors on the current sheet update the pane at once; errors on other sheets are
            // stored and appear when that sheet is activated.
            if (worksheetErrorContext.Equals(_currentWorksheetErrorContext))
            {
                ShowNextError(errorWithPagination);
            }
        }

        public void SetCurrentExecutionContext(string worksheetName, string cellAddress)
        {
            var worksheetErrorContext = GetWorksheetErrorContext(worksheetName);
            // The address is recorded before any error whose caller is that cell is removed, and
            // the pane is refreshed only when something was removed.
            worksheetErrorContext.AddCurrentExecutionAddress(cellAddress);
            var isAddressErrorRemoved = worksheetErrorContext.RemoveErrorByCallerAddress(cellAddress);
            if (isAddressErrorRemoved)
            {
                // ShowNextError reads the current sheet's context, which need not be the sheet
                // named by worksheetName.
                ShowNextError();
            }
        }

        public void ChangeTaskHelperVisibility(bool? showTaskHelper = null)
        {
            // The scale is pushed to the page on every call, whether the pane is being shown or
            // hidden.
            _errorHelperWebComponent.SetScale(_scaleFactor);
            // A null argument toggles the present visibility; true or false sets it directly.
            var shouldDisplayTaskHelper = showTaskHelper ?? !_errorHelperTaskPane.Visible;

            if (shouldDisplayTaskHelper)
            {
                // The content is updated before the pane is made visible, so it opens on the
                // current error.
                ShowNextError();
            }

            _errorHelperTaskPane.Visible = shouldDisplayTaskHelper;
        }

        public void RemoveTaskHelper()
        {
            if (_errorHelperTaskPane == null)
            {
                return;
            }
            _errorHelperTaskPane.Delete();
            // Clearing the reference makes a second call return early; ChangeTaskHelperVisibility
            // reads the pane without a null check and needs it to still exist.
            _errorHelperTaskPane = null;
        }

        public void Refresh()
        {
            _errorHelperWebComponent.RefreshWebPage();
        }

        private void OnSheetActivate(object sender)
        {
            // Sheets that are not worksheets, such as chart sheets, are ignored.
            if (!(sender is Worksheet worksheet))
            {
                return;
            }

            SetCurrentWorksheet(worksheet, true);
            ShowNextError();
        }

        private void OnSheetDeactivate(object sender)
        {
            if (!(sender is Worksheet worksheet))
            {
                return;
            }

            SetCurrentWorksheet(worksheet, false);
        }

        private void ShowErrorIfExists(string cellAddress)
        {
            var error = _currentWorksheetErrorContext.GetError(cellAddress);
            if (error != null)
            {
                _errorHelperWebComponent.ShowError(error);
            }
        }

        private void ShowNextError(ErrorWithPagination error = null)
        {
            // Example: if the active cell has no error, an error just added is shown; with
            // neither, the first error of the sheet is shown.
            var activeCellError = _currentWorksheetErrorContext.GetError(GetActiveCellAddress()) ??
                                  error ?? 
                                  _currentWorksheetErrorContext.GetFirstError();
            if (activeCellError != null)
            {
                _errorHelperWebComponent.ShowError(activeCellError);
            }
            else
            {
                _errorHelperWebComponent.ShowSuccessMessage();
            }
        }

        private WorksheetErrorContext CreateNewWorksheetContext(Worksheet worksheet)
        {
            var worksheetErrorContext = new WorksheetErrorContext(worksheet);
            worksheetErrorContext.ContextChanged += OnContextChanged;
            // Contexts are keyed by sheet name, and Add throws if a context with that name is
            // already stored.
            _worksheetErrorContexts.Add(worksheet.Name, worksheetErrorContext);
            return worksheetErrorContext;
        }

        private void OnContextChanged(object sender, System.EventArgs e)
        {
            ShowNextError();
        }

        private void OnNavigationClick(object sender, int index)
        {
            // The page's index is shifted down by one before the lookup, so index 1 maps to
            // position 0.
            var address = _currentWorksheetErrorContext.GetCellAddressByIndex(index - 1);
            ShowErrorIfExists(address);
            // The event is raised with the address even when no error was found there.
            DisplayedErrorChanged?.Invoke(this, address);
        }

        private void ChangeCurrentWorksheetName(string worksheetName)
        {
            // The entry is removed under the old name and added under the new one because a
            // dictionary key cannot be changed in place; Add throws if another context already
            // uses the new name.
            _worksheetErrorContexts.Remove(_currentWorksheetErrorContext.Name);
            _currentWorksheetErrorContext.Name = worksheetName;
            _worksheetErrorContexts.Add(worksheetName, _currentWorksheetErrorContext);
        }

        public void RemoveAllErrors()
        {
            // Only the current sheet's errors are cleared, but the success message is shown even
            // when there is no current context.
            _currentWorksheetErrorContext?.RemoveAllErrors();
            _errorHelperWebComponent.ShowSuccessMessage();
        }

        public void ClearCurrentExecutionContext()
        {
            _currentWorksheetErrorContext?.ClearExecutionList();
        }
    }
}
