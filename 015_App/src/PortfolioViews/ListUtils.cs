using System.Collections.Generic;

namespace PortfolioViews
{
    /// <summary>List helpers of the portfolio views.</summary>
    public static class ListUtils
    {
        /// <summary>A new list with the same items (changing it leaves the original as it was); null gives an empty list.</summary>
        public static List<T> Copy<T>(List<T> list)
        {
            return list == null ? new List<T>() : new List<T>(list);
        }
    }
}
