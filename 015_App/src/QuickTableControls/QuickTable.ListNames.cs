using System.Drawing;
using System.Windows.Forms;
using GridCellEditors;

namespace QuickTableControls
{
    public partial class QuickTable
    {
        // The time-frame favourites list's names for the table's settings. The switches it sets (a one-column
        // pop-up list without header) have no readable counterpart known here: they are held as set.
        public GridAlignment qwv { get; set; }

        public bool rde { get; set; }

        public bool qwl { get; set; }

        public bool qwj { get; set; }

        public bool ram { get; set; }

        public bool rbf { get; set; }

        public GridFlags arqe { get; set; }

        /// <summary>The table area's back colour (held; the list sets the control's BackColor to the same colour).</summary>
        public Color arqn { get; set; }

        /// <summary>The rows' default back colour: the colour the table's rows are drawn on.</summary>
        public Color arqo
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        /// <summary>
        /// Where the last click landed: Service when on a row's cell (HitTest's body area with a row and a
        /// column) and not on the column's cell button (a column's rta), else Option0 (header, empty area,
        /// scroll bars, or the button).
        /// </summary>
        public GridSortOrder arrl
        {
            get
            {
                Point point = PointToClient(Cursor.Position);
                HitTestInfo2 hit = HitTest(point);
                if (hit == null || hit.Area != HitArea.Body || hit.RowIndex < 0 || hit.ColumnIndex < 0 || hit.ColumnIndex >= tableColumns.Count)
                    return GridSortOrder.Option0;
                ButtonPainter button = tableColumns[hit.ColumnIndex].rta;
                if (button != null && button.IsOverAdditionButton(new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0)))
                    return GridSortOrder.Option0;
                return GridSortOrder.Service;
            }
        }
    }
}
