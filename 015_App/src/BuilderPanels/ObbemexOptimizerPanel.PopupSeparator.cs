using System.Windows.Forms;

namespace BuilderPanels
{
    partial class ObbemexOptimizerPanel
    {
        /// <summary>
        /// The separator BuildPopupMenu puts between the panel's own items (view on backtesting, remove, results,
        /// clear all) and the base's: the popup's first separator, shown with those items. When the popup has none, a
        /// separator outside the menu (setting it changes nothing).
        /// </summary>
        private ToolStripItem myToolTip
        {
            get
            {
                foreach (ToolStripItem item in PopupMenu.Items)
                {
                    if (item is ToolStripSeparator)
                        return item;
                }
                return new ToolStripSeparator();
            }
        }
    }
}
