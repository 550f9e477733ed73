using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// The panel the dividends calendar puts its table in (docked to fill the content under the calendar); the
    /// table draws its own "no items" text, so the panel only holds it.
    /// </summary>
    public class NoItemsToolStripEx : Panel
    {
        public NoItemsToolStripEx()
        {
            DoubleBuffered = true;
        }
    }
}
