using System.Windows.Forms;

namespace BlotterTabs
{
    /// <summary>
    /// The area under a blotter's tab strip that holds one panel per tab; the tab strip shows the
    /// selected tab's panel (its AttachedControl) and hides the others. Double-buffered, as the
    /// tables it hosts repaint often.
    /// </summary>
    public class TabContentHost : Panel
    {
        public TabContentHost()
        {
            DoubleBuffered = true;
        }
    }
}
