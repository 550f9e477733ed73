using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A panel that holds the content part of a control; drawn double-buffered.
    /// </summary>
    public class ContentPanel : Panel
    {
        public ContentPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
