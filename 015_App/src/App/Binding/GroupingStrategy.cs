using System.Collections.Generic;

namespace App.Binding
{
    /// <summary>
    /// How the settings form's category list names and orders its rows (GroupRow): a row shows its category's name in
    /// the user's language, a row of a section alone shows the section's name. The rows keep the order the settings
    /// come in (their group order): sections in the order they are first met, the section's own row first, then its
    /// categories in the order they are first met. One strategy serves one build of the list.
    /// </summary>
    public class GroupingStrategy
    {
        public static readonly GroupingStrategy Default = new GroupingStrategy();

        private readonly Dictionary<string, int> sectionOrder = new Dictionary<string, int>();
        private readonly Dictionary<string, int> categoryOrder = new Dictionary<string, int>();

        /// <summary>The text the row of the category (in the section) shows; an empty category shows its section.</summary>
        public virtual string GetText(string category, string section)
        {
            string key = string.IsNullOrEmpty(category) ? section : category;
            if (string.IsNullOrEmpty(key) || key.Trim() == string.Empty)
            {
                return string.Empty;
            }
            return global::Charting.Localization2.Translate(key);
        }

        /// <summary>The key the rows are sorted by: the section's place, then 0 for the section's own row or 1 and the category's place.</summary>
        public virtual string GetSortKey(string category, string section)
        {
            lock (sectionOrder)
            {
                int sectionIndex = PlaceOf(sectionOrder, section ?? string.Empty);
                if (string.IsNullOrEmpty(category))
                {
                    return sectionIndex.ToString("D5") + "0";
                }
                int categoryIndex = PlaceOf(categoryOrder, (section ?? string.Empty) + "\u0001" + category);
                return sectionIndex.ToString("D5") + "1" + categoryIndex.ToString("D5");
            }
        }

        private static int PlaceOf(Dictionary<string, int> order, string key)
        {
            int place;
            if (!order.TryGetValue(key, out place))
            {
                place = order.Count;
                order.Add(key, place);
            }
            return place;
        }
    }

    /// <summary>The category list's grouping under the name the settings form asks the application context for it (a new one a build).</summary>
    internal static class GroupingStrategyAccess
    {
        public static GroupingStrategy GetGroupingStrategy(this global::Charting.AppContext context)
        {
            return new GroupingStrategy();
        }
    }
}
