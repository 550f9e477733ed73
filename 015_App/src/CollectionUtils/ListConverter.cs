using System.Collections.Generic;
using System.Linq;

namespace CollectionUtils
{
    /// <summary>
    /// The items of a list that are of the wanted type, as a list of that type (the others are left out).
    /// </summary>
    public static class ListConverter
    {
        public static List<T> CastItems<T>(IEnumerable<object> items)
        {
            return items == null ? new List<T>() : items.OfType<T>().ToList();
        }
    }
}
