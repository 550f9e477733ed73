using System;
using System.Collections.Generic;
using System.Drawing;

namespace HeatmapSettings
{
    /// <summary>
    /// Caches Font instances used for symbol labels.  Fonts are relatively
    /// expensive to create and dispose, so the objects are stored in a dictionary
    /// indexed by font size.  Thus the value should only be created once.
    /// </summary>
    internal partial class SymbolLabelRenderer : IDisposable
    {
        private const int MinFontSize = 10;

        private bool disposed;
        /// <summary>
        /// Fonts handed out by this class are shared instances, so callers must not dispose them.
        /// They stay valid only until Dispose runs.
        /// </summary>
        private readonly Dictionary<float, Font> fonts = new Dictionary<float, Font>();

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="viewSettings"> Defines view settings. </param>
        public SymbolLabelRenderer(ISettingsProvider viewSettings)
        {
            _viewSettings = viewSettings;
        }
        #region Public methods

        /// <summary>
        /// Returns the label information for the inputParams.
        /// </summary>
        /// <param name="inputParams"> Params to calculate label information. </param>
        /// <returns> Label information. </returns>
        public FontResult CreateLayout(FontParams inputParams)
        {
            RectangleF chartArea = inputParams.GetContainerArea();
            string fontCandidateLvl1 = inputParams.GetSymbolName();
            string fontCandidateLvl2 = inputParams.GetSymbolLevelText();
            Graphics gr = inputParams.GetGraphics();

            float clampl1;
            // One-line mode uses the middle third of the height and keeps a 10% margin on each
            // side. A 200x90 cell gives a 160x30 area, offset by 20 and 30.
            float outter = chartArea.Height / 3;
            float sideMargin = chartArea.Width / 10;
            RectangleF oldRectangle = new RectangleF(
                chartArea.X + sideMargin,
                chartArea.Y + outter,
                chartArea.Width - sideMargin * 2,
                outter
                );

            RectangleF lvl1Area = RectangleF.Empty;
            RectangleF lvl2Area = RectangleF.Empty;
            Font lvl1Font = null;
            Font lvl2Font = null;
            
            // Any other mode returns null fonts and empty areas.
            SymbolLabelMode labelMode = _viewSettings.SymbolLevelLabelMode;

            if (labelMode == SymbolLabelMode.Block)
            {
                // With a cell 100 high, the name area spans 0 to 57 and the level area starts at
                // 53 with height 53, so the two areas overlap by 4.
                clampl1 = chartArea.Height * 0.55f;
                lvl1Area = new RectangleF(
                    chartArea.X + sideMargin,
                    chartArea.Y,
                    chartArea.Width - sideMargin * 2,
                    clampl1 + 2
                    );
                lvl2Area = new RectangleF(
                    chartArea.X + sideMargin,
                    chartArea.Y + clampl1 - 2,
                    chartArea.Width - sideMargin * 2,
                    clampl1 - 2
                    );

                // The name is fitted to two thirds of its area's height, which leaves room below
                // it for the level text.
                lvl1Font = GetFittingFontInRect(
                    fontCandidateLvl1,
                    lvl1Area.Width,
                    lvl1Area.Height * 0.66f,
                    gr
                    );

                if (lvl1Font != null)
                {
                    // The level text uses 80% of the name font, and only shrinks further if the
                    // level area needs it. Because the size passes through the cache key again, a
                    // 20pt name font gives 16 and then a 15pt level font.
                    lvl2Font = GetLevelLabelFont(lvl1Font.Size * 0.8f);
                    Font tmpFont = GetFittingFontInRect(fontCandidateLvl2, lvl2Area.Width, lvl2Area.Height, gr);
                    // If the level text cannot fit at all, only the name is shown.
                    if (tmpFont == null)
                    {
                        lvl2Font = null;
                    }
                    else if (tmpFont.Size < lvl2Font.Size)
                    {
                        lvl2Font = tmpFont;
                    }
                }
            }
            else if (labelMode == SymbolLabelMode.OneLine)
            {
                lvl1Area = oldRectangle;
                lvl1Font = GetFittingFontInRect(fontCandidateLvl1, lvl1Area.Width, lvl1Area.Height, gr);
            }

            FontResult newLabelInfo = new FontResult();
            newLabelInfo.SetLabel1Font(lvl1Font);
            newLabelInfo.SetLabel2Font(lvl2Font);
            newLabelInfo.SetLabel1Area(lvl1Area);
            newLabelInfo.SetLabel2Area(lvl2Area);

            return newLabelInfo;
        }

        #region IDisposable implementation

        /// <summary>
        /// Dispose my resources.
        /// </summary>
        /// <param name="disposing"> Indicates whether to dispose the fonts or not. </param>
        protected virtual void Dispose(bool disposing)
        {
            // Ensures that any calls will only dispose this object's instance variables
            // once.
            if (!disposed)
            {
                if (disposing)
                {
                    //Dispose managed resources
                    foreach (Font font in fonts.Values)
                    {
                        font.Dispose();
                    }
                    fonts.Clear();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Dispose my resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
        #region Private helper methods

        /// <summary>
        /// Gets a font to display the text within a rectangle.  If the font cannot fit in
        /// there, null is returned.
        /// </summary>
        private Font GetFittingFontInRect(
            string text,
            float rectWidth,
            float rectHeigt,
            Graphics gr)
        {
            float fontSize = rectHeigt;

            Font resultFont = null;

            // The sizes tried start at the rectangle height and step down by one, so the first one
            // that fits is the largest.
            for (; fontSize >= MinFontSize; fontSize--)
            {
                Font tryFont = GetLevelLabelFont(fontSize);
                SizeF size = gr.MeasureString(text, tryFont);

                float foundWidth = size.Width;
                float foundHeight = size.Height;

                if (foundWidth < rectWidth && foundHeight < rectHeigt)
                {
                    resultFont = tryFont;
                    break;
                }
            }
            // If no size fits, the minimum font is still returned, even though it may overflow. It
            // is refused only when 40% of the text, and its first three characters, are wider than
            // the rectangle. A rectangle shorter than MinFontSize always yields null.
            if (resultFont == null && rectHeigt >= MinFontSize)
            {
                resultFont = GetLevelLabelFont(MinFontSize);
                SizeF size = gr.MeasureString(text, resultFont);

                bool skip = size.Width * 0.4 > rectWidth;

                if (skip && text.Length > 3)
                {
                    skip = gr.MeasureString(text.Substring(0, 3), resultFont).Width > rectWidth;
                }

                if (skip)
                {
                    return null;
                }
            }
            return resultFont;
        }

        /// <summary>
        /// Gets the cached font of the theme's basic font family for the given size,
        /// creating it when it is not yet cached.
        /// </summary>
        /// <param name="fontSize"> Font size for Main label </param>
        /// <returns> Font for text sections. </returns>
        private Font GetLevelLabelFont(float fontSize)
        {
            // The cache key and the created size are the requested size truncated, minus one. For
            // example, 12.0 and 12.9 both map to key 11 and an 11pt font, so callers get one more
            // point of slack than they asked for.
            int convFontSizeToInt = (int)fontSize - 1;
            Font resultFont;

            if (!fonts.TryGetValue(convFontSizeToInt, out resultFont))
            {
                FontFamily uiFontFamily = ThemeManager.GetActiveTheme().GetBasicFont().GetFontFamily();
                fonts[convFontSizeToInt] = resultFont = new Font(
                    uiFontFamily, convFontSizeToInt,
                    FontStyle.Regular);
            }

            return resultFont;
        }

        #endregion

    }
}
