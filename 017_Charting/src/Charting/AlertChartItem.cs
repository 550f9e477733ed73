/*
 * Renders a price alert on the chart as a draggable handle with a horizontal line at the alert
 * price, and turns mouse actions on it into edit, remove or price-change requests. Draw lays out a
 * row of rectangles from the left edge of the plot: a grip, a bell caption and, only in QUOTES
 * mode, two button cells. It then draws the line to the right border and adds a price label
 * marker. GetCurrentSelection maps those rectangles to hit zones; ProcessClick sends the edit and
 * remove zones to the panel context. Dragging the caption stores a pending price in
 * ProcessNewPosition, and ProcessMoveFinish commits it to the alert store. Pens, the border brush
 * and the icons are static and shared by all items, and they are reloaded whenever the theme
 * changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.util;

namespace Charting {
	internal partial class AlertChartItem : ChartTradeTool {

        /// <summary>
        /// Loads the shared resources once for the type and registers the same loader as a
        /// theme-change handler, so every alert item picks up new theme visuals.
        /// </summary>
        static AlertChartItem() {
            LoadSharedResources();
            AppCore.ThemeProvider.ThemeManager().AddThemeChangedHandler(LoadSharedResources);
        }

        public static void LoadSharedResources() {
            // Only rightArrowPen is a clone owned here, so it alone is disposed before being
            // replaced; the other pens and the brush are references to theme objects.
            rightArrowPen?.Dispose();
            rightArrowPen = (Pen)AppCore.ThemeProvider.ThemeManager().Theme.ChartVisualTrading_graySeparatorPen.Clone();
            borderBrush = AppCore.ThemeProvider.ThemeManager().Theme.Chart_BackgroundColorBrush;
            highPriorityPen = AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceHigh_DefaultPen;
            hpHoverPen = AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceHigh_HoverPen;
            lowPriorityPen = AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceLow_DefaultPen;
            lpHoverPen = AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceLow_HoverPen;
            mediumPriorityPen = AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceMedium_DefaultPen;
            mdHoverPen = AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceMedium_HoverPen;

            Utils.ChangePenBrushColor(highPriorityPen, 4);
            Utils.ChangePenBrushColor(hpHoverPen, 4);
            Utils.ChangePenBrushColor(lowPriorityPen, 4);
            Utils.ChangePenBrushColor(lpHoverPen, 4);
            Utils.ChangePenBrushColor(mediumPriorityPen, 4);
            Utils.ChangePenBrushColor(mdHoverPen, 4);
            Utils.ChangePenBrushColor(rightArrowPen, 0);

            bellImage = AppCore.ThemeProvider.ThemeManager().Theme.GetBitmap("h_chart.alerts.bell.png", AppCore.IconSize.Icon);
            editImage = AppCore.ThemeProvider.ThemeManager().Theme.GetBitmap("h_chart.alerts.edit.png", AppCore.IconSize.Icon);
            removeImage = AppCore.ThemeProvider.ThemeManager().Theme.GetBitmap("h_chart.alerts.cancel.png", AppCore.IconSize.Icon);
        }

        private Brush GetDefaultBrush() {
            // High and Low importance get their own brushes; any other importance falls back to
            // the medium brush.
            if (alert.Importance == AlertImportance.High) return AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceHigh_DefaultBrush;
            else if (alert.Importance == AlertImportance.Low) return AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceLow_DefaultBrush;
            return AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceMedium_DefaultBrush;
        }

        private Brush GetHoverBrush() {
            if (alert.Importance == AlertImportance.High) return AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceHigh_HoverBrush;
            else if (alert.Importance == AlertImportance.Low) return AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceLow_HoverBrush;
            return AppCore.ThemeProvider.ThemeManager().Theme.AlertScreen_ImportanceMedium_HoverBrush;
        }

        private Brush GetBrush(Rectangle rect, DrawParams param) {
            // While the alert is being dragged every part uses the gray active brush; otherwise
            // the brush is the hover one only when the mouse is inside the given rectangle.
            if (moveState.IsMovingProcessing) return AppCore.ThemeProvider.ThemeManager().Theme.ChartVisualTrading_grayBackgroundActiveBrush;
            else if (!rect.Contains(param.MousePosition)) return GetDefaultBrush();
            return GetHoverBrush();
        }

        private Pen GetPen(Rectangle rect, DrawParams param) {
            // Unlike the brushes, only the three known importance levels get a pen; any other
            // value returns null.
            if (moveState.IsMovingProcessing) return rightArrowPen;
            bool hover = rect.Contains(param.MousePosition);
            switch (alert.Importance) {
                case AlertImportance.High:
                    return hover ? hpHoverPen : highPriorityPen;
                case AlertImportance.Low:
                    return hover ? lpHoverPen : lowPriorityPen;
                case AlertImportance.Medium:
                    return hover ? mdHoverPen : mediumPriorityPen;
                default: return null;
            }
        }

        public AlertChartItem(InstrumentAlert alert
                                    , Localization.AdvancedChartPanelContext advancedChartPanelContext , VisualTradingTool renderer)
        {
            // All hit rectangles start empty, so hit tests before the first Draw find nothing.
            bellRect = mainCaptionRect = editRect = removeRect = rightRect = cancelRect = debugRect = Rectangle.Empty;
            // -1 marks "no pending drag price"; Draw, ProcessMoveFinish and GetTooltip test for
            // it.
            _lastNewPositionCalledPrice = -1;

            _advancedChartPanelContext = advancedChartPanelContext;			
            ShapeRenderer = renderer;
            this.alert = alert;

            // The tool's single anchor point is set to the current UTC time and the alert price;
            // Draw takes its line height from the first pixel point.
            lpList.Values[0][0] = DateTime.UtcNow.Ticks;
            lpList.Values[0][1] = alert.Value;
        }

        public override String ID {
            get { return alert.ID; }
        }

        public override double Price
            {
            get { return alert.Value; }
        }

        public override bool Collapsed {
            get { return _Collapsed;}
            set { _Collapsed = value;}
        }

        public override void CancelMoving() {
        }

        public override String DescriptionText() {
            return "";
        }

        public override void Updated() {
        }

        protected override TradeToolState GetCurrentSelection(int x, int y) {
            AlertHitZone res = AlertHitZone.None;
            // The grip, bell strip and caption form the drag zone; removeRect and editRect give
            // Edit, and cancelRect and rightRect give Remove.
            if (collapsedDotRect.Contains(x, y) || bellRect.Contains(x, y) || mainCaptionRect.Contains(x, y)) res = AlertHitZone.Caption;
            else if (removeRect.Contains(x, y) || editRect.Contains(x, y)) res = AlertHitZone.Edit;
            else if (cancelRect.Contains(x, y) || rightRect.Contains(x, y)) res = AlertHitZone.Remove;
            return (TradeToolState)res;
        }

        protected override void ResetMouse() {            
        }

        public override void Draw(Graphics gr, ChartWindow2 ww, DrawParams param)
        {
            if (!ShapeRenderer.ShowAlerts) return;
            mouseData = param.mouseData;
            int rightPlotBorder = (int) gr.ClipBounds.Right;
            // The row is 22 pixels tall and centred on the alert's pixel height, so y is priceY -
            // 11.
            int priceY = XYListPixels[0][1];

            int height = 22;
            int y = priceY - height / 2;
            int padding = 1;
            // Layout example with PanelWindowOffset 40: padding2 is 45, the grip spans 45 to 54,
            // the 1-pixel bell strip 54 to 55, the caption 55 to 77, then editRect 77 to 78,
            // removeRect 78 to 100, rightRect 100 to 101 and cancelRect 101 to 123.
            int padding2 = ww.PanelWindowOffset + 6 - 1;
            
            collapsedDotRect = new Rectangle(padding2, y - 1, 9, height + 1);
            bellRect = new Rectangle(collapsedDotRect.Right, y, padding, height);
            mainCaptionRect = new Rectangle(bellRect.Right, y, height, height);
            // The two button cells exist only in QUOTES mode; in any other mode their rectangles
            // are emptied, so they take no hits or tooltips.
            bool haveAdditionlButtons = toolSelection.Mode == DrawMode.QUOTES;
            if (haveAdditionlButtons) {
                editRect = new Rectangle(mainCaptionRect.Right, y, padding, height);
                removeRect = new Rectangle(editRect.Right, y, height, height);
                rightRect = new Rectangle(removeRect.Right, y, padding, height);
                cancelRect = new Rectangle(rightRect.Right, y-1, height, height+1);
                // debugRect covers the whole handle, so the price line starts at its right edge:
                // 123 in the example above, or 77 without buttons.
                debugRect = new Rectangle(padding2, y, cancelRect.Right - padding2, height);
            }
            else {
                editRect = Rectangle.Empty;
                removeRect = Rectangle.Empty;
                rightRect = Rectangle.Empty;
                cancelRect = Rectangle.Empty;
                debugRect = new Rectangle(padding2, y, mainCaptionRect.Right - padding2, height);
            }

            // Grip and caption together form one hover area, so hovering either one lights both
            // with the same brush.
            Rectangle collapsedDotRectEx = new Rectangle(collapsedDotRect.Location, new Size(collapsedDotRect.Width + mainCaptionRect.Width, height));
            Brush mainBrush = GetBrush(collapsedDotRectEx, param);
            AppCore.ThemeProvider.FillBorderRectangle(gr, collapsedDotRect, 7, null, mainBrush, Color.Empty, null, false, null, null, AppCore.RoundedCorners.Left, Point.Empty, 0, 0);
            // Two 1-pixel lines in the border brush are drawn inside the grip, 3 and 6 pixels in
            // from its left edge.
            gr.FillRectangle(borderBrush, new Rectangle(collapsedDotRect.X + 3, collapsedDotRect.Y + 4, 1, height - 6));
            gr.FillRectangle(borderBrush, new Rectangle(collapsedDotRect.X + 6, collapsedDotRect.Y + 4, 1, height - 6));
            gr.FillRectangle(borderBrush, bellRect);
            gr.FillRectangle(mainBrush, mainCaptionRect);
            gr.DrawImageUnscaledAndClipped(bellImage, AppCore.ThemeProvider.ExpandRectangle(mainCaptionRect, bellImage.Size));

            if (haveAdditionlButtons) {
                gr.FillRectangle(borderBrush, editRect);
				gr.FillRectangle(GetBrush(removeRect, param), removeRect);
                gr.FillRectangle(borderBrush, rightRect);
				AppCore.ThemeProvider.FillBorderRectangle(gr, cancelRect, 7, null, GetBrush(cancelRect, param), Color.Empty, null, false, null, null, AppCore.RoundedCorners.Right, Point.Empty, 0, 0);
				gr.DrawImageUnscaledAndClipped(editImage, AppCore.ThemeProvider.ExpandRectangle(removeRect, editImage.Size));
				gr.DrawImageUnscaledAndClipped(removeImage, AppCore.ThemeProvider.ExpandRectangle(cancelRect, removeImage.Size));
            }
            // The line's pen follows the same moving and hover rules as the brushes, tested
            // against the whole handle.
            gr.DrawLine(GetPen(debugRect, param), debugRect.Right, priceY, rightPlotBorder, priceY);
            Brush AlertScreen_HighLightLabelBrush;
            if (moveState.IsMovingProcessing) {
                AlertScreen_HighLightLabelBrush = AppCore.ThemeProvider.ThemeManager().Theme.ChartVisualTrading_grayBackgroundActiveBrush;
            } else if(collapsedDotRect.Contains(param.MousePosition) || mainCaptionRect.Contains(param.MousePosition) || removeRect.Contains(param.MousePosition) || cancelRect.Contains(param.MousePosition)) {
                AlertScreen_HighLightLabelBrush = GetHoverBrush();
            } else {
                AlertScreen_HighLightLabelBrush = GetDefaultBrush();
            }
            // While a drag is pending, the label shows the dragged price instead of the stored
            // alert price.
            var alertPriceForReturn = _lastNewPositionCalledPrice != -1 ? _lastNewPositionCalledPrice : alert.Value;
            // The label text is formatted from the rounded real price before any scale conversion,
            // so log or percent scaling moves the label's position but not its text.
            var value = mouseData.formatPrice((double)mouseData.RoundPriceToNearestPointSize(alertPriceForReturn), true);
            switch (ww.StockChartPanelContext.PanelWindowsContainer.ScalingType?.Id ?? PriceDisplayMode.Normal) {
                case PriceDisplayMode.Log:
                    alertPriceForReturn = ww.StockChartPanelContext.PanelWindowsContainer.ScalingType.LogCalculator.GetScaledValue(alertPriceForReturn); break;
                case PriceDisplayMode.Percent:
                    alertPriceForReturn = ww.StockChartPanelContext.PanelWindowsContainer.ScalingType.PercentCalculator.GetScaledValue(alertPriceForReturn); break;
                case PriceDisplayMode.Normal:
                default: break;
            }
            // The cast requires the chosen theme brush to be a SolidBrush.
            param.Markers.Add(new PriceLabel(LabelStyle.Alert, alertPriceForReturn, (SolidBrush)AlertScreen_HighLightLabelBrush, value, null, null, null, -1));
        }

        public override void ProcessClick() {
            TradeToolSelection selection = (TradeToolSelection)toolSelection;
            // A click acts only when the button was released in the zone where it was pressed, so
            // dragging off a button cancels it; caption clicks do nothing here.
            if (selection.CurrentSelection != selection.DownSelection) {
                return;
            }
            switch ((AlertHitZone)selection.CurrentSelection) {
                case AlertHitZone.Edit:
                    _advancedChartPanelContext.ChartAlerts(alert, Localization.ChartAlertAction.Edit);
                    break;
                case AlertHitZone.Remove:
                    _advancedChartPanelContext.ChartAlerts(alert, Localization.ChartAlertAction.Remove);
                    break;
            }
            ResetMouse();
        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect) {
            return (AlertHitZone)this.GetCurrentSelection(x, y) != AlertHitZone.None;
        }

        public override bool CheckMinDistanceForStartMoving(int x, int y) {
            // Moving starts only from the caption zone, and only once the vertical distance from
            // the press reaches MinDistanceForStartMoving; for example, with a minimum of 3 and a
            // press at y 100, y 102 does not start a move and y 103 does.
            return (AlertHitZone)((TradeToolSelection)toolSelection).CurrentSelection == AlertHitZone.Caption && !(Math.Abs(moveState.StartY - y) < MinDistanceForStartMoving);
        }

        public override void ProcessMoveFinish() {            
            base.ProcessMoveFinish();
            var roundPriceToNearestPointSize = (double)mouseData.RoundPriceToNearestPointSize(this._lastNewPositionCalledPrice);
            // The dropped price is rounded to the instrument's point size and committed only if it
            // exceeds the minimum point size.
            if (roundPriceToNearestPointSize > (double)this.mouseData.MinimumPointSize) {
                AlertServices.AlertStore.Instance().ChangeValue(alert, roundPriceToNearestPointSize);
            }
            // The anchor is reset from alert.Value either way, so a rejected drop puts the line
            // back at the stored price.
            lpList.Values[0][1] = alert.Value;
            _lastNewPositionCalledPrice = -1;
        }

        public override void ProcessNewPosition(ChartWindow2 window, int x, int y, CashSeries cashItemSeries = null) {
            base.ProcessNewPosition(window, x, y, cashItemSeries);
            double val = 0;
            // The pixel height is converted to a scale value, and under log or percent scaling it
            // is mapped back to a real price; a null series counts as normal scaling, and any
            // unlisted mode leaves 0.
            switch (cashItemSeries?.ScalingType.Id ?? PriceDisplayMode.Normal) {
                case PriceDisplayMode.Normal:
                    val = window.Scale.GetValue(y); break;
                case PriceDisplayMode.Log:
                    val = cashItemSeries.ScalingType.LogCalculator.GetInversedValue(window.Scale.GetValue(y)); break;
                case PriceDisplayMode.Percent:
                    val = cashItemSeries.ScalingType.PercentCalculator.GetInversedValue(window.Scale.GetValue(y)); break;
            }
            _lastNewPositionCalledPrice = val;
        }

        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e) {
            // Alert-specific tooltips appear only while a press inside one of the alert's zones is
            // active.
            if ((AlertHitZone)((TradeToolSelection)toolSelection).DownSelection == AlertHitZone.None) {
                return base.GetTooltip(e);
            }
            // During a drag to a price below the minimum point size, an invalid-price tooltip
            // replaces the zone tooltips.
            if(moveState.IsMovingProcessing && _lastNewPositionCalledPrice < (double)mouseData.MinimumPointSize) {
                return new TooltipInfo(Localization.Localizer.Get("chart.visualTrading.Invalid price"), DrawingEnums.TooltipIcon.Info, cancelRect);
            }
            switch ((AlertHitZone)GetCurrentSelection(e.Location.X, e.Location.Y)) {
                case AlertHitZone.Caption:
                    // Zone tooltips need the button rectangles, so outside QUOTES mode none of
                    // them are shown, not even the caption's message text.
                    if (cancelRect != Rectangle.Empty)
                        return new TooltipInfo(alert.MessageText, DrawingEnums.TooltipIcon.Info, cancelRect);
                    break;
                case AlertHitZone.Edit:
                    if (removeRect != Rectangle.Empty)
                        return new TooltipInfo(Localization.Localizer.Get("screen.Alerts.Action.Edit"), DrawingEnums.TooltipIcon.Question, removeRect);
                    break;
                case AlertHitZone.Remove:
                    if (cancelRect != Rectangle.Empty)
                        return new TooltipInfo(Localization.Localizer.Get("screen.Alerts.AfterExecute.Remove"), DrawingEnums.TooltipIcon.Question, cancelRect);
                    break;
            }
            return base.GetTooltip(e);
        }

        internal override Cursor GetCursor(ChartMouseEventArgs e) {            
            // Over the grip or caption the cursor shows the move cursor while dragging and the
            // other custom cursor otherwise.
            if (collapsedDotRect.Contains(e.Location) || mainCaptionRect.Contains(e.Location)) {
                return moveState.IsMovingProcessing ? customMoveCursor : customMouseCursor;
			}
            return base.GetCursor(e);
        }
        static Pen rightArrowPen;

        static Brush borderBrush;
        static Pen highPriorityPen;
        static Pen hpHoverPen;
        static Pen lowPriorityPen;
        static Pen lpHoverPen;
        static Pen mediumPriorityPen;
        static Pen mdHoverPen;

        static Image bellImage;
        static Image editImage;
        static Image removeImage;

        private InstrumentAlert alert;
        private Localization.AdvancedChartPanelContext _advancedChartPanelContext;
        private MouseX_Y_DrawGraphicsFloatClass mouseData;
        private bool _Collapsed;
        Rectangle debugRect, bellRect, editRect, removeRect, rightRect, cancelRect, mainCaptionRect;
        /// <summary>
        /// Pending drag price in real, unscaled units, or -1 when no drag is in progress.
        /// </summary>
        double _lastNewPositionCalledPrice;
    }
}
