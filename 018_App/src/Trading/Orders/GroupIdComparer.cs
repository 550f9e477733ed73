using System.Collections.Generic;

namespace Trading.Orders
{
    internal class GroupIdComparer : IComparer<ap.CacheGroup>
    {
        /// <summary>
        /// Orders groups by the id in bajw. The long difference is cast to int, so ids more than
        /// int.MaxValue apart can wrap and sort the wrong way.
        /// </summary>
        public int Compare(ap.CacheGroup x, ap.CacheGroup y)
        {
            return (int)((long)x.bajw - (long)y.bajw);
        }
    }
}
