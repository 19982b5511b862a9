// Stands in for Microsoft.Office.Interop.Excel (Excel's object model; not the real interop assembly): an in-memory
// Excel whose cells hold formulas and values, with the events the add-in subscribes to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDna.Integration;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_NewWorkbookEventHandler(Workbook Wb);
    public delegate void WorkbookEvents_SheetActivateEventHandler(object Sh);
    public delegate void WorkbookEvents_SheetDeactivateEventHandler(object Sh);
    public delegate void WorkbookEvents_SheetChangeEventHandler(object Sh, Range Target);

    public class Application
    {
        private static int _lastHwnd = 0x10000;

        internal Application()
        {
            // Hwnd is a number counted up from a fixed start for each Application here, whereas
            // Excel returns the handle of its main window.
            Hwnd = ++_lastHwnd;
            Workbooks = new Workbooks(this);
        }

        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        // No workbook is opened from a file here, so WorkbookOpen never fires and its handlers need not be kept.
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen { add { } remove { } }
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_NewWorkbookEventHandler NewWorkbook;

        public int Hwnd { get; }
        /// <summary>
        /// The version is a fixed string in this stub, whereas Excel reports the version of the
        /// running installation.
        /// </summary>
        public string Version => "16.0";
        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public dynamic ActiveSheet => ActiveWorkbook?.ActiveWorksheet;

        /// <summary>The top-left cell of the selection of the active sheet.</summary>
        public Range ActiveCell
        {
            get
            {
                var selection = ActiveWorkbook?.ActiveWorksheet.Selection;
                return selection == null ? null : new Range(selection.Worksheet, selection.Row, selection.Column, selection.Row, selection.Column);
            }
        }

        /// <summary>Recalculates every formula of every open workbook.</summary>
        public void CalculateFullRebuild()
        {
            ExcelStandIn.OnExcel(() =>
            {
                foreach (var sheet in Workbooks.SelectMany(w => w.Worksheets.Cast<Worksheet>()).ToList())
                {
                    sheet.Calculate();
                }
            });
        }

        internal void RaiseSheetSelectionChange(Worksheet sheet, Range target) => SheetSelectionChange?.Invoke(sheet, target);
        internal void RaiseWorkbookActivate(Workbook workbook) => WorkbookActivate?.Invoke(workbook);
        internal void RaiseWorkbookBeforeClose(Workbook workbook, ref bool cancel) => WorkbookBeforeClose?.Invoke(workbook, ref cancel);
        internal void RaiseNewWorkbook(Workbook workbook) => NewWorkbook?.Invoke(workbook);
    }

    public class Workbooks : IEnumerable<Workbook>
    {
        private readonly List<Workbook> _workbooks = new List<Workbook>();
        private readonly Application _application;
        private int _created;

        internal Workbooks(Application application)
        {
            _application = application;
        }

        /// <summary>
        /// A missing name or an index out of range throws a .NET exception from First or the list
        /// here, not the COM error that Excel raises.
        /// </summary>
        public Workbook this[object index] => index is string name
            ? _workbooks.First(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase))
            : _workbooks[Convert.ToInt32(index) - 1];

        /// <summary>A new workbook "BookN" with one sheet; it becomes the active workbook.</summary>
        public Workbook Add()
        {
            return ExcelStandIn.OnExcel(() =>
            {
                var workbook = new Workbook(_application, "Book" + ++_created);
                _workbooks.Add(workbook);
                _application.RaiseNewWorkbook(workbook);
                workbook.Activate();
                return workbook;
            });
        }

        internal void Remove(Workbook workbook)
        {
            _workbooks.Remove(workbook);
        }

        public IEnumerator<Workbook> GetEnumerator() => _workbooks.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Workbook
    {
        internal Workbook(Application application, string name)
        {
            Application = application;
            Name = name;
            Worksheets = new Sheets(this);
            Worksheets.Add();
        }

        public event WorkbookEvents_SheetActivateEventHandler SheetActivate;
        public event WorkbookEvents_SheetDeactivateEventHandler SheetDeactivate;
        public event WorkbookEvents_SheetChangeEventHandler SheetChange;

        internal Application Application { get; }
        public string Name { get; }
        public Sheets Worksheets { get; }
        public dynamic ActiveSheet => ActiveWorksheet;
        public dynamic CustomDocumentProperties { get; } = new DocumentProperties();
        internal Worksheet ActiveWorksheet { get; set; }

        public void Activate()
        {
            ExcelStandIn.OnExcel(() =>
            {
                if (Application.ActiveWorkbook != this)
                {
                    Application.ActiveWorkbook = this;
                    Application.RaiseWorkbookActivate(this);
                }
            });
        }

        /// <summary>Closes the workbook unless a WorkbookBeforeClose handler cancels it.</summary>
        public void Close()
        {
            ExcelStandIn.OnExcel(() =>
            {
                var cancel = false;
                Application.RaiseWorkbookBeforeClose(this, ref cancel);
                if (cancel)
                {
                    return;
                }
                Application.Workbooks.Remove(this);
                if (Application.ActiveWorkbook == this)
                {
                    Application.ActiveWorkbook = null;
                    Application.Workbooks.LastOrDefault()?.Activate();
                }
            });
        }

        internal void RaiseSheetActivate(Worksheet sheet) => SheetActivate?.Invoke(sheet);
        internal void RaiseSheetDeactivate(Worksheet sheet) => SheetDeactivate?.Invoke(sheet);

        internal void RaiseSheetChange(Worksheet sheet, Range target) => SheetChange?.Invoke(sheet, target);
    }

    public class DocumentProperty
    {
        internal DocumentProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        /// <summary>
        /// Value has no setter in this stub, whereas a document property's Value in Office can be
        /// written.
        /// </summary>
        public object Value { get; }
    }

    public class DocumentProperties : IEnumerable<DocumentProperty>
    {
        private readonly List<DocumentProperty> _properties = new List<DocumentProperty>();

        /// <summary>
        /// linkToContent and type are ignored here and the value is stored as given, whereas Office
        /// uses type to set the kind of the property.
        /// </summary>
        public DocumentProperty Add(string name, bool linkToContent, int type, object value)
        {
            var property = new DocumentProperty(name, value);
            _properties.Add(property);
            return property;
        }

        public IEnumerator<DocumentProperty> GetEnumerator() => _properties.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Sheets : IEnumerable
    {
        private readonly List<Worksheet> _sheets = new List<Worksheet>();
        private readonly Workbook _workbook;
        private int _created;

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        /// <summary>
        /// Sheets are found only by name here, whereas Excel's Sheets also accepts a 1-based
        /// number.
        /// </summary>
        public Worksheet this[string name] => _sheets.First(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>A new sheet "SheetN"; it becomes the active sheet.</summary>
        public Worksheet Add()
        {
            return ExcelStandIn.OnExcel(() =>
            {
                var sheet = new Worksheet(_workbook, "Sheet" + ++_created);
                // The new sheet is appended after all the others here, whereas Excel's
                // Worksheets.Add with no arguments inserts it before the active sheet.
                _sheets.Add(sheet);
                sheet.Activate();
                return sheet;
            });
        }

        public IEnumerator GetEnumerator() => _sheets.ToList().GetEnumerator();
    }

    public class Worksheet
    {
        private static readonly Dictionary<IntPtr, Worksheet> ById = new Dictionary<IntPtr, Worksheet>();
        internal readonly Dictionary<(int Row, int Column), Cell> CellMap = new Dictionary<(int Row, int Column), Cell>();

        internal Worksheet(Workbook workbook, string name)
        {
            Parent = workbook;
            Name = name;
            Range = new RangeIndexer(this);
            Selection = new Range(this, 1, 1, 1, 1);
            lock (ById)
            {
                Id = new IntPtr(ById.Count + 1);
                ById.Add(Id, this);
            }
        }

        public string Name { get; }
        public Workbook Parent { get; }
        public RangeIndexer Range { get; }
        internal IntPtr Id { get; }
        internal Range Selection { get; set; }

        /// <summary>Recalculates the formulas of the sheet, row by row.</summary>
        public void Calculate()
        {
            ExcelStandIn.OnExcel(() =>
            {
                // Formulas are evaluated in row-then-column order, not in the dependency order
                // that Excel's calculation follows.
                foreach (var pair in CellMap.Where(p => p.Value.Formula != null).OrderBy(p => p.Key.Row).ThenBy(p => p.Key.Column).ToList())
                {
                    Evaluate(pair.Key.Row, pair.Key.Column, pair.Value);
                }
            });
        }

        public void Activate()
        {
            ExcelStandIn.OnExcel(() =>
            {
                var previous = Parent.ActiveWorksheet;
                if (previous == this)
                {
                    return;
                }
                Parent.ActiveWorksheet = this;
                if (previous != null)
                {
                    Parent.RaiseSheetDeactivate(previous);
                }
                Parent.RaiseSheetActivate(this);
            });
        }

        internal static Worksheet FromId(IntPtr id)
        {
            lock (ById)
            {
                return ById[id];
            }
        }

        /// <summary>The value shown in a cell: its constant, the top-left of its own result, or its part of a spilled result.</summary>
        internal object ValueAt(int row, int column)
        {
            if (CellMap.TryGetValue((row, column), out var cell))
            {
                return cell.Grid[0, 0];
            }
            foreach (var pair in CellMap)
            {
                var grid = pair.Value.Grid;
                int r = row - pair.Key.Row, c = column - pair.Key.Column;
                if (r >= 0 && c >= 0 && r < grid.GetLength(0) && c < grid.GetLength(1))
                {
                    return grid[r, c];
                }
            }
            return null;
        }

        /// <summary>Puts a formula ("=...") or a constant into a cell and calculates it.</summary>
        internal void SetContent(int row, int column, object content)
        {
            if (content == null || content as string == "")
            {
                CellMap.Remove((row, column));
                return;
            }
            var text = content as string;
            var cell = new Cell();
            if (text != null && text.Length > 1 && text[0] == '=')
            {
                cell.Formula = text;
            }
            else
            {
                cell.Grid = new[,] { { text != null ? Formula.ParseConstant(text) : content } };
            }
            CellMap[(row, column)] = cell;
            // Only the written cell is evaluated here and no other formula cell is recalculated,
            // whereas Excel in automatic calculation mode also recalculates the formulas that
            // depend on the changed cell.
            if (cell.Formula != null)
            {
                Evaluate(row, column, cell);
            }
        }

        internal void Evaluate(int row, int column, Cell cell)
        {
            var caller = ExcelStandIn.Caller;
            ExcelStandIn.Caller = new ExcelReference(row - 1, column - 1, Id);
            try
            {
                cell.Grid = Formula.Evaluate(cell.Formula);
            }
            finally
            {
                ExcelStandIn.Caller = caller;
            }
        }
    }

    internal class Cell
    {
        public string Formula;
        public object[,] Grid = { { null } };
    }

    public class RangeIndexer
    {
        /// <summary>
        /// Only A1-style cells are accepted, singly or as two joined by a colon, and rows and
        /// columns have no upper bound. Excel also takes names, whole rows or columns and
        /// comma-separated lists, and it rejects addresses beyond its grid.
        /// </summary>
        private static readonly Regex CellPattern = new Regex(@"^\$?([A-Za-z]{1,3})\$?([0-9]+)$");
        private readonly Worksheet _sheet;

        internal RangeIndexer(Worksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>"A1", "$B$2" or "A1:C3".</summary>
        public Range this[object Cell1]
        {
            get
            {
                var parts = ((string)Cell1).Split(':');
                var first = Parse(parts[0]);
                var last = parts.Length > 1 ? Parse(parts[1]) : first;
                return new Range(_sheet, Math.Min(first.Row, last.Row), Math.Min(first.Column, last.Column),
                    Math.Max(first.Row, last.Row), Math.Max(first.Column, last.Column));
            }
        }

        private static (int Row, int Column) Parse(string address)
        {
            var match = CellPattern.Match(address.Trim());
            if (!match.Success)
            {
                throw new ArgumentException("Not a cell address: " + address);
            }
            var column = match.Groups[1].Value.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            return (int.Parse(match.Groups[2].Value), column);
        }
    }

    public class Range
    {
        private enum Kind
        {
            Cells,
            Rows,
            Columns
        }

        private readonly Kind _kind;

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn)
            : this(sheet, row, column, lastRow, lastColumn, Kind.Cells)
        {
        }

        private Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn, Kind kind)
        {
            Worksheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
            _kind = kind;
        }

        internal Worksheet Worksheet { get; }
        public int Row { get; }
        public int Column { get; }
        internal int LastRow { get; }
        internal int LastColumn { get; }
        public Range Rows => new Range(Worksheet, Row, Column, LastRow, LastColumn, Kind.Rows);
        public Range Columns => new Range(Worksheet, Row, Column, LastRow, LastColumn, Kind.Columns);
        private int RowCount => LastRow - Row + 1;
        private int ColumnCount => LastColumn - Column + 1;
        public int Count => _kind == Kind.Rows ? RowCount : _kind == Kind.Columns ? ColumnCount : RowCount * ColumnCount;

        public string Address => CellAddress(Row, Column) + (RowCount * ColumnCount == 1 ? "" : ":" + CellAddress(LastRow, LastColumn));

        /// <summary>The formula of each cell; a constant as its text; "" for an empty cell.</summary>
        public dynamic Formula
        {
            get => Read((r, c) => Worksheet.CellMap.TryGetValue((r, c), out var cell)
                ? cell.Formula ?? ExcelStandIn.Text(cell.Grid[0, 0])
                : "");
            // The same value goes into every cell of the range, so an array is stored whole as
            // each cell's constant, whereas Excel spreads its elements across the cells.
            set => Write((object)value);
        }

        /// <summary>The value of each cell.</summary>
        public dynamic Value => Read(Worksheet.ValueAt);

        internal static string CellAddress(int row, int column)
        {
            var letters = "";
            for (; column > 0; column = (column - 1) / 26)
            {
                letters = (char)('A' + (column - 1) % 26) + letters;
            }
            return "$" + letters + "$" + row.ToString(CultureInfo.InvariantCulture);
        }

        // A single cell reads as a value; more cells as a 1-based object[,], as the interop does.
        private object Read(Func<int, int, object> read)
        {
            if (RowCount * ColumnCount == 1)
            {
                return read(Row, Column);
            }
            var values = (object[,])Array.CreateInstance(typeof(object), new[] { RowCount, ColumnCount }, new[] { 1, 1 });
            for (var r = 0; r < RowCount; r++)
            {
                for (var c = 0; c < ColumnCount; c++)
                {
                    values[r + 1, c + 1] = read(Row + r, Column + c);
                }
            }
            return values;
        }

        private void Write(object value)
        {
            ExcelStandIn.OnExcel(() =>
            {
                for (var r = 0; r < RowCount; r++)
                {
                    for (var c = 0; c < ColumnCount; c++)
                    {
                        Worksheet.SetContent(Row + r, Column + c, value);
                    }
                }
                Worksheet.Parent.RaiseSheetChange(Worksheet, this);
            });
        }
    }
}
