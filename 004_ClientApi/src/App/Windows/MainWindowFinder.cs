using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace App.Windows
{
    /// <summary>
    /// The program's main window (the open form of the main window's class, else the first open form) and the items of
    /// its menus.
    /// </summary>
    internal static class MainWindowFinder
    {
        internal static Form GetMainWindow()
        {
            List<Form> forms = PanelGroups.WindowFinder.GetForms(false);
            return forms.FirstOrDefault(f => f.GetType().Name == "MainForm") ?? forms.FirstOrDefault();
        }

        /// <summary>
        /// The item named (or titled) point under the main menu named (or titled) menu; with no menu (or Empty) the
        /// first such item of any of the window's menu strips (its toolbar's like-named buttons run their command only
        /// from their strip's item click, which a click of the item does not raise). Read on the window's thread.
        /// </summary>
        internal static ToolStripItem FindMenuItem(Form window, string menu, string point)
        {
            ToolStripItem found = null;
            ClientApi.Parameters.JsonHelper.tm(window, delegate
            {
                foreach (ToolStrip strip in Strips(window))
                {
                    IEnumerable<ToolStripItem> scope = strip.Items.Cast<ToolStripItem>();
                    if (!string.IsNullOrEmpty(menu) && !string.Equals(menu, "Empty", StringComparison.OrdinalIgnoreCase))
                    {
                        ToolStripItem top = scope.FirstOrDefault(i => Matches(i, menu));
                        if (top == null)
                            continue;
                        scope = top is ToolStripDropDownItem drop ? drop.DropDownItems.Cast<ToolStripItem>() : new ToolStripItem[0];
                    }
                    found = Find(scope, point);
                    if (found != null)
                        return;
                }
            });
            return found;
        }

        private static IEnumerable<ToolStrip> Strips(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is MenuStrip strip)
                    yield return strip;
                foreach (ToolStrip inner in Strips(child))
                    yield return inner;
            }
        }

        private static ToolStripItem Find(IEnumerable<ToolStripItem> items, string point)
        {
            foreach (ToolStripItem item in items)
            {
                if (Matches(item, point))
                    return item;
                if (item is ToolStripDropDownItem drop)
                {
                    ToolStripItem inner = Find(drop.DropDownItems.Cast<ToolStripItem>(), point);
                    if (inner != null)
                        return inner;
                }
            }
            return null;
        }

        private static bool Matches(ToolStripItem item, string name)
        {
            return string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(item.Text, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
