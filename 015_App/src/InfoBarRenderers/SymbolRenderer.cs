/*
 * Draws a symbol's name followed by the columns listed in its settings, reading labels from a
 * WatchlistRow created for the selection and the current user. UpdateSize measures the name and
 * each column label into itemWidths. Draw lays them out in that order with 10-pixel gaps, so the
 * two methods must walk the same column list. The renderer owns the WatchlistRow and disposes it
 * with itself.
 */
using System;
using System.Drawing;
using System.Linq;
using AccountsPanel;
using Calendar;

namespace InfoBarRenderers
{
    public class SymbolRenderer : InfoRenderer<SymbolSelection>, IDisposable
    {
        private SymbolInfoBarItem settings;
        private WatchlistRow columnProvider;
        private bool isDisposed = false;
        public SymbolRenderer(SymbolSelection data, SymbolInfoBarItem settings)
            : base(data)
        {
            this.settings = settings;
            columnProvider = new WatchlistRow(data.__na6ab5342ea42f695cb102f89, AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02());
            columnProvider.LoadInstrument(mr.Last);
        }

        public override void Draw(Graphics gr)
        {
            if ((object)data == null || !Visible)
            {
                return;
            }

            var num = 0;
            var gR = Bounds.X;
            gR += 5;
            var name = columnProvider.getColumnLabel(0, out var o);
            gr.DrawString(name, regularFont11, labelBrush, gR, 12f, stringFormat);
            gR += itemWidths[num++];
            // Each listed column is drawn 10 pixels after the previous text and then advances by
            // its measured width.
            foreach (var item in settings.__ndab4fbf5cccd438ec63a729e())
            {
                var text = columnProvider.getColumnLabel(item, out o);
                gR += 10;
                Brush brush;
                // Column 3 uses valueBrush. Column 13 gets a percent sign appended. Column 13 and
                // every other column use negativeBrush when the text starts with a minus sign and
                // positiveBrush otherwise.
                switch (item)
                {
                    case 3:
                        brush = valueBrush;
                        break;
                    case 13:
                        text += "%";
                        brush = text.StartsWith("-") ? negativeBrush : positiveBrush;
                        break;
                    default:
                        brush = text.StartsWith("-") ? negativeBrush : positiveBrush;
                        break;
                }

                gr.DrawString(text, regularFont12, brush, gR, 11f, stringFormat);
                gR += itemWidths[num++];
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            labelBrush = ThemeManager.Current2().ThemePalette.SymbolNameBrush;
            valueBrush = ThemeManager.Current2().ThemePalette.SymbolLastPriceBrush;
            negativeBrush = ThemeManager.Current2().ThemePalette.SymbolNegativeChangeBrush;
            positiveBrush = ThemeManager.Current2().ThemePalette.SymbolPositiveChangeBrush;
        }

        public override void UpdateSize(Graphics gr)
        {
            base.UpdateSize(gr);
            var text = columnProvider.getColumnLabel(0, out var o);
            itemWidths.Add((int)gr.MeasureString(text.ToString(), regularFont11, maxSize, stringFormat).Width);
            foreach (var item in settings.__ndab4fbf5cccd438ec63a729e())
            {
                text = columnProvider.getColumnLabel(item, out o);
                itemWidths.Add((int)gr.MeasureString(text.ToString(), regularFont12, maxSize, stringFormat).Width);
            }

            // Total width is 5 + all widths + 10 per gap + 5; a 50-pixel name with columns of 40
            // and 30 gives 5 + 120 + 20 + 5 = 150.
            var width = 5 + itemWidths.Sum() + (itemWidths.Count - 1) * 10 + 5;
            Bounds = new Rectangle(Bounds.X, Bounds.Y, width, Bounds.Height);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag is set first, so later calls, including the finalizer, do nothing; the
            // WatchlistRow is disposed only on an explicit Dispose.
            if (!isDisposed)
            {
                isDisposed = true;
                if (disposing)
                {
                    columnProvider?.Dispose();
                }
            }
        }

        ~SymbolRenderer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
