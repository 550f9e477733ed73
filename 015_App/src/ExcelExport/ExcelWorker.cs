using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ExcelExport
{
    /// <summary>
    /// Writes a report into a new Excel workbook through Excel's automation objects (late bound, so nothing of
    /// Excel is needed to build): one worksheet, rows of cells from a given row and column, bold headers,
    /// borders, alignment and text-formatted columns; rows and columns are 1-based as in Excel. Where Excel is not
    /// installed, Connect fails and nothing is written.
    /// </summary>
    public class ExcelWorker
    {
        private const int xlLeft = -4131;
        private const int xlContinuous = 1;

        private object application;
        private object workbook;
        private object worksheet;

        /// <summary>Starts Excel with a new workbook whose active sheet gets the given name.</summary>
        public bool Connect(string workbookName, string sheetName, bool visible)
        {
            Type excelType = Type.GetTypeFromProgID("Excel.Application");
            if (excelType == null)
                return false;
            try
            {
                application = Activator.CreateInstance(excelType);
                SetProperty(application, "Visible", visible);
                workbook = Invoke(GetProperty(application, "Workbooks"), "Add");
                worksheet = GetProperty(workbook, "ActiveSheet");
                if (!string.IsNullOrEmpty(sheetName))
                    SetProperty(worksheet, "Name", sheetName);
                if (!string.IsNullOrEmpty(workbookName))
                    SetProperty(workbook, "Title", workbookName);
                return true;
            }
            catch
            {
                Disconnect();
                return false;
            }
        }

        /// <summary>
        /// Writes the values of one row from startColumn on; a value whose visible flag is false is left out and
        /// the next shown value takes its place.
        /// </summary>
        public void FillRow(object[] values, int row, int startColumn, bool[] visible)
        {
            if (worksheet == null || values == null)
                return;
            int column = startColumn;
            for (int i = 0; i < values.Length; i++)
            {
                if (visible != null && i < visible.Length && !visible[i])
                    continue;
                SetProperty(Cell(row, column), "Value", values[i] ?? string.Empty);
                column++;
            }
        }

        public void SetBold(int fromRow, int fromColumn, int toRow, int toColumn, bool bold)
        {
            object range = Range(fromRow, fromColumn, toRow, toColumn);
            if (range != null)
                SetProperty(GetProperty(range, "Font"), "Bold", bold);
        }

        /// <summary>Aligns a whole column to the left (the column index as the report counts its columns, from 0).</summary>
        public void ColumnLeftAllign(int columnIndex)
        {
            object column = Column(columnIndex + 1);
            if (column != null)
                SetProperty(column, "HorizontalAlignment", xlLeft);
        }

        public void DrawBorders(int fromRow, int fromColumn, int toRow, int toColumn)
        {
            object range = Range(fromRow, fromColumn, toRow, toColumn);
            if (range != null)
                SetProperty(GetProperty(range, "Borders"), "LineStyle", xlContinuous);
        }

        public void SetAlignment(int row, int column, ExcelAlignment alignment)
        {
            object cell = Cell(row, column);
            if (cell != null)
                SetProperty(cell, "HorizontalAlignment", (int)alignment);
        }

        /// <summary>Formats a column (1-based) as text, so that Excel keeps its values as written.</summary>
        public void SetColumnTextFormat(int column)
        {
            object range = Column(column);
            if (range != null)
                SetProperty(range, "NumberFormat", "@");
        }

        public void SetVisible(bool visible)
        {
            if (application == null)
                return;
            SetProperty(application, "Visible", visible);
            // A shown workbook is left to the user: Excel stays open after the worker lets it go.
            SetProperty(application, "UserControl", visible);
        }

        /// <summary>Lets go of Excel's objects; Excel itself stays open if it was made visible.</summary>
        public void Disconnect()
        {
            Release(ref worksheet);
            Release(ref workbook);
            Release(ref application);
        }

        private object Cell(int row, int column)
        {
            if (worksheet == null)
                return null;
            return GetProperty(GetProperty(worksheet, "Cells"), "Item", Math.Max(row, 1), Math.Max(column, 1));
        }

        private object Column(int column)
        {
            if (worksheet == null)
                return null;
            return GetProperty(GetProperty(worksheet, "Columns"), "Item", Math.Max(column, 1));
        }

        private object Range(int fromRow, int fromColumn, int toRow, int toColumn)
        {
            if (worksheet == null)
                return null;
            return GetProperty(worksheet, "Range", Cell(fromRow, fromColumn), Cell(toRow, Math.Max(toColumn, fromColumn)));
        }

        private static object GetProperty(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, args);
        }

        private static void SetProperty(object target, string name, object value)
        {
            target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, new[] { value });
        }

        private static object Invoke(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
        }

        private static void Release(ref object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
                Marshal.ReleaseComObject(comObject);
            comObject = null;
        }
    }
}
