using System.Drawing;

namespace App.Panels
{
    /// <summary>
    /// The accent colour of the active theme, as the Trading Central info lines ask the theme code
    /// for it: the theme's link colour (its highlight for titles and links).
    /// </summary>
    public static class ThemeCodeNames
    {
        public static Color GetAccentColor(this com.TalnoNor.Trading.ThemeCode code)
        {
            var theme = global::App.Runtime.ThemeManager.Instance?.ActiveTheme;
            return theme != null ? theme.Colors.LinkColor : Color.Empty;
        }
    }
}
