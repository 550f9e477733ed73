/*
 * Draws a theme-dependent icon near the bottom-right corner of a window's content area and raises
 * it above a bottom-docked volume panel that reaches under it. A click runs the ChangeSeriesType
 * action. Draw stores the button rectangle and the action state each time it runs, and
 * ProcessMouseMove and ProcessMouseDown use those stored values, so hit testing reflects the last
 * Draw.
 */
using System.Drawing;
using Charting;
using AppCore;

namespace AdvancedCharts
{
    public partial class ScrollToBeginButton : ChartElement
    {
	    public ScrollToBeginButton(ActionProcessor chartActionProcessor)
	    {
		    this.chartActionProcessor = chartActionProcessor;
	    }

	    public override void ThemeChanged()
	    {
		    beginIconNormal = ThemeProvider.ThemeManager().Design.GetBitmap("h_chart.advanced_chart.16x16_icon_2begin_default.png", false);
		    beginIconHover = ThemeProvider.ThemeManager().Design.GetBitmap("h_chart.advanced_chart.16x16_icon_2begin_hover.png", false);
	    }

	    public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
	    {
            if (!Visible)
                return;
            Image img = isHovered ? beginIconHover : beginIconNormal;
            // Width and height in the position come from the current image.
            buttonRect = new
                Rectangle(window.ContentRectangle.Right - img.Width - 3,
                window.ContentRectangle.Bottom - img.Height - 3,
                img.Width, img.Height);
            if (window.RelativeLayout.Panels.mVolumePanel.Docked == InfoWindow.DockState.Bottom
              && window.RelativeLayout.Panels.mVolumePanel.Rectangle.Right >= buttonRect.X)
			{
				buttonRect.Y -= window.RelativeLayout.Panels.mVolumePanel.Rectangle.Height;
			}

            actionState =
             chartActionProcessor.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.ChangeSeriesType, null, true));
            // A disabled action only skips drawing; buttonRect is still updated.
            if (actionState.mEnabled)
                gr.DrawImage(img, buttonRect);
        }
        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            // Every move is marked handled. Only a position over the button returns true and sets
            // the hover image for the next Draw.
            if (buttonRect.Contains(e.Location))
            {
                isHovered = true;
                e.Handled = true;
                return true;
            }
            isHovered = false;
            e.Handled = true;
            return false;
        }
        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
		    if (!Visible)
			    return false;
		    // A click needs visibility, a hit on the last drawn rectangle, an action enabled at
		    // the last Draw, and a successful action result.
		    return buttonRect.Contains(e.Location)
		           && actionState.mEnabled
		           && chartActionProcessor.ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.ChangeSeriesType, null, true), false);
        }
    }
}
