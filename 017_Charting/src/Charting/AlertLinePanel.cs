/*
 * Draws one price alert as a draggable marker on a chart and turns mouse input on it into edit,
 * remove and move requests. Each Draw lays out the handle, bell and, in editable mode, the edit
 * and remove buttons, then draws the line and queues a price label. GetCurrentSelection maps a
 * point to one of those rectangles, so hit testing uses the layout from the last paint. While
 * dragging, ProcessNewPosition records a preview price that Draw shows in place of the alert's
 * value. ProcessMoveFinish sends the rounded price to the chart context with a callback that calls
 * Updated, which resyncs the tool point and clears the preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.util;
using TextFormats = Localization.TextFormats;
using StringFormats = Localization.TextFormats;

namespace Charting
{
    internal class AlertLinePanel : TradingChartTool
    {
        /// <summary>
        /// Values are cast to and from HitArea, so their order and numbering must
        /// match how that type is compared in State.PressedArea and HoverArea.
        /// </summary>
        internal enum AlertPart
        {
            None,
            Grab,
            Edit,
            Remove
        }

        /// <summary>
        /// The alert being shown; its ID, Value, Settings.Importance, Instrument and MessageText
        /// drive the label, colours, formatting and tooltip.
        /// </summary>
        private InstrumentAlert alert;

        /// <summary>
        /// Receives every edit, remove and move request through ChartAlerts, so this panel never
        /// changes the alert itself.
        /// </summary>
        private ChartStyles.ChartPanelContext chartContext;

        /// <summary>
        /// The 1-pixel separator between the grab handle and the bell; Draw rebuilds it and the
        /// other rectangles on every paint.
        /// </summary>
        private Rectangle grabRect;

        private Rectangle bellRect;

        /// <summary>
        /// The button rectangles below stay Rectangle.Empty outside editable mode, so hit tests and
        /// tooltips for them fail there.
        /// </summary>
        private Rectangle editSeparatorRect;

        private Rectangle editRect;

        private Rectangle separatorRect;

        private Rectangle removeRect;

        /// <summary>
        /// Covers the whole button group; the alert line starts at its right edge.
        /// </summary>
        private Rectangle labelRect;

        /// <summary>
        /// Price under the cursor during a drag, or NaN when no drag preview is active; Draw labels
        /// the line with it in place of alert.Value.
        /// </summary>
        private double lastPrice;

        private bool collapsed;

        /// <summary>
        /// Shared by all instances and rebuilt by InitializeResources2 when the base theme changes.
        /// </summary>
        private static Pen linePen;

        private static Pen normalPen;

        private static Pen highlightedPen;

        private static Pen warningPen;

        private static Pen warningHighlightPen;

        private static Pen infoPen;

        private static Pen infoHighlightPen;

        private static Brush separatorBrush;

        private static Bitmap bellImage;

        private static Bitmap editImage;

        private static Bitmap cancelImage;
        
        /// <summary>
        /// Starts every rectangle empty and lastPrice as NaN, then calls Updated to set the tool
        /// point from the alert.
        /// </summary>
        public AlertLinePanel(InstrumentAlert alert, ChartStyles.ChartPanelContext advancedChartPanelContext, VisualTradingChartTool renderer)
        {
            this.grabRect = Rectangle.Empty;
            this.bellRect = Rectangle.Empty;
            this.editSeparatorRect = Rectangle.Empty;
            this.editRect = Rectangle.Empty;
            this.separatorRect = Rectangle.Empty;
            this.removeRect = Rectangle.Empty;
            this.labelRect = Rectangle.Empty;
            this.lastPrice = double.NaN;
            this.chartContext = advancedChartPanelContext;
            this.chartRenderer = renderer;
            this.alert = alert;
            this.Updated();
        }
        
        /// <summary>
        /// The alert's numeric ID as a decimal string.
        /// </summary>
        public override string ID
        {
            get
            {
                long alertId = this.alert.AlertID;
                return alertId.ToString();
            }
        }
        
        public override double Price
        {
            get
            {
                return this.alert.Value;
            }
        }
        
        /// <summary>
        /// Only stores the flag; nothing in this class reads it.
        /// </summary>
        public override bool Collapsed
        {
            get
            {
                return this.collapsed;
            }
            set
            {
                this.collapsed = value;
            }
        }
        
        /// <summary>
        /// Empty override: a cancelled drag needs no undo here, because no price is sent until
        /// ProcessMoveFinish.
        /// </summary>
        public override void CancelMoving()
        {
        }
        
        public override string DescriptionText()
        {
            return "";
        }
        
        /// <summary>
        /// Sets the tool's anchor to the current UTC time and the alert's value, and drops any drag
        /// preview. It runs once from the constructor and again as the callback after a move is
        /// applied.
        /// </summary>
        public override void Updated()
        {
            toolData.Points[0][0] = DateTime.UtcNow.Ticks;
            toolData.Points[0][1] = this.alert.Value;
            this.lastPrice = double.NaN;
        }

        /// <summary>
        /// Checks the grab group, then the edit group, then the remove group, and the first match
        /// wins. Each separator belongs to the button on its right. The AlertPart value is cast to
        /// HitArea so the base class can store it in State.
        /// </summary>
        protected override HitArea GetCurrentSelection(int x, int y)
        {
            AlertPart result = AlertPart.None;

            // grabHandle comes from the base-visible field, so this test works only after Draw has
            // set it at least once.
            if (this.grabHandle.Contains(x, y) || this.bellRect.Contains(x, y) || this.grabRect.Contains(x, y))
            {
                result = AlertPart.Grab;
            }
            else if (this.editRect.Contains(x, y) || this.editSeparatorRect.Contains(x, y))
            {
                result = AlertPart.Edit;
            }
            else if (this.removeRect.Contains(x, y) || this.separatorRect.Contains(x, y))
            {
                result = AlertPart.Remove;
            }
            return (HitArea)result;
        }
        
        protected override void ResetMouse()
        {
        }
        
        /// <summary>
        /// Skips drawing entirely when the renderer hides alerts or the alert manager is disabled.
        /// Example with buttonSize 22 and the line at y=100: top=89 and left=ClientX+5. The grab
        /// handle spans left..left+9, the separator is 1 px, and the bell spans left+10..left+32.
        /// In editable mode, edit spans left+33..left+55 and remove spans left+56..left+78, so
        /// labelRect is 78 px wide instead of 32.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            if (!this.chartRenderer.ShowAlerts || !AlertManagement.AlertManager.Instance.IsEnabled)
            {
                return;
            }
            int right = (int)gr.ClipBounds.Right;
            int lineY = this.ScreenPoints[0][1];
            int buttonSize = 22;
            int top = lineY - buttonSize / 2;
            int size = 1;
            int left = ww.ClientX + 6 - 1;
            // The handle and the remove button start one pixel higher and are one pixel taller
            // than the others.
            this.grabHandle = new Rectangle(left, top - 1, 9, buttonSize + 1);
            this.grabRect = new Rectangle(this.grabHandle.Right, top, size, buttonSize);
            this.bellRect = new Rectangle(this.grabRect.Right, top, buttonSize, buttonSize);
            bool hasButtons = this.State.Mode == ChartState.Editable;

            if (hasButtons)
            {
                this.editSeparatorRect = new Rectangle(this.bellRect.Right, top, size, buttonSize);
                this.editRect = new Rectangle(this.editSeparatorRect.Right, top, buttonSize, buttonSize);
                this.separatorRect = new Rectangle(this.editRect.Right, top, size, buttonSize);
                this.removeRect = new Rectangle(this.separatorRect.Right, top - 1, buttonSize, buttonSize + 1);
                this.labelRect = new Rectangle(left, top, this.removeRect.Right - left, buttonSize);
            }
            else
            {
                this.editSeparatorRect = Rectangle.Empty;
                this.editRect = Rectangle.Empty;
                this.separatorRect = Rectangle.Empty;
                this.removeRect = Rectangle.Empty;
                this.labelRect = new Rectangle(left, top, this.bellRect.Right - left, buttonSize);
            }
            // Hover area for the handle-and-bell group, 9+22=31 px wide from the handle's left
            // edge, so hovering either part highlights both.
            Rectangle rect = new Rectangle(this.grabHandle.Location, new Size(this.grabHandle.Width + this.bellRect.Width, buttonSize));
            Brush p = this.GetButtonBrush(rect, param);
            AppHost.AppContext2.DrawRoundedRectangle(gr, this.grabHandle, 7, null, p, Color.Empty, null, false, null, null, AppHost.TextAnchor.Left, Point.Empty, 0, 0);
            // Two 1-pixel vertical bars inside the handle, 3 and 6 px from its left edge, drawn
            // with the separator brush.
            gr.FillRectangle(AlertLinePanel.separatorBrush, new Rectangle(this.grabHandle.X + 3, this.grabHandle.Y + 4, 1, buttonSize - 6));
            gr.FillRectangle(AlertLinePanel.separatorBrush, new Rectangle(this.grabHandle.X + 6, this.grabHandle.Y + 4, 1, buttonSize - 6));
            gr.FillRectangle(AlertLinePanel.separatorBrush, this.grabRect);
            gr.FillRectangle(p, this.bellRect);
            gr.DrawImageUnscaledAndClipped(AlertLinePanel.bellImage, App.Runtime.ThemeManager.CenterImageRect(this.bellRect, AlertLinePanel.bellImage.Size));
            if (hasButtons)
            {
                gr.FillRectangle(AlertLinePanel.separatorBrush, this.editSeparatorRect);
                gr.FillRectangle(this.GetButtonBrush(this.editRect, param), this.editRect);
                gr.FillRectangle(AlertLinePanel.separatorBrush, this.separatorRect);
                AppHost.AppContext2.DrawRoundedRectangle(gr, this.removeRect, 7, null, this.GetButtonBrush(this.removeRect, param), Color.Empty, null, false, null, null, AppHost.TextAnchor.Right, Point.Empty, 0, 0);
                gr.DrawImageUnscaledAndClipped(AlertLinePanel.editImage, App.Runtime.ThemeManager.CenterImageRect(this.editRect, AlertLinePanel.editImage.Size));
                gr.DrawImageUnscaledAndClipped(AlertLinePanel.cancelImage, App.Runtime.ThemeManager.CenterImageRect(this.removeRect, AlertLinePanel.cancelImage.Size));
            }
            // The line runs from the end of the button group to the right edge of the clip region,
            // at the alert's screen Y.
            gr.DrawLine(this.GetLinePen(this.labelRect, param), this.labelRect.Right, lineY, right, lineY);

            // The label takes the neutral hovered brush while dragging, the hover brush over the
            // handle, bell, edit or remove button, and the normal brush otherwise. Empty
            // rectangles never contain the mouse.
            Brush priceBrush = null;

            if (this.MouseState.IsMoving)
            {
                priceBrush = ThemeManager.Instance.ActiveTheme.Brushes.ChartAlertHoveredBrush;
            }
            else if (this.grabHandle.Contains(param.MouseLocation) || this.bellRect.Contains(param.MouseLocation) || this.editRect.Contains(param.MouseLocation) || this.removeRect.Contains(param.MouseLocation))
            {
                priceBrush = this.GetHoverBrush();
            }
            else
            {
                priceBrush = this.GetNormalBrush();
            }
            // The text is formatted from the unscaled price, so it reads in the instrument's own
            // format even when the label position is converted below.
            double price = !double.IsNaN(this.lastPrice) ? this.lastPrice : this.alert.Value;
            string text = FormatAlertPrice(price);

            // The label position is converted into the active scale's coordinates; with no chart
            // params the price is treated as linear.
            // The label position is converted into the active scale's coordinates (none for a
            // linear scale).
            var scaleConverter = ww.ToolManager.Chart.ScaleSettings?.ActiveConverter;
            if (scaleConverter != null)
            {
                price = scaleConverter.ToScale(price);
            }
            param.Labels.Add(new ChartDrawItem(MarkerKind.PriceLabel, price, priceBrush, text, null, null, null, -1));
        }

        /// <summary>
        /// Loads the shared pens and images once, then registers the same method to run again on
        /// base theme changes.
        /// </summary>
        static AlertLinePanel()
        {
            AlertLinePanel.InitializeResources2();
            ThemeManager.Instance.AddBaseThemeHandler(AlertLinePanel.InitializeResources2, false);
        }
        
        public static void InitializeResources2()
        {
            // linePen is a clone, so the line style set on it later is applied to a separate pen
            // rather than to the theme's border pen.
            AlertLinePanel.linePen = (Pen)ThemeManager.Instance.ActiveTheme.Brushes.WindowBorderDefaultPen.Clone();
            AlertLinePanel.separatorBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_graySeparatorColor);
            AlertLinePanel.normalPen = ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceLowDefaultPen;
            AlertLinePanel.highlightedPen = ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceLowHoverPen;
            AlertLinePanel.warningPen = ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceHighDefaultPen;
            AlertLinePanel.warningHighlightPen = ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceHighHoverPen;
            AlertLinePanel.infoPen = ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceMediumDefaultPen;
            AlertLinePanel.infoHighlightPen = ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceMediumHoverPen;
            // The six importance pens get line style 4 and the drag pen gets style 0.
            Utils.ApplyLineStyle(AlertLinePanel.normalPen, 4);
            Utils.ApplyLineStyle(AlertLinePanel.highlightedPen, 4);
            Utils.ApplyLineStyle(AlertLinePanel.warningPen, 4);
            Utils.ApplyLineStyle(AlertLinePanel.warningHighlightPen, 4);
            Utils.ApplyLineStyle(AlertLinePanel.infoPen, 4);
            Utils.ApplyLineStyle(AlertLinePanel.infoHighlightPen, 4);
            Utils.ApplyLineStyle(AlertLinePanel.linePen, 0);
            AlertLinePanel.bellImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.alerts.bell.png", false);
            AlertLinePanel.editImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.alerts.edit.png", false);
            AlertLinePanel.cancelImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.alerts.cancel.png", false);
        }
        
        /// <summary>
        /// A click counts only when the button is released over the same part it was pressed on.
        /// Grab does nothing on click because it is reserved for dragging.
        /// </summary>
        public override void ProcessClick()
        {
            if (this.State.PressedArea != this.State.HoverArea)
            {
                return;
            }
            switch ((AlertPart)this.State.PressedArea)
            {
                case AlertPart.Edit:

                    this.chartContext.ChartAlerts(this.alert, ChartStyles.AlertAction.Edit, null);
                    break;
                case AlertPart.Remove:

                    this.chartContext.ChartAlerts(this.alert, ChartStyles.AlertAction.Remove, null);
                    break;
                case AlertPart.Grab:
                    break;
            }
            this.ResetMouse();
        }
        
        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            return (AlertPart)this.GetCurrentSelection(x, y) != AlertPart.None;
        }
        
        /// <summary>
        /// Only a press on the grab group can start a drag, and only vertical travel is measured.
        /// For example, StartY 100 and y 96 give a distance of 4, which is compared with
        /// MinDistanceForStartMoving.
        /// </summary>
        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            return (AlertPart)this.State.PressedArea == AlertPart.Grab && Math.Abs(this.MouseState.StartY - y) >= MinDistanceForStartMoving;
        }
        
        /// <summary>
        /// Rounds the preview price to the instrument's tick and asks the chart context to move the
        /// alert. The callback calls Updated, which snaps the point back to alert.Value and clears
        /// lastPrice.
        /// </summary>
        public override void ProcessMoveFinish()
        {
            base.ProcessMoveFinish();

            double price = RoundAlertPrice(this.lastPrice);

            ChartStyles.UpdateCallback callback = new ChartStyles.UpdateCallback(() =>
            {
                this.Updated();
            });
            this.chartContext.ChartAlerts(this.alert, ChartStyles.AlertAction.Move, new ChartStyles.AlertMoveArgs
            {
                Price = price,
                CallBack = callback
            });
        }
        
        /// <summary>
        /// The value the window's PointsConverter returns for y is taken as a price in scale
        /// coordinates. The series' active converter maps it back to a raw price, and with no
        /// converter the value is used as is.
        /// </summary>
        public override void ProcessNewPosition(ChartWindow window, int x, int y, ChartSeries2 cashItemSeries = null)
        {
            base.ProcessNewPosition(window, x, y, cashItemSeries);

            double price = double.NaN;

            double scaled = window.PointsConverter.PriceToPixel(y);
            var seriesConverter = cashItemSeries?.Settings?.ActiveConverter;
            price = seriesConverter != null ? seriesConverter.FromScale(scaled) : scaled;
            this.lastPrice = price;
        }
        
        /// <summary>
        /// When the hovered area is None, the base tooltip is used. Grab shows the alert's message
        /// text above the remove button, so read-only mode (empty removeRect) shows no grab
        /// tooltip.
        /// </summary>
        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            if ((AlertPart)this.State.HoverArea == AlertPart.None)
            {
                return base.GetTooltip(e);
            }
            switch ((AlertPart)this.GetCurrentSelection(e.Location.X, e.Location.Y))
            {
                case AlertPart.Grab:
                    if (this.removeRect != Rectangle.Empty)
                    {
                        return new ChartTooltip(this.alert.MessageText, TooltipTypes.TooltipAlignment.TopCenter, this.removeRect);
                    }
                    break;
                case AlertPart.Edit:
                    if (this.editRect != Rectangle.Empty)
                    {
                        return new ChartTooltip(Localization2.Translate("screen.Alerts.Action.Edit"), TooltipTypes.TooltipAlignment.BottomCenter, this.editRect);
                    }
                    break;
                case AlertPart.Remove:
                    if (this.removeRect != Rectangle.Empty)
                    {
                        return new ChartTooltip(Localization2.Translate("screen.Alerts.AfterExecute.Remove"), TooltipTypes.TooltipAlignment.BottomCenter, this.removeRect);
                    }
                    break;
            }
            return base.GetTooltip(e);
        }
        
        /// <summary>
        /// Shows a hand cursor over the handle or bell and a grabbing cursor while a drag is in
        /// progress; everywhere else the base cursor applies.
        /// </summary>
        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            if (this.grabHandle.Contains(e.Location) || this.bellRect.Contains(e.Location))
            {
                if (!this.MouseState.IsMoving)
                {
                    return TradingChartTool.HandCursor;
                }
                return TradingChartTool.GrabbingCursor;
            }
            else
            {
                return base.GetCursor(e);
            }
        }
        
        /// <summary>A price rounded to the alert instrument's tick.</summary>
        private double RoundAlertPrice(double price)
        {
            var instrument = this.alert.Instrument;
            return instrument != null ? instrument.roundPrice(price) : price;
        }

        /// <summary>A price as the alert instrument writes it.</summary>
        private string FormatAlertPrice(double price)
        {
            var instrument = this.alert.Instrument;
            // Without an instrument the raw double is printed with its default ToString.
            return instrument != null ? instrument.formatPrice(instrument.roundPrice(price), true) : price.ToString();
        }

        /// <summary>
        /// Importance Low and High have their own brushes; every other importance falls through to
        /// the Medium brush.
        /// </summary>
        private Brush GetNormalBrush()
        {
            if (this.alert.Settings.Importance == AlertImportance.Low)
            {
                return ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceLowDefaultBrush;
            }
            if (this.alert.Settings.Importance == AlertImportance.High)
            {
                return ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceHighDefaultBrush;
            }
            return ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceMediumDefaultBrush;
        }
        
        private Brush GetHoverBrush()
        {
            if (this.alert.Settings.Importance == AlertImportance.Low)
            {
                return ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceLowHoverBrush;
            }
            if (this.alert.Settings.Importance == AlertImportance.High)
            {
                return ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceHighHoverBrush;
            }
            return ThemeManager.Instance.ActiveTheme.Brushes.AlertImportanceMediumHoverBrush;
        }
        
        /// <summary>
        /// During a drag every button gets the same neutral hovered brush; otherwise the hover
        /// brush applies only when the mouse is inside the given rectangle.
        /// </summary>
        private Brush GetButtonBrush(Rectangle rect, DrawParams param)
        {
            if (this.MouseState.IsMoving)
            {
                return ThemeManager.Instance.ActiveTheme.Brushes.ChartAlertHoveredBrush;
            }
            else
            {
                if (!rect.Contains(param.MouseLocation))
                {
                    return this.GetNormalBrush();
                }
                return this.GetHoverBrush();
            }
        }
        
        /// <summary>
        /// Picks the line pen by importance and by whether the mouse is over the button group;
        /// during a drag the neutral linePen is used instead.
        /// </summary>
        private Pen GetLinePen(Rectangle rect, DrawParams param)
        {
            if (this.MouseState.IsMoving)
            {
                return AlertLinePanel.linePen;
            }
            bool hovered = rect.Contains(param.MouseLocation);
            switch (this.alert.Settings.Importance)
            {
                case AlertImportance.Low:
                    if (!hovered)
                    {
                        return AlertLinePanel.normalPen;
                    }
                    return AlertLinePanel.highlightedPen;
                case AlertImportance.High:
                    if (!hovered)
                    {
                        return AlertLinePanel.warningPen;
                    }
                    return AlertLinePanel.warningHighlightPen;
                case AlertImportance.Medium:
                    if (!hovered)
                    {
                        return AlertLinePanel.infoPen;
                    }
                    return AlertLinePanel.infoHighlightPen;
                default:
                    return null;
            }
        }

        #region Fields

        protected internal VisualTradingChartTool chartRenderer;
        /// <summary>
        /// Rebuilt by every Draw and read by hit testing, tooltips and the cursor.
        /// </summary>
        protected internal Rectangle grabHandle;

        #endregion
    }
}
