using System.Drawing;

namespace Heatmap2
{
    /// <summary>
    /// The label layout of a heatmap tile as the heatmap settings hand it out: what is asked
    /// (the ticker, the value text, the tile's area, the graphics to measure with) and the answer
    /// (a font and an area for each text; a null font where the text does not fit).
    /// </summary>
    public static class TradeTimeAndSalesControl
    {
        public class SymbolFontParams
        {
            private string symbolText;
            private string valueText;
            private RectangleF area;
            private Graphics graphics;

            public void SetSymbolText(string text) { symbolText = text; }
            public void SetValueText(string text) { valueText = text; }
            public void SetArea(RectangleF value) { area = value; }
            public void SetGraphics(Graphics value) { graphics = value; }

            public string GetSymbolText() { return symbolText; }
            public string GetValueText() { return valueText; }
            public RectangleF GetArea() { return area; }
            public Graphics GetGraphics() { return graphics; }
        }

        public class SymbolFontResult
        {
            private Font symbolFont;
            private Font valueFont;
            private RectangleF symbolRect;
            private RectangleF valueRect;

            public void SetSymbol(Font font, RectangleF rect) { symbolFont = font; symbolRect = rect; }
            public void SetValue(Font font, RectangleF rect) { valueFont = font; valueRect = rect; }

            public Font GetSymbolFont() { return symbolFont; }
            public Font GetValueFont() { return valueFont; }
            public RectangleF GetSymbolRect() { return symbolRect; }
            public RectangleF GetValueRect() { return valueRect; }
        }
    }
}
