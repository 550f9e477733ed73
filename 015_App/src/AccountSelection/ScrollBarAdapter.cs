using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>
    /// The vertical scroll bar the grouped grid puts in place of the grid's own, so that the grid sets
    /// its range itself (the rows hidden in collapsed groups do not count); it scrolls the grid through
    /// the grid's own scroll handler.
    /// </summary>
    public class ScrollBarAdapter : VScrollBar
    {
        public void SetMinimum(int value) { Minimum = value; }
        public void SetMaximum(int value) { Maximum = value; }
        public void SetSmallChange(int value) { SmallChange = value; }
        public void SetLargeChange(int value) { LargeChange = value; }

        public void AddScrollHandler(ScrollEventHandler handler)
        {
            Scroll += handler;
        }
    }
}
