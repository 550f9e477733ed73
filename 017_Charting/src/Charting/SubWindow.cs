/*
 * A chart window that shows its left price axis only while fkb is both the chart's selected
 * overlay and active. Dispose clears fkb before base cleanup, and theme changes are forwarded to
 * fkb.
 */
using Assets;
using System.Drawing;

namespace Charting
{
    /// <summary>
    /// Окно графика для торговли
    /// </summary>
    public partial class SubWindow : ChartWindow
    {
        public SubWindow(PriceScaleRenderer2 PriceScaleRenderer, ChartToolManager ToolsRenderer, PriceScaleRenderer2 leftPriceScaleRenderer) : base(PriceScaleRenderer, ToolsRenderer, leftPriceScaleRenderer)
        {

        }

        public override void Dispose()
        {
            fkb = null;
            base.Dispose();
        }

        public override void OnLayout(LayoutInfo info = null)
        {
            base.OnLayout(info);

            // calc size of left window price axis
            if (leftPriceScale != null && info != null)
            {
                // This replaces the visibility that base.OnLayout just set. The rectangle is 16
                // pixels shorter than the base one; for example, a client height of 200 with top
                // offset 0 gives 184.
                if (this.fkb.Chart.SelectedOverlay == fkb && this.fkb.IsActive)
                {
                    Rectangle rectValue = this.ClientRectangle;
                    leftPriceScale.Visible = true;
                    leftPriceScale.Rectangle = new Rectangle(0, rectValue.Y - this.topOffset, info.LeftAxisWidth, rectValue.Height + this.topOffset - 12 - 4);
                }
                else
                {
                    leftPriceScale.Visible = false;
                }
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            fkb?.ApplyTheme();
        }
    }
}
