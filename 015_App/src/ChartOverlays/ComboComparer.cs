using System.Collections;

namespace ChartOverlays
{
    /// <summary>Orders the overlay screen's source types (their numbers) ascending before the combo lists them.</summary>
    public class ComboComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return Comparer.Default.Compare(x, y);
        }
    }
}
