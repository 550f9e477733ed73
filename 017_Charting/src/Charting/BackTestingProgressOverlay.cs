/*
 * Draws a semi-transparent dark layer over a chart window while a quick backtest runs, with a
 * title and five label and value rows. The rows come from the latest BackTestingProgressInfo
 * passed to SetProgressInfo. Each row is drawn by DrawItemRectangle, which returns the rectangle
 * for the next row down. Fonts and brushes come from the current theme, and the labels from the
 * localizer; the constructor loads both, and ThemeChanged and Localize refresh them. Every mouse
 * handler returns Visible without looking at the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading;


namespace Charting
{

    public class BackTestingProgressOverlay : ChartElement
    {

        public BackTestingProgressOverlay(AdvancedChart2 chart)
        {
            sf = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
            item1SubwindowBackground = Brushes.White;
            // Black at alpha 120 out of 255 darkens the chart while leaving it partly visible.
            CBSemiTransparent = new SolidBrush(Color.FromArgb(120, Color.Black));
            advancedChart = chart;

            ThemeChanged();
            Localize();
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }

            // Text starts at a fixed offset of 63 by 33 pixels, not relative to the window's
            // content rectangle.
            Point loc = new Point(63, 33);

            gr.FillRectangle(CBSemiTransparent, window.ContentRectangle);

            if (!string.IsNullOrEmpty(title))
            {
                gr.DrawString(title, font1, item1SubwindowBackground, loc);
                // The rows start below the title by the title font's height plus 15 pixels; with
                // no title they start at y 33.
                loc.Y += (int)font1.GetHeight(gr) + 15;
            }
            // Without progress data only the overlay and the title are drawn.
            if (_Progress != null)
            {
                Rectangle subtContenBackColor = new Rectangle(loc.X, loc.Y, 350, 20);
                // Each row is 20 pixels tall, so the five rows stack at 20-pixel steps below the
                // starting y.
                subtContenBackColor = DrawItemRectangle(gr, subtContenBackColor, lblProcessed, _Progress.processedBars);

                subtContenBackColor = DrawItemRectangle(gr, subtContenBackColor, lblTime, _Progress.processingTime);
                subtContenBackColor = DrawItemRectangle(gr, subtContenBackColor, lblEstTime, _Progress.estTime);
                subtContenBackColor = DrawItemRectangle(gr, subtContenBackColor, lblQuotesSecond, _Progress.quotesInSecond);
                subtContenBackColor = DrawItemRectangle(gr, subtContenBackColor, lblTradesCount, _Progress.tradesCount);
            }
        }

        private Rectangle DrawItemRectangle(Graphics gr, Rectangle rect,
                                    string description, String value)
        {
            Rectangle rectTMP;
            // An empty description or value skips that text, but the row still advances, so the
            // rows stay aligned.
            if (!String.IsNullOrEmpty(description))
            {
                Rectangle descrRect = new Rectangle(rect.X, rect.Y, 230, rect.Height);
                gr.DrawString(description, smallFont,
                            item2SubwindowBackground,
                            descrRect, sf);
            }

            if (!String.IsNullOrEmpty(value))
            {
                Rectangle valueRect = new Rectangle(230, rect.Y, rect.Width = 230, rect.Height);
                gr.DrawString(value, smallFont,
                            item3SubwindowBackground,
                            valueRect, sf);
            }
            // The returned rectangle is the input moved down by its own height, which gives the
            // next row's position.
            rectTMP = rect;
            rectTMP.Y += rectTMP.Height;
            return rectTMP;
        }

        public void SetProgressInfo(BackTestingProgressInfo info)
        {
            // Only the reference is stored, with no redraw requested; the new values appear on the
            // next Draw, and null hides the rows.
            _Progress = info;
        }

        #region IChartEventListener Members

        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            // Returns true only while the overlay is shown; the same holds for every mouse handler
            // below.
            return Visible;
        }

        public override bool ProcessMouseUp(ChartMouseEventArgs e)
        {
            return Visible;
        }

        public override bool ProcessMouseClick(ChartMouseEventArgs e)
        {
            return Visible;
        }

        public override bool ProcessMouseDoubleClick(ChartMouseEventArgs e)
        {
            return Visible;
        }

        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            return Visible;
        }

        public override bool ProcessMouseWheel(MouseEventArgs e)
        {
            return Visible;
        }



        #endregion

        #region Imp ITranslate

        public override void ThemeChanged()
        {
            // Only the description and value brushes and the two fonts are theme-driven; the title
            // brush and the dark layer stay fixed.
            item2SubwindowBackground = AppCore.ThemeProvider.ThemeManager().Theme.AppWindow_MenuTextColorBrush;
            item3SubwindowBackground = AppCore.ThemeProvider.ThemeManager().Theme.DropdownMenu_MainMenuActiveItemForeColorBrush;
            smallFont = AppCore.ThemeProvider.ThemeManager().Theme.Font_15px_regular;
            font1 = AppCore.ThemeProvider.ThemeManager().Theme.Font_20px_regular;
        }

        public override void Localize()
        {
            title = Localization.Localizer.Get("builder.backtesting.ProcessQuickBacktesting");
            // Each row label gets a trailing colon after the localized text.
            lblProcessed = Localization.Localizer.Get("builder.Processed bars") + ":";
            lblTime = Localization.Localizer.Get("builder.Processing time") + ":";
            lblEstTime = Localization.Localizer.Get("builder.Estimated time") + ":";
            lblQuotesSecond = Localization.Localizer.Get("builder.Quotes per second") + ":";
            lblTradesCount = Localization.Localizer.Get("builder.Trades count") + ":";
        }

        #endregion

        #region Private members

        private AdvancedChart2 advancedChart;
        private BackTestingProgressInfo _Progress;

        #region UI resources



        private StringFormat sf;

        private Brush item1SubwindowBackground;

        private Brush item2SubwindowBackground;
        private Brush item3SubwindowBackground;

        private Font smallFont;
        private Font font1;

        private SolidBrush CBSemiTransparent;
        #endregion

        #region Progress params


        private string title;
        private string lblProcessed;
        private string lblTime;
        private string lblEstTime;
        private string lblQuotesSecond;
        private string lblTradesCount;

        #endregion

        #endregion


    }

}
