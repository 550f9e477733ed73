using System.Collections.Generic;

namespace Charting
{
    /// <summary>
    /// Orders price labels by price, so higher labels are drawn last and overlap the lower ones.
    /// </summary>
    public class PointerComparer : IComparer<PriceLabel>
    {
        public int Compare(PriceLabel x, PriceLabel y)
        {
            if (x == null || y == null)
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            return x.Price.CompareTo(y.Price);
        }
    }
}
