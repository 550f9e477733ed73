using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A plain panel the order entry lays its rows on (risk details, separators); drawn double-buffered.
    /// </summary>
    public class CustomPanel : Panel
    {
        public CustomPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
