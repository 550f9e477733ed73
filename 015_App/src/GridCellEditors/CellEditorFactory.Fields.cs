using System;
using System.Collections.Generic;
using App.Grid;

namespace GridCellEditors
{
    partial class CellEditorFactory
    {
        /// <summary>The cell the editor is made for (its text and value start the editor).</summary>
        public QuickTableControls.QuickTableCell Cell;

        /// <summary>Gives the value a value-list editor starts at for a row; null: the cell's value.</summary>
        public Func<ITableItem, object> ValueSelector;

        /// <summary>The steps of a numeric editor by value range.</summary>
        public List<AdvancedControls.NumericInterval> NumericIntervals;

        /// <summary>The kinds of instrument an instrument cell's picker lists (EditorKind 55; All unless set).</summary>
        public Actions.InstrumentTypeFlags InstrumentTypes;
    }
}
