/*
 * Paints a progress overlay for a running backtest: a translucent black fill over the whole chart
 * window, a localized title, and labelled rows of progress values. SetProgressInfo swaps in the
 * latest progress object, and the next Draw reads its fields. Every mouse handler returns Visible,
 * so input reports true exactly while the overlay is shown. ThemeChanged and Localize refresh
 * fonts, brushes and label text, and both run once in the constructor.
 */
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading;

namespace Charting
{
    public class BackTestProgressPanel : ChartIndicatorBase
    {
        private AdvancedChartControl chartControl;

        private BackTestingProgressInfo progress;

        private StringFormat labelFormat;

        private Font labelFont;

        private Font titleFont;

        private Brush titleBrush;

        private Brush labelBrush;

        private Brush valueBrush;

        private Brush backgroundBrush;

        private string titleText;

        /// <summary>
        /// Each label gets a trailing colon in Localize.
        /// </summary>
        private string processedBarsLabel;

        private string processingTimeLabel;

        private string estTimeLabel;

        private string quotesPerSecondLabel;

        private string tradesCountLabel;
        
        public BackTestProgressPanel(AdvancedChartControl chart)
        {
            // Text sits at the left of its cell and is centred vertically within the 20-pixel row.
            this.labelFormat = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center
            };
            this.titleBrush = Brushes.White;
            // Black at alpha 120 of 255, which dims the chart underneath rather than hiding it.
            this.backgroundBrush = new SolidBrush(Color.FromArgb(120, Color.Black));
            this.chartControl = chart;
            this.ThemeChanged();
            this.Localize();
        }
        
        /// <summary>
        /// Layout starts at (63, 33). When a title is present, the rows start below it after its
        /// font height plus 15 px. Without progress info, only the dim fill and the title are
        /// drawn.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!this.Visible)
            {
                return;
            }
            Point point = new Point(63, 33);
            gr.FillRectangle(this.backgroundBrush, window.ClientRectangle);
            if (!string.IsNullOrEmpty(this.titleText))
            {
                gr.DrawString(this.titleText, this.titleFont, this.titleBrush, point);
                point.Y += (int)this.titleFont.GetHeight(gr) + 15;
            }
            if (this.progress != null)
            {
                // Rows are 20 px high and stack downward in a fixed order, because each DrawRow
                // call returns the rectangle for the next row.
                Rectangle rect = new Rectangle(point.X, point.Y, 350, 20);
                rect = this.DrawRow(gr, rect, this.processedBarsLabel, this.progress.processedBars);
                rect = this.DrawRow(gr, rect, this.processingTimeLabel, this.progress.processingTime);
                rect = this.DrawRow(gr, rect, this.estTimeLabel, this.progress.estTime);
                rect = this.DrawRow(gr, rect, this.quotesPerSecondLabel, this.progress.quotesInSecond);
                rect = this.DrawRow(gr, rect, this.tradesCountLabel, this.progress.tradesCount);
            }
        }
        
        /// <summary>
        /// Draws the label in a 230-pixel column starting at rect.X and the value in a 230-pixel
        /// column at x=230. An empty label or value is skipped, but the row still advances by its
        /// height, so later rows keep their positions.
        /// </summary>
        private Rectangle DrawRow(Graphics gr, Rectangle rect, string description, string value)
        {
            if (!string.IsNullOrEmpty(description))
            {
                Rectangle labelRect = new Rectangle(rect.X, rect.Y, 230, rect.Height);
                gr.DrawString(description, this.labelFont, this.labelBrush, labelRect, this.labelFormat);
            }
            if (!string.IsNullOrEmpty(value))
            {
                Rectangle valueRect = new Rectangle(230, rect.Y, 230, rect.Height);
                gr.DrawString(value, this.labelFont, this.valueBrush, valueRect, this.labelFormat);
            }
            Rectangle result = rect;
            result.Y += result.Height;
            return result;
        }
        
        public void SetProgressInfo(BackTestingProgressInfo info)
        {
            this.progress = info;
        }
        
        /// <summary>
        /// Returning Visible reports each mouse event as true while the overlay is shown and false
        /// when it is hidden.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            return this.Visible;
        }
        
        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            return this.Visible;
        }
        
        public override bool ProcessMouseClick(ChartHitMouseEventArgs e)
        {
            return this.Visible;
        }
        
        public override bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
        {
            return this.Visible;
        }
        
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            return this.Visible;
        }
        
        public override bool ProcessMouseWheel(MouseEventArgs e)
        {
            return this.Visible;
        }
        
        public override void ThemeChanged()
        {
            this.labelBrush = ThemeManager.Instance.ActiveTheme.Brushes.LabelForeBrush;
            this.valueBrush = ThemeManager.Instance.ActiveTheme.Brushes.ContentTextBrush;
            this.labelFont = AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
            this.titleFont = AppHost.AppContext2.GetInstance().FontList.GetTitleFont();
        }
        
        public override void Localize()
        {
            this.titleText = Localization2.Translate("builder.backtesting.ProcessQuickBacktesting");
            this.processedBarsLabel = Localization2.Translate("builder.Processed bars") + ":";
            this.processingTimeLabel = Localization2.Translate("builder.Processing time") + ":";
            this.estTimeLabel = Localization2.Translate("builder.Estimated time") + ":";
            this.quotesPerSecondLabel = Localization2.Translate("builder.Quotes per second") + ":";
            this.tradesCountLabel = Localization2.Translate("builder.Trades count") + ":";
        }
    }
}
