/*
 * Draws a large centred status message on the chart for three tool states, with a ! mark in a
 * rounded box before it. The static constructor registers for theme changes, builds the pen and
 * brush, and loads the translated texts; LoadTexts can be called again to refresh them. Each draw
 * scales both fonts so the message fits the graph area, and it replaces and disposes the shared
 * font objects when the size changes.
 */
using System;

namespace Charting
{
    internal static class WatermarkRenderer
    {
        private static string selectAccountText = string.Empty;
        private static string loadingText = string.Empty;
        private static string noDataText = string.Empty;

        private static readonly string markText = "!";
        private static System.Drawing.Font messageFont = new System.Drawing.Font(UiFonts.DefaultFontName, 9);
        private static System.Drawing.Font markFont = new System.Drawing.Font("Calibri", 9);
        private static System.Drawing.SolidBrush brush = null;
        private static System.Drawing.Pen pen = null;
        /// <summary>
        /// Cloned, so the mark's format is a separate object from the shared default.
        /// </summary>
        private static readonly System.Drawing.StringFormat markFormat = (System.Drawing.StringFormat)DrawingDefaults.StringFormat.Clone();
        #region Constructors

        static WatermarkRenderer()
        {
            ResourceProvider.GetInstance().AddThemeChangedHandler(UpdateThemeResources);
            UpdateThemeResources();
            LoadTexts();
        }
        #endregion

        /// <summary>
        /// Disposes the old pen and brush before creating new ones, so each theme change leaves one
        /// live pen and one live brush.
        /// </summary>
        private static void UpdateThemeResources()
        {
            if (pen != null) pen.Dispose();
            if (brush != null) brush.Dispose();
            pen = new System.Drawing.Pen(ResourceProvider.GetInstance().CurrentTheme.Colors.Chart_Watermark_ForegroundColor, 4);
            brush = new System.Drawing.SolidBrush(ResourceProvider.GetInstance().CurrentTheme.Colors.Chart_Watermark_ForegroundColor);
        }

        public static void LoadTexts()
        {
            selectAccountText = Localizer.Translate("panel.PortfolioManagement.Chart.SelectAccount");
            loadingText = Localizer.Translate("panel.PortfolioManagement.Chart.LoadingData");
            noDataText = Localizer.Translate("panel.PortfolioManagement.Chart.NoData");
        }

        public static void DrawWatermark(System.Drawing.Graphics gr, ChartControl chart, ToolState noDataState)
        {
            if (gr == null || chart == null)
            {
                return;
            }

            // Any other state leaves the message empty, and then nothing is drawn.
            string message = string.Empty;
            if (noDataState == ToolState.LoadingComponent)
            {
                message = loadingText;
            }
            else
            if (noDataState == ToolState.StartTrading)
            {
                message = noDataText;
            }
            else
            if (noDataState == ToolState.SelectComponent)
            {
                message = selectAccountText;
            }

            if (!string.IsNullOrEmpty(message))
            {
                var scales = chart.GetAdvancedChartPriceScaleLayoutInfo(gr);
                var rc = chart.Layout.GraphArea;
                rc.X += scales.EndIndex;
                rc.Width -= scales.EndIndex;
                rc.Width -= scales.StartIndex;

                const int maxFontSize = 141;
                // The size is the smaller of a quarter of the height, capped at 141, and the width
                // per character: an 800 x 400 area with a 20-character message gives min(100, 40)
                // = 40 pixels. message.Length is nonzero here because of the emptiness check
                // above.
                int maxHeightSize = Math.Min(maxFontSize,rc.Height / 4);
                int maxWigthSize = rc.Width / message.Length;
                int maxSize = maxHeightSize < maxWigthSize ? maxHeightSize : maxWigthSize;
                // Fonts are rebuilt only for a positive size that differs from the current one.
                // The new fonts take their families from the old ones, so the old ones are
                // disposed only afterwards.
                if (maxSize > 0 && maxSize != messageFont.Size)
                {
                    var oldMessageFont = messageFont;
                    var oldMarkFont = markFont;
                    messageFont = new System.Drawing.Font(messageFont.FontFamily, maxSize, System.Drawing.GraphicsUnit.Pixel);
                    markFont = new System.Drawing.Font(markFont.FontFamily, maxSize, System.Drawing.GraphicsUnit.Pixel);
                    oldMessageFont.Dispose();
                    oldMarkFont.Dispose();
                }

                var sz = gr.MeasureString(message, messageFont).ToSize();
                var szEx = gr.MeasureString(markText, markFont).ToSize();
                // Makes the mark's box square, with the mark's text height as its side.
                szEx.Width = szEx.Height;
                // The message is centred horizontally within the area and vertically on the area's
                // height without adding its Y. It is then moved right by the mark's width, so the
                // mark takes the centred start.
                var pt = new System.Drawing.Point(rc.Width / 2 - sz.Width / 2 + rc.X, rc.Height / 2 - sz.Height / 2);
                
                var pt1 = pt;                
                pt.X += szEx.Width;

                // Saves the caller's text rendering hint so it can be restored after drawing.
                var textHint = gr.TextRenderingHint;
                gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                // The mark and its box are drawn only when the box side exceeds 24 pixels; smaller
                // messages show the text alone.
                if (szEx.Width > 24)
                {
                    var rcEx = new System.Drawing.Rectangle(pt1, szEx);
                    ResourceProvider.DrawRoundedRectangle(gr, rcEx, 7, null, null, System.Drawing.Color.Empty, pen,
                    false, null, null, false, false);
                    rcEx.X -= 2;
                    gr.DrawString(markText, markFont, brush, rcEx, markFormat);
                }
                gr.DrawString(message, messageFont, brush, pt);
                gr.TextRenderingHint = textHint;
            }
        }
    }
}
