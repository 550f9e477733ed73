/*
 * Groups position rows into one row whose text is their summed profit, formatted by the account,
 * and whose icon is the position icon. Its close button closes all grouped positions in one
 * request when the order service allows it, and a group of one passes the click to its only
 * position.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using App.Scalper.Rendering;
using OrderEntry2;

namespace App.Scalper
{
	internal class ToolGroup : ToolGroupBase<PositionTool> {
		protected override string ToolInfoText {
			get { 	
				double sum = this.toolList.Sum(x => x.ProfitInMoney);
				// The text is empty when no account is available.
				return this.Account?.formatTruncatePrice(sum) ?? string.Empty;
			}
		}

		protected override Image Image {
			get { return VisualToolBase.positionIcon; }
		}

		public override bool AllowClose {
			get {
				return AppContext2.OrderService.CanCloseOrders(toolList.Select(x=>x.Position).ToArray(), true).Allowed;
			}
		}

		public ToolGroup(MouseTradingRenderer traidingRenderer)
			: base(traidingRenderer) {
		}

		public override bool ProcessButtonXClick(Point location, int cellRectWidth, VisualTradingController visualTradingController) {
			if(this.toolList.Count==1) {
				return this.toolList[0].ProcessButtonXClick(location, cellRectWidth, visualTradingController);
			}
			
			// The close button is the rightmost 15 pixels; the click counts as handled even when
			// closing is not allowed.
			if(location.X>cellRectWidth - 15 && location.X<cellRectWidth) {
				if(this.AllowClose) {
					List<Calendar.Order> orders = this.toolList.Select(x => x.Position).ToList<Calendar.Order>();
					orders.Sort(this.renderer.CreatePrimaryComparer());
					visualTradingController?.VisualTrading(null, Localization.ChartOperation.ClosePositions, new Localization.ChartOperationValues() { Orders=orders });
				}

				return true;
			}
			return false;
		}
	}
}
