/*
 * Draws a horizontal level line with a price label for each value in the values collection, using
 * the level line style from the panel settings. The label text and its Y position come either from
 * the supplied priceFormatFunc or from the DrawParams price formatter combined with the chart's
 * display mode.
 */
using Charting;
using System;
using System.Drawing;
using com.TalnoNor.Trading.util;

namespace App.Charting
{
    public partial class ValueLabelSeries : ChartElement
    {
        public ValueLabelSeries(AllPricePanelSettings settings)
        {
            panelSettings = settings;
            labelFormat = new StringFormat();
            // Far alignment in both directions anchors the text's bottom-right corner at the
            // drawing point, so labels sit just above their line at the right edge.
            labelFormat.LineAlignment = StringAlignment.Far;
            labelFormat.Alignment = StringAlignment.Far;
            labelFormat.FormatFlags = StringFormatFlags.NoWrap;

            ThemeChanged();
        }

        public ValueLabelSeries(AllPricePanelSettings settings, Func<double, string> priceFormatFunc) : this(settings)
        {
            this.priceFormatFunc = priceFormatFunc;
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (values == null)
                return;
            // DrawParams must be passed in advParams; without it nothing is drawn.
            var c = (DrawParams) advParams;
            if (c == null)
                return;

            if (!Visible || !panelSettings.ShowPriceLines)
                return;

            var r = window.ContentRectangle;
            gr.SetClip(r);

            // The pen and brush are rebuilt from the settings on each draw and disposed when it
            // ends.
            using (var pen = Utils.StylePen(panelSettings.LevelLineStyle.Color, panelSettings.LevelLineStyle.Width, panelSettings.LevelLineStyle.Style))
            using (var sb = new SolidBrush(panelSettings.LevelLineStyle.Color))
            {
                foreach (double value in values)
                {
                    if (c.Chart.Settings != null)
                    {
                        var cm = c.Chart.Settings.DisplayMode;
                        var g = c.Chart.Settings;

                        var s = string.Empty;
                        var d = value;

                        var y = -1;

                        // With a custom formatter, the raw value gives both the label and the line
                        // position.
                        if (priceFormatFunc != null)
                        {
                            y = (int) window.Scale.PriceToY(d);
                            s = priceFormatFunc.Invoke(d);
                        }
                        else
                        {
                            if (c.PriceFormatter != null)
                            {
                                // Absolute formats the raw value. Percent shows the converted
                                // value with two decimals plus "%", so 2.5 becomes "2.50%" in
                                // cultures using a decimal point. Comparison places the line at
                                // the converted value but labels it with that value converted
                                // back. Any other mode leaves the label empty.
                                switch (cm)
                                {
                                    case PriceDisplayMode.Absolute:
                                        s = c.PriceFormatter.formatPrice(value, true);
                                        break;
                                    case PriceDisplayMode.Percent:
                                        d = g.PercentConverter.Convert(value);
                                        s = d.ToString("N2") + "%";
                                        break;
                                    case PriceDisplayMode.Comparison:
                                        d = g.CompareConverter.Convert(value);
                                        s = c.PriceFormatter.formatPrice(g.CompareConverter.ConvertBack(d), true);
                                        break;
                                }

                                y = (int) window.Scale.PriceToY(d);
                            }
                        }

                        // With no label, no line is drawn either, so a missing formatter or an
                        // unhandled mode skips the value.
                        if (!string.IsNullOrEmpty(s))
                        {
                            gr.DrawString(s, c.Font, sb, r.Right, y, labelFormat);
                            gr.DrawLine(pen, r.X + 1, y, r.Right - 1, y);
                        }
                    }
                }

            }

            gr.ResetClip();
        }

        public override void Dispose()
        {
            priceFormatFunc = null;
            labelFormat?.Dispose();
            base.Dispose();
        }
    }
}
