using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The area of a dialog that holds its confirm buttons (OK, Cancel ...), with a separator line along its top edge in
    /// the theme's confirm-area colours.
    /// </summary>
    public class ConfirmationAreaPanel : Panel
    {
        public ConfirmationAreaPanel()
        {
            AreaSeparator = new ConfirmationAreaSeparator { Dock = DockStyle.Top };
            Controls.Add(AreaSeparator);
        }

        public ConfirmationAreaSeparator AreaSeparator { get; }
    }
}
