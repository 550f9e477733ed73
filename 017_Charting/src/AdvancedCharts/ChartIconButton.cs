/*
 * A chart indicator that draws a small icon button near the bottom-right corner of a chart window
 * and, when clicked, asks the action processor to run the scroll-to-begin action. Each Draw
 * recomputes the button rectangle and refreshes the cached action state. ProcessMouseMove only
 * flips the hover flag that the next Draw uses to pick the icon. ProcessMouseDown relies on the
 * rectangle and state left by the last Draw. ThemeChanged must load the icons before the first
 * visible Draw, because Draw reads the icon size.
 */
using System.Drawing;
using AppHost;
using Charting;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;
using IChartActionProcessor = global::Charting.ChartActionProcessor;

namespace AdvancedCharts
{
    // The chart's UI context, not the global one of the panels.
    using AppContext2 = AppHost.AppContext2;

    public class ChartIconButton : ChartIndicatorBase
    {
        private Image m_defaultIcon;
        private Image m_hoverIcon;
        /// <summary>
        /// Set only in Draw, so it stays an empty rectangle until the first visible paint and hit
        /// tests miss before then.
        /// </summary>
        private Rectangle m_buttonArea;
        private bool m_isHovered;
        private readonly IChartActionProcessor m_actionProcessor;
        /// <summary>
        /// Cached by Draw so that ProcessMouseDown can use the enabled state without asking the
        /// processor again.
        /// </summary>
        private ChartActionState m_actionState;

        public ChartIconButton(IChartActionProcessor chartActionProcessor)
        {
            m_actionProcessor = chartActionProcessor;
        }

        public override void ThemeChanged()
        {
            m_defaultIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.16x16_icon_2begin_default.png", false);
            m_hoverIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.16x16_icon_2begin_hover.png", false);
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }

            Image icon = m_isHovered ? m_hoverIcon : m_defaultIcon;
            // The position uses the width and height of the current icon.
            m_buttonArea = new Rectangle(
                window.ClientRectangle.Right - icon.Width - 3,
                window.ClientRectangle.Bottom - icon.Height - 3,
                icon.Width,
                icon.Height);

            var dataBox = window.Control.ChartSession;
            // A data box docked at the bottom that reaches the button horizontally would overlap
            // it, so the button is lifted by the data box height.
            if (dataBox.Docked == DockMode.Bottom && dataBox.bounds.Right >= m_buttonArea.X)
            {
                m_buttonArea.Y -= dataBox.bounds.Height;
            }

            // Queried on every paint so the icon follows the processor's state. When the action is
            // disabled the icon is not drawn, but the rectangle is still updated.
            m_actionState = m_actionProcessor.GetAdvancedChartActionState(ContextMenuFactory.CreateAction(MenuAction.ScrollToBegin, null, true));
            if (m_actionState.Enabled)
            {
                gr.DrawImage(icon, m_buttonArea);
            }
        }

        /// <summary>
        /// Marks the event handled in both branches but returns true only inside the button; the
        /// hover change shows on the next Draw.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (m_buttonArea.Contains(e.Location))
            {
                m_isHovered = true;
                e.Handled = true;
                return true;
            }

            m_isHovered = false;
            e.Handled = true;
            return false;
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (!Visible)
            {
                return false;
            }

            // Short-circuit order means the processor only runs the action when the click falls
            // inside the button and the action was enabled at the last Draw.
            return m_buttonArea.Contains(e.Location)
                && m_actionState.Enabled
                && m_actionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.CreateAction(MenuAction.ScrollToBegin, null, true), false);
        }
    }
}
