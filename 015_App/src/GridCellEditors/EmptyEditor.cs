using System.Windows.Forms;

namespace GridCellEditors
{
    /// <summary>
    /// The editor of a link cell (kind 51): the click already reported the cell's value, so there is
    /// nothing to edit in place; an empty control takes the editor's place until it loses the focus.
    /// </summary>
    public class EmptyEditor : Control
    {
        public EmptyEditor()
        {
            SetStyle(ControlStyles.Selectable, true);
        }
    }
}
