using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A plain panel of the themed forms; the forms set its colours from the theme themselves.
    /// </summary>
    public class ThemedPanel : Panel
    {
        public ThemedPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
