/*
 * Draws a chart's crosshair cursor and holds the price-scale style settings. The crosshair is a
 * horizontal line with price labels at the cursor's Y, and a vertical line through every window
 * with a time label on the time scale. On both classes, the colour and width setters push the new
 * value into the matching pen or brush, so drawing code reuses those objects. TrackCursorRenderer
 * pre-renders its line strokes into cached bitmaps that Draw copies onto the screen. Draw runs a
 * chain of early-return checks before it draws anything. Properties and callBack round-trip the
 * line style and label colour through DynProperty lists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using com.TalnoNor.Trading.util;
using Utils = com.TalnoNor.Trading.util.Utils;

namespace Charting
{
    public partial class PriceScaleRendererSettings : Localization.IChartItem
    {
        /// <summary>
        /// The setter keeps the field and the grid pen cza in step, so code that draws with cza
        /// picks up the new colour without building a new pen.
        /// </summary>
        public Color GridColor
        {
            get
            {
                return cyz;
            }
            set
            {
                cyz = value;
                cza.Color = value;
            }
        }
        public int GridWidth
        {
            get
            {
                return cyy;
            }
            set
            {
                cyy = value;
                cza.Width = cyy;
            }
        }
        public int GridPenStyle
        {
            get
            {
                return czb;
            }
            set
            {
                czb = value;
                // cza is replaced by whatever the Utils call returns for the current pen and this
                // style number, so cza must already exist when this setter runs.
                cza = Utils.__n226d5675621a7d5a6c8fbc05(cza, czb);
            }
        }
        /// <summary>
        /// Order matters here: cza is created before the final GridPenStyle assignment, because
        /// that setter passes cza into the Utils call.
        /// </summary>
        public PriceScaleRendererSettings()
        {
            cyy = 1;
            cyz = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_GridPriceColor;
            cza = Utils.__n226d5675621a7d5a6c8fbc05(new Pen(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_GridPriceColor), 1);
            czc = true;
            czd = Color.DimGray;
            cze = new Pen(Color.DimGray);
            czf = Color.White;
            czg = new SolidBrush(Color.White);
            czh = Color.Black;
            czi = new SolidBrush(Color.Black);
            czj = new Font(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Font_11_25px_regular, FontStyle.Regular);
            // Assigned through the property rather than the field, so the pen is re-styled as well
            // as the number being stored.
            GridPenStyle = 3;
        }
        public Color AxisColor
        {
            get
            {
                return czd;
            }
            set
            {
                czd = value;
                cze.Color = value;
            }
        }
        public Color BackgroundColor
        {
            get
            {
                return czf;
            }
            set
            {
                czf = value;
                czg.Color = value;
            }
        }
        public Color TextColor
        {
            get
            {
                return czh;
            }
            set
            {
                czh = value;
                czi.Color = value;
            }
        }
        /// <summary>
        /// Each colour goes through its property, so the pen or brush behind it is updated too, not
        /// just the stored Color.
        /// </summary>
        public virtual void ThemeChanged()
        {
            AxisColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_PriceScaleAxisColor;
            BackgroundColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_PriceScaleBackColor;
            TextColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_PriceScaleTextColor;
            GridColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_GridPriceColor;
        }
        /// <summary>
        /// A new list is built on each call, so callers can add entries without changing any shared
        /// list.
        /// </summary>
        public virtual ArrayList Properties
        {
            get
            {
                return new ArrayList();
            }
        }
        public virtual void callBack(ArrayList properties)
        {
        }
    }

    public partial class TrackCursorRenderer : ChartElement
    {
        /// <summary>
        /// Clearing czw makes the next UpdateCacheBitmaps rebuild the cached horizontal stroke,
        /// which was drawn with the previous pen.
        /// </summary>
        public int HorizontalLineOffset
        {
            get
            {
                return dal;
            }
            set
            {
                dal = value;
                ApplyHorizontalPen();
                czw = Rectangle.Empty;
            }
        }
        /// <summary>
        /// The offset is applied to the vertical pen daf through ApplyVerticalPen; czw is cleared
        /// as for the horizontal settings.
        /// </summary>
        public int VerticalLineOffset
        {
            get
            {
                return dam;
            }
            set
            {
                dam = value;
                ApplyVerticalPen();
                czw = Rectangle.Empty;
            }
        }
        public Color HorizontalLineColor
        {
            get
            {
                return dap;
            }
            set
            {
                dap = value;
                ApplyHorizontalPen();
                czw = Rectangle.Empty;
            }
        }
        public int HorizontalLineWidth
        {
            get
            {
                return dan;
            }
            set
            {
                dan = value;
                ApplyHorizontalPen();
                czw = Rectangle.Empty;
            }
        }
        /// <summary>
        /// The vertical bitmap daa is rebuilt on every DrawVerticalCrossHairs call, so a new width
        /// shows up on the next draw.
        /// </summary>
        public int VerticalLineWidth
        {
            get
            {
                return dao;
            }
            set
            {
                dao = value;
                ApplyVerticalPen();
            }
        }
        public Color VerticalLineColor
        {
            get
            {
                return daq;
            }
            set
            {
                daq = value;
                ApplyVerticalPen();
                czw = Rectangle.Empty;
            }
        }
        /// <summary>
        /// dah is the border pen DrawTimeLabel passes to the theme painter, and it is shared with
        /// ApplyHorizontalPen. Whichever method runs last decides its colour.
        /// </summary>
        private void ApplyVerticalPen()
        {
            daf.Color = daq;
            dah.Color = daq;
            daf.Width = VerticalLineWidth;
            Utils.__n226d5675621a7d5a6c8fbc05(daf, dam);
        }
        /// <summary>
        /// Copies the horizontal colour, width and offset into dae, the pen that CreateCacheBitmaps
        /// uses for the dab bitmap.
        /// </summary>
        private void ApplyHorizontalPen()
        {
            dae.Color = dap;
            dah.Color = dap;
            dae.Width = HorizontalLineWidth;
            Utils.__n226d5675621a7d5a6c8fbc05(dae, dal);
        }
        /// <summary>
        /// The pens dae, daf and dah must be created before ThemeChanged, because the colour
        /// setters it calls go straight into ApplyHorizontalPen and ApplyVerticalPen. dat must be
        /// set before any draw, since the label code reads its scale settings.
        /// </summary>
        public TrackCursorRenderer(ChartHost chart)
        {
            czw = Rectangle.Empty;
            dac = Pens.Blue;
            dad = Pens.Blue;
            dae = new Pen(Color.Empty);
            daf = new Pen(Color.Empty);
            dag = new Pen(Color.Empty);
            dah = new Pen(Color.Empty);
            dai = Pens.Blue;
            daj = new SolidBrush(Color.White);
            dak = new SolidBrush(Color.White);
            dap = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_TrackCursorPriceColor;
            daq = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_TrackCursorTimeColor;
            dar = true;
            das = true;
            dau = Point.Empty;
            dat = chart;
            ThemeChanged();
            InitializePens();
        }
        /// <summary>
        /// dag and dah get style 0 first. The four property assignments then set offsets to 4 and
        /// widths to 1, and each one reapplies its pen.
        /// </summary>
        private void InitializePens()
        {
            Utils.__n226d5675621a7d5a6c8fbc05(dag, 0);
            Utils.__n226d5675621a7d5a6c8fbc05(dah, 0);
            HorizontalLineOffset = 4;
            VerticalLineOffset = 4;
            HorizontalLineWidth = 1;
            VerticalLineWidth = 1;
        }
        /// <summary>
        /// Draws in order: horizontal line, price label(s), vertical lines in every window, time
        /// label. Any failed precondition returns before anything is drawn.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            DrawParams advParams2 = advParams as DrawParams;
            if (advParams2 == null)
                return;

            double posIndex = advParams2.epi;

            // When no window is passed and the pointer ewc lies inside fvk.doy, the last window in
            // fvu is used, and posIndex is recomputed from the pointer X through that window's
            // fee.
            if (window == null && advParams2.epk.efn.fvk.doy.Contains(advParams2.epk.ewc))
            {
                window = advParams2.epk.efn.fvu[advParams2.epk.efn.fvu.Count - 1];
                posIndex = (double) window.fee.__n05521162b4e3489bd7d749a5(advParams2.epk.ewc.X);
            }

            if (window == null || !Visible)
                return;

            Rectangle clientRect = window.ContentRectangle;
            // A price label needs either aggregation options epd or the custom formatter dav;
            // without both, nothing is drawn.
            bool flag = advParams2.epd != null || dav != null;

            // posIndex must lie strictly between 0 and DateTime.MaxValue.Ticks. A value of 0 or
            // below, for example, returns at once.
            if (!advParams2.epk.HasCorrectData || !flag || posIndex <= 0.0 || posIndex >= DateTime.MaxValue.Ticks)
                return;
            // Drawing continues only if ewk is set, or the Utils flag is on and epi is positive,
            // and no tool owns the cursor (IsCursorOwnedByTool).
            if (!(advParams2.epk.ewk || (Utils.__n37eabd439041ea3a0b6b14cb && advParams2.epi > 0.0)) || !advParams2.epk.HasCorrectData || IsCursorOwnedByTool(advParams2.epk))
                return;

            if (advParams2.epk.ego.bkp && advParams2.epk.ego.bkr)
                return;
            if (advParams2.epk.egr != null && advParams2.epk.egr.cav(advParams2.eph))
                return;

            ChartModel.AggregationOptions iDataCacheObjectsSource = advParams2.epd;

            // Refreshes the cached horizontal bitmap before DrawHorizontalCrossHair uses it, so
            // its width matches the current clientRect.
            UpdateCacheBitmaps(clientRect);

            // Draw the horizontal track line.
            if (advParams2.eph != Point.Empty)
            {
                DrawHorizontalCrossHair(gr, clientRect, advParams2.eph.Y);

                // Only in window efo, and only when its first kx renderer reports gxm, does
                // startDelta become the height of feb.dkw. DrawLastPriceLabel then hides labels
                // inside that top band.
                int startDelta = 0;
                if (window == advParams2.epk.efo)
                {
                    var cci = window.FirstDataRenderer<kx>();
                    startDelta = cci != null && cci.gxm ? window.feb.dkw.Height : 0;
                }

                // A dav delegate, when set, takes precedence over the built-in FormatPriceValue.
                var formattedValue = dav != null ? dav(advParams2.epj) : FormatPriceValue(window, advParams2, iDataCacheObjectsSource, advParams2.epj, (CashSeries) advParams2.epf.cyh);

                // The label sits just right of the content area and is centred on the cursor Y.
                // For example, Y=200 with a czj height of 14 gives top 200-7-1=192; the height is
                // dkf's height plus 2.
                var lastPriceRect = new Rectangle(clientRect.Right, advParams2.eph.Y - dat.priceScaleRendererSettings.czj.Height/2 - 1, window.fdh - 2, dat.priceScaleRendererSettings.dkf.Height + 2);

                // The right-side label is skipped while the pointer Y is over a visible order
                // overlay, or the last mouse position dau is inside feb.dkw.
                if ((advParams2.epk.OrderOverlay == null || !advParams2.epk.OrderOverlay.Visible || advParams2.epk.ewc.Y < advParams2.epk.OrderOverlay.Rectangle.Top || advParams2.epk.ewc.Y > advParams2.epk.OrderOverlay.Rectangle.Bottom) && !window.feb.dkw.Contains(dau))
                    DrawLastPriceLabel(gr, clientRect, lastPriceRect, startDelta, formattedValue);

                // in case this window has an overlay price
                if (advParams2.epk.SelectedOverlay != null && advParams2.epk.SelectedOverlay.ezn != null && !advParams2.epk.SelectedOverlay.ezn.dkw.Contains(dau))
                {
                    // The overlay value comes from the overlay window's own scale at the pointer
                    // Y. Its label is drawn at X=0, on the left side.
                    string formattedValue2 = FormatPriceValue(advParams2.epk.SelectedOverlay.ezl, advParams2, advParams2.epk.SelectedOverlay.ezu, advParams2.epk.SelectedOverlay.ezl.fee.__ndb8e06caa6a678566b623137(advParams2.epk.ewc.Y), (CashSeries) advParams2.epk.SelectedOverlay.ezm.cyh);

                    DrawLastPriceLabel(gr, clientRect, new Rectangle(0, advParams2.eph.Y - dat.priceScaleRendererSettings.czj.Height / 2 - 1, window.fdh - 2, dat.priceScaleRendererSettings.dkf.Height + 2), startDelta, formattedValue2);
                }

                // Draw the vertical track line.
                DrawVerticalCrossHairs(gr, windowsContainer, clientRect, advParams2.eph.X);

                // Vertical lines are already drawn at this point. These checks only suppress the
                // time label while any date-range controller reports gtd.
                if (advParams2.epk.ega.crw.gtd || advParams2.epk.egb.crw.gtd || advParams2.epk.egd.bhn.gtd)
                    return;
                if (advParams2.epk.efo.AllRenderers.Where<ChartElement>(x => x is App.Charting.DateRangeController).Any<ChartElement>(x => ((App.Charting.DateRangeController) x).gtd))
                    return;

                if (window != null)
                {
                    // posIndex is truncated to long, converted through fee, then cast to int to
                    // read the bar time. The ticks are treated as UTC.
                    double time = window.fee.__n6c9b1bffbb129502adc14b33((Decimal) (long) posIndex);
                    DateTime dateTime = new DateTime(advParams2.epk.DataSeries.GetTimeExact((int) time, 0), DateTimeKind.Utc);
                    string text = "-";
                    // A year of 1 means ticks below one year, for example 0 from a missing bar, so
                    // the label keeps "-".
                    if (dateTime.Year > 1)
                    {
                        int timeFrame = advParams2.epk.CurrentTimeFrame.__na83610a9039fdec995a391af();
                        var timeSettings = AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9().__ne4c9b87fb64783130bfcac02();
                        // The data cache from the aggregation options is preferred; the service
                        // locator's cache is the fallback.
                        AppCore.DataCacheBase dataCache = iDataCacheObjectsSource != null ? ((ChartModel.__n0ce9f1bb822788dcca55e969) iDataCacheObjectsSource).DataCache : null;
                        if (dataCache == null)
                            dataCache = AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9().__n9da5bb750a8199ca7dc13853.DCache;
                        text = TimeUtils.__n3ea8d26808f76160754c919b.__n77bca9700c5415d40181e78a(dateTime, timeFrame, timeSettings, dataCache);
                    }

                    DrawTimeLabel(gr, clientRect, advParams2.eph.X, text);
                }
            }
        }

        /// <summary>
        /// All or nothing, with no clipping: if the label's top is at or above
        /// clientRect.Y+topDelta, or its bottom reaches the client bottom, it is not drawn.
        /// </summary>
        protected void DrawLastPriceLabel(Graphics gr, Rectangle clientRect, Rectangle lastPriceRect, int topDelta, string formattedValue)
        {
            if (lastPriceRect.Y <= clientRect.Y + topDelta || lastPriceRect.Bottom >= clientRect.Bottom)
                return;
            gr.FillRectangle(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_TimeScaleCursorBackColorBrush, lastPriceRect);
            gr.DrawString(formattedValue, dat.priceScaleRendererSettings.dkf, daj, lastPriceRect, Utils.__ndafb4a18b12cc9698f707f55);
        }

        /// <summary>
        /// Returns an empty string when cashItemSeries is null, and also for any display mode not
        /// handled below. When the window is not fdd and feb.dlc is not -1, the ValueFormatter with
        /// dlc wins over every mode.
        /// </summary>
        private static string FormatPriceValue(ChartWindow2 window, DrawParams p, ChartModel.AggregationOptions instrument, double HoverWindowYValue, CashSeries cashItemSeries)
        {
            string formattedValue = string.Empty;
            if (cashItemSeries != null)
            {
                if (!window.fdd && window.feb.dlc != -1)
                    return ChartModel.ValueFormatter.__n37f7c769a6fab850f05638a5(HoverWindowYValue, window.feb.dlc);
                // The series display mode is used only for fdd windows or a MainChartWindow; other
                // windows switch on 0.
                switch ((PriceDisplayMode) (window.fdd || window is MainChartWindow ? (int) (cashItemSeries.dyt.eds) : 0))
                {
                    case PriceDisplayMode.ChartPlotMode_DefaultNormal:
                        // Rounds to the instrument's point size before formatting, so the label
                        // matches the instrument's price grid.
                        double roundPrice = (double) instrument.RoundPriceToNearestPointSize(HoverWindowYValue);
                        formattedValue = instrument.formatPrice(roundPrice, true);
                        break;
                    case PriceDisplayMode.ChartPlotMode_Percentage:
                        // "N2" gives two decimals, for example 12.345 becomes "12.35%" (separators
                        // follow the current culture).
                        formattedValue = HoverWindowYValue.ToString("N2") + "%";
                        break;
                    case PriceDisplayMode.ChartOption_plot_mode_RelativeToFirstTick:
                        // Maps the screen value through edv, then rounds and formats it as a
                        // price.
                        formattedValue = instrument.formatPrice(instrument.roundPrice(cashItemSeries.dyt.edv.__n56b206941bbf1cb2f0219acf(HoverWindowYValue)), true);
                        break;
                }
            }
            return formattedValue;
        }

        protected void DrawTimeLabel(Graphics gr, Rectangle clientRect, int x, string timeFormated)
        {
            var timeScaleRect = dat.TimeScaleRect;
            // Adds 5 pixels of padding, then centres the box on x. For example, x=300 with a
            // measured width of 60 gives width 65 and left 300-32=268; Inflate then trims 1 pixel
            // from the top and the bottom.
            var sizeF = gr.MeasureString(timeFormated, dat.timeScaleRendererSettings.czj);
            sizeF.Width += 5f;
            var RectValue = new Rectangle(x - (int) (sizeF.Width / 2f), timeScaleRect.Top, (int) sizeF.Width, timeScaleRect.Height);
            RectValue.Inflate(0, -1);
            // Like the price label, the time label is drawn only if it fits wholly inside
            // clientRect horizontally.
            if (RectValue.Left <= clientRect.Left || RectValue.Right >= clientRect.Right)
                return;
            AppCore.ThemeProvider.__n5a25e64b3533a77ecafaa6c5(gr, RectValue, 2, "", VerticalLineColor, VerticalLineColor, AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_TimeScaleCursorBackColor, dah, false, null, null, false, false);
            // The text is shifted down one pixel after the background box is painted, so it sits
            // inside the border.
            ++RectValue.Y;
            gr.DrawString(timeFormated, dat.timeScaleRendererSettings.czj, dak, RectValue, Utils.__ndafb4a18b12cc9698f707f55);
        }

        /// <summary>
        /// x is checked only against the current window's clientRect, yet a line is drawn in every
        /// window of the container. daa is regenerated for each window's height before it is
        /// copied.
        /// </summary>
        protected void DrawVerticalCrossHairs(Graphics gr, WindowsContainer windowsContainer, Rectangle clientRect, int x)
        {
            if (!das || x <= clientRect.Left || x >= clientRect.Right)
                return;

            for (var i = 0; i < windowsContainer.fvu.Count; i++)
            {
                Rectangle rect = windowsContainer.fvu[i].ContentRectangle;

                if (rect.Height <= 0)
                    continue;
                
                CreateCacheBitmaps(rect, BitmapCacheKind.gio);
                if (daa != null)
                    gr.DrawImageUnscaled(daa, x, rect.Y);
            }
        }

        /// <summary>
        /// dab stays null until CreateCacheBitmaps has run with a width above 50; dar is the
        /// visibility switch set by callBack.
        /// </summary>
        protected void DrawHorizontalCrossHair(Graphics gr, Rectangle clientRect, int y)
        {
            if (y <= clientRect.Y || y >= clientRect.Bottom || !dar || dab == null)
                return;

            gr.DrawImageUnscaled(dab, clientRect.X, y);
        }

        /// <summary>
        /// czw is the cache key. A zero-height rect returns without updating the key, so the next
        /// valid rect still triggers a rebuild.
        /// </summary>
        protected void UpdateCacheBitmaps(Rectangle clientRect)
        {
            if (czw == clientRect || clientRect.Height <= 0)
                return;

            CreateCacheBitmaps(clientRect, BitmapCacheKind.gim);
            czw = clientRect;
        }

        /// <summary>
        /// Renders line strokes into off-screen bitmaps, disposing each previous bitmap before
        /// replacing it. gim builds czx, czy, czz and the horizontal line dab at the rect's width.
        /// gio builds only the vertical line daa: VerticalLineWidth wide, rect height tall.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void CreateCacheBitmaps(Rectangle clientR, BitmapCacheKind cacheBitmapType)
        {
            int width = clientR.Width;
            int height = clientR.Height;
            try
            {
                // Rects 50 pixels wide or less get no new bitmaps, so older bitmaps, or none,
                // remain in place.
                if (dac == null || width <= 50)
                    return;
                if (cacheBitmapType == BitmapCacheKind.gim)
                {
                    if (czx != null) czx.Dispose();
                    czx = new Bitmap(clientR.Width, 1);
                    var graphics1 = Graphics.FromImage(czx);
                    graphics1.DrawLine(dac, 0, 0, 2 * width, 1);
                    graphics1.Dispose();
                    if (czy != null) czy.Dispose();
                    czy = new Bitmap(clientR.Width, 1);
                    var graphics2 = Graphics.FromImage(czy);
                    graphics2.DrawLine(dad, 0, 0, 2 * width, 1);
                    graphics2.Dispose();
                    if (czz != null) czz.Dispose();
                    czz = new Bitmap(1, height);
                    var graphics3 = Graphics.FromImage(czz);
                    graphics3.DrawLine(dai, 0, 0, 0, height - 13);
                    graphics3.Dispose();
                    if (dab != null) dab.Dispose();
                    // dab is HorizontalLineWidth pixels tall, so DrawImageUnscaled places it with
                    // its top at the cursor Y.
                    dab = new Bitmap(clientR.Width, HorizontalLineWidth);
                    var graphics4 = Graphics.FromImage(dab);
                    graphics4.DrawLine(dae, 0, 0, 2 * width, 1);
                    graphics4.Dispose();
                }
                else
                {
                    if (cacheBitmapType != BitmapCacheKind.gio)
                        return;
                    if (daa != null) daa.Dispose();
                    daa = new Bitmap(VerticalLineWidth, height);
                    var graphics3 = Graphics.FromImage(daa);
                    graphics3.DrawLine(daf, 0, 0, 0, height);
                    graphics3.Dispose();
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// A middle click toggles the track cursor through the host before normal handling; the
        /// base result is still returned.
        /// </summary>
        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
                dat.TrackCursorInvert();
            bool flag = base.ProcessMouseDown(e);
            return flag;
        }
        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            // dau is the last pointer position, which Draw checks to hide labels over feb.dkw
            // regions.
            dau = e.Location;
            bool flag = base.ProcessMouseMove(e);
            return flag;
        }
        /// <summary>
        /// Drops the formatter and the host reference, so Draw and the label methods must not run
        /// after this.
        /// </summary>
        public override void Dispose()
        {
            dav = null;
            dat = null;
            base.Dispose();
        }
        /// <summary>
        /// True only when efw and its gzu are both set and gzu is not a pv.
        /// </summary>
        private bool IsCursorOwnedByTool(AdvancedChart2 chart)
        {
            return chart != null && chart.efw != null && chart.efw.gzu != null && !(chart.efw.gzu is pv);
        }
        /// <summary>
        /// Exports a single line style built from the horizontal colour, offset and width plus the
        /// visibility flag dar. callBack copies it to both axes, so vertical values are never
        /// exported separately.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                var properties = base.Properties;
                string separatorGroup = "#-2#" + Localization.Localizer.__n8d65d341c7c2363f50df522e("property.SeparatorGroup.CrossHair");

                DynProperty property = new DynProperty("property.trackShowCrossHair", new Localization.LineStyle(HorizontalLineColor, HorizontalLineOffset, HorizontalLineWidth)
                {
                    __n2e844e593866e63727d44ebd = true,
                    __nabff1deabb0287554651b49b = dar
                }, 187, "property.appearance")
                {
                    SeparatorGroup = separatorGroup,
                    SortIndex = 0
                };
                properties.Add(property);

                // The label colour is read from the time-label brush dak and sent as an ARGB int.
                Color color = dak.Color;
                var dynProperty = new DynProperty("property.crossHairFontColor", color.ToArgb(), 2, "property.appearance")
                {
                    SeparatorGroup = separatorGroup,
                    SortIndex = 1
                };
                properties.Add(dynProperty);
                return properties;
            }
        }
        /// <summary>
        /// Chained assignments apply one line style to both axes, so after a callback the
        /// horizontal and vertical settings are identical, including the shared pen dah.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            var property1 = DynProperty.FindProperty(properties, "property.trackShowCrossHair");
            if (property1 != null && property1.Value is Localization.LineStyle)
            {
                HorizontalLineColor = VerticalLineColor = ((Localization.LineStyle) property1.Value).__nd7469847d4a82525fd292092;
                HorizontalLineOffset = VerticalLineOffset = ((Localization.LineStyle) property1.Value).__n2324d59275d775ae6f1cb62b;
                HorizontalLineWidth = VerticalLineWidth = ((Localization.LineStyle) property1.Value).__nc3b8be9ac60668ca119aaeed;
                dar = das = ((Localization.LineStyle) property1.Value).__nabff1deabb0287554651b49b;
            }
            var property2 = DynProperty.FindProperty(properties, "property.crossHairFontColor");
            if (property2 == null)
                return;
            // Value must be a boxed int for this unboxing cast; both label brushes are then
            // replaced with brushes of that colour.
            Color color = Color.FromArgb((int) property2.Value);
            dak = new SolidBrush(color);
            daj = new SolidBrush(color);
        }
        /// <summary>
        /// VerticalLineColor is set after HorizontalLineColor, so the shared pen dah ends with the
        /// time colour. czw is cleared so the next draw rebuilds the cached bitmaps.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            HorizontalLineColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_TrackCursorPriceColor;
            VerticalLineColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_TrackCursorTimeColor;
            daj = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_TrackCursorPriceFontBrush;
            dak = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_TrackCursorTimeFontBrush;
            czw = Rectangle.Empty;
        }
    }
}
