using System.Windows.Forms;

namespace TradingIdeas2
{
    /// <summary>
    /// A plain panel drawn flat (no border), double-buffered: the idea card's collapse strip, which shows
    /// the expand/collapse image as its background.
    /// </summary>
    public class FlatPanel : Panel
    {
        public FlatPanel()
        {
            BorderStyle = BorderStyle.None;
            DoubleBuffered = true;
        }
    }
}
