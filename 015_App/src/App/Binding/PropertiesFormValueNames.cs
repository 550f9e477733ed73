using System.Collections.Generic;

namespace App.Binding
{
    /// <summary>
    /// The settings form's names of two field values as 018's DynProperty stores them. A date range (type 213,
    /// Charting.DateRange): its start and end, and no kind of its own (0). A choice of several items (type 220,
    /// Charting.BoolValueOptions): its items, the checked ones, their names (an item's localization key translated,
    /// else its value), and writing the checked items back as the items' check flags.
    /// </summary>
    internal static class PropertiesFormValueNames
    {
        extension(global::Charting.DateRange range)
        {
            public int Kind => 0;
        }

        extension(global::Charting.BoolValueOptions options)
        {
            public List<BoolValue> GetItems()
            {
                return options.BoolValues ?? new List<BoolValue>();
            }

            public List<BoolValue> CheckedItems
            {
                get
                {
                    return options.GetItems().FindAll(item => item != null && item.Checked);
                }
            }

            public Dictionary<BoolValue, string> ItemNames
            {
                get
                {
                    var names = new Dictionary<BoolValue, string>();
                    foreach (BoolValue item in options.GetItems())
                    {
                        if (item != null && !names.ContainsKey(item))
                        {
                            names[item] = !string.IsNullOrEmpty(item.LocalizationKey)
                                ? global::Charting.Localization2.Translate(item.LocalizationKey)
                                : item.Value?.ToString() ?? string.Empty;
                        }
                    }
                    return names;
                }
            }

            public void SetItems(List<BoolValue> checkedItems)
            {
                foreach (BoolValue item in options.GetItems())
                {
                    if (item != null)
                    {
                        item.Checked = checkedItems != null && checkedItems.Contains(item);
                    }
                }
            }
        }
    }
}
