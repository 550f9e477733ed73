/*
 * Draws the time left until the next bar, as text taken from the series' CashItem, near the bottom
 * right of a chart window. ThemeChanged supplies the font and brush, Draw places and paints the
 * text, and Properties and callBack expose visibility and colour to a settings editor by name. The
 * brush is disposed in ThemeChanged before it is replaced, and again in Dispose.
 */
using System.Drawing;
using System.Collections;
using ActionKeyFactory = global::Charting.ChartAction;
// The shared text layouts of the chart's labels.
using DrawingTools = Rendering;

#nullable enable

namespace Charting
{
    /// <summary>
    /// Summary description for TimeToNextBar.
    /// </summary>
    public partial class TimeToNextBarIndicator : ChartIndicatorBase
    {
        /// <summary>
        /// Keeps only the chart; timeFont and timeBrush stay unset until ThemeChanged, which is why
        /// Properties and callBack check timeBrush for null.
        /// </summary>
        public TimeToNextBarIndicator(AdvancedChartControl chart)
        {
            chartControl = chart;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            timeFont = AppHost.AppContext2.GetInstance().FontList.GetTimeToNextBarFont();
            // The old brush is disposed before a new one replaces it, so repeated theme switches
            // do not leave brushes behind.
            timeBrush?.Dispose();
            timeBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeToNextBar);
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object? advParams = null)
        {
            // Draws only when given DrawParams whose renderer holds a ChartSeries2; anything else
            // returns without output.
            if (advParams is not DrawParams bargraphParams)
            {
                return;
            }

            if (bargraphParams.SeriesRenderer == null || bargraphParams.SeriesRenderer.Series is not ChartSeries2 dataSeeries)
                return;

            if (Visible)
            {
                try
                {
                    // A null or empty string draws nothing. Any exception in this block is
                    // swallowed, so that frame shows no text.
                    string str = dataSeeries.CashItem.GetTimeToNext();
                    if (!string.IsNullOrEmpty(str))
                    {
                        Rectangle rectangle = window.ClientRectangle;
                        gr.SetClip(rectangle);
                        SizeF sizeF = gr.MeasureString(str, timeFont);
                        float text_width = sizeF.Width;

                        int marginWidth = (int)window.RightMarginWidth;

                        // x is the middle of the right margin, computed with integer division.
                        // Example: Right 800, margin 60 and text 40 wide give x = 770 and a start
                        // of 750, but 770 > 800 - 24 - 40 = 736, so the text starts at 736 and
                        // ends 24 px from the edge. With a margin of 200, x = 700 and the text
                        // stays centred, starting at 680.
                        double x = rectangle.Right - marginWidth / 2;

                        double from_x = x - text_width / 2f;
                        int num1 = (int)from_x;
                        if ((x + text_width / 2f > rectangle.Right) || (x > rectangle.Right - 24 - text_width))
                            num1 = (int)(rectangle.Right - 24 - text_width);

                        // The text sits on the window's bottom edge. (A two-line time scale would
                        // move it down by 5 px; this chart's time scale draws its labels on one
                        // line, TimeScaleRenderer.GetLabelHeight.)
                        int num2 = (int)(rectangle.Bottom - (double)sizeF.Height);
                        // When the chart session is docked at the bottom and reaches right to the
                        // text's start, the text moves up by the session's height.
                        if (window.Host.ChartSession.Docked == DockMode.Bottom && window.Host.ChartSession.bounds.Right >= num1)
                            num2 -= window.Host.ChartSession.bounds.Height;
                        // The clip set above limits the text to the window and is reset after
                        // drawing.
                        gr.DrawString(str, timeFont, timeBrush, (float)num1, (float)num2, DrawingTools.StringFormats.NonSpacedStringFormat);
                        gr.ResetClip();
                    }
                }
                catch
                {
                }
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList businessProperties = new ArrayList();

                // Nothing is offered when the HideTimeToNextBar visibility action is not visible,
                // and the list is then returned empty.
                if (chartControl.ActionProcessor.GetAdvancedChartActionState(ActionKeyFactory.Create(ChartActionType.HideTimeToNextBar, ActionId.Visibility, true)).IsVisible)
                {
                    string itemName = $"#2#{Localization2.Translate("property.SeparatorGroup.TimeToNextBar")}";

                    ChartStyles.PropertyItem businessProperty = new ChartStyles.PropertyItem("property.ShowTimeToNextBar", Visible, 4, "property.appearance");
                    businessProperty.GroupName = itemName;
                    // DependentNames links the colour entry to this checkbox, and that entry's
                    // Enabled follows Visible.
                    businessProperty.DependentNames = new System.Collections.Generic.List<string> { "property.TimeToNextBarColor" };
                    businessProperty.SortIndex = 0;

                    businessProperties.Add(businessProperty);

                    if (timeBrush != null)
                    {
                        businessProperty = new ChartStyles.PropertyItem("property.TimeToNextBarColor", timeBrush.Color.ToArgb(), 2, "property.appearance");
                        businessProperty.GroupName = itemName;
                        businessProperty.SortIndex = 2;
                        businessProperty.Enabled = Visible;
                        businessProperties.Add(businessProperty);
                    }
                }

                return businessProperties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // Both values pass their current setting as the fallback argument. The colour is
            // written into the existing brush rather than into a new one.
            Visible = (bool)ChartStyles.PropertyItem.GetValue(properties, "property.ShowTimeToNextBar", Visible);

            if (timeBrush != null)
                timeBrush.Color = Color.FromArgb((int)ChartStyles.PropertyItem.GetValue(properties, "property.TimeToNextBarColor", timeBrush.Color.ToArgb()));
        }

        public override void Dispose()
        {
            // Clears the chart reference and frees the brush before the base cleanup.
            chartControl = null!;
            timeBrush?.Dispose();
            base.Dispose();
        }

        #region Fields

        protected internal AdvancedChartControl chartControl;
        protected internal SolidBrush timeBrush;
        protected internal Font timeFont;

        #endregion
    }
}
