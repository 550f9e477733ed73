using System;
using System.Windows.Forms;

namespace In
{
    /// <summary>
    /// The chart's own context menu, shown at the mouse on the chart control.
    /// </summary>
    public class ContextMenu : IDisposable
    {
        private readonly Control owner;
        private ContextMenuStrip menu;

        public ContextMenu(Control owner)
        {
            this.owner = owner;
        }

        public void Show(ContextMenuStrip strip, System.Drawing.Point location)
        {
            menu = strip;
            menu?.Show(owner, location);
        }

        /// <summary>
        /// Gives the menu the colours of the active theme.
        /// </summary>
        public void ApplyTheme()
        {
            if (menu != null)
                App.Runtime.ThemeManager.ApplyThemeRecursive(menu);
        }

        public void Dispose()
        {
            menu = null;
        }
    }
}
