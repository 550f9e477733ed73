using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A panel drawn through a back buffer and redrawn whole on resize, so its children and painting do not flicker.
    /// </summary>
    public class DoubleBufferedPanel : Panel
    {
        public DoubleBufferedPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
