using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace Algorithms
{
    /// <summary>The algorithm panels' reading of a choice box: the value of its selected item.</summary>
    public static class AlgorithmComboNames
    {
        /// <summary>The selected item's value as T (a Utils.ComboItem's value, or the item itself); default(T) when nothing of that type is selected.</summary>
        public static T GetSelectedIdFromComboBox<T>(this AdvancedComboBox box)
        {
            object item = box?.SelectedItem;
            object value = item is Utils.ComboItem comboItem ? comboItem.value : item;
            return value is T typed ? typed : default(T);
        }
    }
}
