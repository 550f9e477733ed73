using System.Drawing;

namespace QuickTableControls
{
    public partial class QuickTableColumn
    {
        /// <summary>
        /// A filter command: parameters are the column, the filter's item (the localized "less/more/before/after"
        /// or a checklist value) and its value, applied as the column's SetFilter command applies them.
        /// </summary>
        public void ProcessCommand(com.TalnoNor.Trading.controls.QuickTableFilterExecutorCommand command, params object[] parameters)
        {
            ProcessCommand(com.TalnoNor.Trading.controls.QuickTableColumnCommand.SetFilter, parameters);
        }

        /// <summary>
        /// The column's cell button (the time-frame list's remove-row button): drawn in the column's cells and
        /// given the mouse-downs on them, through the column's handler and renderer.
        /// </summary>
        public GridCellEditors.ButtonPainter rta
        {
            get { return (Handler as ButtonPainterHandler)?.Painter2; }
            set
            {
                Handler = value == null ? null : new ButtonPainterHandler(value);
                CellRenderer = Handler;
            }
        }

        /// <summary>The values are right-aligned (the older aggressor balance panel's RightAligned: Alignment Right).</summary>
        public bool qzx
        {
            get { return Alignment == AccountSelection.ColumnAlignment.Right; }
            set { Alignment = value ? AccountSelection.ColumnAlignment.Right : AccountSelection.ColumnAlignment.Left; }
        }
    }
}
