using System.Windows.Forms;

namespace BuilderPanels
{
    /// <summary>
    /// The errors list filters its table's context menu as it opens (filterStart): the menu's items as they apply now,
    /// without separators that would stand first, last or next to another (the program's LockableContextMenu.
    /// HideRedundantSeparators).
    /// </summary>
    internal static class ContextMenuNames
    {
        extension(ContextMenuStrip menu)
        {
            public void filterStart()
            {
                if (menu != null)
                    global::Controls.LockableContextMenu.HideRedundantSeparators(menu.Items);
            }
        }
    }
}
