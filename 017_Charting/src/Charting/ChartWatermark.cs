/*
 * Draws a large text watermark (the instrument name, its description, or both) centered in a chart
 * window, and exposes its mode and color as editable properties. Draw picks the texts by
 * WatermarkMode and hands them to DrawText, which wraps TryDrawText in an anti-alias hint that is
 * restored afterwards. TryDrawText sizes the main text from the window. It then fits the smaller
 * second text under it by trying one line, then a two-line word split, then a shrinking font, and
 * finally a split at the middle character. Nothing is drawn until BackColor has been set by
 * ThemeChanged or callBack, because an empty or transparent color makes Draw return early.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using AppCore;
using ChartSettings;
using com.TalnoNor.Trading.util;
using Localization;

namespace Charting
{
    public class ChartWatermark : ChartElement
    {
        /// <summary>
        /// Color shared by every string this element draws; set it only through BackColor so that
        /// _BackBrush stays in step with it.
        /// </summary>
        private Color _BackColor;
        private SolidBrush _BackBrush;
        private AdvancedChart2 _chart;

        /// <summary>
        /// Replacing the color disposes the previous brush and builds a new one, so every draw
        /// reads a brush that matches the current color. Until the first set, _BackBrush is null
        /// and _BackColor is empty.
        /// </summary>
        private Color BackColor
        {
            set
            {
                _BackColor = value;
                _BackBrush?.Dispose();
                _BackBrush = new SolidBrush(value);
            }
            get { return _BackColor; }
        }

        private string _watermarkSymbolText;

        /// <summary> Gets or sets watermark text </summary>
        public string MainText
        {
            // An explicitly set text wins. While it is null, the current instrument's display name
            // is used, and the result is null when neither exists. Setting null goes back to
            // following the instrument.
            get { return (_watermarkSymbolText ?? _chart.CurrentInstrument?.DisplayName); }
            set { _watermarkSymbolText = value; }
        }

        private string _watermarkDescriptionText;

        /// <summary> Gets or sets watermark text </summary>
        public string MinorText
        {
            // Same fallback rule as MainText, using the instrument's description instead.
            get { return (_watermarkDescriptionText ?? _chart.CurrentInstrument?.Description); }
            set { _watermarkDescriptionText = value; }
        }

        private WatermarkMode _watermarkMode;

        /// <summary> Gets or sets watermark mode (how and what to show) </summary>
        public WatermarkMode WatermarkMode
        {
            get { return _watermarkMode; }
            set { _watermarkMode = value; }
        }

        private bool _visible;

        /// <summary> Gets or sets a value indicating if watermark settings are shown </summary>
        public bool WatermarkEnabled
        {
            get { return _visible; }
            set { _visible = value; }
        }

        /// <summary>
        /// The watermark starts in Symbol mode but draws nothing until a color arrives through
        /// ThemeChanged or callBack.
        /// </summary>
        public ChartWatermark(AdvancedChart2 chart)
        {
            _watermarkMode = WatermarkMode.Symbol;
            _visible = true;
            _chart = chart;
        }


        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible)
                return;
            if (_chart == null)
            {
                return;
            }

            // Skips drawing for an empty color (the default before any set), a fully transparent
            // one or Color.Transparent, and for a window with negative height.
            if (BackColor.IsEmpty == true || BackColor.A == 0 || BackColor == Color.Transparent || window.ClientRect.Height < 0)
                return;

            // None draws nothing. The two single-text modes pass an empty second text, so
            // TryDrawText stops after the main line.
            switch (_watermarkMode)
            {
                case WatermarkMode.None:
                    break;
                case WatermarkMode.Symbol:
                    DrawText(gr, window, MainText, string.Empty);
                    break;
                case WatermarkMode.Description:
                    DrawText(gr, window, MinorText, string.Empty);
                    break;
                case WatermarkMode.SymbolDescription:
                    DrawText(gr, window, MainText, MinorText);
                    break;
            }
        }

        /// <summary>
        /// The previous rendering hint is saved and restored in finally so the shared Graphics
        /// keeps its state. Any exception raised while measuring or drawing is caught and
        /// discarded, so a failed watermark does not stop the rest of the chart from painting.
        /// </summary>
        private void DrawText(Graphics gr, ChartWindow2 window, string mainText, string minorText)
        {
            TextRenderingHint oldMode = gr.TextRenderingHint;
            gr.TextRenderingHint = TextRenderingHint.AntiAlias;
            try
            {
                TryDrawText(gr, window, mainText, minorText);
            }
            catch
            {
            }
            finally
            {
                gr.TextRenderingHint = oldMode;
            }
        }

        private void TryDrawText(Graphics gr, ChartWindow2 window, string mainText, string minorText)
        {
            // An empty main text ends drawing here, which also skips the second text and keeps the
            // division by text length below from dividing by zero.
            if (string.IsNullOrEmpty(mainText))
            {
                return;
            }

            var scale = _chart.GetAdvancedChartPriceScaleLayoutInfo(gr);

            // The drawing area is the client rectangle shifted right by the minimum price-scale
            // width and narrowed by both scale widths from the layout info.
            Rectangle location = window.ClientRect;
            location.X += scale.mMinimumPriceScaleWidth;

            location.Width -= scale.mMinimumPriceScaleWidth;
            location.Width -= scale.mMaximumPriceScaleWidth;

            // Font size is the smaller of a height limit (a quarter of the area, capped at 141)
            // and the width per character. Example: height 800 and width 900 with a 6-character
            // text give min(141, 200) = 141 and 900 / 6 = 150, so the font is 141 px.
            int scaleHeight = Math.Min(141, location.Height / 4);
            int scaleWidth = location.Width / mainText.Length;
            int font_size = scaleHeight < scaleWidth ? scaleHeight : scaleWidth;

            Font font = new Font(ThemeProvider.FontName, font_size, GraphicsUnit.Pixel); // get watermark font with optimal size

            Size size = gr.MeasureString(mainText, font).ToSize(); // get source text width
            // Centers the measured text horizontally inside the narrowed area, offset by its X,
            // and vertically around half of its height.
            Point point = new Point(location.Width / 2 - size.Width / 2 + location.X, location.Height / 2 - size.Height / 2);

            gr.DrawString(mainText, font, _BackBrush, point);
            int mainFontHeight = font.Height;
            font.Dispose();

            if (string.IsNullOrEmpty(minorText))
                return;

            // rectPosX is the vertical position of the next line. It starts just below the main
            // text, and DrawAdditionalText moves it down after each line.
            int rectPosX = point.Y + mainFontHeight;

            Font fontAdditionalText;
            // The second font starts 2.5 times smaller than the main font and never below 8 px;
            // with a 141 px main font it is 56.4 px.
            float size_change = Math.Max(font_size / 2.5f, 8f);

            {
                fontAdditionalText = new Font(ThemeProvider.FontName, size_change, GraphicsUnit.Pixel);
                //font for additional text (we use new font because we don`t need text shaking)
                Size sizeText = gr.MeasureString(minorText, fontAdditionalText).ToSize();
                //split additional watermark text by lines, if we can
                if (CorrectMinorTextByRect(minorText, location, sizeText))
                {
                    DrawAdditionalText(gr, minorText, fontAdditionalText, location, ref rectPosX);
                    return;
                }
            }

            {
                string text0 = minorText;
                string text1 = string.Empty;

                // Two-line attempt: words move one at a time from the end of the first line onto
                // the front of the second until the first line fits. Example: "Crude Oil Futures"
                // first tries "Crude Oil" over "Futures". Only the first line is tested for fit;
                // the second is drawn as built.
                string[] strs = minorText.Split(' ');
                if (strs.Length > 1)
                {
                    foreach (string sign in strs.Reverse())
                    {
                        // Only the trailing occurrence of the word is removed from the first line.
                        text0 = text0.Substring(0, Math.Max(0, text0.Length - sign.Length)).TrimEnd();
                        text1 = (sign + ' ' + text1).TrimEnd();

                        Size size1 = gr.MeasureString(text0, fontAdditionalText).ToSize();

                        if (text0.Length > 0 && CorrectMinorTextByRect(text0, location, size1))
                            break;
                    }

                    Size splitSize = gr.MeasureString(text0, fontAdditionalText).ToSize();
                    // The fit is checked again after the loop, because the loop can also end when
                    // it runs out of words while the first line is still too wide or empty.
                    if (text0.Length > 0 && CorrectMinorTextByRect(text0, location, splitSize))
                    {
                        DrawAdditionalText(gr, text0, fontAdditionalText, location, ref rectPosX);
                        DrawAdditionalText(gr, text1, fontAdditionalText, location, ref rectPosX);
                        return;
                    }
                }
            }

            // Shrinks the single-line font in 0.5 px steps, disposing each replaced font, until
            // the text fits or the size reaches the 8 px floor.
            do
            {
                size_change = Math.Max(8f, size_change - 0.5f);
                fontAdditionalText.Dispose();
                fontAdditionalText = new Font(ThemeProvider.FontName, size_change, GraphicsUnit.Pixel);
            }
            while (size_change > 8f && !CorrectMinorTextByRect(minorText, location, gr.MeasureString(minorText, fontAdditionalText).ToSize()));

            {
                Size sizeText = gr.MeasureString(minorText, fontAdditionalText).ToSize();
                if (CorrectMinorTextByRect(minorText, location, sizeText))
                {
                    DrawAdditionalText(gr, minorText, fontAdditionalText, location, ref rectPosX);
                    return;
                }
            }

            //we can`t split text, draw in the middle
            int halfTextLenght = minorText.Length / 2;
            // Last resort: split at the middle character regardless of word boundaries. For
            // example, a 15-character text becomes 7 and 8 characters, both drawn at the font size
            // reached above.
            var text0_ = minorText.Substring(0, halfTextLenght);
            var text1_ = minorText.Substring(halfTextLenght, minorText.Length - halfTextLenght);

            DrawAdditionalText(gr, text0_, fontAdditionalText, location, ref rectPosX);
            DrawAdditionalText(gr, text1_, fontAdditionalText, location, ref rectPosX);
        }

        /// <summary>
        /// Centers one line horizontally in chartRect at locationY and moves locationY down by the
        /// font's line height, so consecutive calls stack lines downward.
        /// </summary>
        private void DrawAdditionalText(Graphics gr, string minorText, Font font, Rectangle chartRect, ref int locationY)
        {
            Size size = gr.MeasureString(minorText, font).ToSize(); // get additional text width
            Point point = new Point(chartRect.Width / 2 - size.Width / 2 + chartRect.X, locationY);
            locationY = point.Y + font.Height;

            gr.DrawString(minorText, font, _BackBrush, point);
        }

        private static bool CorrectMinorTextByRect(string minorText, Rectangle chartRect, Size minorTextSize)
        {
            // Text fits when the room left over is more than twice its average character width.
            // Example: a 500 px area and a 20-character text 400 px wide leave 100 px against 2 ×
            // 20 = 40 px, so it fits. Callers must pass a non-empty string.
            return chartRect.Width - minorTextSize.Width > 2 * (minorTextSize.Width / minorText.Length);
        }

        #region Properties

        public override ArrayList Properties
        {
            get
            {
                // Adds the mode combo and the color to the base element's properties, under one
                // localized watermark separator group.
                var retval = base.Properties;

                string separatorGroup = "#-1#" + Localizer.GetValue("property.SeparatorGroup.Watermark");
                DynProperty prop;

                #region Mode

                // The mode property goes into the appearance category while WatermarkEnabled is
                // true and into the hidden category otherwise.
                prop = new DynProperty("property.WatermarkMode",
                    (int)WatermarkMode,
                    185,
                    WatermarkEnabled ? "property.appearance" : "property.hidden")
                {
                    SeparatorGroup = separatorGroup,
                    SortIndex = 1
                };

                prop.ObjectVariants = new object[]
                {
                    new Utils.ComboItem(Localizer.GetValue("property.WatermarkMode.None"), (int)WatermarkMode.None),
                    new Utils.ComboItem(Localizer.GetValue("property.WatermarkMode.Symbol"), (int)WatermarkMode.Symbol),
                    new Utils.ComboItem(Localizer.GetValue("property.WatermarkMode.Description"), (int)WatermarkMode.Description),
                    new Utils.ComboItem(Localizer.GetValue("property.WatermarkMode.SymbolDescription"), (int)WatermarkMode.SymbolDescription)
                };

                // The color is named as the mode's assigned property, and the color's
                // EnabilityValue lists every mode except None. Together these let the property
                // editor tie the color's enabled state to the chosen mode.
                prop.AssignedProperty.AddRange(new string[]
                {
                    "property.WatermarkColor"
                });

                prop.COMBOBOX_TYPE = 0;
                prop.DynPropertyRelationType = DynPropertyRelation.ASSIGN_DISABLE_AND_INSTANT_VALUE_CHANGE;
                retval.Add(prop);

                #endregion

                #region Color

                prop = new DynProperty("property.WatermarkColor",
                    ColorSerializer.ToValue(BackColor),
                    2,
                    "property.appearance")
                {
                    SeparatorGroup = separatorGroup,
                    SortIndex = 2
                };
                prop.EnabilityValue = new int[] { (int)WatermarkMode.Symbol, (int)WatermarkMode.Description, (int)WatermarkMode.SymbolDescription };

                retval.Add(prop);

                #endregion

                return retval;
            }
        }
        #endregion

        #region Overriden

        public override void callBack(ArrayList v)
        {
            base.callBack(v);

            // The color is applied before the mode. Each is changed only when its property is
            // present with a value, so a partial list leaves the other setting as it was.
            DynProperty pWCOlor = DynProperty.FindProperty(v, "property.WatermarkColor");
            if (pWCOlor != null && pWCOlor.Value != null)
            {
                BackColor = ColorSerializer.FromValue((int)pWCOlor.Value);
            }

            pWCOlor = DynProperty.FindProperty(v, "property.WatermarkMode");
            if (pWCOlor != null && pWCOlor.Value != null)
            {
                WatermarkMode = (WatermarkMode)(int)pWCOlor.Value;
            }
        }
        #endregion

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Reapplying the theme color through BackColor rebuilds the brush, and this is also
            // how the watermark first gets a drawable color.
            BackColor = ThemeProvider.ThemeManager().Theme.Chart_Watermark_ForegroundColor;
        }
    }
}
