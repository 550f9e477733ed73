using System.Windows.Forms;

namespace Bindings2
{
    public static partial class ComboBoxHelper
    {
        /// <summary>
        /// Whether the positions panel offers its "display trades" view item: unless the item's localization key (its
        /// tag) is hidden, as the panels decide their other items.
        /// </summary>
        public static bool IsDisplayTradesAvailable(ToolStripMenuItem item)
        {
            string key = item?.Tag?.ToString();
            return string.IsNullOrEmpty(key) || !Localization.Localizer.IsHidden(key);
        }
    }
}
