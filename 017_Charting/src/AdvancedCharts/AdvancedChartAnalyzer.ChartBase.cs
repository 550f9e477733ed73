/*
 * Builds an options analyzer chart whose main window draws eight line series, an underlier line
 * and a simulation renderer, next to a second zoomable window held by `aoj` and a 25-pixel left
 * panel `aol`. SetSeries and SetColumnsSeries each recompute a window's visible range from the
 * incoming list; SetSeries also builds a fresh SeriesScaler, pushes it into `aro`, `aol` and every
 * line, and records whether any series has points. SetProbabilityValues writes percentages into
 * the probability panel's sticks. Zoom, pan, wheel and double-click input is applied to both
 * windows together. Properties and callBack exchange the line styles as named DynProperty entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.util;
using App.Charting;
using Charting;
using ad;
using OptionsCharts;
using DrawingEnums;
using Localization;
using AppCore;
using __nc9c88cbf811d2d0d4c4c0d31;

namespace AdvancedCharts
{
    [ChartName("AdvancedChartAnalyzer")]
    public partial class AdvancedChartAnalyzer : ChartBase, IChartItem
    {
        /// <summary>
        /// Like the other wrapper properties here, this exposes a field assigned once in the
        /// constructor or in InitWindows; the private setter keeps assignment inside this class.
        /// </summary>
        public ValueLineIndicator UnderlierRenderer
        {
            get
            {
                return this.aoc;
            }
            private set
            {
                this.aoc = value;
            }
        }

        public TitledPanel ProbabilityPanel
        {
            get
            {
                return this.aod;
            }
            private set
            {
                this.aod = value;
            }
        }

        public LineSeries ZeroLineSeries
        {
            get
            {
                return this.aoe;
            }
            private set
            {
                this.aoe = value;
            }
        }

        public LineSeries IntrinsicSeries
        {
            get
            {
                return this.aof;
            }
            private set
            {
                this.aof = value;
            }
        }

        public LineSeries TimeLineSeries
        {
            get
            {
                return this.aog;
            }
            private set
            {
                this.aog = value;
            }
        }

        /// <summary>
        /// Holds the five probability lines in the order of series indexes 3 to 7, the order
        /// SetSeries relies on when it rebinds them.
        /// </summary>
        public IList<LineSeries> ProbabilitySeries
        {
            get
            {
                return this.aoh;
            }
            private set
            {
                this.aoh = value;
            }
        }

        public ChartWindow Window
        {
            get
            {
                // The cast runs on every read, so `fgh` must hold a ChartWindow or this throws
                // InvalidCastException.
                return (ChartWindow)this.fgh;
            }
        }

        public bool AnalyzerVisible
        {
            get
            {
                return this.aok.Visible;
            }
            set
            {
                this.aok.Visible = value;
                if (this.aok.Visible)
                {
                    this.aol.cll = this.aok.bdr;
                }
                else
                {
                    this.aol.cll = this.fgh;
                }
                if (this.arq != null)
                {
                    this.arq.cgr = this.aol.cll.fee;
                }
            }
        }

        public OptionsAnalyzerIndicator SimulationRenderer
        {
            get
            {
                return this.aom;
            }
            private set
            {
                this.aom = value;
            }
        }

        public override int YPrecision
        {
            get
            {
                return base.YPrecision;
            }
            set
            {
                // Before the base property stores the value, AdjustPrecision checks it against the
                // main window's visible range and may raise it so that very small edge values keep
                // visible digits.
                int yprecision = value;
                this.AdjustPrecision(ref yprecision, this.fgh);
                base.YPrecision = yprecision;
            }
        }

        public int LabelPrecision
        {
            set
            {
                // Write-only: the precision is adjusted against the window `aol` currently tracks,
                // and the string built from it goes to `arq.cgo` and `arl.dkb` when those exist.
                int yprecision = value;
                this.AdjustPrecision(ref yprecision, this.aol.cll);
                string format = __n7a98db4001388e63ed8bf371.__n7b60a4cb6757ec556544dbd5(yprecision, "");
                if (this.arq != null)
                {
                    this.arq.cgo = format;
                }
                if (this.arl != null)
                {
                    this.arl.dkb = format;
                }
            }
        }

        /// <summary>
        /// The base receives null, and `aro` then gets a SeriesScaler over the whole list, so one
        /// scaler covers every line. Index 0 feeds ZeroLineSeries, 1 TimeLineSeries, 2
        /// IntrinsicSeries and 3 to 7 the probability lines.
        /// </summary>
        public AdvancedChartAnalyzer(List<PriceSeries> series, OptionTrader optionTrader) : base(null)
        {
            this.fgh.fdd = true;
            this.aro.gxu = new SeriesScaler(series);
            this.aro.cll = this.fgh;
            this.aro.Docking = DockStyle.Right;
            this.arq.cgq = DockStyle.Right;
            // `ark` is taken out of the outer layout list `fgg.fvt`, and the scroll bar and zoom
            // buttons from `fgg` are made visible and added in its place.
            this.fgg.fvt.Remove(this.ark);
            TimeScrollBar scrollBar = this.fgg.fwq;
            scrollBar.Visible = true;
            this.fgg.fvt.Add(scrollBar);
            ZoomButtons zoomButtons = this.fgg.fwr;
            zoomButtons.Visible = true;
            this.fgg.fvt.Add(zoomButtons);
            // `arp`, `arn` and `arj` are removed from the layout here and disposed further down,
            // once the zoom host is built.
            this.fgg.fvt.Remove(this.arp);
            this.fgg.fvt.Remove(this.arn);
            this.fgg.fvt.Remove(this.arj);
            // The left panel is 25 pixels wide, with its height set by docking, and it shares
            // `aro`'s scaler, so both side scales use the same mapping.
            this.aol = new ZoomPanel(this.arl);
            this.aol.Docking = DockStyle.Left;
            this.aol.Size = new Size(25, 0);
            this.aol.gxu = this.aro.gxu;
            this.fgg.fvt.Add(this.aol);
            // `aoj` wraps `aol`. Its window `aoj.cdf` becomes the options panel's `bdr`, and
            // `arq.cgr` starts on that window's `fee`.
            this.aoj = new ChartZoomHost(this.aol);
            this.aok = new OptionsPanel();
            this.aok.bdr = this.aoj.cdf;
            // Inserting at index 0 puts the options panel ahead of every renderer added to
            // `fgh.fdv` afterwards.
            this.fgh.fdv.Insert(0, this.aok);
            this.arq.cgr = this.aoj.cdf.fee;
            // Each time `fgg.hex` fires, UpdateZoomHostBounds gives `aoj` the main window's `fds`
            // rectangle.
            this.fgg.hex += this.UpdateZoomHostBounds;
            this.arp.Dispose();
            this.arn.Dispose();
            this.arj.Dispose();
            this.UnderlierRenderer = new ValueLineIndicator();
            this.fgh.fdv.Add(this.UnderlierRenderer);
            // The Count checks substitute EmptySeries for missing entries. A two-entry list, for
            // example, yields a real zero line and time line, with the intrinsic and all five
            // probability lines empty.
            this.ZeroLineSeries = this.CreateLineElement((series.Count > 0) ? series[0] : new EmptySeries());
            this.fgh.fdv.Add(this.ZeroLineSeries);
            this.TimeLineSeries = this.CreateLineElement((series.Count > 1) ? series[1] : new EmptySeries());
            this.fgh.fdv.Add(this.TimeLineSeries);
            this.IntrinsicSeries = this.CreateLineElement((series.Count > 2) ? series[2] : new EmptySeries());
            this.fgh.fdv.Add(this.IntrinsicSeries);
            this.ProbabilitySeries = new List<LineSeries>();
            for (int i = 0; i < 5; i++)
            {
                LineSeries lineSeries = this.CreateLineElement((series.Count > 3 + i) ? series[3 + i] : new EmptySeries());
                this.ProbabilitySeries.Add(lineSeries);
                this.fgh.fdv.Add(lineSeries);
            }
            // Added last, so it follows every line series in `fgh.fdv`.
            this.SimulationRenderer = new OptionsAnalyzerIndicator(optionTrader);
            this.fgh.fdv.Add(this.SimulationRenderer);
            this.aob = true;
        }

        private void UpdateZoomHostBounds()
        {
            this.aoj.SetBounds(this.fgh.fds);
        }

        /// <summary>
        /// Supplies a ChartWindow, the concrete type that Window and UpdateWindowRange cast to or
        /// expect.
        /// </summary>
        protected override ChartWindow2 AdvancedChartWindowFactory(PriceScaleRenderer2 priceScaleRenderer, ToolManager toolsRenderer)
        {
            return new ChartWindow(priceScaleRenderer, toolsRenderer);
        }

        protected override TimeScrollBar AdvancedChartScrollerRendererFactory(ChartCanvas chart)
        {
            return new ScrollerRendererImpl(chart);
        }

        protected override ChartCoordinates PointsCoverterFactory(SeriesCollection series)
        {
            // The converter is built on Window; the series collection passed in is not used.
            return new PointsConverterImpl(this.Window);
        }

        protected override TimeRenderer TimeRendererFactory(ScaleTheme settings)
        {
            return new TimeRenderer(settings)
            {
                clf = this.fgh
            };
        }

        /// <summary>
        /// The probability panel and the `ewf` window are each inserted at index 0 of `fgh.fdu`, so
        /// `ewf` ends up first. ProbabilityPanel is null until this runs, which
        /// SetProbabilityValues checks for.
        /// </summary>
        protected override void InitWindows()
        {
            base.InitWindows();
            this.fgh.fdu.Insert(0, this.ProbabilityPanel = new TitledPanel(this, new DateRangeStickGroup()));
            this.ewf = new GreeksInfoWindow(this.fgh);
            this.fgh.fdu.Insert(0, this.ewf);
            this.fgh.fdv.Add(new AxisRenderer(this));
            this.ProbabilityPanel.bdx = "Probability";
        }

        public Font GetLabelFont()
        {
            return this.arl.czj;
        }

        public string GetLabelText()
        {
            return this.arl.GetAxisFormat(AxisFormat.X);
        }

        /// <summary>
        /// Uses indexes 0 to 7 as the constructor does. `aoa` is cleared first, so a null list
        /// leaves HasCorrectData false; each non-empty series then ORs it back to true.
        /// </summary>
        public void SetSeries(List<PriceSeries> series)
        {
            this.aoa = false;
            if (series == null)
            {
                return;
            }
            // The main window's range is recomputed from this list before the new scaler replaces
            // the old one.
            this.UpdateWindowRange(this.Window, series);
            this.aro.gxu = new SeriesScaler(series);
            this.aol.gxu = this.aro.gxu;
            this.ZeroLineSeries.cyh = series[0];
            this.ZeroLineSeries.gxu = this.aro.gxu;
            this.aoa |= (series[0].Count > 0);
            this.TimeLineSeries.cyh = series[1];
            this.TimeLineSeries.gxu = this.aro.gxu;
            this.aoa |= (series[1].Count > 0);
            this.IntrinsicSeries.cyh = series[2];
            this.IntrinsicSeries.gxu = this.aro.gxu;
            this.aoa |= (series[2].Count > 0);
            for (int i = 0; i < 5; i++)
            {
                this.ProbabilitySeries[i].cyh = series[3 + i];
                this.ProbabilitySeries[i].gxu = this.aro.gxu;
                this.aoa |= (series[3 + i].Count > 0);
            }
            // `evw.ye` is raised once every line is rebound, the same way SetColumnsSeries and
            // SetProbabilityValues end.
            this.evw.ye = true;
        }

        public void SetColumnsSeries(List<PriceSeries> series)
        {
            if (series == null)
            {
                return;
            }
            // This updates the range of the zoom host's own window `aoj.cdf`, not the main window,
            // and the cast needs that window to be a ChartWindow.
            this.UpdateWindowRange((ChartWindow)this.aoj.cdf, series);
            this.aoj.SetSeries(series);
            this.evw.ye = true;
        }

        public void SetProbabilityValues(double?[] p)
        {
            // Returns early until the panel's stick list exists and has entries. `p` is indexed by
            // stick position, so it needs at least as many entries as `bdw.fbd` has sticks.
            if (this.ProbabilityPanel == null || this.ProbabilityPanel.bdw == null || this.ProbabilityPanel.bdw.fbd == null || this.ProbabilityPanel.bdw.fbd.Count == 0)
            {
                return;
            }
            for (int i = 0; i < this.ProbabilityPanel.bdw.fbd.Count; i++)
            {
                DateRangeStick dateRangeStick = this.ProbabilityPanel.bdw.fbd[i];
                // A null entry marks the stick as having no data and shows the localized
                // not-enough-data text.
                dateRangeStick.NoData = (p[i] == null);
                if (p[i] == null)
                {
                    dateRangeStick.AdditionalText = Localizer.__n8d65d341c7c2363f50df522e("OptionTraderAnalyzer.NotEnoughData");
                }
                else
                {
                    // For 0.1234 at stick index 0, InTime mode gives "1: " followed by 12.34
                    // percent, formatted per the current culture; any other mode drops the number
                    // and starts with ": ".
                    dateRangeStick.AdditionalText = ((this.ProbabilityPanel.bds == ProbabilityCalculationType.InTime) ? (i + 1 + ": ") : ": ") + 
                            p[i].Value.ToString("P2");
                }
            }
            this.evw.ye = true;
        }

        protected LineSeries CreateLineElement(PriceSeries serie)
        {
            // Every line takes `aro`'s current scaler, so `aro.gxu` must be set before this call,
            // as the constructor does.
            return new LineSeries(serie)
            {
                gxu = this.aro.gxu
            };
        }

        private void UpdateWindowRange(ChartWindow window, List<PriceSeries> series)
        {
            // For each non-empty series, the first point's value competes for the low bound and
            // the last point's value for the high bound. With series A running from 10 to 50 and B
            // from 5 to 40, the result is exa 5 and exb 50.
            double? num = null;
            double? num2 = null;
            foreach (PriceSeries serie in series)
            {
                if (serie.Count != 0)
                {
                    double value = serie.GetValue(0, 0);
                    if (num == null || num.Value > value)
                    {
                        num = new double?(value);
                    }
                    double value2 = serie.GetValue(serie.Count - 1, 0);
                    if (num2 == null || num2.Value < value2)
                    {
                        num2 = new double?(value2);
                    }
                }
            }
            // If every series is empty, both bounds stay null and become 0.
            window.exa = num.GetValueOrDefault();
            window.exb = num2.GetValueOrDefault();
            // Equal view bounds, such as 0 and 0 before any data, adopt the whole data range.
            if (window.ewy == window.ewz)
            {
                window.ewy = window.exa;
                window.ewz = window.exb;
            }
            // Otherwise the view is clamped to the data: a view of 0..30 against data 5..50
            // becomes 5..30, while 60..80 becomes 60..50 and the check below resets it to 5..50.
            window.ewy = Math.Max(window.ewy, window.exa);
            window.ewz = Math.Min(window.ewz, window.exb);

            // A view that does not overlap the data range falls back to the full data range.
            if (window.ewy > window.ewz)
            {
                window.ewy = window.exa;
                window.ewz = window.exb;
            }
        }

        public override bool CheckAndSeti1(double newI1, bool allowChangeBarsToRight, ChartWindow2 window = null, PriceSeries series = null, bool allowAddNewBars = false)
        {
            // Only newI1 is used: the main window moves by (newI1 - ewz) times `fgh.fdk`, so newI1
            // 12, ewz 10 and fdk 5 move it by 10. The return value is MoveX's result.
            return this.fgh.MoveX((newI1 - this.Window.ewz) * this.fgh.fdk);
        }

        public override void ZoomIn()
        {
            // Every zoom step is mirrored on `aoj` so that both windows keep the same zoom.
            base.ZoomIn();
            this.aoj.ZoomInChart();
        }

        public override void ZoomOut()
        {
            base.ZoomOut();
            this.aoj.ZoomOutChart();
        }

        public override void ZoomToRectangle(Rectangle rect, Point startPoint)
        {
            this.fgh.ZoomToRectangle(rect);
            this.aoj.ZoomToArea(rect);
        }

        public void ResetAxis(AxisFormat axis)
        {
            // The scaler is null when `aro` is missing. For X|Y, for example, SecondaryY is
            // absent, so only Window resets, and the X bit skips the `aoj` reset. SecondaryY alone
            // resets just the window `aol` tracks. All resets both windows first and then runs the
            // same bit tests.
            ChartScaler scaler = (this.aro != null) ? this.aro.gxu : null;
            if (axis == AxisFormat.All)
            {
                this.Window.ResetScales(scaler);
                this.aoj.ResetScales();
            }
            if ((axis & AxisFormat.SecondaryY) != AxisFormat.SecondaryY)
            {
                this.Window.ResetScales(scaler);
                if ((axis & AxisFormat.X) != AxisFormat.X)
                {
                    this.aoj.ResetScales();
                    return;
                }
            }
            else
            {
                this.aol.cll.ResetScales(scaler);
            }
        }

        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            // Outside coordinate dragging, the move goes straight to the base.
            if (this.fgl != MouseMode.CoordinateDragging)
            {
                return base.ProcessMouseMove(e);
            }
            // The X delta is previous minus current and the Y delta is current minus previous.
            // Both are applied to the main window and to `aoj`, and `fgm` is then set to the
            // current point so that the next move is incremental.
            double num = (double)(this.fgm.X - e.X);
            this.fgh.MoveX(num);
            double num2 = (double)e.Location.Y - this.fgm.Y;
            this.fgh.MoveY(num2);
            this.aoj.PanBy(num, num2);
            this.fgm = e.Location;
            this.UpdateCursor(e);
            e.ewx = true;
            return base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseDoubleClick(ChartMouseEventArgs e)
        {
            // The regions are tested in order: the main content `fds` or `arm` resets everything,
            // `aro` resets X and Y, and `aol` resets only the secondary axis. A miss returns false
            // without calling the base.
            if (this.fgh.fds.Contains(e.Location) || this.arm.Rectangle.Contains(e.Location))
            {
                this.ResetAxis(AxisFormat.All);
                e.ewx = true;
                return true;
            }
            if (this.aro.Rectangle.Contains(e.Location))
            {
                this.ResetAxis(AxisFormat.X | AxisFormat.Y);
                e.ewx = true;
                return true;
            }
            if (this.aol.Rectangle.Contains(e.Location))
            {
                this.ResetAxis(AxisFormat.SecondaryY);
                e.ewx = true;
                return true;
            }
            return false;
        }

        public override bool ProcessMouseWheel(MouseEventArgs e)
        {
            Rectangle contentRect = this.fgh.ContentRectangle;
            if (contentRect.Contains(e.Location))
            {
                // A wheel delta of 120 over a 600-pixel-wide content area gives -60 / 600 = -0.1.
                // The same factor zooms both windows at the cursor.
                double num = (double)(-(double)e.Delta / 2.0) / (double)contentRect.Width;
                this.fgh.ZoomToCursor(num, e.Location);
                this.aoj.ZoomAtCursor(num, e.Location);
                return true;
            }
            return base.ProcessMouseWheel(e);
        }

        public override bool HasCorrectData
        {
            get
            {
                // True only after a SetSeries call in which at least one of the eight series had
                // points.
                return this.aoa;
            }
        }

        public override void ThemeChanged()
        {
            // The time line is drawn at width 1 and the intrinsic line at width 2, both in theme
            // colors. The base method runs last.
            if (this.TimeLineSeries != null)
            {
                this.TimeLineSeries.ColorStyleWidth = new LineStyle(ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.OptionMasterAnalyzerPnLColor, 0, 1);
            }
            if (this.IntrinsicSeries != null)
            {
                this.IntrinsicSeries.ColorStyleWidth = new LineStyle(ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.OptionMasterAnalyzerIntrinsicPnLColor, 0, 2);
            }
            if (this.aoj != null)
            {
                this.aoj.ThemeChanged();
            }
            this.ProbabilityPanel.bdw.GroupColor = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_BarPatternSelectionColor;
            base.ThemeChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (this.ewf != null)
            {
                // Nulling `ewf` makes a second Dispose skip it.
                this.ewf.Dispose();
                this.ewf = null;
            }
            base.Dispose(disposing);
        }

        public override void CalculateMinMax()
        {
            base.CalculateMinMax();
            this.aoj.RecalculateLayout();
        }

        /// <summary>
        /// With precision 2, the edges are rounded to 1 digit. A bottom of 0.003 and a top of 0.02
        /// both round to 0, so both count as hidden. (int)Log10 truncates -2.52 to -2 and -1.69 to
        /// -1, giving absolute values 2 and 1. Precision becomes max(2, 1) + 2 = 4. An edge that is
        /// exactly 0 counts as not hidden and uses the incoming precision.
        /// </summary>
        private void AdjustPrecision(ref int precision, ChartWindow2 window)
        {
            int requested = precision;
            double bottomValue = window.fee.__ndb8e06caa6a678566b623137((double)window.ContentRectangle.Bottom);
            double topValue = window.fee.__ndb8e06caa6a678566b623137((double)window.ContentRectangle.Y);
            int digits = Math.Max(precision - 1, 0);
            bool bottomHidden = bottomValue != 0.0 && Math.Round(bottomValue, digits) == 0.0;
            bool topHidden = topValue != 0.0 && Math.Round(topValue, digits) == 0.0;
            if (bottomHidden || topHidden)
            {
                int bottomDigits = (bottomValue != 0.0) ? Math.Abs((int)Math.Log10(Math.Abs(bottomValue))) : precision;
                int topDigits = (topValue != 0.0) ? Math.Abs((int)Math.Log10(Math.Abs(topValue))) : precision;
                precision = Math.Max(bottomDigits, topDigits) + 2;
            }
            // Any result of 10 or more falls back to the requested precision.
            if (precision >= 10)
            {
                precision = requested;
            }
        }

        public ArrayList Properties
        {
            get
            {
                // Four line-style entries share one appearance separator group with sort indexes 0
                // to 3, followed by the entries from `ewf` and from the simulation renderer.
                ArrayList arrayList = new ArrayList();
                string separatorGroup = "#0#" + Localizer.__n8d65d341c7c2363f50df522e("property.SeparatorGroup.Appearance");
                LineStyle colorStyleWidth = this.IntrinsicSeries.ColorStyleWidth;
                // Each entry gets a new LineStyle instance built from the current style's three
                // parts, not the series' own style object.
                DynProperty dynProperty = new DynProperty("property.Intrinsic", new LineStyle(colorStyleWidth.__nd7469847d4a82525fd292092, 
                            colorStyleWidth.__n2324d59275d775ae6f1cb62b, 
                            colorStyleWidth.__nc3b8be9ac60668ca119aaeed)
                            {
                                __n2e844e593866e63727d44ebd = false
                            }, 187, "property.Options analyzer")
                            {
                                SeparatorGroup = separatorGroup,
                                SortIndex = 0
                            };
                arrayList.Add(dynProperty);
                colorStyleWidth = this.TimeLineSeries.ColorStyleWidth;
                dynProperty = new DynProperty("property.TimeLine", new LineStyle(colorStyleWidth.__nd7469847d4a82525fd292092, colorStyleWidth.__n2324d59275d775ae6f1cb62b, colorStyleWidth.__nc3b8be9ac60668ca119aaeed)
                {
                    __n2e844e593866e63727d44ebd = false
                }, 187, "property.Options analyzer")
                {
                    SeparatorGroup = separatorGroup,
                    SortIndex = 1
                };
                arrayList.Add(dynProperty);
                colorStyleWidth = this.ZeroLineSeries.ColorStyleWidth;
                dynProperty = new DynProperty("property.ZeroLine", new LineStyle(colorStyleWidth.__nd7469847d4a82525fd292092, colorStyleWidth.__n2324d59275d775ae6f1cb62b, colorStyleWidth.__nc3b8be9ac60668ca119aaeed)
                {
                    __n2e844e593866e63727d44ebd = false
                }, 187, "property.Options analyzer")
                {
                    SeparatorGroup = separatorGroup,
                    SortIndex = 2
                };
                arrayList.Add(dynProperty);
                colorStyleWidth = this.UnderlierRenderer.LineStyle;
                dynProperty = new DynProperty("property.UnderlierPrice", new LineStyle(colorStyleWidth.__nd7469847d4a82525fd292092, colorStyleWidth.__n2324d59275d775ae6f1cb62b, colorStyleWidth.__nc3b8be9ac60668ca119aaeed)
                {
                    __n2e844e593866e63727d44ebd = false
                }, 187, "property.Options analyzer")
                {
                    SeparatorGroup = separatorGroup,
                    SortIndex = 3
                };
                arrayList.Add(dynProperty);
                arrayList.AddRange(this.ewf.Properties);
                arrayList.AddRange(this.SimulationRenderer.Properties);
                return arrayList;
            }
        }

        public void callBack(ArrayList properties)
        {
            // Entries are looked up by the same names Properties uses. An entry that is missing or
            // not a LineStyle leaves its line unchanged. The whole list then goes to `ewf`, `aoj`
            // and the simulation renderer, in that order.
            DynProperty propertyByName = DynProperty.FindProperty(properties, "property.Intrinsic");
            if (propertyByName != null && propertyByName.Value is LineStyle)
            {
                this.IntrinsicSeries.ColorStyleWidth = (propertyByName.Value as LineStyle);
            }
            propertyByName = DynProperty.FindProperty(properties, "property.TimeLine");
            if (propertyByName != null && propertyByName.Value is LineStyle)
            {
                this.TimeLineSeries.ColorStyleWidth = (propertyByName.Value as LineStyle);
            }
            propertyByName = DynProperty.FindProperty(properties, "property.ZeroLine");
            if (propertyByName != null && propertyByName.Value is LineStyle)
            {
                this.ZeroLineSeries.ColorStyleWidth = (propertyByName.Value as LineStyle);
            }
            propertyByName = DynProperty.FindProperty(properties, "property.UnderlierPrice");
            if (propertyByName != null && propertyByName.Value is LineStyle)
            {
                this.UnderlierRenderer.LineStyle = (propertyByName.Value as LineStyle);
            }
            this.ewf.callBack(properties);
            this.aoj.callBack(properties);
            this.SimulationRenderer.callBack(properties);
        }
    }
}
