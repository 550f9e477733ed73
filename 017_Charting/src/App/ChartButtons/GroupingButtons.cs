/*
 * Draws four grouping buttons (Localize, hours, days, month) in the top-right corner of a chart
 * window. It tracks which button the mouse is over and which one is selected, and raises
 * ScaleTypeChanged with the matching ScaleType when a button is clicked. Draw lays the buttons out
 * from the window's right edge on every paint. ProcessMouseMove hit-tests against those last drawn
 * rectangles to set the hover state, which ProcessMouseDown, GetTooltip and the image choice all
 * read. Button images are null until ThemeChanged loads them from the active theme, and Draw skips
 * any null image.
 */
using System;
using System.Drawing;
using AdvancedCharts;
using Charting;

namespace App.ChartButtons
{
    public class GroupingButtons : ChartIndicatorBase
    {
        /// <summary>
        /// None means no button is under the mouse; Localize is the button that ProcessMouseDown
        /// maps to ScaleType.Trade.
        /// </summary>
        public enum ButtonKind
        {
            None = 0,
            Localize = 1,
            Month = 2,
            Days = 3,
            Hours = 4
        }

        /// <summary>
        /// The button under the mouse, set only by ProcessMouseMove; it starts as None because None
        /// is the enum's zero value.
        /// </summary>
        private ButtonKind _hoverOperation;
        /// <summary>
        /// The button drawn with its selected image; it changes only when a click reaches a
        /// ScaleTypeChanged subscriber.
        /// </summary>
        private ButtonKind _selectedOperation;
        private bool _AllowTradeBtn;

        /// <summary>
        /// Default, hover and selected images for each button, all null until ThemeChanged runs.
        /// </summary>
        private Image _cumOpsLocal;
        private Image _cumOpsHover;
        private Image _cumOpsSelect;
        private Image _cumHoursLocal;
        private Image _cumHoursHover;
        private Image _cumHoursSelect;
        private Image _cumDaysLocal;
        private Image _cumDaysHover;
        private Image _cumDaysSelect;
        private Image _cumMonthLocal;
        private Image _cumMonthHover;
        private Image _cumMonthSelect;

        /// <summary>
        /// Hit rectangles of 23 by 23 pixels; Draw sets their positions, so they all sit at the
        /// origin until the first paint.
        /// </summary>
        private Rectangle _TradeButton;
        private Rectangle _HoursButton;
        private Rectangle _DaysButton;
        private Rectangle _MonthButton;

        public event EventHandler<ScaleType> ScaleTypeChanged;

        public GroupingButtons(bool AllowOperations)
        {
            _selectedOperation = ButtonKind.Localize;

            _TradeButton = new Rectangle(0, 0, 23, 23);
            _HoursButton = new Rectangle(0, 0, 23, 23);
            _DaysButton = new Rectangle(0, 0, 23, 23);
            _MonthButton = new Rectangle(0, 0, 23, 23);

            _AllowTradeBtn = AllowOperations;

            // When AllowOperations is false, the Localize rectangle is emptied and Hours starts
            // selected instead of Localize.
            if (!_AllowTradeBtn)
            {
                _TradeButton = Rectangle.Empty;
                _selectedOperation = ButtonKind.Hours;
            }
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            base.Draw(gr, window, windowsContainer, advParams);

            // Buttons are placed right to left with a 3 px margin and 6 px gaps, all at Y = 3. For
            // a client Right of 500, Month is at X 474, Days at 445, Hours at 416 and the Localize
            // button at 387.
            _MonthButton.Location = new Point(window.ClientRectangle.Right - 3 - _MonthButton.Width, 3);
            _DaysButton.Location = new Point(_MonthButton.X - 6 - _DaysButton.Width, 3);
            _HoursButton.Location = new Point(_DaysButton.X - 6 - _HoursButton.Width, 3);

            if (_AllowTradeBtn)
            {
                _TradeButton.Location = new Point(_HoursButton.X - 6 - _TradeButton.Width, 3);

                Image current = _scaleButton(ButtonKind.Localize);
                if (current != null)
                    gr.DrawImage(current, _TradeButton);
            }

            Image temp = _scaleButton(ButtonKind.Hours);
            if (temp != null)
                gr.DrawImage(temp, _HoursButton);

            temp = _scaleButton(ButtonKind.Days);
            if (temp != null)
                gr.DrawImage(temp, _DaysButton);

            temp = _scaleButton(ButtonKind.Month);
            if (temp != null)
                gr.DrawImage(temp, _MonthButton);
        }

        /// <summary>
        /// The selected image wins over the hover image, which wins over the default image; a kind
        /// with no case, such as None, gives null.
        /// </summary>
        private Image _scaleButton(ButtonKind type)
        {
            bool hover = _hoverOperation == type;
            bool selected = _selectedOperation == type;

            switch (type)
            {
                case ButtonKind.Days:
                    return selected ? _cumDaysSelect : (hover ? _cumDaysHover : _cumDaysLocal);
                case ButtonKind.Hours:
                    return selected ? _cumHoursSelect : (hover ? _cumHoursHover : _cumHoursLocal);
                case ButtonKind.Month:
                    return selected ? _cumMonthSelect : (hover ? _cumMonthHover : _cumMonthLocal);
                case ButtonKind.Localize:
                    return selected ? _cumOpsSelect : (hover ? _cumOpsHover : _cumOpsLocal);
            }
            return null;
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            ButtonKind hover = ButtonKind.None;
            // The checks run in this order, so where rectangles overlap (as before the first Draw,
            // when all sit at the origin) the earlier button wins. The Localize button counts only
            // when allowed.
            if (_TradeButton.Contains(e.Location) && _AllowTradeBtn)
                hover = ButtonKind.Localize;
            else if (_MonthButton.Contains(e.Location))
                hover = ButtonKind.Month;
            else if (_DaysButton.Contains(e.Location))
                hover = ButtonKind.Days;
            else if (_HoursButton.Contains(e.Location))
                hover = ButtonKind.Hours;
            else
                hover = ButtonKind.None;

            // Only a change of hover requests a repaint and consumes the event; an unchanged hover
            // passes the move on to the base class.
            if (hover != _hoverOperation)
            {
                _hoverOperation = hover;
                e.needUpdate = true;
                return true;
            }
            return base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            // A click counts only over a button and with at least one subscriber. Without a
            // subscriber the selection stays as it was and the click goes to the base class.
            if (_hoverOperation != ButtonKind.None && ScaleTypeChanged != null)
            {
                switch (_hoverOperation)
                {
                    case ButtonKind.Localize:
                        ScaleTypeChanged(this, ScaleType.Trade);
                        break;
                    case ButtonKind.Month:
                        ScaleTypeChanged(this, ScaleType.Month);
                        break;
                    case ButtonKind.Days:
                        ScaleTypeChanged(this, ScaleType.Day);
                        break;
                    case ButtonKind.Hours:
                        ScaleTypeChanged(this, ScaleType.Hour);
                        break;
                }

                // The selection follows the clicked button only after the event has been raised.
                _selectedOperation = _hoverOperation;
                return true;
            }

            return base.ProcessMouseDown(e);
        }

        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            string tooltip = null;
            // The text comes from the localization table for the hovered button; None leaves it
            // null, so the base tooltip is used.
            switch (_hoverOperation)
            {
                case ButtonKind.Days:
                    tooltip = Localization2.Translate("panel.AccountPerformance.groupButtons.Days.Tooltip");
                    break;
                case ButtonKind.Hours:
                    tooltip = Localization2.Translate("panel.AccountPerformance.groupButtons.Hours.Tooltip");
                    break;
                case ButtonKind.Month:
                    tooltip = Localization2.Translate("panel.AccountPerformance.groupButtons.Month.Tooltip");
                    break;
                case ButtonKind.Localize:
                    tooltip = Localization2.Translate("panel.AccountPerformance.groupButtons.Trades.Tooltip");
                    break;
                default:
                    break;
            }

            if (!String.IsNullOrEmpty(tooltip))
            {
                // Alignment is left to Auto and no anchor rectangle is given.
                return new ChartTooltip(tooltip, TooltipTypes.TooltipAlignment.Auto, default(Rectangle));
            }

            return base.GetTooltip(e);
        }

        /// <summary>
        /// Reloads all twelve button images from the newly active theme; until this first runs,
        /// every image field is null and Draw draws no buttons.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            com.TalnoNor.Trading.Theme theme = ThemeManager.Instance.ActiveTheme;
            _cumOpsLocal = theme.GetBitmap("h_chart.cumulative_pl_chart.operations_default.png", false);
            _cumOpsHover = theme.GetBitmap("h_chart.cumulative_pl_chart.operations_hover.png", false);
            _cumOpsSelect = theme.GetBitmap("h_chart.cumulative_pl_chart.operations_selected.png", false);
            _cumHoursLocal = theme.GetBitmap("h_chart.cumulative_pl_chart.hours_default.png", false);
            _cumHoursHover = theme.GetBitmap("h_chart.cumulative_pl_chart.hours_hover.png", false);
            _cumHoursSelect = theme.GetBitmap("h_chart.cumulative_pl_chart.hours_selected.png", false);
            _cumDaysLocal = theme.GetBitmap("h_chart.cumulative_pl_chart.days_default.png", false);
            _cumDaysHover = theme.GetBitmap("h_chart.cumulative_pl_chart.days_hover.png", false);
            _cumDaysSelect = theme.GetBitmap("h_chart.cumulative_pl_chart.days_selected.png", false);
            _cumMonthLocal = theme.GetBitmap("h_chart.cumulative_pl_chart.month_default.png", false);
            _cumMonthHover = theme.GetBitmap("h_chart.cumulative_pl_chart.month_hover.png", false);
            _cumMonthSelect = theme.GetBitmap("h_chart.cumulative_pl_chart.month_selected.png", false);
        }
    }
}
