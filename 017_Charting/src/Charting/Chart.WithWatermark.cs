/*
 * Draws a translucent watermark over a chart window: the instrument symbol, its description, both,
 * or the instrument logo, as the mode selects. Text is centered in the plot area between the axes,
 * and the description line is fitted by wrapping at words, shrinking its font or finally splitting
 * it in half. The logo is fetched through a resolver and drawn with the watermark colour's alpha
 * as its opacity. Properties and callBack expose and apply the mode and colour, and ThemeChanged
 * resets the colour from the theme; setting the colour also rebuilds the brush that text drawing
 * needs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using AppHost;
using Assets;
using ChartStyles;
using com.TalnoNor.Trading.util;

// The watermark's instrument is the chart's instrument (IAutoscaleSource.Instrument).
using IUnderlyingSubscribable = Trading.Orders.IInstrument;

namespace Charting
{
    /// <summary>
    /// Extension class for chart. Represents the functionality for watermarking chart.
    /// </summary>
    public class ChartWatermark: ChartIndicatorBase, IAutoscaleSource
    {
        private SolidBrush watermarkBrush;
        private Color watermarkColor;
        private AdvancedChartControl chartControl;
        private string symbolText;
        private string descriptionText;
        private WatermarkMode watermarkMode = WatermarkMode.Symbol;
        private bool showWatermark = true;
        private Image logo;
        private IUnderlyingSubscribable instrument;
        private LogoResolver logoResolver;

        private Color WatermarkColor
        {
            set
            {
                watermarkColor = value;
                // The previous brush is disposed before a new one is made, so each colour change
                // leaves exactly one live brush.
                watermarkBrush?.Dispose();
                watermarkBrush = new SolidBrush(value);
            }
            get
            {
                return watermarkColor;
            }
        }
        public String SymbolText
        {
            get { 
                // An explicitly set text takes priority; otherwise the chart's current instrument
                // supplies it.
                return symbolText ?? chartControl.CurrentInstrument?.DisplayName;
            }
            set { symbolText = value; }
        }

        public String DescriptionText
        {
            get { 
                return descriptionText ?? chartControl.CurrentInstrument?.Description;
            }
            set { descriptionText = value; }
        }


        /// <summary>
        /// Gets or sets displaing mode of watermark.
        /// </summary>
        public WatermarkMode WatermarkMode
        {
            get { return watermarkMode; }
            private set { watermarkMode = value; }
        }

        /// <summary>
        /// Get or sets visibility of watermark.
        /// </summary>
        public bool ShowWatermark
        {
            get { return showWatermark; }
            set { showWatermark = value; }
        }

        /// <summary>
        /// Gets or sets instrument for watermarking logo.
        /// </summary>
        public IUnderlyingSubscribable Instrument
        {
            get { return instrument; }
            set
            {
                // A different instrument drops the cached logo so it is not drawn for the wrong
                // instrument.
                if (!InstrumentComparer.Equals(instrument, value))
                    logo = null;

                instrument = value;
            }
        }

        public ChartWatermark(AdvancedChartControl chart)
        {
            logoResolver = new LogoResolver();
            chartControl = chart;
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible || chartControl == null)
                return;

            // Nothing is drawn for an empty or fully transparent colour, or for a negative client
            // height.
            if (WatermarkColor.IsEmpty || WatermarkColor.A == 0 || WatermarkColor == Color.Transparent || window.ClientRectangle.Height < 0)
                return;

            switch (WatermarkMode)
            {
                case WatermarkMode.None:
                    return;
                case WatermarkMode.Symbol:
                    DrawWatermark(gr, window, SymbolText, String.Empty);
                    break;
                case WatermarkMode.Description:
                    DrawWatermark(gr, window, DescriptionText, String.Empty);
                    break;
                case WatermarkMode.SymbolDescription:
                    DrawWatermark(gr, window, SymbolText, DescriptionText);
                    break;
                case WatermarkMode.SymbolLogo:
                    DrawLogo(gr, window);
                    break;
            }
        }

        private void DrawWatermark(Graphics gr, ChartWindow window, string mainText, string minorText)
        {
            var textRenderingHint = gr.TextRenderingHint;
            // Anti-aliasing is turned on just for the watermark and restored in finally; any
            // drawing exception is swallowed, so the watermark is simply skipped.
            gr.TextRenderingHint = TextRenderingHint.AntiAlias;
            try
            {
                DrawText(gr, window, mainText, minorText);
            }
            catch
            {
                return;
            }
            finally
            {
                gr.TextRenderingHint = textRenderingHint;
            }
        }

        private void DrawText(Graphics gr, ChartWindow window, string mainText, string minorText)
        {
            if (String.IsNullOrEmpty(mainText))
                return;

            LayoutInfo chartLayout = chartControl.GetAdvancedChartPriceScaleLayoutInfo(gr);
            Rectangle chartRect = window.ClientRectangle;
            // If right and left price scales are dispayed, we get the whole width.
            chartRect.X += chartLayout.LeftAxisWidth;
            // The plot area excludes the left axis and the price scale, so text centers between
            // them.
            chartRect.Width -= chartLayout.LeftAxisWidth;

            chartRect.Width -= chartLayout.PriceScaleWidth;

            // Adjust font size.
            int charSize = Math.Min(141, chartRect.Height / 4);
            // The font height is the smallest of 141, a quarter of the height, and the width per
            // character. E.g. 800x400 with "EURUSD" gives min(141, 100) = 100 and 800 / 6 = 133,
            // so 100 px.
            int sizeFromWidth = chartRect.Width / mainText.Length;
            int fontHeight = charSize < sizeFromWidth ? charSize : sizeFromWidth;
            var font = new Font(ChartFonts.DefaultFamily, fontHeight, GraphicsUnit.Pixel);


            var mainTextSize = gr.MeasureString(mainText, font).ToSize();

            // Main text location
            var mainTextLocation = new Point(chartRect.Width/2 - mainTextSize.Width/2 + chartRect.X,
                chartRect.Height/2 - mainTextSize.Height/2);



            gr.DrawString(mainText, font, watermarkBrush, mainTextLocation);
            var mainFontHeight = font.Height;
            // Only the main font's height is kept for positioning the description below it.
            font.Dispose();

            if (String.IsNullOrEmpty(minorText))
                return;

            var minorTextLocationY = mainTextLocation.Y + mainFontHeight;

            // The description font is 40% of the main height but at least 8 px; e.g. 100 px gives
            // 40 px.
            var fontMinor = new Font(ChartFonts.DefaultFamily, Math.Max(fontHeight/2.5f, 8), GraphicsUnit.Pixel);

            var minorTextSize = gr.MeasureString(minorText, fontMinor).ToSize();

            // If the whole text fits in one line.
            if (fitMinorTextIntoOneLine(minorText, chartRect, minorTextSize))
            {
                DrawMinorLine(gr, minorText, fontMinor, chartRect, ref minorTextLocationY);
                fontMinor.Dispose();
                return;
            }

            // Split string into words.
            string[] words = minorText.Split(' ');
            String partOne = minorText;
            String partTwo = String.Empty;
            if (words.Length > 1)
            {
                foreach (var word in Enumerable.Reverse(words))
                {
                    // Only the trailing occurrence of the word is cut from the end of partOne.
                    partOne = partOne.Substring(0, partOne.Length - word.Length).TrimEnd(' ');
                    partTwo = (word + " " + partTwo).TrimEnd();

                    minorTextSize = gr.MeasureString(partOne, fontMinor).ToSize();

                    if (fitMinorTextIntoOneLine(partOne, chartRect, minorTextSize))
                    {
                        break;
                    }
                }

                // If the first part fits in one line.
                if (fitMinorTextIntoOneLine(partOne, chartRect, minorTextSize))
                {
                    DrawMinorLine(gr, partOne, fontMinor, chartRect, ref minorTextLocationY);
                    DrawMinorLine(gr, partTwo, fontMinor, chartRect, ref minorTextLocationY);
                    fontMinor.Dispose();
                    return;
                }
            }

            var fontMinorSize = fontMinor.Size;
            
            do
            {
                // The font shrinks in 0.5 px steps, never below 8 px, until the whole description
                // fits on one line.
                fontMinorSize = Math.Max(8, fontMinorSize - 0.5f);
                fontMinor.Dispose();
                fontMinor = new Font(ChartFonts.DefaultFamily, fontMinorSize, GraphicsUnit.Pixel);
                minorTextSize = gr.MeasureString(minorText, fontMinor).ToSize();
            } while (fontMinorSize > 8 && !fitMinorTextIntoOneLine(minorText, chartRect, minorTextSize));

            if (fitMinorTextIntoOneLine(minorText, chartRect, minorTextSize))
            {
                DrawMinorLine(gr, minorText, fontMinor, chartRect, ref minorTextLocationY);
                fontMinor.Dispose();
                return;
            }

            // Divide words forcibly.
            int halfLength = minorText.Length/2;
            partOne = minorText.Substring(0, halfLength);
            partTwo = minorText.Substring(halfLength, minorText.Length - halfLength);

            // Put one part of text.
            DrawMinorLine(gr, partOne, fontMinor, chartRect, ref minorTextLocationY);

            // Put second part of text.
            DrawMinorLine(gr, partTwo, fontMinor, chartRect, ref minorTextLocationY);
            fontMinor.Dispose();
        }

        private void DrawMinorLine(Graphics gr, string minorText, Font font, Rectangle chartRect, ref int locationY)
        {
            var minorTextSize = gr.MeasureString(minorText, font).ToSize();
            // Each line is centered horizontally, and the shared Y cursor moves down by one font
            // height.
            var minorTextLocation = new Point(chartRect.Width/2 - minorTextSize.Width/2 + chartRect.X, locationY);
            locationY = minorTextLocation.Y + font.Height;

            gr.DrawString(minorText, font, watermarkBrush, minorTextLocation);
        }

        /// <summary>
        /// The text fits when the spare width exceeds two average character widths. Example: a
        /// width of 300 with a 10-character text 250 px wide leaves 50 &gt; 2*25, so it fits. An
        /// empty text never fits.
        /// </summary>
        private static bool fitMinorTextIntoOneLine(string minorText, Rectangle chartRect, Size minorTextSize)
        {
            return minorText.Length > 0 && chartRect.Width - minorTextSize.Width > 2*(minorTextSize.Width/minorText.Length);
        }

        private void DrawLogo(Graphics gr, ChartWindow window)
        {
            if (instrument == null)
                return;

            // When the resolver reports an update, the logo is fetched at the resolver's size; an
            // empty size means no logo.
            if (logoResolver.Update(instrument.LogoAddress, instrument.Description, WatermarkColor.A, window.ClientRectangle))
                logo = logoResolver.LogoSize.IsEmpty ? null : App.Rendering.InstrumentImageCache.GetInstrumentLogoOfSize(instrument, logoResolver.LogoSize);

            if (logo == null)
                return;

            var rect = window.ClientRectangle;
            // The logo is centered in the client area at its natural size, so the source region
            // covers the whole image.
            var newRect = new Rectangle(rect.Width/2 - logo.Width/2, rect.Height/2 - logo.Height/2, logo.Width, logo.Height);

            var minWidth = Math.Min(newRect.Width, logo.Width);
            var minHeight = Math.Min(newRect.Height, logo.Height);

            // The watermark colour's alpha becomes the logo's opacity; the attributes are disposed
            // after drawing.
            using (var alphaAttributes = CreateAlphaAttributes(WatermarkColor.A))
            {
                gr.DrawImage(logo, newRect, 0, 0, minWidth, minHeight, GraphicsUnit.Pixel, alphaAttributes);
            }
        }

        public override System.Collections.ArrayList Properties
        {
            get
            {
                var collection = base.Properties;

                String waterMarkGroup = "#-1#" + Localization2.Translate("property.SeparatorGroup.Watermark");
                // The mode combo is put in the hidden group when ShowWatermark is false.
                var mode = new PropertyItem("property.WatermarkMode", (int) WatermarkMode, 185,
                    ShowWatermark ? "property.appearance" : "property.hidden")
                {
                    ParentGroup = waterMarkGroup,
                    SortIndex = 1
                };
                var comboboxItems = new List<object>()
                {
                    new Utils.ComboItem(Localization2.Translate("property.WatermarkMode.None"), (int) WatermarkMode.None),
                    new Utils.ComboItem(Localization2.Translate("property.WatermarkMode.Symbol"), (int) WatermarkMode.Symbol),
                    new Utils.ComboItem(Localization2.Translate("property.WatermarkMode.Description"), (int) WatermarkMode.Description),
                    new Utils.ComboItem(Localization2.Translate("property.WatermarkMode.SymbolDescription"),
                        (int) WatermarkMode.SymbolDescription)
                };

                // The logo mode is offered only when instrument logos are switched on.
                if (Utils.ShowInstrumentLogos.HasValue && Utils.ShowInstrumentLogos.Value)
                {
                    comboboxItems.Add(new Utils.ComboItem(Localization2.Translate("property.WatermarkMode.SymbolLogo"),
                        (int) WatermarkMode.SymbolLogo));
                }

                mode.Items = comboboxItems.ToArray();

                mode.DependentNames.AddRange(new[] {"property.WatermarkColor"});

                mode.CompareValue = 0;
                mode.EditorKind = PropertyEditorKind.Default;

                collection.Add(mode);

                var clrProperty = new PropertyItem("property.WatermarkColor", WatermarkColor.ToArgb(), 2, "property.appearance")
                {
                    ParentGroup = waterMarkGroup,
                    SortIndex = 2
                };
                // The colour property applies to every mode except None.
                clrProperty.CompareValue = new[] {(int) WatermarkMode.Symbol,
                    (int) WatermarkMode.Description, (int) WatermarkMode.SymbolDescription, (int) WatermarkMode.SymbolLogo};

                collection.Add(clrProperty);

                return collection;
            }
        }

        public override void callBack(System.Collections.ArrayList v)
        {
            base.callBack(v);

            var proclr = PropertyItem.Find(v, "property.WatermarkColor");
            if (proclr != null && proclr.Value != null)
            {
                // The colour arrives as an ARGB integer; assigning it rebuilds the brush.
                WatermarkColor = Color.FromArgb((int) proclr.Value);
            }
            var procVis = PropertyItem.Find(v, "property.WatermarkMode");

            var isInstrumentWithLogo = Utils.ShowInstrumentLogos.HasValue && Utils.ShowInstrumentLogos.Value;

            //Convert mode to Symbol if it's logo but logo can't be displayed;

            if (procVis != null && procVis.Value != null)
            {
                WatermarkMode curVis = (WatermarkMode) (int) procVis.Value;

                WatermarkMode = curVis == WatermarkMode.SymbolLogo && !isInstrumentWithLogo
                    ? WatermarkMode.Symbol
                    : curVis;
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // A theme change overwrites any colour picked by the user with the theme's watermark
            // colour.
            WatermarkColor = AppContext2.Instance.ThemeColors.Colors.Chart_Watermark_ForegroundColor;
        }

        /// <summary>
        /// Returns the image attributes according to the transparency value.
        /// </summary>
        internal static ImageAttributes CreateAlphaAttributes(int alpha)
        {
            // Matrix33 scales the alpha channel, so alpha 128 draws the image at about 50%
            // opacity; the caller disposes the returned attributes.
            var colorMatrix = new ColorMatrix {Matrix33 = alpha/255.0f};

            var imageAttr = new ImageAttributes();

            imageAttr.SetColorMatrix(colorMatrix);

            return imageAttr;
        }
    }
}
