using System.Collections;
using ChartStyles;

namespace Controls2
{
    /// <summary>
    /// Orders settings (PropertyItem) as their editors are laid out: by group index, then by their place in the
    /// group (SortIndex). Anything that is not a setting keeps its place.
    /// </summary>
    public class ControlOrderComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            PropertyItem a = x as PropertyItem;
            PropertyItem b = y as PropertyItem;
            if (a == null || b == null)
            {
                return 0;
            }
            int result = a.GroupIndex.CompareTo(b.GroupIndex);
            return result != 0 ? result : a.SortIndex.CompareTo(b.SortIndex);
        }
    }
}
