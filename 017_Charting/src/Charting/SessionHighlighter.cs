namespace Charting
{
    using System.Drawing;

    /// <summary>
    /// Provides functionality for highlighting trading sessions.
    /// </summary>
    public class SessionHighlighter : ChartIndicatorBase
    {
        /// <summary>
        /// Brush used to fill sessions.
        /// </summary>
        private SolidBrush lineBrush;

        /// <summary>
        /// Color of session highlighting.
        /// </summary>
        private Color lineColor;

        /// <summary>
        /// Initializes a new instance of the SessionHighlighter class.
        /// </summary>
        public SessionHighlighter()
        {
            this.lineBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.HighLightSessionColor);
            this.lineColor = ThemeManager.Instance.ActiveTheme.Colors.HighLightSessionColor;
        }

        /// <summary>
        /// Gets or sets color for session highlighting.
        /// </summary>
        public Color HighlightColor
        {
            get
            {
                return this.lineColor;
            }

            set
            {
                this.lineColor = value;
                this.lineBrush.Color = this.lineColor;
            }
        }

        /// <summary>
        /// Draws SessionHighlight using Graphics object.
        /// </summary>
        /// <param name="gr">Graphics object.</param>
        /// <param name="window">Window where it should be drawn.</param>
        /// <param name="windowsContainer">WindowContainer object.</param>
        /// <param name="advParams">Advanced params (MouseEventArgs e for some drawings).</param>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            DrawParams args = advParams as DrawParams;
            if (args == null)
            {
                return;
            }

            try
            {
                Rectangle rect = window.ClientRectangle;
                gr.SetClip(rect);
                double xMax = rect.Width;

                BarInfoList candlesInfo = args.Chart.CurrentSeries.BarInfos;
                int scaleW = 0;
                if (args.Chart.IndicatorWindows.Count > 0)
                {
                    scaleW = args.Chart.GetAdvancedChartPriceScaleLayoutInfo(gr).PriceScaleWidth;
                }

                // -100 marks that no session run is open; prevX holds the right edge of the open
                // run.
                double prevX = -100;
                // Bars are walked from newest to oldest, with xMax moving left one bar space per
                // bar from the right edge of the window.
                for (int i = candlesInfo.Count - 1; i >= 0; i--)
                {
                    xMax -= window.FastBarSpace;
                    if (prevX == -100)
                    {
                        if (!candlesInfo[i].AfterSession)
                        {
                            // The price-scale width is added only when indicator windows exist,
                            // because scaleW stays 0 otherwise.
                            prevX = xMax + window.FastBarSpace + scaleW;
                        }
                    }
                    else
                    {
                        // An AfterSession bar closes the open run and fills from that bar's right
                        // edge to prevX.
                        if (candlesInfo[i].AfterSession)
                        {
                            double x = xMax + window.FastBarSpace + scaleW;
                            gr.FillRectangle(lineBrush, (int)x, 0, (int)(prevX - xMax - window.FastBarSpace - scaleW), rect.Height);
                            prevX = -100;
                        }
                    }
                }

                // A run still open after the oldest bar is filled to the final xMax.
                if (prevX != -100)
                {
                    gr.FillRectangle(lineBrush, (int)xMax, 0, (int)(prevX - xMax), rect.Height);
                }
            }
            catch
            {
                // Catch any exception that happened in processing
                return;
            }
            finally
            {
                // The clip is reset in finally so later drawing is not clipped, even when an
                // exception is swallowed.
                gr.ResetClip();
            }
        }

        /// <summary>
        /// Checks if theme was changed and acts appropriately.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.HighlightColor = ThemeManager.Instance.ActiveTheme.Colors.HighLightSessionColor;
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList properties = base.Properties;
                ChartStyles.PropertyItem itemProp;
                string s = "#2#" + Localization2.Translate("property.SeparatorGroup.Show");
                // The colour property is offered only when UseUiColor is false.
                if (!com.TalnoNor.Trading.util.Utils.UseUiColor)
                {
                    itemProp = new ChartStyles.PropertyItem("property.HighLightSessionColor", this.lineColor.ToArgb(), 2, "property.Time Scale");
                    itemProp.Group = s;
                    itemProp.InternalStorage = 3;
                    properties.Add(itemProp);
                }

                return properties;
            }
        }

        /// <summary>
        /// Is called from default properties dialog to inform Property about changed properties.
        /// </summary>
        /// <param name="properties">Property items with updated properties.</param>
        public override void callBack(System.Collections.ArrayList properties)
        {
            ChartStyles.PropertyItem itemProp = ChartStyles.PropertyItem.Find(properties, "property.HighLightSessionColor");
            if (itemProp != null)
            {
                // The stored value is the Argb integer written in Properties, so the colour
                // round-trips.
                this.HighlightColor = Color.FromArgb((int)itemProp.Value);
            }
        }
    }
}
