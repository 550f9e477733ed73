using System.Windows.Forms;

namespace Core2
{
    /// <summary>
    /// Cursors made from the theme's cursor pictures (a theme path such as "h_chart.cursors.Grab_Active_TwoWay_Light.png"),
    /// each loaded once by the chart's image cache (Assets.ImageCache); the hot spot is given as x, y.
    /// </summary>
    public static class CursorFactory
    {
        /// <summary>The cursor of the theme picture at the path (TimeSelection/TimeSelector2017.cs).</summary>
        public static Cursor CreateCursor(string path, int hotX, int hotY)
        {
            return Assets.ImageCache.CreateCursor(path, hotX, hotY);
        }

        /// <summary>The same cursor under the name the visual-trading overlay uses (ScalperRenderers/VisualTradingOverlay.cs).</summary>
        public static Cursor GetCursor(string path, int hotX, int hotY)
        {
            return CreateCursor(path, hotX, hotY);
        }

        /// <summary>The same cursor under the name the mouse-trading renderer uses (ScalperRenderers/MouseTradingRenderer.cs).</summary>
        public static Cursor LoadCursor(string path, int hotX, int hotY)
        {
            return CreateCursor(path, hotX, hotY);
        }
    }
}
