/*
 * Cell, column and row records that describe a table's contents and layout. A row owns its cells
 * in a list, while cells and columns each carry a tooltip and a display rectangle. All members are
 * plain properties with no logic.
 */
using System.Drawing;
using System.Reflection;

namespace ClientApi.executors.quicktables.model.TableDataModel
{
    /// <summary>
    /// Cell
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal class CellData
    {
        public string GUID { get; set; }
        public object Value { get; set; }
        public bool ReadOnly { get; set; }
        public string ToolTip { get; set; }
        /// <summary>
        /// The on-screen bounds of the cell, held as a System.Drawing rectangle.
        /// </summary>
        public Rectangle DisplayRectangle { get; set; }
    }

    /// <summary>
    /// Column
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal class ColumnData
    {
        public int DisplayIndex { get; set; }
        public string HeaderKey { get; set; }
        public string HeaderText { get; set; }
        public string ToolTip { get; set; }
        public Rectangle DisplayRectangle { get; set; }
    }

    /// <summary>
    /// Line
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal class RowData
    {
        public string GUID { get; set; }
        public bool Selectable { get; set; }
        public string GroupValue { get; set; }
        /// <summary>
        /// The cell list is created with the row and cannot be replaced from outside the class, so
        /// callers add cells to it in place.
        /// </summary>
        public System.Collections.Generic.List<CellData> CellsData { get; private set; } = new System.Collections.Generic.List<CellData>();
    }
}
