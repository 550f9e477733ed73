using System.Windows.Forms;

namespace AdvancedControls
{
    /// <summary>
    /// The inner auto-scroll panel of AdvancedScrollablePanel that holds the content.
    /// </summary>
    public class ScrollContentPanel : Panel
    {
        public ScrollContentPanel()
        {
            DoubleBuffered = true;
        }
    }
}
