using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// The strip across the top of a panel that holds its symbol lookup and tool buttons.
    /// </summary>
    public class HeaderPanel : Panel
    {
        public HeaderPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
