/*
 * Draws volume dots on a chart: each aggregated entry from the aggregator becomes a circle sized
 * between the aggregator's minimum and maximum volume and split into buy and sell slices.
 * Visibility is stored on the owner chart, and setting Visible or VolumeSeries attaches the series
 * to the aggregator or detaches it. Draw also finds the dot under the last mouse position and
 * builds the tooltip text that GetTooltip returns while the pointer stays on that dot. Properties
 * and callBack exchange minimum volume, colors and scale through DynProperty lists, and forward
 * the remaining settings to the aggregator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AppCore;
using Localization;
using com.TalnoNor.Trading.util;

namespace Charting
{
    public class VolumeDotsRenderer : ChartElement
    {
        #region Fields

        /// <summary>
        /// Pixel multiplier for dot size. Properties exposes it as an integer in tenths from 1 to
        /// 40, so the range is 0.1 to 4.0.
        /// </summary>
        private float scaleFactor;

        /// <summary>
        /// Entries with less volume than this are skipped in Draw. The default is 40.
        /// </summary>
        private int minDisplayedVolume;

        private ChartModel.__n303188bbc8289e53e1fac53d aggregator;

        private AdvancedChart2 ownerChart;

        private bool canShow;

        private TimeUtils.DepthSeries volumeSeries;

        /// <summary>
        /// Last pointer position, reset to Point.Empty when the pointer leaves. Draw tests the dots
        /// against it.
        /// </summary>
        private Point mouseLocation;

        private string volumeText;

        private string tooltipText;

        /// <summary>
        /// Bounds of the dot that last produced tooltipText. GetTooltip answers only inside these
        /// bounds.
        /// </summary>
        private Rectangle hoveredRect;

        private SolidBrush buyHoverBrush;

        private SolidBrush sellHoverBrush;

        private SolidBrush buyBrush;

        private SolidBrush sellBrush;

        #endregion


        #region Properties

        /// <summary>
        /// Recomputes canShow from the new series. The series is handed to the aggregator only
        /// while the element is visible and canShow is true; this setter never detaches it.
        /// </summary>
        public TimeUtils.DepthSeries VolumeSeries
        {
            get { return volumeSeries; }
            set
            {
                volumeSeries = value;

                canShow = value == null
                          || value.__n0d73a8a0efdddce4b1d4465c.__na83610a9039fdec995a391af() == 0
                          && value.__na83610a9039fdec995a391af() == 0;

                if (Visible && canShow)
                {
                    aggregator.__nce31fc1b2f0051682fd885bc(value);
                }
            }
        }
        #endregion


        #region Constructors

        /// <summary>
        /// The brushes start with Color.Empty until ThemeChanged fills them. Setting Visible to
        /// false also writes the owner chart flag and detaches the aggregator.
        /// </summary>
        public VolumeDotsRenderer(AdvancedChart2 advancedChart)
        {
            scaleFactor = 1.0f;
            minDisplayedVolume = 40;
            mouseLocation = Point.Empty;
            hoveredRect = Rectangle.Empty;
            buyHoverBrush = new SolidBrush(Color.Empty);
            sellHoverBrush = new SolidBrush(Color.Empty);
            buyBrush = new SolidBrush(Color.Empty);
            sellBrush = new SolidBrush(Color.Empty);

            ownerChart = advancedChart;
            aggregator = new ChartModel.__n303188bbc8289e53e1fac53d();

            this.Visible = false;

            ThemeChanged();
        }
        #endregion


        #region Methods

        #region Properties

        /// <summary>
        /// The getter reads the owner chart flag, so visibility survives on the chart. Setting true
        /// with canShow attaches the current series, and any other case passes null to the
        /// aggregator.
        /// </summary>
        public override bool Visible
        {
            get { return ownerChart.VolumeDotsOnChartVisible; }
            set
            {
                base.Visible = ownerChart.VolumeDotsOnChartVisible = value;

                if (Visible && canShow)
                {
                    aggregator.__nce31fc1b2f0051682fd885bc(volumeSeries);
                }
                else
                {
                    aggregator.__nce31fc1b2f0051682fd885bc((TimeUtils.DepthSeries)null);
                }
            }
        }

        /// <summary>
        /// Scale is exported as an integer in tenths. For example, 1.5 becomes 15, and callBack
        /// divides it back by 10. Each color uses a PairColor with the second color disabled.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                var t1 = base.Properties;

                t1.Add(new DynProperty("property.VolumeDots.MinDisplayedVolume", minDisplayedVolume, 0, "property.VolumeDots") { Minimal = 0, SortIndex = 50, Tooltip = Localizer.__n8d65d341c7c2363f50df522e("property.VolumeDots.MinDisplayedVolume.Tooltip") });

                var t2 = new PairColor(sellBrush.Color, Color.Empty) { DisableColor2 = true, ColorText1 = string.Empty };
                t1.Add(new DynProperty("property.VolumeDots.SellColor", t2, 183, "property.VolumeDots") { SortIndex = 60, Tooltip = Localizer.__n8d65d341c7c2363f50df522e("property.VolumeDots.SellColor.Tooltip") });

                t2 = new PairColor(buyBrush.Color, Color.Empty) { DisableColor2 = true, ColorText1 = string.Empty };
                t1.Add(new DynProperty("property.VolumeDots.BuyColor", t2, 183, "property.VolumeDots") { SortIndex = 70, Tooltip = Localizer.__n8d65d341c7c2363f50df522e("property.VolumeDots.BuyColor.Tooltip") });

                t1.Add(new DynProperty("property.VolumeDots.ScaleFactor", (int)(scaleFactor * 10), 218, "property.VolumeDots") { SortIndex = 80, Minimal = 1, Maximal = 40 });

                if (aggregator != null)
                {
                    t1.AddRange(aggregator.Properties);
                }

                return t1;
            }
        }
        #endregion


        #region Draw

        /// <summary>
        /// Nothing is drawn when the element is hidden, when the aggregator flag is set, or when
        /// canShow is false.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (Visible == false || aggregator.__n3537a03b0f4e4009e9322010 || canShow == false)
            {
                return;
            }

            // The left and right pixel edges of window.fds are converted to ticks. Entries whose
            // time falls outside this range are skipped.
            var tdateLeftTime = new DateTime((long)window.fee.__n05521162b4e3489bd7d749a5(window.fds.Left));
            var tdateRighTime = new DateTime((long)window.fee.__n05521162b4e3489bd7d749a5(window.fds.Right));

            ChartModel.__n4a7fd7ce8d0ae4d1056202e9 trectHoveredAggregation = null;
            var trectRect = Rectangle.Empty;

            // The aggregator's stored entries are listed, and the extra entry from the call below
            // is added when it exists.
            var trs = aggregator.__n629b1b009a098e84945148d1.Values.ToList();
            if (aggregator.__n593917a32567954a9a31a0d5() != null)
            {
                trs.Add(aggregator.__n593917a32567954a9a31a0d5());
            }

            foreach (var item in trs)
            {
                if (item.__na042df8b521badafd9f22b01() < minDisplayedVolume || item.__nd6f330ec8d23ca0777db0509() < tdateLeftTime || item.__nd6f330ec8d23ca0777db0509() > tdateRighTime)
                {
                    continue;
                }

                var tnUpdate = GetDotSize(item.__na042df8b521badafd9f22b01());
                if (tnUpdate == 0)
                {
                    continue;
                }

                // Half of the size is subtracted from each coordinate, so the dot is centred on
                // the entry's time and price.
                var td = tnUpdate / 2;

                // When the two times of an entry are equal, its x position is computed one tick
                // earlier.
                var tickOffset = item.__nd6f330ec8d23ca0777db0509() == item.__n23a5e3fd1efb44cfa04cb3f5() ? 1 : 0;
                var tx = (int)window.fee.__nf150b91e8901d368895080ec(item.__nd6f330ec8d23ca0777db0509().Ticks - tickOffset, null) - td;
                var ty = (int)window.fee.__nb1b9867f6b74830f1d1a6602(item.__n7d92e1ae72410d0f81ed18a9()) - td;

                var tr = new Rectangle(tx, ty, tnUpdate, tnUpdate);
                var trectIsHovered = tr.Contains(mouseLocation);
                DrawDot(gr, window, tr, item.__ncc1bae1ebe0b58990628152a(), item.__nc51513b5e5170a27e124e2b3(), trectIsHovered);

                // A later hovered dot overwrites an earlier one, so the last dot drawn under the
                // pointer supplies the tooltip.
                if (trectIsHovered)
                {
                    trectHoveredAggregation = item;
                    trectRect = tr;
                }
            }

            // When no dot is hovered, the previous tooltipText and hoveredRect are kept.
            // GetTooltip still requires the pointer to lie inside hoveredRect.
            if (trectHoveredAggregation != null)
            {
                hoveredRect = trectRect;

                var tdateUpdate = Utils.__n8dbf592726662512545dfe52(trectHoveredAggregation.__n23a5e3fd1efb44cfa04cb3f5().Ticks, ServiceLocator.__n88ab9878d443cf91a51bc8a9().__n9da5bb750a8199ca7dc13853.DCache, ServiceLocator.__n88ab9878d443cf91a51bc8a9().__ne4c9b87fb64783130bfcac02().__n193d9c3f8b95e64924a862b7(), ServiceLocator.__n88ab9878d443cf91a51bc8a9().__ne4c9b87fb64783130bfcac02().__n99d6f41bbef59386a7ff6430());
                // Two lines: the formatted date, then the localized volume label with the volume,
                // followed by @ and the formatted price.
                tooltipText = $"{tdateUpdate}{Environment.NewLine}{volumeText} {trectHoveredAggregation.__na042df8b521badafd9f22b01()}@{aggregator.__n8b559af4437151add79622bb().formatPrice(trectHoveredAggregation.__n7d92e1ae72410d0f81ed18a9(), true)}";
            }
        }
        #endregion


        #region Events overrides

        /// <summary>
        /// Only the location is stored here. The hovered dot and its tooltip are worked out on the
        /// next Draw.
        /// </summary>
        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            mouseLocation = e.Location;

            return base.ProcessMouseMove(e);
        }

        /// <summary>
        /// Clearing these stops GetTooltip from answering until Draw finds a new hovered dot.
        /// </summary>
        public override void ProcessMouseLeave(EventArgs e)
        {
            mouseLocation = Point.Empty;

            hoveredRect = Rectangle.Empty;
            tooltipText = null;

            base.ProcessMouseLeave(e);
        }
        #endregion


        #region Tooltip

        /// <summary>
        /// Returns null rather than the base tooltip when no dot is under the pointer.
        /// </summary>
        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
            if (!string.IsNullOrEmpty(tooltipText) && hoveredRect.Contains(e.Location))
            {
                return new TooltipInfo(tooltipText, DrawingEnums.TooltipIcon.Top, hoveredRect);
            }

            return null;
        }
        #endregion


        /// <summary>
        /// The series is detached from the aggregator before the four brushes are disposed.
        /// </summary>
        public override void Dispose()
        {
            aggregator.__nce31fc1b2f0051682fd885bc((TimeUtils.DepthSeries)null);

            buyHoverBrush.Dispose();
            sellHoverBrush.Dispose();
            buyBrush.Dispose();
            sellBrush.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Calculates width for aggregation rectangle.
        /// </summary>
        /// <param name="currentValue">Sum buy/sell volume</param>
        private int GetDotSize(double currentValue)
        {
            // Maps volume linearly onto 10 to 100 pixels between the aggregator's minimum and
            // maximum, then scales the result. Example: a minimum of 40, a maximum of 440 and a
            // volume of 240 give 0.5, so the size is 55 at scale 1.0 and 27 at scale 0.5.
            var tpercent = (currentValue - aggregator.__nb4d670e99148002a7a0d5caf()) / (aggregator.__n850a66e4a98dfda9190cdab0() - aggregator.__nb4d670e99148002a7a0d5caf());
            return (int)((10 + 90 * tpercent) * scaleFactor);
        }

        private void DrawDot(Graphics gr, ChartWindow2 window, Rectangle rectangle, double buyVolume, double sellVolume, bool isHovered)
        {
            var tsmoothingMode = gr.SmoothingMode;
            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Clipping keeps dots inside the window's content area. The clip is reset after
            // drawing.
            gr.SetClip(window.ContentRectangle);

            // The buy share of 360 degrees is centred on the top of the circle, at -90 degrees.
            // Example: buy 30 and sell 10 give a 270-degree buy slice starting at -225. The sell
            // slice sweeps -90 degrees from the same start and fills the remaining quarter.
            var tangle = buyVolume / (buyVolume + sellVolume) * 360.0;
            var tstartAngle = (int)(-90 - (tangle / 2));

            gr.FillPie(isHovered ? buyHoverBrush : buyBrush, rectangle, tstartAngle, (int)tangle);
            gr.FillPie(isHovered ? sellHoverBrush : sellBrush, rectangle, tstartAngle, -360 + (int)tangle);

            gr.SmoothingMode = tsmoothingMode;
            gr.ResetClip();
        }

        public override void Localize()
        {
            volumeText = Localizer.__n8d65d341c7c2363f50df522e("Volume");
        }

        /// <summary>
        /// The hover brushes are the theme colors desaturated by 50 percent.
        /// </summary>
        public override void ThemeChanged()
        {
            buyBrush.Color = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.BuyColor;
            sellBrush.Color = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.SellColor;

            buyHoverBrush.Color = Desaturate(buyBrush.Color, 50);
            sellHoverBrush.Color = Desaturate(sellBrush.Color, 50);
        }

        /// <summary>
        /// Each setting is applied only when present in the list. Scale is parsed from the value's
        /// text. The hover colors are rebuilt from any new buy or sell color.
        /// </summary>
        public override void callBack(System.Collections.ArrayList v)
        {
            base.callBack(v);

            var vMinDisplayedVolume = DynProperty.FindProperty(v, "property.VolumeDots.MinDisplayedVolume");
            if (vMinDisplayedVolume != null)
            {
                minDisplayedVolume = (int)vMinDisplayedVolume.Value;
            }

            var vSellColor = DynProperty.FindProperty(v, "property.VolumeDots.SellColor");
            if (vSellColor != null)
            {
                var tpcSellColor = vSellColor.Value as PairColor;

                if (tpcSellColor != null)
                {
                    sellBrush.Color = tpcSellColor.Color1;
                    sellHoverBrush.Color = Desaturate(sellBrush.Color, 50);
                }
            }

            var vBuyColor = DynProperty.FindProperty(v, "property.VolumeDots.BuyColor");
            if (vBuyColor != null)
            {
                var tpcBuyColor = vBuyColor.Value as PairColor;

                if (tpcBuyColor != null)
                {
                    buyBrush.Color = tpcBuyColor.Color1;
                    buyHoverBrush.Color = Desaturate(buyBrush.Color, 50);
                }
            }

            var vScaleFactor = DynProperty.FindProperty(v, "property.VolumeDots.ScaleFactor");
            if (vScaleFactor != null && vScaleFactor.Value != null && int.TryParse(vScaleFactor.Value.ToString(), out int btnScaleFactor))
            {
                scaleFactor = btnScaleFactor / 10f;
            }

            aggregator?.callBack(v);
        }

        /// <summary>
        /// Moves each channel toward a weighted gray of 0.3 R + 0.6 G + 0.1 B by the given
        /// percentage. Example: (200,0,0) at 50 percent has gray 60 and becomes (130,30,30). The
        /// three-argument FromArgb makes the result fully opaque.
        /// </summary>
        private static Color Desaturate(Color originalColor, int percentage)
        {
            double perc = percentage / 100.0;

            var gray = originalColor.R * 0.3 + originalColor.G * 0.6 + originalColor.B * 0.1;
            return Color.FromArgb(
                (int)(originalColor.R + (gray - originalColor.R) * perc),
                (int)(originalColor.G + (gray - originalColor.G) * perc),
                (int)(originalColor.B + (gray - originalColor.B) * perc));
        }
        #endregion
    }
}
