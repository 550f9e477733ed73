/*
 * Draws each value in _data as a horizontal line across the chart window, with a formatted label
 * at its right end. Line color, width and dash style come from the AllPriceGroup settings. Draw
 * needs a DrawParams passed as advParams and the settings' AdditionalValuesVisible flag on. A
 * value is formatted by the optional format function if one is given, and otherwise by the
 * instrument according to the series renderer's ScaleType.
 */
using System;
using System.Drawing;
using Charting;
using com.TalnoNor.Trading.util;

namespace App.CumulativeCharts
{
    public partial class PriceLabelRenderer : ChartIndicatorBase
    {
        #region Variables

        private readonly AllPriceGroup _tableSettings;

        private readonly StringFormat _stringFormat;

        private Func<double, string> _priceFormatFunc;

        #endregion

        #region Constructor

        public PriceLabelRenderer(AllPriceGroup settings)
        {
            _tableSettings = settings;

            // Far on both axes anchors each label's bottom-right corner at the window's right edge
            // and the line's Y, so the text sits above the line and ends at the edge.
            _stringFormat = new StringFormat
            {
                LineAlignment = StringAlignment.Far,
                Alignment = StringAlignment.Far,
                FormatFlags = StringFormatFlags.NoWrap
            };

            ThemeChanged();
        }

        public PriceLabelRenderer(AllPriceGroup settings, Func<double, string> priceFormatFunc)
            : this(settings)
        {
            _priceFormatFunc = priceFormatFunc;
        }

        #endregion

        #region Draw

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            // Nothing is drawn without data, without DrawParams in advParams, when the renderer is
            // hidden, or when AdditionalValuesVisible is off.
            if (_data == null)
                return;

            DrawParams p = advParams as DrawParams;

            if (p == null)
                return;

            if (!Visible || !_tableSettings.AdditionalValuesVisible)
                return;

            Rectangle rect = window.ClientRectangle;
            gr.SetClip(rect);

            // The pen and brush are made from the settings on each draw and disposed at its end.
            using (Pen vLinePen = Utils.StylePen(_tableSettings.style.lineColor, _tableSettings.style.width, _tableSettings.style.dashStyle))
            using (SolidBrush rightFormatBrush = new SolidBrush(_tableSettings.style.lineColor))
            {
                foreach (double item in _data)
                {
                    DataMode ps = p.SeriesRenderer.Settings.ScaleType;
                    CashItemSettings m = p.SeriesRenderer.Settings;

                    string formatString = string.Empty;
                    double valueY = item;

                    int val;

                    // A format function takes precedence, and the raw value gives both the text
                    // and the Y position.
                    if (_priceFormatFunc != null)
                    {
                        val = (int)window.Scale.PriceToValue(valueY);

                        formatString = _priceFormatFunc(valueY);
                    }
                    else if (p.Instrument != null)
                    {
                        switch (ps)
                        {
                            case DataMode.Price:
                                formatString = p.Instrument.formatPrice(item, true);
                                break;
                            // Percent and Profit first convert the value into scale units, and the
                            // line is then drawn at that converted value.
                            case DataMode.Percent:
                                {
                                    valueY = m.RelativeScale.ToScale(item);
                                    // N2 gives two decimals, so a converted value of 2.5 shows as
                                    // 2.50%.
                                    formatString = valueY.ToString("N2") + "%";
                                    break;
                                }
                            case DataMode.Profit:
                                {
                                    valueY = m.ProfitCalcuator.ToScale(item);
                                    formatString = p.Instrument.formatPrice(m.ProfitCalcuator.FromScale(valueY), true);
                                    break;
                                }
                        }

                        val = (int)window.Scale.PriceToValue(valueY);
                    }
                    else
                    {
                        // Without a format function or an instrument, the value is skipped.
                        continue;
                    }

                    // Any other ScaleType leaves the text empty, so no label and no line are drawn
                    // for that value.
                    if (!String.IsNullOrEmpty(formatString))
                    {

                        gr.DrawString(formatString, p.Font, rightFormatBrush,
                                            rect.Right, val, _stringFormat);

                        // The line stops 1 px short of each side of the window.
                        gr.DrawLine(vLinePen, rect.X + 1, val, rect.Right - 1, val);
                    }
                }
            }

            gr.ResetClip();
        }

        #endregion

        public override void Dispose()
        {
            _priceFormatFunc = null;
            // The StringFormat is disposed here, while the format function is only dropped.
            _stringFormat.Dispose();

            base.Dispose();
        }

        #region Fields

        /// <summary>
        /// Draw reads _data; Levels is a separate list that Draw doesn't read.
        /// </summary>
        protected internal System.Collections.Generic.List<double> _data;
        public System.Collections.Generic.List<double> Levels { get; set; }

        #endregion
    }
}
