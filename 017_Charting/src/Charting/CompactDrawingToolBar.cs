/*
 * Adapts the drawing toolbar to a ChartControl. It passes null to the base and overrides every
 * chart-dependent hook (tool lookup, price-scale layout, screen conversion, time-axis height) so
 * each one uses the stored parent chart. Its four buttons change the selected tool's width, style
 * or colour, or remove the tool. Each button first changes the tool, then builds an UpdateTool or
 * RemoveTool action and sends it to the parent's action processor. The action is sent only when
 * the parent implements IContextMenuHost.
 */
#region
using System.Drawing;
using System.Linq;
using com.TalnoNor.Trading.cache.Tools;
using static com.TalnoNor.Trading.util.Utils;
#endregion

namespace Charting
{
    public partial class CompactDrawingToolBar : DrawingToolBar
    {
		public CompactDrawingToolBar(ChartControl chart) : base(null)
		{
			parentChart = chart;
		}

        protected override void UpdateTools()
        {
            // A null list keeps the previous tool. Any count other than one clears it, so the bar
            // appears only when exactly one tool is selected.
            var list = parentChart.ewu();
            if (list == null)
            {
                return;
            }

            activeTool = list.Count != 1 ? null : list[0];
        }

        /// <summary>
        /// These overrides test activeTool instead of the base tool view, so the base rule that
        /// hides some tool types does not apply here.
        /// </summary>
        protected override bool IsActive => activeTool != null;

		protected override bool IsNonActiveAction()
        {
            return activeTool == null;
        }

        protected override PriceScaleLayoutInfo GetPriceScaleLayoutInfo(Graphics gr)
        {
            return parentChart.GetAdvancedChartPriceScaleLayoutInfo(gr);
        }

        /// <summary>
        /// Replaces the base button set. The order of registration is the left-to-right order on
        /// the bar.
        /// </summary>
        protected override void RegisterButtons()
        {
            RegisterButton<SizeButton>();
            RegisterButton<StyleButton>();
            RegisterButton<ColorButton>();
            RegisterButton<RemoveButton>();
        }

        protected override Point PointToScreen(Point p)
        {
            return parentChart.PointToScreen(p);
        }

        /// <summary>
        /// The bar's lower limit is the top of the first ChartScaleBase element, or the full
        /// container height when there is none.
        /// </summary>
        protected override int GetXScaleHeight(WindowsContainer windowsContainer)
        {
			var scale = windowsContainer.fvt.OfType<ChartScaleBase>().FirstOrDefault();
			if (scale == null)
			{
				return windowsContainer.fvs.Height;
			}

			return scale.Rectangle.Top;
		}

        internal class SizeButton : ImageButton
        {
            public override Image DefaultImage
            {
                get
                {
                    if (gvf == null)
                    {
                        return null;
                    }

                    // The image is picked from cca by an index that ccd computes from the tool
                    // width. With no tool there is no image.
                    var num = ccd(gvf.Width);
                    return cca[num];
                } 
            }

            public override bool IsVisible => true;

			public override void CallBack(object item)
			{
				// The chosen value must be an int, because any other type throws on the cast.
				gvf.Width = (int) item;
				var advancedChartAction = MenuItemFactory.evh(MenuItemKind.UpdateTool, gvf, true);
				if ((cbd as CompactDrawingToolBar).parentChart is IContextMenuHost menuHost)
				{
					menuHost.ActionProcessor.ProcessAdvancedChartAction(advancedChartAction, false);
				}
			}
		}

        internal class StyleButton : ListButton
        {
			public override void CallBack(object item)
			{
				// The chosen text goes through cbw to become the tool's style before the update is
				// sent.
				gvf.Style = cbw((string) item);
				var advancedChartAction = MenuItemFactory.evh(MenuItemKind.UpdateTool, gvf, true);
				if ((cbd as CompactDrawingToolBar).parentChart is IContextMenuHost menuHost)
				{
					menuHost.ActionProcessor.ProcessAdvancedChartAction(advancedChartAction, false);
				}
			}

			public override bool IsVisible => true;
		}

        internal class ColorButton : ColorButtonBase
        {
            public override bool IsVisible => true;

			public override Color Color
			{
				get => gvf.Color;
				// Every assignment writes the colour to the tool and sends the update at once.
				protected set
				{
					gvf.Color = value;
					var advancedChartAction = MenuItemFactory.evh(MenuItemKind.UpdateTool, gvf, true);
					if ((cbd as CompactDrawingToolBar).parentChart is IContextMenuHost menuHost)
					{
						menuHost.ActionProcessor.ProcessAdvancedChartAction(advancedChartAction, false);
					}
				}
			}
		}

        internal class RemoveButton : ActionButton
        {
			/// <summary>
			/// Shown only for tools that report they can be removed.
			/// </summary>
			public override bool IsVisible => gvf.IsRemovable;

			public override void ProcessAction()
			{
				var advancedChartAction = MenuItemFactory.evh(MenuItemKind.RemoveTool, gvf, true);
				if ((cbd as CompactDrawingToolBar).parentChart is IContextMenuHost menuHost)
				{
					menuHost.ActionProcessor.ProcessAdvancedChartAction(advancedChartAction, false);
				}
			}
		}
	}
}
