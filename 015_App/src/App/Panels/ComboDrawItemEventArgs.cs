using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// A combo box item being drawn, as the chart panel's drawing style combo paints it: whether the item is the
    /// selected one, and whether it is drawn in the box itself (the closed combo shows the chosen item's icon only).
    /// </summary>
    public class ComboDrawItemEventArgs : DrawItemEventArgs
    {
        public ComboDrawItemEventArgs(Graphics graphics, Font font, Rectangle rect, int index, DrawItemState state, Color foreColor, Color backColor)
            : base(graphics, font, rect, index, state, foreColor, backColor)
        {
        }

        public bool IsSelected()
        {
            return (State & DrawItemState.Selected) != 0;
        }

        /// <summary>The item drawn in the combo's own box (its edit part), not in the drop-down list.</summary>
        public bool IsFirstStatusItem()
        {
            return (State & DrawItemState.ComboBoxEdit) != 0;
        }
    }
}
