using System;
using System.Windows.Forms;
using App.Runtime;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    /// <summary>
    /// A plain panel in the theme's window background (the left pane of a lookup: a search box over a
    /// tree); it takes the new colour when the theme changes.
    /// </summary>
    public class BackgroundPanel : Panel
    {
        public BackgroundPanel()
        {
            DoubleBuffered = true;
            ThemeManager.Instance.AddThemeHandler(ThemeChanged);
            ThemeChanged();
        }

        public void ThemeChanged()
        {
            BackColor = ThemeManager.Instance.ActiveTheme.Colors.Window_BackgroundColor;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ThemeManager.Instance.RemoveThemeHandler(ThemeChanged);
            }
            base.Dispose(disposing);
        }
    }
}
