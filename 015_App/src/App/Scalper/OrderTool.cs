/*
 * Draws one working order as a tool on the mouse-trading price ladder and lets the user drag it to
 * a new price or close it from its close button. The text width measured in Draw decides whether
 * ToolInfoText, which the base draw reads, shows the full or abbreviated amount. A finished drag
 * sends a modify request through the controller. Its processed callback snaps the tool and its
 * assigned tools back to their stored prices, and its finished callback clears IsMoving. AddTool
 * decides how this order merges with another tool that lands on the same price.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using App.Scalper.Rendering;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Localization;
using OrderEntry2;

namespace App.Scalper
{
	internal partial class OrderTool : OrderToolBase
	{
		/// <summary>
		/// Empty when there is no order; otherwise the short label from GetOrderTypeShortName,
		/// drawn beside the icon.
		/// </summary>
		protected virtual string OrderTypeString
		{
			get
			{
				if (order == null)
				{
					return string.Empty;
				}
				return GetOrderTypeShortName(order.GetOrderType());
			}
		}

		public override string Id
		{
			get
			{
				return order.Id;
			}
		}

		/// <summary>
		/// When quantities are shown in lots this is the raw amount, or 0 with no order. Otherwise
		/// the amount is multiplied by the instrument's lot size, so an amount of 2 with lot size
		/// 100 gives 200.
		/// </summary>
		public virtual double OrderQty
		{
			get
			{
				if (!AppContext2.AppContext.CurrentUser().GetSettings().IsQuantityInLots)
				{
					return order.Amount * order.GetTradableInstrument().LotSize;
				}
				return order?.Amount ?? 0.0;
			}
		}

		/// <summary>
		/// Covers the order icon plus the type label that DrawIcon starts 15 pixels in.
		/// </summary>
		protected override int IconWidth
		{
			get
			{
				return 42;
			}
		}

		public OrderTool(Calendar.Order order, MouseTradingRenderer traidingRenderer)
			: base(traidingRenderer)
		{
			// The order must be set before ThemeChanged, because the brushes and all later members
			// read it.
			this.order = order;
			ThemeChanged();
		}

		protected override string ToolInfoText
		{
			get
			{
				return BuildInfoText(isTextAbbreviated);
			}
		}

		/// <summary>
		/// Dragging needs all three checks: the price-modify rule, a route that is either unknown
		/// or allows price changes, and the order service's modify state. A route missing from the
		/// cache does not block dragging.
		/// </summary>
		public override bool AllowDrag
		{
			get
			{
				Route route = order.DataCache.GetRouteCache().GetRouteCached(order.GetRouteName());
				bool flag = order.DataCache.GetRules().IsAllowed("FUNCTION_MODIFY_PRICE", null) && (route == null || route.AllowPriceModify);
				return OrderService.GetModifyState(order).IsAllowed && flag;
			}
		}

		public override bool AllowClose
		{
			get
			{
				return OrderService.GetCancelState(order, false, false, false).IsAllowed;
			}
		}

		public override bool AllowSL
		{
			get
			{
				// Orders whose type maps to "STS" never offer stop-loss or take-profit
				// attachments.
				if (order.GetOrderType() == 10033)
				{
					return false;
				}
				return base.AllowSL;
			}
		}

		public override bool AllowTP
		{
			get
			{
				if (order.GetOrderType() == 10033)
				{
					return false;
				}
				return base.AllowTP;
			}
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			// The back and highlight colours are picked by whether the renderer type is 0.
			// PositionTool uses the same two colour pairs, chosen by side.
			BackBrush = new SolidBrush((Renderer.RendererType == 0) ? Color.FromArgb(30, 81, 134) : Color.FromArgb(113, 42, 42));
			HighlightBrush = new SolidBrush((Renderer.RendererType == 0) ? Color.FromArgb(49, 135, 223) : Color.FromArgb(190, 70, 70));
		}

		protected override void DrawIcon(Graphics gr, Brush backBrush, Rectangle iconRect)
		{
			gr.FillRectangle(backBrush, iconRect);
			// The icon sits 1 pixel in from the left and is centred vertically. The type label is
			// then drawn in the rest of the rectangle, from 15 pixels in and 17 pixels narrower.
			gr.DrawImageUnscaledAndClipped(VisualToolBase.orderIcon, new Rectangle(iconRect.X + 1, iconRect.Y + (iconRect.Height - VisualToolBase.orderIcon.Height) / 2, VisualToolBase.orderIcon.Width, VisualToolBase.orderIcon.Height));
			Rectangle rect = new Rectangle(iconRect.X + 15, iconRect.Y, iconRect.Width - 17, iconRect.Height);
			gr.DrawString(OrderTypeString, Renderer.SummaryFont, TextBrush, rect, TextFormat);
		}

		public override void Draw(Graphics gr, Rectangle cellRect, DrawContext advParam)
		{
			// The space left for text is the cell width minus the icon, minus 15 more for the
			// close button when State is non-zero. For example, a 200-pixel cell with a non-zero
			// state leaves 143 pixels, so a full text measuring 150 gets abbreviated.
			int num = cellRect.Width - IconWidth - ((State != 0) ? 15 : 0);
			int num2 = (int)Math.Floor(gr.MeasureString(BuildInfoText(false), Renderer.SummaryFont).Width);
			// This is set before base.Draw because the base reads ToolInfoText, which reads this
			// flag.
			isTextAbbreviated = (num <= num2);
			base.Draw(gr, cellRect, advParam);
		}

		private static string GetOrderTypeShortName(int orderType)
		{
			switch (orderType)
			{
			case 10030:
				return "LMT";
			case 10073:
				return "STP";
			case 10034:
				return "Tr-S";
			case 10033:
				return "STS";
			// Any type not listed, including unknown values, is labelled "MKT".
			default:
				return "MKT";
			}
		}

		public override VisualToolBase AddTool(VisualToolBase newTool)
		{
			// The same order arriving again replaces this tool. A different order is grouped with
			// this one, with the newcomer added first.
			if (newTool is OrderTool)
			{
				if (Id == newTool.Id)
				{
					return newTool;
				}
				ToolGroup2 toolGroup = new ToolGroup2(Renderer);
				toolGroup.AddTool(newTool);
				toolGroup.AddTool(this);
				return toolGroup;
			}
			if (newTool is PositionTool)
			{
				DualToolPanel toolPanel = new DualToolPanel(Renderer);
				toolPanel.AddTool(newTool);
				toolPanel.AddTool(this);
				return toolPanel;
			}
			// An existing group absorbs this order, and the group's own AddTool result is
			// returned.
			if (newTool is ToolGroup2)
			{
				return ((ToolGroup2)newTool).AddTool(this);
			}
			return base.AddTool(newTool);
		}

		public override void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice)
		{
			ActionCallback start = delegate
			{
				// The tool snaps back to the order's current price only when the renderer releases
				// the dragged price. That stored price is the trigger price for the "STS" type and
				// the limit price otherwise, rounded to the instrument's point size.
				if (Renderer.ReleasePrice(newPrice, this))
				{
					double num = (order.GetOrderType() == 10033) ? order.GetTriggerPrice() : order.Price;
					num = order.Instrument.RoundPriceToNearestPointSize(num);
					Renderer.SetPrice(num, this);
				}
				RestoreAssignedToolPrices(AssignedTools);
			};
			ActionCallback arg = delegate
			{
				IsMoving = false;
			};
			// IsMoving is raised before the request is sent, and only the OnFinished callback
			// lowers it again.
			IsMoving = true;
			visualTradingController.VisualTrading(order, ChartOperation.MODIFY_ORDER, new ChartOperationValues
			{
				Price = newPrice,
				OnProcessed = start,
				OnFinished = arg
			});
		}

		/// <summary>
		/// This walks the tools depth-first, restoring each tool's own assigned tools before the
		/// tool itself. A null or empty list ends the recursion.
		/// </summary>
		protected static void RestoreAssignedToolPrices(List<VisualToolBase> assignedTools)
		{
			if (assignedTools == null || assignedTools.Count == 0)
			{
				return;
			}
			foreach (VisualToolBase assignedTool in assignedTools)
			{
				RestoreAssignedToolPrices(assignedTool.AssignedTools);
				PricedTool pricedTool = assignedTool as PricedTool;
				if (pricedTool != null)
				{
					double value;
					// Only priced tools with an id and a saved price are touched. The saved price
					// is released, and both the renderer and CurrentPrice are moved to ValidPrice.
					if (!string.IsNullOrEmpty(assignedTool.Id) && pricedTool.Renderer.SavedPrices.TryGetValue(assignedTool.Id, out value))
					{
						pricedTool.Renderer.ReleasePrice(value, assignedTool);
						pricedTool.Renderer.SetPrice(pricedTool.ValidPrice, assignedTool);
						pricedTool.CurrentPrice = pricedTool.ValidPrice;
					}
				}
			}
		}

		public override bool ProcessButtonXClick(Point location, int cellRectWidth, VisualTradingController visualTradingController)
		{
			// The close button is the last 15 pixels, so in a 200-wide cell X must be from 186 to
			// 199. A click there returns true even when closing is not allowed, so the click is
			// consumed either way.
			if (location.X > cellRectWidth - 15 && location.X < cellRectWidth)
			{
				if (AllowClose && visualTradingController != null)
				{
					visualTradingController.VisualTrading(order, ChartOperation.CLOSE_ORDER, null);
				}
				return true;
			}
			return false;
		}

		private string BuildInfoText(bool isAbbreviate)
		{
			if (order == null)
			{
				return string.Empty;
			}
			// The amount is formatted from OrderQty, so it matches the lots or units mode used
			// above.
			string text = order.DataCache.FormatAmount(order.Instrument, OrderQty, AppContext2.AppContext.CurrentUser().GetSettings().IsQuantityInLots, order.QuantityMode);
			if (isAbbreviate)
			{
				text = Utils.Abbreviate(OrderQty, text, true);
			}
			// The time-in-force name is localised through the key "property." plus the key from
			// TimeInForceNames.
			string text2 = Localizer.GetLocalized("property." + TimeInForceNames.ToKey(order.GetTimeInForce()), AppContext2.AppContext.CurrentUser().GetSettings().Language);
			// For these two time-in-force values the expiration time is added in brackets. It
			// shows day.month.year hours:minutes when the connection enables time display or the
			// value is 11005, and the short date otherwise.
			if (order.GetTimeInForce() == 11003 || order.GetTimeInForce() == 11005)
			{
				DateTime dateTime = AppContext2.AppContext.CurrentUser().GetSettings().ToLocalTime(order.GetExpirationTime(), order.DataCache);
				string text3 = AppContext2.AppContext.CurrentUser().Connection.GetPropertyBool("FUNCTION_SHOW_TIME_FOR_GTD") || order.GetTimeInForce() == 11005 ? dateTime.ToString("dd.MM.yyyy HH:mm") : dateTime.ToShortDateString();
				text2 = text2 + " (" + text3 + ")";
			}
			return text + " " + text2;
		}
	}
}
