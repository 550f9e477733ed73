/*
 * Draws up to four 23-pixel image buttons (operations, hours, days, month) in the top-right corner
 * of the chart window and turns clicks on them into ScaleTypeChanged events. Mouse moves record
 * the button under the cursor in state. A mouse-down raises the matching interval argument and
 * stores that button as stableState. Draw chooses each image from these two fields. The images are
 * loaded in ThemeChanged; until then GetImageForState returns null and Draw skips the buttons.
 * When operations are not allowed, that button is neither drawn nor hit-tested.
 */
using System;
using System.Drawing;
using AdvancedCharts;
using AppCore;
using Charting;
using DrawingEnums;
using Localization;

namespace PlChartControls
{
    public class PlChartScaleButtons : ChartElement
    {
        /// <summary>
        /// None means the pointer is over no button.
        /// </summary>
        public enum ScaleButton
        {
            None = 0,
            Operations = 1,
            Month = 2,
            Days = 3,
            Hours = 4
        }

        #region EVENTHANDLERS

        public event EventHandler<AgregatePlCharSetIntervalsArgs> ScaleTypeChanged;

        #endregion EVENTHANDLERS

        /// <summary>
        /// Button under the pointer, updated on each mouse move; it drives hover images, the
        /// tooltip and which click is handled.
        /// </summary>
        private ScaleButton state;
        /// <summary>
        /// Button last clicked, drawn with its selected image; starts as Operations, or as Hours
        /// when operations are not allowed.
        /// </summary>
        private ScaleButton stableState;
        private bool allowOperations;

        private Rectangle operationsGroupRect;
        private Rectangle hoursGroupRect;
        private Rectangle daysGroupRect;
        private Rectangle monthesGroupRect;

        private Image imgTradesDefault;
        private Image imgTradesOver;
        private Image imgTradesSelected;
        private Image imgHoursDefault;
        private Image imgHoursOver;
        private Image imgHoursSelected;
        private Image imgDaysDefault;
        private Image imgDaysOver;
        private Image imgDaysSelected;
        private Image imgMonthDefault;
        private Image imgMonthOver;
        private Image imgMonthSelected;

        public PlChartScaleButtons(bool AllowOperations)
        {
            stableState = ScaleButton.Operations;
            // Only the 23 px sizes matter here, because Draw sets every location on each paint.
            operationsGroupRect = new Rectangle(0, 0, 23, 23);
            hoursGroupRect = new Rectangle(0, 0, 23, 23);
            daysGroupRect = new Rectangle(0, 0, 23, 23);
            monthesGroupRect = new Rectangle(0, 0, 23, 23);
            allowOperations = AllowOperations;
            if (!allowOperations)
            {
                // The empty rectangle and the allowOperations check in ProcessMouseMove both keep
                // this button from being hit.
                operationsGroupRect = Rectangle.Empty;
                stableState = ScaleButton.Hours;
            }
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            base.Draw(gr, window, windowsContainer, advParams);
            // Buttons are laid out right to left, starting 3 px inside the window's right edge, 6
            // px apart, at y 3; e.g. right edge 500 puts month at 474, days at 445, hours at 416
            // and operations at 387.
            monthesGroupRect.Location = new Point(window.Bounds.Right - 3 - monthesGroupRect.Width, 3);
            daysGroupRect.Location = new Point(monthesGroupRect.X - 6 - daysGroupRect.Width, 3);
            hoursGroupRect.Location = new Point(daysGroupRect.X - 6 - hoursGroupRect.Width, 3);
            if (allowOperations)
            {
                operationsGroupRect.Location = new Point(hoursGroupRect.X - 6 - operationsGroupRect.Width, 3);
                Image img = GetImageForState(ScaleButton.Operations);
                if (img != null) gr.DrawImage(img, operationsGroupRect);
            }
            Image image = GetImageForState(ScaleButton.Hours);
            if (image != null) gr.DrawImage(image, hoursGroupRect);
            image = GetImageForState(ScaleButton.Days);
            if (image != null) gr.DrawImage(image, daysGroupRect);
            image = GetImageForState(ScaleButton.Month);
            if (image != null) gr.DrawImage(image, monthesGroupRect);
        }


        private Image GetImageForState(ScaleButton type)
        {
            // Selected beats hover, so a clicked button keeps its selected image under the
            // pointer; otherwise hover, otherwise default.
            bool mouse = state == type;
            bool stable = stableState == type;
            switch (type)
            {
                case ScaleButton.Days:
                    if (stable) return imgDaysSelected;
                    else if (mouse) return imgDaysOver;
                    else return imgDaysDefault;
                case ScaleButton.Hours:
                    if (stable) return imgHoursSelected;
                    else if (mouse) return imgHoursOver;
                    else return imgHoursDefault;
                case ScaleButton.Month:
                    if (stable) return imgMonthSelected;
                    else if (mouse) return imgMonthOver;
                    else return imgMonthDefault;
                case ScaleButton.Operations:
                    if (stable) return imgTradesSelected;
                    else if (mouse) return imgTradesOver;
                    else return imgTradesDefault;
                default: return null;
            }
        }

        /// <summary>
        /// Hit-tests against the rectangles placed by the last Draw; the first match, in the order
        /// operations, month, days, hours, wins.
        /// </summary>
        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            ScaleButton left = ScaleButton.None;
            if (operationsGroupRect.Contains(e.Location) && allowOperations) left = ScaleButton.Operations;
            else if (monthesGroupRect.Contains(e.Location)) left = ScaleButton.Month;
            else if (daysGroupRect.Contains(e.Location)) left = ScaleButton.Days;
            else if (hoursGroupRect.Contains(e.Location)) left = ScaleButton.Hours;
            else left = ScaleButton.None;

            // Only a change of hovered button requests a redraw and consumes the event; moving
            // within the same button falls through to the base class.
            if (left != state)
            {
                state = left;
                e.NeedRedraw = true;
                return true;
            }

            return base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            // A click is handled only while a button is hovered and the event has a subscriber;
            // without one, the selection does not change either.
            if (state != ScaleButton.None && ScaleTypeChanged != null)
            {
                switch (state)
                {
                    // Operations maps to the Any interval and each other button to its own
                    // interval.
                    case ScaleButton.Operations: ScaleTypeChanged(this, AgregatePlCharSetIntervalsArgs.Any); break;
                    case ScaleButton.Month: ScaleTypeChanged(this, AgregatePlCharSetIntervalsArgs.Monthes); break;
                    case ScaleButton.Days: ScaleTypeChanged(this, AgregatePlCharSetIntervalsArgs.Days); break;
                    case ScaleButton.Hours: ScaleTypeChanged(this, AgregatePlCharSetIntervalsArgs.Hours); break;
                }
                // Clicking the already selected button raises the event again.
                stableState = state;
                return true;
            }
            return base.ProcessMouseDown(e);
        }

        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
            string text = null;
            // Tooltip text follows the hovered button; with none hovered, the base tooltip is
            // used.
            switch (state)
            {
                case ScaleButton.Days:
                    text = Localizer.GetMessageByResourceKey("panel.AccountPerformance.groupButtons.Days.Tooltip");
                    break;
                case ScaleButton.Hours:
                    text = Localizer.GetMessageByResourceKey("panel.AccountPerformance.groupButtons.Hours.Tooltip");
                    break;
                case ScaleButton.Month:
                    text = Localizer.GetMessageByResourceKey("panel.AccountPerformance.groupButtons.Month.Tooltip");
                    break;
                case ScaleButton.Operations:
                    text = Localizer.GetMessageByResourceKey("panel.AccountPerformance.groupButtons.Trades.Tooltip");
                    break;
            }

            if (!String.IsNullOrEmpty(text))
            {
                return new TooltipInfo(text, TooltipIcon.BoundsAndTextIndicator, Rectangle.Empty);
            }
            else return base.GetTooltip(e);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Reloads the default, hover and selected images of each button from the current
            // theme's resources for the next paint.
            imgTradesDefault = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.operations_default.png", false);
            imgTradesOver = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.operations_hover.png", false);
            imgTradesSelected = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.operations_selected.png", false);
            imgHoursDefault = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.hours_default.png", false);
            imgHoursOver = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.hours_hover.png", false);
            imgHoursSelected = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.hours_selected.png", false);
            imgDaysDefault = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.days_default.png", false);
            imgDaysOver = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.days_hover.png", false);
            imgDaysSelected = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.days_selected.png", false);
            imgMonthDefault = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.month_default.png", false);
            imgMonthOver = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.month_hover.png", false);
            imgMonthSelected = ThemeProvider.ThemeManager().Resources.GetBitmap("h_chart.cumulative_pl_chart.month_selected.png", false);
        }
    }
}
