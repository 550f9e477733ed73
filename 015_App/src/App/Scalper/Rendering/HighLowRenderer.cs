/*
 * Draws a day-range bar. The day low sits on the left and the day high on the right, as labels
 * filled with the bid and ask brushes. Between them runs a thin bar with 4-pixel end markers and a
 * 4-pixel marker at the current price. Drawing happens only while the Visible setting, exchanged
 * through Properties and callBack, is true, and fonts larger than 24 points drop both labels so
 * the bar spans the width. Background, bar and marker colors come from the theme palette, while
 * the price font and its brushes come from the shared settings.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.util;
using Localization;
using Scalper;

namespace App.Scalper.Rendering
{
    internal partial class HighLowRenderer : SettingsRendererBase
    {
        /// <summary>
        /// Each color setter disposes the previous brush and builds a new one for the stored color.
        /// </summary>
        private Color _backColor {
            get { return _backBrushColor; }
            set {
                _backBrushColor = value;
                if (_backBrush != null) _backBrush.Dispose();
                _backBrush = new SolidBrush(_backBrushColor);
            }
        }
        private Color _spreadColor
        {
            get { return _spreadBrushColor; }
            set
            {
                _spreadBrushColor = value;
                if (_spreadBrush != null) _spreadBrush.Dispose();
                _spreadBrush = new SolidBrush(_spreadBrushColor);
            }
        }
        private Color _barColor
        {
            get { return _barBrushColor; }
            set
            {
                _barBrushColor = value;
                if (_barBrush != null) _barBrush.Dispose();
                _barBrush = new SolidBrush(_barBrushColor);
            }
        }

        public int RowHeight
        {
            get
            {
                // For example, a font 19 pixels high gives 34, and a font 12 pixels high gives 27,
                // which is raised to the 30-pixel minimum. Any font above 24 points gives 30.
                int elementHeight = _settings.FontBidPrice.Height + 15;
                if (_settings.FontBidPrice.Size > 24f)
                    return 30;
                else if (elementHeight >= 30)
                    return elementHeight;
                else
                    return 30;
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList list = base.Properties;
                var prop = new DynProperty("property.Scalper.ScalperHighLowRenderer.Visible", _renderToImage, 4, "property.appearance")
                {
                    SortIndex = 45,
                    SeparatorGroup = "#1#" + Localizer.getTranslation("property.SeparatorGroup.BaseSettings"),
                };
                list.Add(prop);

                return list;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            var prop = DynProperty.FindProperty(properties, "property.Scalper.ScalperHighLowRenderer.Visible");
            // Any value other than a bool leaves visibility unchanged.
            if (prop != null && prop.Value is bool)
                _renderToImage = (bool)prop.Value;
        }

        public HighLowRenderer(ScalperSettings settings, ScalperLadder model)
            :base (settings, model)
        {

        }

        public override void Draw(Graphics gr)
        {
            // While hidden, nothing is drawn, not even the background.
            if (!_renderToImage)
                return;

            base.Draw(gr);

            if (_backBrush != null)
                gr.FillRectangle(_backBrush, _bounds);

            // Without ChartInfo the prices fall back to plain ToString formatting.
            string lowPriceStr = _model.ChartInfo != null ? _model.ChartInfo.formatPrice(_model.DayLow, true) : _model.DayLow.ToString();
            string highPriceStr = _model.ChartInfo != null ? _model.ChartInfo.formatPrice(_model.DayHigh, true) : _model.DayHigh.ToString();
            // Above 24 points both label sizes are zero, so the label rectangles collapse and the
            // bar takes their space.
            SizeF sftBid = _settings.FontBidPrice.Size > 24f ? Size.Empty : gr.MeasureString(lowPriceStr, _settings.FontBidPrice);
            SizeF sftAsk = _settings.FontBidPrice.Size > 24f ? Size.Empty : gr.MeasureString(highPriceStr, _settings.FontBidPrice);
            int bidStrWidth = (int)System.Math.Ceiling(sftBid.Width);
            int askStrWidth = (int)System.Math.Ceiling(sftAsk.Width);
            Rectangle bidRect = new Rectangle(_bounds.Left + 9, _bounds.Top + 9, bidStrWidth, (int)sftBid.Height);
            Rectangle askRect = new Rectangle(_bounds.Right - askStrWidth - 9, _bounds.Top + 9, askStrWidth, (int)sftAsk.Height);
            if (_settings.FontBidPrice.Size <= 24f)
            {
                gr.FillRectangle(_settings.BrushBid, bidRect);
                gr.DrawString(lowPriceStr, _settings.FontBidPrice, _settings.BrushFontBidPrice, bidRect);
            }
            // The bar starts 18 pixels right of the low label's width (9 pixels of padding plus a
            // 9-pixel gap) and ends the same distance before the high label, which is why 36 is
            // subtracted from the width.
            Rectangle mainRect = new Rectangle(_bounds.Left + bidStrWidth + 18, _bounds.Top + 13, _bounds.Width - bidStrWidth - askStrWidth - 36, 6);
            if (_barBrush != null)
                gr.FillRectangle(_barBrush, mainRect);
            Rectangle limitLeftRect = new Rectangle(mainRect.Left, mainRect.Top, 4, mainRect.Height);
            gr.FillRectangle(_settings.BrushBid, limitLeftRect);
            // The bid price is marked unless ChartInfo is null or its HistoryType is 1000; in
            // those cases the ask price is used.
            double price = _model.ChartInfo != null && _model.ChartInfo.HistoryType != 1000 ? _model.BidPrice : _model.AskPrice;
            // The price maps linearly from DayLow at the bar's left to DayHigh at its right, and 2
            // is subtracted to center the 4-pixel marker. For example, width 200, low 100, high
            // 110 and price 105 give 200 - 0.5 * 200 - 2 = 98.
            int priceX = (int)(mainRect.Width - (_model.DayHigh - price) / (_model.DayHigh - _model.DayLow) * mainRect.Width) - 2;
            Rectangle priceRect = new Rectangle(mainRect.Left + priceX, mainRect.Top, 4, mainRect.Height);
            // The marker is drawn only when it lies wholly within the bar, so prices outside the
            // day range, and prices exactly at the low or high, show no marker.
            if(mainRect.Contains(priceRect))
                gr.FillRectangle(_spreadBrush, priceRect);

            Rectangle limitRightRect = new Rectangle(mainRect.Right - 4, mainRect.Top, 4, mainRect.Height);
            gr.FillRectangle(_settings.BrushAsk, limitRightRect);
            if (_settings.FontBidPrice.Size <= 24f)
            {
                gr.FillRectangle(_settings.BrushAsk, askRect);
                gr.DrawString(highPriceStr, _settings.FontBidPrice, _settings.BrushFontAskPrice, askRect);
            }
        }
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Each palette color goes through its setter so the matching brush is rebuilt.
            _backColor = ThemeManager.Current2().ThemePalette.ScalperHighLowRendererBackColor;
            _barColor = ThemeManager.Current2().ThemePalette.ScalperHighLowRendererBarColor;
            _spreadColor = ThemeManager.Current2().ThemePalette.ScalperHighLowRendererSpreadColor;
        }
    }
}
