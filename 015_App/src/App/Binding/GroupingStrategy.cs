namespace App.Binding
{
    /// <summary>
    /// How the settings form's category list names and orders its rows (GroupRow): a row shows its category's name in
    /// the user's language, a row of a section alone shows the section's name; the rows sort by section, the
    /// section's own row first, then by the shown name.
    /// </summary>
    public class GroupingStrategy
    {
        public static readonly GroupingStrategy Default = new GroupingStrategy();

        /// <summary>The text the row of the category (in the section) shows; an empty category shows its section.</summary>
        public virtual string GetText(string category, string section)
        {
            string key = string.IsNullOrEmpty(category) ? section : category;
            if (string.IsNullOrEmpty(key) || key.Trim() == string.Empty)
            {
                return string.Empty;
            }
            return global::Localization.Localizer.Translate(key);
        }

        /// <summary>The key the rows are sorted by: the section's name, then 0 for the section's own row or 1 and the shown text.</summary>
        public virtual string GetSortKey(string category, string section)
        {
            string sectionText = GetText(null, section);
            if (string.IsNullOrEmpty(category))
            {
                return sectionText + "\u0001" + "0";
            }
            return sectionText + "\u0001" + "1" + GetText(category, section);
        }
    }

    /// <summary>The category list's grouping under the name the settings form asks the application context for it.</summary>
    internal static class GroupingStrategyAccess
    {
        public static GroupingStrategy GetGroupingStrategy(this global::Trading.Core.AppContext context)
        {
            return GroupingStrategy.Default;
        }
    }
}
