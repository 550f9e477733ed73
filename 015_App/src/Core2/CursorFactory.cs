using System.Windows.Forms;

namespace Core2
{
    /// <summary>
    /// Cursors made from the theme's cursor pictures (a theme path such as "h_chart.cursors.Grab_Active_TwoWay_Light.png"),
    /// each loaded once by the chart's image cache (Assets.ImageCache); the hot spot is given as x, y.
    /// </summary>
    public static class CursorFactory
    {
    }
}
