using System;
using System.Collections.Generic;
using System.Drawing;

namespace Heatmap2
{
    /// <summary>
    /// Lays out the two labels of a heatmap tile, as the heatmap's other settings rendering does
    /// (its SymbolLabelRenderer, block mode): the ticker in the upper 55 % of the tile (10 % side
    /// margins) in the largest font that fits two thirds of that height, the value below it at
    /// 80 % of the ticker's size or smaller if its area needs it; a text that does not fit even
    /// at 10 pt gets no font. Fonts are shared per size and released by Dispose.
    /// </summary>
    internal class SymbolFontResolver : IDisposable
    {
        private const int MinFontSize = 10;

        private readonly HeatmapSettings settings;
        private readonly Dictionary<int, Font> fonts = new Dictionary<int, Font>();

        public SymbolFontResolver(HeatmapSettings settings)
        {
            this.settings = settings;
        }

        public TradeTimeAndSalesControl.SymbolFontResult GetSymbolFontResult(TradeTimeAndSalesControl.SymbolFontParams inputParams)
        {
            var result = new TradeTimeAndSalesControl.SymbolFontResult();
            RectangleF area = inputParams.GetArea();
            Graphics gr = inputParams.GetGraphics();
            if (gr == null || area.Width <= 0 || area.Height <= 0)
                return result;

            float sideMargin = area.Width / 10;
            float symbolHeight = area.Height * 0.55f;
            var symbolRect = new RectangleF(area.X + sideMargin, area.Y, area.Width - sideMargin * 2, symbolHeight + 2);
            var valueRect = new RectangleF(area.X + sideMargin, area.Y + symbolHeight - 2, area.Width - sideMargin * 2, symbolHeight - 2);

            Font symbolFont = Fit(inputParams.GetSymbolText(), symbolRect.Width, symbolRect.Height * 0.66f, gr);
            Font valueFont = null;
            if (symbolFont != null)
            {
                valueFont = FontOfSize((int)(symbolFont.Size * 0.8f));
                Font fitting = Fit(inputParams.GetValueText(), valueRect.Width, valueRect.Height, gr);
                if (fitting == null)
                    valueFont = null;
                else if (fitting.Size < valueFont.Size)
                    valueFont = fitting;
            }
            result.SetSymbol(symbolFont, symbolRect);
            result.SetValue(valueFont, valueRect);
            return result;
        }

        private Font Fit(string text, float width, float height, Graphics gr)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            for (int size = Math.Max(MinFontSize, (int)height); size >= MinFontSize; size--)
            {
                Font font = FontOfSize(size);
                SizeF measured = gr.MeasureString(text, font);
                if (measured.Width <= width && measured.Height <= height)
                    return font;
            }
            return null;
        }

        private Font FontOfSize(int size)
        {
            size = Math.Max(1, size);
            if (!fonts.TryGetValue(size, out Font font))
                fonts[size] = font = new Font(FontFamily.GenericSansSerif, size, FontStyle.Regular, GraphicsUnit.Pixel);
            return font;
        }

        public void Dispose()
        {
            foreach (Font font in fonts.Values)
                font.Dispose();
            fonts.Clear();
        }
    }
}
