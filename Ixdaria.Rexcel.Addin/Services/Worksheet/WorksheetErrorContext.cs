using System;
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model;
using Microsoft.Office.Interop.Excel;
using Error = Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model.Error;
using ExcelWorksheet = Microsoft.Office.Interop.Excel.Worksheet;

namespace Ixdaria.Rexcel.Addin.Services.Worksheet
{
    /// <summary>
    /// Errors of one worksheet, one per cell (A1 addresses without '$'), in the order they appeared, and the
    /// formulas calculated since the last change of the worksheet.
    /// </summary>
    public class WorksheetErrorContext
    {
        private readonly object _lock = new object();
        private readonly List<Error> _errors = new List<Error>();
        private readonly HashSet<string> _executionList = new HashSet<string>();

        public event EventHandler ContextChanged;

        public string Name { get; set; }

        public WorksheetErrorContext(ExcelWorksheet worksheet)
        {
            Name = worksheet.Name;
            // SheetChange is a workbook event that fires for every sheet, so OnSheetChange filters
            // by Name.
            worksheet.Parent.SheetChange += OnSheetChange;
        }

        public ErrorWithPagination AddError(Error error)
        {
            lock (_lock)
            {
                // There is one error per cell. A newer error for a cell replaces the old one in
                // place and keeps its position. Otherwise it is appended.
                var index = _errors.FindIndex(e => e.CellAddress == error.CellAddress);
                if (index < 0)
                {
                    _errors.Add(error);
                    index = _errors.Count - 1;
                }
                else
                {
                    _errors[index] = error;
                }

                return Paginate(index);
            }
        }

        public void AddCurrentExecutionAddress(string cellAddress)
        {
            lock (_lock)
            {
                _executionList.Add(cellAddress);
            }
        }

        public bool RemoveErrorByCallerAddress(string cellAddress)
        {
            lock (_lock)
            {
                // This matches on CallerAddress, not CellAddress, and returns true if at least one
                // error was removed.
                return _errors.RemoveAll(e => e.CallerAddress == cellAddress) > 0;
            }
        }

        public ErrorWithPagination GetError(string cellAddress)
        {
            lock (_lock)
            {
                var index = _errors.FindIndex(e => e.CellAddress == cellAddress);
                return index < 0 ? null : Paginate(index);
            }
        }

        public ErrorWithPagination GetFirstError()
        {
            lock (_lock)
            {
                return _errors.Count == 0 ? null : Paginate(0);
            }
        }

        public string GetCellAddressByIndex(int index)
        {
            lock (_lock)
            {
                return index >= 0 && index < _errors.Count ? _errors[index].CellAddress : null;
            }
        }

        public void RemoveAllErrors()
        {
            lock (_lock)
            {
                _errors.Clear();
            }
        }

        public void ClearExecutionList()
        {
            lock (_lock)
            {
                _executionList.Clear();
            }
        }

        private ErrorWithPagination Paginate(int index)
        {
            // Index is 1-based for display. With three errors, position 0 gives Index 1, Count 3.
            return new ErrorWithPagination {Error = _errors[index], Index = index + 1, Count = _errors.Count};
        }

        /// <summary>Drops the errors of the changed cells whose formula was not calculated since the last change (cleared or overwritten).</summary>
        private void OnSheetChange(object sheet, Range target)
        {
            if (!(sheet is ExcelWorksheet worksheet) || worksheet.Name != Name)
            {
                return;
            }

            int removed;
            lock (_lock)
            {
                // An error stays if its caller was calculated since the last change, or if the
                // caller lies outside the changed range. The execution list then restarts for the
                // next change.
                removed = _errors.RemoveAll(e => !_executionList.Contains(e.CallerAddress) && IsInRange(e.CallerAddress, target));
                _executionList.Clear();
            }

            if (removed > 0)
            {
                // The event is raised outside the lock, so handlers can call back into this
                // context.
                ContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The letters give the column in base 26 (A=1, Z=26, AA=27, AB=28) and the rest gives the
        /// row: C5 is column 3, row 5. A range covers Row to Row + Rows.Count - 1. An address
        /// without a row number makes int.Parse throw.
        /// </summary>
        private static bool IsInRange(string cellAddress, Range range)
        {
            var column = 0;
            var i = 0;
            for (; i < cellAddress.Length && char.IsLetter(cellAddress[i]); i++)
            {
                column = column * 26 + char.ToUpperInvariant(cellAddress[i]) - 'A' + 1;
            }

            var row = int.Parse(cellAddress.Substring(i));
            return row >= range.Row && row < range.Row + range.Rows.Count
                && column >= range.Column && column < range.Column + range.Columns.Count;
        }
    }
}
