using System.Drawing;
using System.Windows.Forms;

namespace AdvancedControls
{
    /// <summary>
    /// Draw-item arguments of an owner-drawn AdvancedComboBox: whether the item is drawn on the
    /// combo's own face or in its drop-down list, whether it is the hovered row, and the typed
    /// text the list is filtered by.
    /// </summary>
    public class CustomDrawEventArgs : DrawItemEventArgs
    {
        public bool IsEditArea { get; }

        public bool IsSelected { get; }

        public string SearchPattern { get; }

        public CustomDrawEventArgs(Graphics graphics, Font font, Rectangle bounds, int index, DrawItemState state, Color foreColor, Color backColor, bool isEditArea, bool isSelected, string searchPattern = null)
            : base(graphics, font, bounds, index, state, foreColor, backColor)
        {
            IsEditArea = isEditArea;
            IsSelected = isSelected;
            SearchPattern = searchPattern;
        }
    }
}
