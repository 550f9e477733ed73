using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using static com.TalnoNor.Trading.util.Utils;

namespace ChartOverlays
{
    public partial class OverlayScreen
    {
        /// <summary>
        /// Shows the colour rows the selected style draws with (the chart's renderer: candles use
        /// body, border, wick and doji; bars their border pens and doji; lines, dots and the solid
        /// area the solid price colour; the histogram its line) and hides the others, so the data
        /// layout that follows skips them. Without a selected style, or for another style, every
        /// row shows.
        /// </summary>
        void PositioningStyleVisualElemetns()
        {
            HashSet<OverlayPart> shown = null;
            if (styleCombo.SelectedItem is ComboItem item && item.value is AdvancedChartDrawingType style)
            {
                switch (style)
                {
                    case AdvancedChartDrawingType.Candle:
                        shown = new HashSet<OverlayPart> { OverlayPart.BarsBody, OverlayPart.BarsBorder, OverlayPart.Wick, OverlayPart.Doji };
                        break;
                    case AdvancedChartDrawingType.Bar:
                        shown = new HashSet<OverlayPart> { OverlayPart.BarsBorder, OverlayPart.Doji };
                        break;
                    case AdvancedChartDrawingType.HiLow:
                        shown = new HashSet<OverlayPart> { OverlayPart.BarsHiLow };
                        break;
                    case AdvancedChartDrawingType.Line:
                    case AdvancedChartDrawingType.Dot:
                    case AdvancedChartDrawingType.DotLine:
                    case AdvancedChartDrawingType.Solid:
                        shown = new HashSet<OverlayPart> { OverlayPart.SolidPrice };
                        break;
                    case AdvancedChartDrawingType.Forest:
                        shown = new HashSet<OverlayPart> { OverlayPart.HistogramLine };
                        break;
                }
            }
            foreach (KeyValuePair<OverlayPart, List<Control>> row in elements)
            {
                bool visible = shown == null || shown.Contains(row.Key);
                foreach (Control control in row.Value)
                    control.Visible = visible;
            }
        }
    }
}
