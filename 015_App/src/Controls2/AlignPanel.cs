using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A panel that holds a row of a dialog (buttons, an info block); the dialog docks it and paints on it.
    /// </summary>
    public class AlignPanel : Panel
    {
        public AlignPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
