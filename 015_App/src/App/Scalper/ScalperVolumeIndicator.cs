/*
 * Draws a scalper depth-of-market volume overlay: one horizontal bar per visible price row, sized
 * from that level's largest volume, plus two summary bars for the total bid and ask size. Theme
 * colors flow from ThemeChanged through the color properties, which rebuild the cached brushes
 * that DrawLevel2Volume paints with, so ThemeChanged or the setters must run before drawing. Every
 * bar grows leftward from the rectangle's right edge, and both totals are formatted through
 * Level2QuoteRow.FormatSize.
 */
using System;
using System.Drawing;
using Charting;
using com.TalnoNor.Trading.util;
using Localization;

namespace App.Scalper
{
    public partial class ScalperVolumeIndicator : IThemeChangeable
    {

        #region Fields

        /// <summary>
        /// Each color setter replaces its cached brush by disposing the old one before making a new
        /// SolidBrush, so one brush per color is held at a time; the brush stays null until its
        /// setter first runs.
        /// </summary>
        public Color AskBackgroundColor
        {
            get { return _askBackgroundColor; }
            set
            {
                _askBackgroundColor = value;
                if (_askBackgroundBrush != null) _askBackgroundBrush.Dispose();
                _askBackgroundBrush = new SolidBrush(_askBackgroundColor);
            }
        }
        public Color BidBackgroundColor
        {
            get { return _bidBackgroundColor; }
            set
            {
                _bidBackgroundColor = value;
                if (_bidBackgroundBrush != null) _bidBackgroundBrush.Dispose();
                _bidBackgroundBrush = new SolidBrush(_bidBackgroundColor);
            }
        }
        public Color AskTextColor
        {
            get { return _askTextColor; }
            set
            {
                _askTextColor = value;
                if (_askTextBrush != null) _askTextBrush.Dispose();
                _askTextBrush = new SolidBrush(_askTextColor);
            }
        }
        public Color BidTextColor
        {
            get { return _bidTextColor; }
            set
            {
                _bidTextColor = value;
                if (_bidTextBrush != null) _bidTextBrush.Dispose();
                _bidTextBrush = new SolidBrush(_bidTextColor);
            }
        }
        public Color AskFullSumColor
        {
            get { return _askFullSumColor; }
            set
            {
                _askFullSumColor = value;
                if (_askFullSumBrush != null) _askFullSumBrush.Dispose();
                _askFullSumBrush = new SolidBrush(_askFullSumColor);
            }
        }
        public Color BidFullSumColor
        {
            get { return _bidFullSumColor; }
            set
            {
                _bidFullSumColor = value;
                if (_bidFullSumBrush != null) _bidFullSumBrush.Dispose();
                _bidFullSumBrush = new SolidBrush(_bidFullSumColor);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Starts enabled, with bars drawn at half of their computed width; colors arrive later
        /// through ThemeChanged.
        /// </summary>
        public ScalperVolumeIndicator(ChartScale scale)
        {
            _enabled = true;
            _barWidthPercent = 50;
            _scale = scale;
        }

        #endregion

        #region Methods

        public void ThemeChanged()
        {
            // Assigning through the properties rather than the fields is what rebuilds each brush
            // from the current palette.
            BidFullSumColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_IncreaseVolumeIndicator_BidFullSumColor;
            AskFullSumColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_IncreaseVolumeIndicator_AskFullSumColor;
            AskBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_IncreaseVolumeIndicator_AskBackgroundColor;
            BidBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_IncreaseVolumeIndicator_BidBackgroundColor;
            AskTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_IncreaseVolumeIndicator_AskTextColor;
            BidTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_IncreaseVolumeIndicator_BidTextColor;
        }

        public void DrawLevel2Volume(Graphics gr, Rectangle rect, PriceLevel[] level2Items, double bidFullSum, double askFullSum, bool RoundSizeWithPrecision, int RoundSizeWithPrecision_Value, AccountsUi.LotsMode mdLotsMode, Calendar.Instrument2 instrument, SolidBrush overflowBidBrush, SolidBrush overflowAskBrush)
        {
            // Any exception during drawing is dropped, leaving whatever was already painted in
            // this pass.
            try
            {
                if (!_enabled)
                {
                    // Not enabled.
                    return;
                }

                int itemW = rect.Width;
                // The row count comes from the scale for this height; level2Items must hold at
                // least that many entries, since it is indexed by screen row and an out-of-range
                // index ends drawing through the catch.
                int maxLevelNumber = _scale.VisibleQuotes(rect.Height);
                int itemT = rect.Y;

                for (int screenRowNumber = 0; screenRowNumber < maxLevelNumber; screenRowNumber++)
                {
                    itemT = rect.Y + (screenRowNumber * _scale.CellHeight);

                    var q = level2Items[screenRowNumber];

                    // A non-negative LargestLevel_TotalVolume acts as a fraction of the width, and
                    // a negative one means full width. With width 200 and 0.6 the bar is 120, then
                    // 60 after the 50 percent scaling on the next line; a negative value gives
                    // 200, then 100.
                    int barWidth = q.LargestLevel_TotalVolume < 0 ? rect.Width : (int)(((double)q.LargestLevel_TotalVolume) * (double)itemW);
                    barWidth = (int)(_barWidthPercent / 100d * barWidth);
                    // Rows whose largest level is on the sell side take the bid background, all
                    // others the ask background.
                    gr.FillRectangle(q.LargestLevelIsSell ? _bidBackgroundBrush : _askBackgroundBrush, rect.Right - barWidth, itemT, barWidth, _scale.CellHeight);
                }

                // The larger total sets the scale, so it spans the whole width and the other is
                // proportional: bid 300 and ask 100 at width 200 give bars of 200 and 66 pixels.
                // When both totals are zero or less, both bars get zero width.
                double maxSum = Math.Max(bidFullSum, askFullSum);
                int itemH = _scale.CellHeight;
                var bidBsFullSum = App.Assets.Level2QuoteRow.FormatSize(bidFullSum, mdLotsMode, RoundSizeWithPrecision, RoundSizeWithPrecision_Value, instrument);
                var askBsFullSum = App.Assets.Level2QuoteRow.FormatSize(askFullSum, mdLotsMode, RoundSizeWithPrecision, RoundSizeWithPrecision_Value, instrument);

                int bidItemW = maxSum > 0 ? (int)((bidFullSum / maxSum) * itemW) : 0;
                // The bid total bar sits in the last cell row, placed from rect.Height, and is one
                // pixel shorter than a cell.
                Rectangle rectItemBidBSFullSum = new Rectangle(rect.Right - bidItemW, rect.Height - itemH, bidItemW, itemH - 1);
                gr.FillRectangle(_bidFullSumBrush, rectItemBidBSFullSum);
                // The text goes inside the bar only when its rounded width plus 5 pixels fits;
                // otherwise it is right-aligned at a point 2 pixels left of the bar, so it runs
                // leftward outside it in the caller's overflow brush.
                if (Math.Round(gr.MeasureString(bidBsFullSum, _font).Width) + 5 <= bidItemW)
                {
                    gr.DrawString(bidBsFullSum, _font, _bidTextBrush, rectItemBidBSFullSum, Utils.RightMiddleStringFormat);
                }
                else
                {
                    gr.DrawString(bidBsFullSum, _font, overflowBidBrush, rectItemBidBSFullSum.Left - 2, rectItemBidBSFullSum.Y + (int)Math.Round(rectItemBidBSFullSum.Height / 2.0), Utils.RightMiddleStringFormat);
                }

                int askItemW = maxSum > 0 ? (int)((askFullSum / maxSum) * itemW) : 0;
                // The ask total bar reuses the rectangle variable and sits at the top, starting at
                // y 1.
                rectItemBidBSFullSum = new Rectangle(rect.Right - askItemW, 1, askItemW, itemH - 1);
                gr.FillRectangle(_askFullSumBrush, rectItemBidBSFullSum);
                if (Math.Round(gr.MeasureString(askBsFullSum, _font).Width) + 5 <= askItemW)
                {
                    gr.DrawString(askBsFullSum, _font, _askTextBrush, rectItemBidBSFullSum, Utils.RightMiddleStringFormat);
                }
                else
                {
                    gr.DrawString(askBsFullSum, _font, overflowAskBrush, rectItemBidBSFullSum.Left - 2, rectItemBidBSFullSum.Y + (int)Math.Round(rectItemBidBSFullSum.Height / 2.0), Utils.RightMiddleStringFormat);
                }

            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
