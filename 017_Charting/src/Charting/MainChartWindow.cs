/*
 * Main chart window that adds an instrument selector to the base window: layout makes the left
 * price scale follow the selector, and disposal and theming include the selector.
 */
using System.Drawing;

namespace Charting
{
	public partial class MainChartWindow : ChartWindow2
	{
		public MainChartWindow(PriceScaleRenderer2 PriceScaleRenderer, ToolManager ToolsRenderer, PriceScaleRenderer2 leftPriceScaleRenderer)
			: base(PriceScaleRenderer, ToolsRenderer, leftPriceScaleRenderer)
		{ }

		

		public override void Dispose()
		{
			InstrumentSelector = null;

			base.Dispose();
		}


		#region Layout

		public override void OnLayout(PriceScaleLayoutInfo info = null)
		{
			base.OnLayout(info);

			if (leftPriceScaleRenderer != null && info != null)
			{
				// After base layout, the left scale is shown only while this window's selector is
				// its owner's active, expanded selector, and it is 16 pixels shorter to match the
				// right scale.
				if (InstrumentSelector.Owner.ActiveSelector == InstrumentSelector && InstrumentSelector.IsExpanded)
				{
					var curWindowRect = ContentRectangle;
					leftPriceScaleRenderer.Visible = true;
                    leftPriceScaleRenderer.Rectangle = new Rectangle(0, curWindowRect.Y - WindowHeaderHeight, info.LeftPriceScaleWidth, curWindowRect.Height + WindowHeaderHeight - 12 - 4);
				}
				else
				{
					leftPriceScaleRenderer.Visible = false;
				}
			}
		}

		#endregion

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			// The selector is themed after the renderers.
			InstrumentSelector.ApplyTheme();
		}
	}
}
