using System.Drawing;
using GradationScale;

namespace HeatmapMessages
{
    /// <summary>
    /// Paints a stock's tile on the heatmap (Heatmap2.StockTile): the tile in the colour the map gives its change
    /// (Draw), then its symbol and change in percent when the tile is large enough, and its outline under the mouse (adba).
    /// </summary>
    internal class StockTilePainter : HeatmapPainterBase
    {
        private static readonly Font SymbolFont = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
        private static readonly Font ValueFont = new Font(FontFamily.GenericSansSerif, 7.5f);
        private readonly Heatmap2.StockTile tile;
        private readonly Heatmap2.HeatmapSettings settings;
        private Color fontColor;

        public StockTilePainter(Heatmap2.StockTile tile, Heatmap2.HeatmapSettings settings)
        {
            this.tile = tile;
            this.settings = settings;
            ApplySettings();
        }

        public override void ApplySettings()
        {
            fontColor = settings != null ? settings.SymbolLevelFontColor : Color.White;
        }

        public override void Draw(Graphics gr, Point mousePoint)
        {
            RectangleF bounds = tile.Area;
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            using (var brush = new SolidBrush(tile.GetColor()))
                gr.FillRectangle(brush, bounds);
            using (var pen = new Pen(Color.FromArgb(60, Color.Black)))
                gr.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        public void adba(Graphics gr, Point mousePoint)
        {
            RectangleF bounds = tile.Area;
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            Heatmap.HeatmapItem item = tile.HeatmapData;
            string symbol = item.Symbol ?? string.Empty;
            SizeF symbolSize = gr.MeasureString(symbol, SymbolFont);
            if (symbolSize.Width + 4 <= bounds.Width && symbolSize.Height + 4 <= bounds.Height)
            {
                using (var brush = new SolidBrush(fontColor))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    string change = item.ChangePercent;
                    bool showChange = gr.MeasureString(change, ValueFont).Width + 4 <= bounds.Width
                        && symbolSize.Height * 2 + 4 <= bounds.Height;
                    if (showChange)
                    {
                        var top = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height / 2f);
                        var bottom = new RectangleF(bounds.X, bounds.Y + bounds.Height / 2f, bounds.Width, bounds.Height / 2f);
                        format.LineAlignment = StringAlignment.Far;
                        gr.DrawString(symbol, SymbolFont, brush, top, format);
                        format.LineAlignment = StringAlignment.Near;
                        gr.DrawString(change, ValueFont, brush, bottom, format);
                    }
                    else
                    {
                        gr.DrawString(symbol, SymbolFont, brush, bounds, format);
                    }
                }
            }
            if (bounds.Contains(mousePoint))
                AreaPainting.DrawOutline(gr, bounds, fontColor, 2f);
        }
    }
}
