using System.Drawing;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AppHost
{
    /// <summary>
    /// The theme access of the chart's older parts (plates, toolbar items, the action processor),
    /// which reach the UI context through Charting.ResourceProvider.GetInstance(): the current theme
    /// under its other names, the standard fonts, the theme-change hook and two drawing helpers.
    /// </summary>
    public partial class AppContext2
    {

        /// <summary>A rounded label filled with the colours, its text (if any) in the text colour, without outline.</summary>
        public static void __n853d04a1d6443ea5afe2f326(Graphics gr, Rectangle rect, int rad, string text, Color color1, Color color2, Color textColor, Pen borderPen)
        {
            DrawRoundedRectangle(gr, rect, rad, text, color1, color2, textColor, borderPen, false, null, null, false, false);
        }
    }
}
