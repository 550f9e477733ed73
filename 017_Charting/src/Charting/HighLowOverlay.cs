/*
 * Draws a price overlay on a chart window. It shows tags for the renderer's overall highest and
 * lowest price at the right edge, tags at each bar flagged as a day high or day low, and
 * horizontal reference lines for the previous close, settlement and previous settlement prices.
 * Draw rebuilds the label list on every call and lays the labels out so they avoid each other.
 * While painting, it uses HitTest to record whether the mouse position stored by ProcessMouseMove
 * lies over a high or low tag, and ProcessMouseDown and GetCursor later read those flags. The
 * instance owns its brushes and pens, which ThemeChanged and callBack rebuild, while Properties
 * and callBack exchange line styles under matching property names.
 */
namespace Charting {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.util;
    using ChartStyles;
    using AppHost;
    using ChartSelection = Charting3.TimeFrameInfo;
    using MenuAction = global::Charting.ChartActionType;
    using ContextMenuFactory = global::Charting.ChartAction;
    using ActionState = Charting.ChartActionState;
    /// <summary>在图表上叠加显示最高/最低价以及昨收价、结算价、昨结价。</summary>
    public class HighLowOverlay : ChartIndicatorBase {
        /// <summary>
        /// Captions filled by Localize. Only the high and low captions are prefixed by FormatLabel;
        /// the other three prefix reference labels in DrawReferenceLine.
        /// </summary>
        private string highCaption;
        private string lowCaption;
        private string prevCloseCaption;
        private string settlementCaption;
        private string prevSettlementCaption;
        /// <summary>
        /// Shared by high/low tags and by the dots at each day high or low. DrawLabel rewrites its
        /// alpha on every call, so a dot takes whatever alpha the last drawn label left behind.
        /// </summary>
        private SolidBrush highLowBrush;
        private Pen highLowPen;
        /// <summary>
        /// Dash style code handed to Utils.ApplyLineStyle, kept so ThemeChanged and Properties can
        /// reuse the user's choice.
        /// </summary>
        private int highLowDashStyle;
        private int highLowLineWidth;
        private SolidBrush prevCloseBrush;
        private Pen prevClosePen;
        private int prevCloseDashStyle;
        private int prevCloseLineWidth;
        private SolidBrush settlementBrush;
        private Pen settlementPen;
        private int settlementDashStyle;
        private int settlementLineWidth;
        private SolidBrush prevSettlementBrush;
        private Pen prevSettlementPen;
        private int prevSettlementDashStyle;
        private int prevSettlementLineWidth;
        /// <summary>
        /// Labels laid out during the current Draw: day high/low tags first, in bar order from last
        /// to first, then any reference labels. It is cleared at the start of each Draw and scanned
        /// by ArrangeLabel.
        /// </summary>
        private List<PriceLabel> labels;
        /// <summary>
        /// Set by HitTest while Draw paints labels and cleared at the start of each Draw, so when
        /// ProcessMouseDown and GetCursor read them they describe the last painted frame.
        /// </summary>
        private bool isOverHighLabel;
        private bool isOverLowLabel;
        /// <summary>
        /// Toggled by clicks on a high or low tag. They only hide the horizontal line through the
        /// overall high or low, never the tags themselves.
        /// </summary>
        private bool showHighLine;
        private bool showLowLine;
        /// <summary>
        /// Last position recorded by ProcessMouseMove; DrawLabel tests each label against it to
        /// decide the hover opacity.
        /// </summary>
        private Point mousePosition;
        private bool useInAutoscale;
        /// <summary>
        /// Assigned in the constructor and set to null by Dispose; almost every member reads
        /// through it.
        /// </summary>
        private AdvancedChartControl chart;
        /// <summary>
        /// Raw switches; the public properties combine each of them with IsChartDataAvailable.
        /// </summary>
        private bool showPrevCloseLine;
        private bool showSettlementPrice;
        private bool showPrevSettlementPrice;
        /// <summary>
        ///     是否参与自动缩放。
        /// </summary>
        public override bool UseInAutoscale {
            get { return this.useInAutoscale; }
            set { this.useInAutoscale = value; }
        }
        /// <summary>
        ///     重载了父类的Visible属性。
        /// </summary>
        public override bool Visible {
            // Reports hidden while the chart lacks a time frame or series, but the setter keeps
            // the requested value, so the overlay shows again once both exist.
            get { return base.Visible && this.IsChartDataAvailable; }
            set { base.Visible = value; }
        }
        /// <summary>
        ///     切换是否显示昨收价线。
        /// </summary>
        public bool ShowPrevCloseLine {
            // The getter is false without chart data even when the switch is on; the setter stores
            // the switch unchanged.
            get { return this.showPrevCloseLine && this.IsChartDataAvailable; }
            set { this.showPrevCloseLine = value; }
        }

        public bool IsChartDataAvailable {
            // True only when both the current time frame and the current series exist; every
            // visibility property depends on it.
            get { return (this.chart.CurrentTimeFrame != null && this.chart.CurrentSeries != null); } 
        }
        /// <summary>
        ///     切换是否显示结算价线。
        /// </summary>
        public bool ShowSettlementPrice {
            get { return this.showSettlementPrice && this.IsChartDataAvailable; }
            set { this.showSettlementPrice = value; }
        }
        /// <summary>
        ///     切换是否显示昨结价线。
        /// </summary>
        public bool ShowPrevSettlementPrice {
            get { return this.showPrevSettlementPrice && this.IsChartDataAvailable; }
            set { this.showPrevSettlementPrice = value; }
        }
        /// <summary>
        ///     构造并初始化该类的新实例。
        /// </summary>
        /// <param name="chart">所属的图表。</param>
        public HighLowOverlay(AdvancedChartControl chart) {
            // Dash styles and widths are assigned before ThemeChanged runs, because ThemeChanged
            // builds the pens from the stored dash styles.
            this.highLowDashStyle = 4;
            this.highLowLineWidth = 1;
            this.prevCloseDashStyle = 4;
            this.prevCloseLineWidth = 1;
            this.settlementDashStyle = 4;
            this.settlementLineWidth = 1;
            this.prevSettlementDashStyle = 4;
            this.prevSettlementLineWidth = 1;
            this.labels = new List<PriceLabel>();
            this.showHighLine = true;
            this.showLowLine = true;
            // ThemeChanged and Localize run before chart is assigned; neither reads this.chart, so
            // this order works.
            this.ThemeChanged();
            this.Localize();
            this.chart = chart;
            // 默认不显示。
            Visible = false;
        }
        /// <summary>
        ///     本地化是国际化 (i18n) 的内部过程，它将内容调整为特定的语言或区域性，以便软件可在不同的地区使用。
        /// </summary>
        public override void Localize() {
            // Captions are only read while drawing, so values set here appear on the next Draw.
            this.highCaption = Localization2.Translate("chart.ShowHighLow.High");
            this.lowCaption = Localization2.Translate("chart.ShowHighLow.Low");
            this.prevCloseCaption = Localization2.Translate("chart.ShowHighLow.Close");
            this.settlementCaption = Localization2.Translate("chart.ShowHighLow.Settlement");
            this.prevSettlementCaption = Localization2.Translate("chart.ShowHighLow.PrevSettlement");
        }
        /// <summary>
        ///     当换肤时，部分所用样式发生改变，需要重设，以适应新皮肤。
        /// </summary>
        public override void ThemeChanged() {
            // Releases the previous brushes and pens first. On the first call from the constructor
            // they are still null, which DisposeDrawingObjects tolerates.
            this.DisposeDrawingObjects();
            // 设置最高价/最低价画笔。
            this.highLowBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_HighLow);
            this.highLowPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_HighLow);
            Utils.ApplyLineStyle(this.highLowPen, this.highLowDashStyle);
            // 设置昨收价画笔。
            this.prevCloseBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.PrevCloseLineColor);
            this.prevClosePen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.PrevCloseLineColor);
            Utils.ApplyLineStyle(this.prevClosePen, this.prevCloseDashStyle);
            // 设置结算价画笔。
            this.settlementBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.SettlementPriceLineColor);
            this.settlementPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.SettlementPriceLineColor);
            Utils.ApplyLineStyle(this.settlementPen, this.settlementDashStyle);
            // 设置昨结价画笔。
            this.prevSettlementBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.PrevSettlementPriceLineColor);
            this.prevSettlementPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.PrevSettlementPriceLineColor);
            Utils.ApplyLineStyle(this.prevSettlementPen, this.prevSettlementDashStyle);
        }
        /// <summary>
        ///     处理鼠标移动事件。
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e) {
            // When neither the high/low tags nor the previous-close line are shown, the event
            // passes on untouched and no position is recorded.
            if (!Visible && !ShowPrevCloseLine) { return base.ProcessMouseMove(e); }
            // The stored position only takes effect on the next Draw, which works out hover state
            // from it.
            this.mousePosition = new Point(e.X, e.Y);
            e.Handled = true;
            return base.ProcessMouseMove(e);
        }
        /// <summary>
        ///     根据图表当前的纵轴显示方式，返回转换后的价格和价格字符串。
        /// </summary>
        /// <param name="cashItemSeries">指定的价格序列</param>
        /// <param name="price">转换前的价格</param>
        /// <param name="priceStr">要输出的价格字符串</param>
        private void ConvertPrice(ChartSeries2 cashItemSeries, ref double price, out string priceStr) {
            // Maps a raw price into the units of the vertical axis and formats it for display.
            switch (this.chart.ScaleSettings.ScaleType) {
                case DataMode.Price: {
                    // 不进行转换
                    price = Math.Round(price, this.chart.CurrentInstrument.getPrecision());
                    priceStr = this.chart.CurrentInstrument.formatPrice(price, true);
                    break;
                }
                case DataMode.Percentage: {
                    // Percentage mode converts through the series' relative scale and formats with
                    // two decimals and a percent sign, e.g. 2.5 becomes "2.50%".
                    price = cashItemSeries.Settings.RelativeScale.ToScale(price);
                    priceStr = price.ToString("N2") + "%";
                    break;
                }
                case DataMode.Basis: {
                    // Basis mode stores the log-scale value in price but builds the text from
                    // FromScale of that value, so the label reads as a price while the pixel
                    // position uses the scaled value.
                    price = cashItemSeries.Settings.LogScale.ToScale(price);
                    priceStr = this.chart.CurrentInstrument.formatPrice(cashItemSeries.Settings.LogScale.FromScale(price), true);
                    break;
                }
                default: {
                    // Any other mode leaves price as it was and yields an empty string, so a
                    // reference label then shows only its caption and colon.
                    priceStr = string.Empty;
                    break;
                }
            }
        }
        /// <summary>
        ///     根据图表当前的纵轴显示方式，返回转换后的价格。
        /// </summary>
        /// <param name="cashItemSeries">指定的价格序列。</param>
        /// <param name="price">转换前的价格。</param>
        private void ConvertPrice(ChartSeries2 cashItemSeries, ref double price) {
            // Overload for callers that need only the converted value; the formatted text is
            // thrown away.
            string priceStr;
            this.ConvertPrice(cashItemSeries, ref price, out priceStr);
        }
        /// <summary>
        ///     处理鼠标按下事件。
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e) {
            // The flags come from HitTest in the last Draw, so a click toggles the line of the tag
            // that was hovered when the frame was painted.
            if (this.isOverHighLabel) {
                this.showHighLine = !this.showHighLine;
            }
            if (this.isOverLowLabel) {
                this.showLowLine = !this.showLowLine;
            }
            // Marked handled even when no tag was under the mouse.
            e.Handled = true;
            return base.ProcessMouseDown(e);
        }
        /// <summary>
        ///     获取鼠标指针。
        /// </summary>
        /// <param name="e">鼠标事件参数。</param>
        /// <returns>鼠标指针。</returns>
        internal override Cursor GetCursor(ChartHitMouseEventArgs e) {
            // Hand cursor over a high or low tag, based on the hover flags from the last Draw.
            if (this.isOverHighLabel || this.isOverLowLabel) {
                return Cursors.Hand;
            }
            return base.GetCursor(e);
        }
        /// <summary>
        ///     绘制最高/最低价标签以及参考价格线。
        /// </summary>
        /// <param name="gr">绘图面。</param>
        /// <param name="window">图表窗口。</param>
        /// <param name="windowsContainer">窗口容器。</param>
        /// <param name="advParams">绘制参数。</param>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
            // 检查是否有需要显示的内容。
            if (!Visible && !ShowPrevCloseLine && !ShowSettlementPrice && !ShowPrevSettlementPrice) { return; }

            // An explicit cast: a null parameter object stays null and ends the call on the next
            // line.
            DrawParams mqParams = (DrawParams)advParams;
            if (mqParams == null) { return; }
            // Hover flags are cleared before labels are redrawn; HitTest inside DrawLabel sets
            // them again for any tag under the stored mouse position.
            this.isOverHighLabel = false;
            this.isOverLowLabel = false;
            AdvancedChartRenderer core = mqParams.SeriesRenderer;
            ChartSeries2 series = this.chart.CurrentSeries;
            // Nothing is drawn and no clip is set unless the renderer, the instrument and the
            // current series are all present.
            if (core != null && mqParams.Instrument != null && series != null) {
                // 确认绘制范围
                Rectangle rectangle = window.ClientRectangle;

                #region 设置绘制参数
                // 清除原有标签渲染范围。
                this.labels.Clear();
                // 获取一个像素的大小。
                int oneUpy;
                int num;
                // Bar metrics for this window; oneUpy and num shift each day label horizontally
                // away from its bar's pixel position.
                AdvancedChartRenderer.CalculateBarMetrics(window, out oneUpy, out num);

                List<BarInfo> axises = series.Bars;
                // 设置裁剪区域。
                gr.SetClip(rectangle);
                // 最高/最低价标签，为了最后重叠绘制
                PriceLabel highPriceItem = null;
                // These two stay out of labels, so they take no part in collision layout and are
                // painted at the end only as a fallback.
                PriceLabel lowPriceItem = null;
                #endregion
                // Only the high/low part depends on Visible; the reference lines further down have
                // their own switches.
                if (Visible) {
                    // 绘制最低价
                    if (core.MinPrice != -1d && !double.IsNaN(core.MinPrice)) {
                        // A minimum of -1 or NaN means the renderer has no range yet, and then no
                        // low tag or line is created.
                        double lowPrice = core.MinPrice;
                        string lowText = this.FormatLabel(LabelType.Low, lowPrice, series);
                        Size lowSize = this.MeasureLabel(lowText, mqParams.Font, gr);
                        // Right-aligned with a 3-pixel margin: with the client right edge at 800
                        // and a text width of 60, Left is 737 and Right 797.
                        int rectLeft = window.ClientRectangle.Right - (lowSize.Width + 3);
                        // The tag is anchored at the pixel of the unconverted price.
                        int lowY = (int)window.PriceScaler.PriceToValue(lowPrice);
                        lowPriceItem = new PriceLabel(LabelType.Low, rectLeft, rectLeft + lowSize.Width, lowText, lowY) {
                            Height = lowSize.Height
                        };
                        if (this.showLowLine) {
                            // The line's y is recomputed from the price converted into axis units,
                            // so the line follows the current scale mode.
                            this.ConvertPrice(series, ref lowPrice);
                            lowY = (int)window.PriceScaler.PriceToValue(lowPrice);
                            gr.DrawLine(this.highLowPen, rectangle.X + 1, lowY, rectangle.Right, lowY);
                        }
                    }
                    // 绘制最高价
                    if (core.MaxPrice != -1d && !double.IsNaN(core.MaxPrice)) {
                        double highPrice = core.MaxPrice;
                        string highText = this.FormatLabel(LabelType.High, highPrice, series);
                        Size highSize = this.MeasureLabel(highText, mqParams.Font, gr);
                        // Same right-aligned placement as the low tag, sized from the high text.
                        int rectLeft = window.ClientRectangle.Right - (highSize.Width + 3);
                        int highY = (int)window.PriceScaler.PriceToValue(highPrice);
                        highPriceItem = new PriceLabel(LabelType.High, rectLeft, rectLeft + highSize.Width, highText, highY) {
                            Height = highSize.Height
                        };
                        if (this.showHighLine) {
                            this.ConvertPrice(series, ref highPrice);
                            highY = (int)window.PriceScaler.PriceToValue(highPrice);
                            gr.DrawLine(this.highLowPen, rectangle.X + 1, highY, rectangle.Right, highY);
                        }
                    }
                    // 开始绘制各K线的最高/最低价标签
                    for (int axisIndex = axises.Count - 1; axisIndex >= 0; axisIndex--) {
                        // 最高价坐标
                        if (axises[axisIndex].IsDayHigh) {
                            // ArrangeLabel only accepts a tag that ends left of the previously
                            // drawn tag of its kind, which matches walking the bars from last to
                            // first.
                            double price = axises[axisIndex].High;
                            string milliText = this.FormatLabel(LabelType.High, price, series);
                            Size milliSize = this.MeasureLabel(milliText, mqParams.Font, gr);
                            // x is the bar's time pixel plus half of oneUpy plus num, and y is the
                            // pixel of the bar's high price.
                            int milliTextX = (int)window.PriceScaler.TimeToPixel(axises[axisIndex].Time, null) + oneUpy / 2 + num;
                            int milliTextY = (int)window.PriceScaler.PriceToValue(price);
                            this.labels.Add(new PriceLabel(LabelType.High, milliTextX, milliTextX + milliSize.Width, milliText, milliTextY) {
                                Height = milliSize.Height
                            });
                        }
                        // 最低价坐标
                        if (axises[axisIndex].IsDayLow) {
                            // A bar flagged as both a day high and a day low produces two labels,
                            // one of each type.
                            double price = axises[axisIndex].Low;
                            string milliText = this.FormatLabel(LabelType.Low, price, series);
                            Size milliSize = this.MeasureLabel(milliText, mqParams.Font, gr);
                            int milliTextX = (int)window.PriceScaler.TimeToPixel(axises[axisIndex].Time, null) + oneUpy / 2 + num;
                            int milliTextY = (int)window.PriceScaler.PriceToValue(price);
                            this.labels.Add(new PriceLabel(LabelType.Low, milliTextX, milliTextX + milliSize.Width, milliText, milliTextY) {
                                Height = milliSize.Height
                            });
                        }
                    }
                }
                // 绘制昨收价
                if (this.ShowPrevCloseLine && !double.IsNaN(mqParams.Instrument.InstrumentDayInfo.GetPrevClosePrice(null))) {
                    // A NaN previous close adds neither line nor label. Reference labels are
                    // appended after all day labels, so ArrangeLabel can weigh them against those.
                    this.DrawReferenceLine(LabelType.PrevClose, gr, window, mqParams);
                }
                // 绘制结算价
                if (this.ShowSettlementPrice && !double.IsNaN(mqParams.Instrument.InstrumentDayInfo.SettlementPrice)) {
                    // Same pattern as the previous close line, using the settlement price and its
                    // own pen.
                    this.DrawReferenceLine(LabelType.Settlement, gr, window, mqParams);
                }
                // 绘制昨结价
                if (this.showPrevSettlementPrice && !double.IsNaN(mqParams.Instrument.InstrumentDayInfo.PrevSettlementPrice)) {
                    this.DrawReferenceLine(LabelType.PrevSettlement, gr, window, mqParams);
                }

                // 记录原图像平滑模式
                SmoothingMode mode = gr.SmoothingMode;
                // 设置上图像平滑模式为高质量平滑
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                // 上次绘制
                int lastx = -1;
                // lastx and lasty hold the Left edge of the last drawn high and low tag. They stay
                // -1 until one is drawn, and reference labels never update them.
                int lasty = -1;
                // Become true once any day-high or day-low tag is drawn. If none is drawn, the
                // overall high or low tag is painted at the end instead.
                bool summitIsShown = false;
                bool bottomIsShown = false;
                // 绘制标签
                for (int i = 0; i < this.labels.Count; i++) {
                    bool isDrawbale = false;

                    switch (this.labels[i].Type) {
                        case LabelType.High: {
                            // High tags are compared only with the last drawn high tag, so a high
                            // tag and a low tag may still overlap each other.
                            isDrawbale = this.ArrangeLabel(lastx, this.labels[i]);
                            if (!summitIsShown) {
                                // Once true it stays true; a later hidden tag does not clear it.
                                summitIsShown = isDrawbale;
                            }
                            break;
                        }
                        case LabelType.Low: {
                            isDrawbale = this.ArrangeLabel(lasty, this.labels[i]);
                            if (!bottomIsShown) {
                                bottomIsShown = isDrawbale;
                            }
                            break;
                        }
                        case LabelType.PrevClose:
                        case LabelType.Settlement:
                        case LabelType.PrevSettlement: {
                            // Reference labels ignore lastx and lasty. Both calls run
                            // ArrangeLabel's vertical shift, so a label can be moved twice before
                            // it is drawn.
                            isDrawbale = this.ArrangeLabel(lastx, this.labels[i]) && this.ArrangeLabel(lasty, this.labels[i]);
                            break;
                        }
                    }

                    // Only drawn tags advance the tracked edge; a hidden tag leaves it in place,
                    // so the next tag is still compared with the last visible one.
                    if (isDrawbale) {
                        this.DrawLabel(gr, this.labels[i], mqParams.Font);
                        if (this.labels[i].Type == LabelType.High) {
                            lastx = this.labels[i].Left;
                        } else if (this.labels[i].Type == LabelType.Low) {
                            lasty = this.labels[i].Left;
                        }
                    }
                    if (this.labels[i].Type != LabelType.PrevClose && this.labels[i].Type != LabelType.Settlement && this.labels[i].Type != LabelType.PrevSettlement) {
                        // The 6-pixel dot centred on (Left, Y) marks the price point of every day
                        // high or low entry, whether its tag was drawn or hidden.
                        gr.FillEllipse(this.highLowBrush, this.labels[i].Left - 3, this.labels[i].Y - 3, 6, 6);
                    }
                }
                // 重绘最高价、最低价（遮盖）。
                if (!summitIsShown && highPriceItem != null) {
                    this.DrawLabel(gr, highPriceItem, mqParams.Font);
                }
                if (!bottomIsShown && lowPriceItem != null) {
                    this.DrawLabel(gr, lowPriceItem, mqParams.Font);
                }
                // 还原
                gr.SmoothingMode = mode;
                // The clip was set only inside this branch, so it is reset here, after the
                // smoothing mode is restored.
                gr.ResetClip();
            }
        }
        /// <summary>
        ///     根据标签类型、指定的价格序列以及价格构造价格标签文本。
        /// </summary>
        /// <param name="type">标签类型。</param>
        /// <param name="price">自定义的价格。</param>
        /// <param name="cashItemSeries">指定的价格序列。</param>
        /// <returns>标签文本。</returns>
        private string FormatLabel(LabelType type, double price, ChartSeries2 cashItemSeries) {
            // The price is formatted as given first. In Basis mode that text is replaced by one
            // built from FromScale(price), treating the input as a log-scale value.
            string text = this.chart.CurrentInstrument.formatPrice(price, true);
            if (this.chart.ScaleSettings.ScaleType == DataMode.Basis) {
                text = this.chart.CurrentInstrument.formatPrice(cashItemSeries.Settings.LogScale.FromScale(price), true);
            }
            // Only High and Low get a caption prefix here; reference labels get theirs in
            // DrawReferenceLine.
            switch (type) {
                case LabelType.High: {
                    text = this.highCaption + ": " + text;
                    break;
                }
                case LabelType.Low: {
                    text = this.lowCaption + ": " + text;
                    break;
                }
            }
            return text;
        }
        /// <summary>
        ///  根据传入的文本、字体以及gr绘图面获取内容尺寸。
        /// </summary>
        /// <param name="text">内容。</param>
        /// <param name="font">字体。</param>
        /// <param name="gr">绘图面。</param>
        /// <returns>内容尺寸</returns>
        private Size MeasureLabel(string text, Font font, Graphics gr) {
            // Width comes from GDI text measurement and height from GDI+ MeasureString plus 3
            // pixels of padding, each measured separately.
            int width = TextRenderer.MeasureText(text, font).Width;
            int height = (int)gr.MeasureString(text, font).Height + 3;
            return new Size(width, height);
        }
        /// <summary>
        ///     绘制昨收价/结算价/昨结价参考线，并记录其标签。
        /// </summary>
        /// <param name="type">标签类型。</param>
        /// <param name="gr">绘图面。</param>
        /// <param name="window">图表窗口。</param>
        /// <param name="p">绘制参数。</param>
        private void DrawReferenceLine(LabelType type, Graphics gr, ChartWindow window, DrawParams p) {
            // Picks the price, caption and pen for the reference type, converts the price, records
            // a label at the window's left edge and draws the line across the window.
            ChartSeries2 cashItemSeries = this.chart.CurrentSeries;

            double price = double.NaN;

            string priceStr = string.Empty;

            string text = string.Empty;

            // The transparent pen and the NaN price remain if the type is not one of the three
            // reference types.
            Pen pen = Pens.Transparent;

            switch (type) {
                case LabelType.PrevClose: {
                    price = p.Instrument.InstrumentDayInfo.GetPrevClosePrice(null);
                    text = this.prevCloseCaption;
                    pen = this.prevClosePen;
                    break;
                }
                case LabelType.Settlement: {
                    price = p.Instrument.InstrumentDayInfo.SettlementPrice;
                    text = this.settlementCaption;
                    pen = this.settlementPen;
                    break;
                }
                case LabelType.PrevSettlement: {
                    price = p.Instrument.InstrumentDayInfo.PrevSettlementPrice;
                    text = this.prevSettlementCaption;
                    pen = this.prevSettlementPen;
                    break;
                }
            }

            // The price is converted before its pixel is computed, so line and label follow the
            // scale mode. The text is caption, colon and value, e.g. the caption followed by ":
            // 2.50%" in percentage mode.
            this.ConvertPrice(cashItemSeries, ref price, out priceStr);
            priceStr = text + ": " + priceStr;
            double y = window.PriceScaler.PriceToValue(price);

            // Only the width is measured here; the height is measured after the label has been
            // added.
            int width = TextRenderer.MeasureText(priceStr, p.Font).Width;
            int innerRectLeft = 1;
            if (false) {
            }

            // 提前记录参考价标签
            this.labels.Add(new PriceLabel(type, window.ClientRectangle.X + innerRectLeft, window.ClientRectangle.X + innerRectLeft + width, priceStr, (int)y));

            // The height is applied through labels.Last() and uses the same rule as MeasureLabel:
            // text height plus 3 pixels.
            int textHeight = (int)gr.MeasureString(priceStr, p.Font).Height + 3;
            this.labels.Last().Height = textHeight;
            // The line runs from one pixel inside the left edge to one pixel short of the right
            // edge, at the label's y before any shift ArrangeLabel may apply later.
            gr.DrawLine(pen, window.ClientRectangle.X + 1, (int)y, window.ClientRectangle.Right - 1, (int)y);
        }
        /// <summary>
        ///     调整标签位置以防止标签之间的重叠，并返回标签是否可绘制。
        /// </summary>
        private bool ArrangeLabel(int lastX, PriceLabel item) {
            // Reference labels are tested against every label in the list, themselves included.
            // The strict comparisons fail for equal bounds, so a label never moves because of
            // itself.
            if (item.Type == LabelType.PrevClose || item.Type == LabelType.Settlement || item.Type == LabelType.PrevSettlement) {
                foreach (PriceLabel i in this.labels) {
                    item.GetTop();
                    item.GetBottom();
                    i.GetBottom();
                    i.GetTop();
                    // 尽量靠最高/低价对齐，如果出现与已有的布局重叠要向上/下顺延到遇到的第一个空位置。
                    if (item.Right > i.Left - 5) {
                        if (item.GetTop() > i.GetTop() && item.GetTop() < i.GetBottom()) {
                            item.Y += i.GetBottom() - item.GetTop();
                            return true;
                        } else if (item.GetBottom() > i.GetTop() && item.GetBottom() < i.GetBottom()) {
                            item.Y -= item.GetBottom() - i.GetTop();
                            return true;
                        }
                    }
                }
                // IsVisible is only set on this path; the shift paths above return true without
                // touching it.
                item.IsVisible = true;
                return true;
            } else {
                // -1表示尚未绘制同类标签
                if (lastX == -1 || item.Right < (lastX - 5)) {
                    item.IsVisible = true;
                    return true;
                } else {
                    item.IsVisible = false;
                    return false;
                }
            }
        }
        /// <summary>
        ///     该方法实现了该类特定的绘制效果。
        /// </summary>
        /// <param name="gr">绘图面。</param>
        /// <param name="item">将要绘制的数据对象。</param>
        /// <param name="font">绘图使用的字体。</param>
        private void DrawLabel(Graphics gr, PriceLabel item, Font font) {
            // The hovered label is drawn opaque (alpha 255) and the others at alpha 179. HitTest
            // returns false for reference labels, so they always use 179.
            int colorValue = 0;
            if (this.HitTest(item, this.mousePosition.X, this.mousePosition.Y)) {
                colorValue = 255;
            } else {
                colorValue = 179;
            }

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            // All four brushes get the same alpha on each call while keeping their RGB values. The
            // change lasts into later fills, including the dots in Draw.
            this.highLowBrush.Color = Color.FromArgb(colorValue, this.highLowBrush.Color.R, this.highLowBrush.Color.G, this.highLowBrush.Color.B);
            this.prevCloseBrush.Color = Color.FromArgb(colorValue, this.prevCloseBrush.Color.R, this.prevCloseBrush.Color.G, this.prevCloseBrush.Color.B);
            this.settlementBrush.Color = Color.FromArgb(colorValue, this.settlementBrush.Color.R, this.settlementBrush.Color.G, this.settlementBrush.Color.B);
            this.prevSettlementBrush.Color = Color.FromArgb(colorValue, this.prevSettlementBrush.Color.R, this.prevSettlementBrush.Color.G, this.prevSettlementBrush.Color.B);
            switch (item.Type) {
                case LabelType.High: {
                    // High tags sit above their y with a pointer at the bottom, in a box 6 pixels
                    // wider than the measured span.
                    Rectangle priceRect = new Rectangle(item.Left, item.Y - item.Height - item.Offset, item.Right - item.Left + 6, item.Height);
                    AppContext2.DrawRoundedRectangle(gr, priceRect, 5, item.Text, this.highLowBrush, Color.White, null, false, format, font, TextAnchor.PointerBottom, Point.Empty, 1, 0);
                    break;
                }
                case LabelType.Low: {
                    // Low tags sit below their y with a pointer at the top.
                    Rectangle priceRect = new Rectangle(item.Left, item.Y + item.Offset, item.Right - item.Left + 6, item.Height);
                    AppContext2.DrawRoundedRectangle(gr, priceRect, 5, item.Text, this.highLowBrush, Color.White, null, false, format, font, TextAnchor.PointerTop, Point.Empty, 1, 0);
                    break;
                }
                case LabelType.PrevClose: {
                    // Reference labels sit above their line and have no pointer.
                    Rectangle priceRect = new Rectangle(item.Left, item.Y - item.Height - item.Offset, item.Right - item.Left + 6, item.Height);
                    AppContext2.DrawRoundedRectangle(gr, priceRect, 5, item.Text, this.prevCloseBrush, Color.White, null, false, format, font, TextAnchor.NoPointer, Point.Empty, 0, 0);
                    break;
                }
                case LabelType.Settlement: {
                    Rectangle priceRect = new Rectangle(item.Left, item.Y - item.Height - item.Offset, item.Right - item.Left + 6, item.Height);
                    AppContext2.DrawRoundedRectangle(gr, priceRect, 5, item.Text, this.settlementBrush, Color.White, null, false, format, font, TextAnchor.NoPointer, Point.Empty, 0, 0);
                    break;
                }
                case LabelType.PrevSettlement: {
                    Rectangle priceRect = new Rectangle(item.Left, item.Y - item.Height - item.Offset, item.Right - item.Left + 6, item.Height);
                    AppContext2.DrawRoundedRectangle(gr, priceRect, 5, item.Text, this.prevSettlementBrush, Color.White, null, false, format, font, TextAnchor.NoPointer, Point.Empty, 0, 0);
                    break;
                }
            }
            // The StringFormat is created and disposed on every label drawn.
            format.Dispose();
        }
        /// <summary>
        ///     判断指定坐标是否位于标签内，并记录鼠标是否悬停在最高/最低价标签上。
        /// </summary>
        /// <param name="item">要判断的标签。</param>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <returns>如果坐标位于最高/最低价标签内则返回true，否则返回false。</returns>
        private bool HitTest(PriceLabel item, int x, int y) {
            // Bounds are inclusive on all four sides. A hit on a reference label returns false and
            // sets no flag.
            if (x <= item.Right && x >= item.Left && y >= item.GetTop() && y <= item.GetBottom()) {
                switch (item.Type) {
                    case LabelType.High: {
                        this.isOverHighLabel = true;
                        break;
                    }
                    case LabelType.Low: {
                        this.isOverLowLabel = true;
                        break;
                    }
                    case LabelType.PrevClose:
                    case LabelType.Settlement:
                    case LabelType.PrevSettlement: {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        ///     找出当前面板中价格的最大值和最小值。
        /// </summary>
        /// <param name="min">最小值。</param>
        /// <param name="max">最大值。</param>
        /// <param name="window">图表窗口。</param>
        public override bool FindMinMax(out double min, out double max, ChartWindow window) {
            // Returns the renderer's price range in the current axis units. It reports failure
            // while either bound is still the -1 or NaN sentinel.
            switch (this.chart.ScaleSettings.ScaleType) {
                case DataMode.Price: {
                    min = this.chart.Renderer.MinPrice;
                    max = this.chart.Renderer.MaxPrice;
                    break;
                }
                case DataMode.Percentage: {
                    // Percentage and Basis use the chart-wide scale settings here, whereas
                    // ConvertPrice uses the series' own settings.
                    min = this.chart.ScaleSettings.RelativeScale.ToScale(this.chart.Renderer.MinPrice);
                    max = this.chart.ScaleSettings.RelativeScale.ToScale(this.chart.Renderer.MaxPrice);
                    break;
                }
                case DataMode.Basis: {
                    min = this.chart.ScaleSettings.LogScale.ToScale(this.chart.Renderer.MinPrice);
                    max = this.chart.ScaleSettings.LogScale.ToScale(this.chart.Renderer.MaxPrice);
                    break;
                }
                default: {
                    min = this.chart.Renderer.MinPrice;
                    max = this.chart.Renderer.MaxPrice;
                    break;
                }
            }
            return this.chart.Renderer.MinPrice != -1 && !double.IsNaN(this.chart.Renderer.MinPrice) && this.chart.Renderer.MaxPrice != -1 && !double.IsNaN(this.chart.Renderer.MaxPrice);
        }
        /// <summary>
        ///     释放对象。
        /// </summary>
        public override void Dispose() {
            // After this, members that read chart, such as IsChartDataAvailable and the visibility
            // getters, no longer have a chart to read.
            this.chart = null;
            this.DisposeDrawingObjects();
            base.Dispose();
        }

        /// <summary>
        /// The null checks let this run before the first ThemeChanged has built anything. The
        /// fields keep their disposed objects until they are reassigned.
        /// </summary>
        private void DisposeDrawingObjects() {
            if (this.highLowBrush != null) this.highLowBrush.Dispose();
            if (this.highLowPen != null) this.highLowPen.Dispose();
            if (this.prevCloseBrush != null) this.prevCloseBrush.Dispose();
            if (this.prevClosePen != null) this.prevClosePen.Dispose();
            if (this.settlementBrush != null) this.settlementBrush.Dispose();
            if (this.settlementPen != null) this.settlementPen.Dispose();
            if (this.prevSettlementBrush != null) this.prevSettlementBrush.Dispose();
            if (this.prevSettlementPen != null) this.prevSettlementPen.Dispose();
        }
        /// <summary>
        ///     指定属性面板要显示的内容。
        /// </summary>
        public override ArrayList Properties {
            get {
                #region 创建并初始化相关面板实例
                // Adds one panel entry per feature whose chart action is available. The names
                // given here are the keys callBack searches for, so both sides must use the same
                // strings.
                ArrayList arrayList = base.Properties;
                ActionState advancedChartActionState = this.chart.ActionProcessor.GetAdvancedChartActionState(ContextMenuFactory.CreateActionKey(MenuAction.PriceLines, ActionId.ShowHighLow, true));
                #region 初始化最高/低价
                if (advancedChartActionState.IsAvailable) {
                    // 创建最高价颜色和线宽面板。
                    string highTittle = "#4#" + Localization2.Translate("property.SeparatorGroup.HighlightPrices");
                    // Carries the current pen color, dash style and width. Its check box follows
                    // Visible, while the other three entries follow their action's checked state.
                    LineStyle penAndlineWidthValue = new LineStyle(this.highLowPen.Color, this.highLowDashStyle, this.highLowLineWidth);
                    penAndlineWidthValue.ShowCheckBox = true;
                    penAndlineWidthValue.visible = this.Visible;
                    PropertyItem highPriceProperty = new PropertyItem("ShowHighLow", penAndlineWidthValue, 187, "property.Price Scale");
                    // An available but disabled action still adds the entry, greyed out.
                    highPriceProperty.Enabled = advancedChartActionState.IsEnabled;
                    highPriceProperty.Group = highTittle;
                    // SortIndex orders the entries: previous close 50, high/low 60, settlement 70,
                    // previous settlement 80.
                    highPriceProperty.SortIndex = 60;
                    // 添加到属性面板。
                    arrayList.Add(highPriceProperty);
                }
                #endregion

                #region 初始化昨收价
                ActionState chartActionState = this.chart.ActionProcessor.GetAdvancedChartActionState(ContextMenuFactory.CreateActionKey(MenuAction.PriceLines, ActionId.ShowPrevCloseLine, true));
                if (chartActionState.IsAvailable) {
                    // 创建昨收价颜色和线宽面板。
                    string prevCloseTittle = "#4#" + Localization2.Translate("property.SeparatorGroup.HighlightPrices");
                    LineStyle penAndlineWidthValue = new LineStyle(this.prevClosePen.Color, this.prevCloseDashStyle, this.prevCloseLineWidth);
                    penAndlineWidthValue.ShowCheckBox = true;
                    penAndlineWidthValue.visible = chartActionState.IsChecked;
                    PropertyItem prevcloselineProperty = new PropertyItem("ShowPrevCloseLine", penAndlineWidthValue, 187, "property.Price Scale");
                    prevcloselineProperty.Enabled = chartActionState.IsEnabled;
                    prevcloselineProperty.Group = prevCloseTittle;
                    prevcloselineProperty.SortIndex = 50;
                    // 添加到属性面板。
                    arrayList.Add(prevcloselineProperty);
                }
                #endregion

                #region 初始化结算价
                ActionState featureActionState = this.chart.ActionProcessor.GetAdvancedChartActionState(ContextMenuFactory.CreateActionKey(MenuAction.PriceLines, ActionId.ShowSettlementPrice, true));
                if (featureActionState.IsAvailable) {
                    // 创建结算价颜色和线宽面板。
                    string prevCloseTittle = "#4#" + Localization2.Translate("property.SeparatorGroup.HighlightPrices");
                    LineStyle penAndlineWidthValue = new LineStyle(this.settlementPen.Color, this.settlementDashStyle, this.settlementLineWidth);
                    penAndlineWidthValue.ShowCheckBox = true;
                    penAndlineWidthValue.visible = featureActionState.IsChecked;
                    PropertyItem prevcloselineProperty = new PropertyItem("ShowSettlementPrice", penAndlineWidthValue, 187, "property.Price Scale");
                    prevcloselineProperty.Enabled = featureActionState.IsEnabled;
                    prevcloselineProperty.Group = prevCloseTittle;
                    prevcloselineProperty.SortIndex = 70;
                    // 添加到属性面板。
                    arrayList.Add(prevcloselineProperty);
                }
                #endregion

                #region 初始化昨结价
                ActionState prevSettlementActionState = this.chart.ActionProcessor.GetAdvancedChartActionState(ContextMenuFactory.CreateActionKey(MenuAction.PriceLines, ActionId.ShowPrevSettlementPrice, true));
                if (prevSettlementActionState.IsAvailable) {
                    // 创建昨结价颜色和线宽面板。
                    string prevCloseTittle = "#4#" + Localization2.Translate("property.SeparatorGroup.HighlightPrices");
                    LineStyle penAndlineWidthValue = new LineStyle(this.prevSettlementPen.Color, this.prevSettlementDashStyle, this.prevSettlementLineWidth);
                    penAndlineWidthValue.ShowCheckBox = true;
                    penAndlineWidthValue.visible = prevSettlementActionState.IsChecked;
                    PropertyItem prevcloselineProperty = new PropertyItem("ShowPrevSettlementPrice", penAndlineWidthValue, 187, "property.Price Scale");
                    prevcloselineProperty.Enabled = prevSettlementActionState.IsEnabled;
                    prevcloselineProperty.Group = prevCloseTittle;
                    prevcloselineProperty.SortIndex = 80;
                    // 添加到属性面板。
                    arrayList.Add(prevcloselineProperty);
                }
                #endregion
                #endregion
                return arrayList;
            }
        }
        /// <summary>
        ///     根据用户设置应用于最高/低价、昨收价、结算价、昨结价。
        /// </summary>
        public override void callBack(ArrayList properties) {
            #region 最高价
            // Each block disposes the old brush and pen, builds new ones from the returned
            // LineStyle and keeps its dash style and width for Properties and ThemeChanged. A
            // missing entry, or one whose value is not a LineStyle, leaves that feature unchanged.
            PropertyItem property = PropertyItem.Find(properties, "ShowHighLow");
            if (property != null && property.Value is LineStyle) {
                this.highLowBrush.Dispose();
                this.highLowPen.Dispose();
                this.highLowBrush = new SolidBrush(((LineStyle)property.Value).lineColor);
                this.highLowDashStyle = ((LineStyle)property.Value).dashStyle;
                this.highLowLineWidth = ((LineStyle)property.Value).width;
                // Here the pen is created with the chosen width before the dash style is applied.
                this.highLowPen = Utils.ApplyLineStyle(new Pen(((LineStyle)property.Value).lineColor, this.highLowLineWidth), this.highLowDashStyle);
                // Goes through the overridden setter to base.Visible; the getter still requires
                // chart data.
                this.Visible = ((LineStyle)property.Value).visible;
            }
            #endregion

            #region 昨收
            property = PropertyItem.Find(properties, "ShowPrevCloseLine");
            if (property != null && property.Value is LineStyle) {
                this.prevCloseBrush.Dispose();
                this.prevClosePen.Dispose();
                this.prevCloseBrush = new SolidBrush(((LineStyle)property.Value).lineColor);
                this.prevCloseDashStyle = ((LineStyle)property.Value).dashStyle;
                this.prevCloseLineWidth = ((LineStyle)property.Value).width;
                this.prevClosePen = Utils.ApplyLineStyle(new Pen(((LineStyle)property.Value).lineColor, this.prevCloseLineWidth), this.prevCloseDashStyle);
                // The setter stores the switch, which Draw combines with IsChartDataAvailable.
                this.ShowPrevCloseLine = ((LineStyle)property.Value).visible;
            }
            #endregion

            #region 结算价
            property = PropertyItem.Find(properties, "ShowSettlementPrice");
            if (property != null && property.Value is LineStyle) {
                this.settlementBrush.Dispose();
                this.settlementPen.Dispose();
                this.settlementBrush = new SolidBrush(((LineStyle)property.Value).lineColor);
                this.settlementDashStyle = ((LineStyle)property.Value).dashStyle;
                this.settlementLineWidth = ((LineStyle)property.Value).width;
                this.settlementPen = Utils.ApplyLineStyle(new Pen(((LineStyle)property.Value).lineColor, this.settlementLineWidth), this.settlementDashStyle);
                // The settlement switch is written to the field directly; the property setter
                // would store the same field.
                this.showSettlementPrice = ((LineStyle)property.Value).visible;
            }
            #endregion

            #region 昨结价
            property = PropertyItem.Find(properties, "ShowPrevSettlementPrice");
            if (property != null && property.Value is LineStyle) {
                this.prevSettlementBrush.Dispose();
                this.prevSettlementPen.Dispose();
                this.prevSettlementBrush = new SolidBrush(((LineStyle)property.Value).lineColor);
                this.prevSettlementDashStyle = ((LineStyle)property.Value).dashStyle;
                this.prevSettlementLineWidth = ((LineStyle)property.Value).width;
                this.prevSettlementPen = Utils.ApplyLineStyle(new Pen(((LineStyle)property.Value).lineColor, this.prevSettlementLineWidth), this.prevSettlementDashStyle);
                // Stored directly in the field, like the settlement switch above.
                this.showPrevSettlementPrice = ((LineStyle)property.Value).visible;
            }
            #endregion
        }
    }
}
