/*
 * An order row on the scalper's price ladder: it wraps one order, draws an icon block with the
 * order's type label plus a text of volume and validity, and decides which trading actions the row
 * offers. When another tool lands on the same price, AddTool merges them: a second order makes a
 * ToolGroup, a position makes a SplitTool, and an existing group absorbs this row. Dragging the
 * row asks the visual trading controller to change the price. Only on success is the row moved to
 * the order's new rounded price, after which nested pending tools are put back at their valid
 * prices. Draw sets isAbbreviate before the base draws, so ToolInfoText yields the short or full
 * text for the current width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
#pragma warning disable CS1591, CS0162, CS1573, CS8019, CS0105, CS8981, IDE0060, RS0016, RS0017, CS0108, CS0114, CS8600 
namespace Scalper
{
	/// <summary>
	/// Графическое представление заявки в списке заявок
	/// </summary>
	internal class OrderTool : OrderLevelTool
	{
		/// <summary>
		/// Compared with GetOrderType and GetTimeInForce results; StopLimitOrderType also switches
		/// off AllowSL/AllowTP and makes a re-placed row use the stop price instead of the price.
		/// </summary>
		private const int StopLimitOrderType = 10033;
		private const int TimeInForceGtd = 11003;
		private const int TimeInForceGtt = 11005;

		protected OrderTypes.ProtectiveOrder Order;
		// The pending-order tools and the tool group read the order as orderItem.
		internal OrderTypes.ProtectiveOrder orderItem => Order;
		// The base's ParentBaseOrderPosition reads it as order.
		internal OrderTypes.ProtectiveOrder order => Order;
		// Set while the price change it requested awaits the answer; a decline clears it.
		protected bool IsDragging { get; set; }
		// Its own names of the icon tool's back brushes (the same colours PositionTool and ToolCollection set on
		// inactiveBrush/activeBrush), of the text brush and format.
		protected System.Drawing.SolidBrush OrderBackBrush { get { return inactiveBrush; } set { inactiveBrush = value; } }
		protected System.Drawing.SolidBrush AskBackBrush { get { return activeBrush; } set { activeBrush = value; } }
		protected System.Drawing.SolidBrush AskForeBrush => textBrush;
		protected System.Drawing.StringFormat ForeStringFormat => textFormat;
		/// <summary>
		/// Written by Draw from the measured width just before base.Draw, which reads it through
		/// ToolInfoText.
		/// </summary>
		private bool isAbbreviate;

		/// <summary>
		/// Текстовое представление типа заявки
		/// </summary>
		protected virtual string OrderTypeString
		{
			get
			{
				if (Order == null)
					return string.Empty;
				// Codes missing from the switch fall back to "MKT".
				return GetStopLimitOrActivationOrderTypeString(Order.GetOrderType());
			}
		}
		/// <summary>
		/// Идентификатор заявки
		/// </summary>
		public override string Id
		{
			get
			{
				return ((OrderTypes.PositionBase)this.Order).GetId();
			}
		}
		/// <summary>
		/// Количество заявки
		/// </summary>
		public virtual double OrderQty
		{
			get
			{
				// When the settings do not count in lots, the quantity is shown in units: quantity
				// 2 with LotSize 100 gives 200, while in lots it stays 2.
				if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
					return ((OrderTypes.PositionBase)this.Order).GetQuantity() * ((OrderTypes.PositionBase)this.Order).GetInstrument().LotSize;
				else
					return ((OrderTypes.PositionBase)this.Order)?.GetQuantity() ?? 0;
			}
		}
		protected override int IconWidth
		{
			get
			{
				// Draw subtracts this width from the cell width to find the room left for the info
				// text.
				return 42;
			}
		}
		public OrderTool(OrderTypes.ProtectiveOrder order, ScalperRenderers.MouseTradingRenderer traidingRenderer) : base(traidingRenderer)
		{
            this.Order = order;
			// Brushes are created here so the first draw already has the order colours.
			ThemeChanged();
		}
		protected override string ToolInfoText
		{
			get
			{
                return getInfoText(isAbbreviate);
			}
		}
		public override bool AllowDrag
		{
			get
			{
				// A price drag needs all three: the account permission, a route that allows price
				// changes (a route id not found counts as allowed), and the trade allowance check
				// for modifying this order.
				com.TalnoNor.Trading.cache.Route route = ((OrderTypes.PositionBase)Order).GetAccount().GetRoutes().FindRouteById(((OrderTypes.PositionBase)Order).RouteId);
				bool allowed = ((OrderTypes.PositionBase)Order).GetAccount().GetPermissions().IsAllowed("FUNCTION_MODIFY_PRICE") && (route == null || route.AllowPriceModify);
				return TradeHistory.TradeAllowance.CheckOrderModify(Order).IsAllowed && allowed;
			}
		}
		public override bool AllowClose
		{
			get
			{
				return TradeHistory.TradeAllowance.CheckOrderCancel(Order, false, false, false).IsAllowed;
			}
		}
		public override bool AllowSL
		{
			get
			{
				// Не доступно для стоп-лимита (так как будет доступно только из уровня активации)
				if (this.Order.GetOrderType() == StopLimitOrderType)
					return false;
				return base.AllowSL;
			}
		}
		public override bool AllowTP
		{
			get
			{
				// Не доступно для стоп-лимита (так как будет доступно только из уровня активации)
				if (this.Order.GetOrderType() == StopLimitOrderType)
					return false;
				return base.AllowTP;
			}
		}
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			// The default renderer type gets one pair of colours and any other type a second pair;
			// each call creates new brushes.
			this.OrderBackBrush = new SolidBrush(renderer.RendererType == default ? Color.FromArgb(30, 81, 134) : Color.FromArgb(113, 42, 42));
			this.AskBackBrush = new SolidBrush(renderer.RendererType == default ? Color.FromArgb(49, 135, 223) : Color.FromArgb(190, 70, 70));
		}
		protected override void DrawIcon(Graphics gr, Brush backBrush, Rectangle iconRect)
		{
			gr.FillRectangle(backBrush, iconRect);
			gr.DrawImageUnscaledAndClipped(BaseTradingTool.orderImage,
				new Rectangle(iconRect.X + 1, iconRect.Y + (iconRect.Height - BaseTradingTool.orderImage.Height) / 2, BaseTradingTool.orderImage.Width,
					BaseTradingTool.orderImage.Height));
			// Text starts 15 pixels in, past the order image, and stops 2 pixels short of the
			// icon's right edge.
			Rectangle textRectangle = new Rectangle(iconRect.X + 15, iconRect.Y, iconRect.Width - 17, iconRect.Height);
			gr.DrawString(OrderTypeString, renderer.TextFont, AskForeBrush, textRectangle, ForeStringFormat);
		}
		public override void Draw(Graphics gr, Rectangle cellRect, DrawOptions advParam)
		{
			// Room for the info text is the cell minus the icon and, when State is not default, 15
			// more pixels: a 200-pixel cell gives 200-42-15 = 143, so a full text measuring 150
			// turns abbreviation on.
			int infoWidth = cellRect.Width - IconWidth - (State != default ? 15 : 0);
			int infoTextWidth = (int)Math.Floor(gr.MeasureString(getInfoText(false), renderer.TextFont).Width);
			isAbbreviate = infoWidth <= infoTextWidth;
			base.Draw(gr, cellRect, advParam);
		}
		/// <summary>
		/// Функция возвращает текстовую строку типа заявки
		/// </summary>
		private static string GetStopLimitOrActivationOrderTypeString(int orderType)
		{
			// Two codes share "LMT"; the rest each map to one label.
			switch (orderType)
			{
				case 10030:
				case 10077:
					return "LMT";
				case 10073:
					return "STP";
				case 10034:
					return "Tr-S";
				case StopLimitOrderType:
					return "STS";
			}

			return "MKT";
		}
		public override BaseTradingTool AddTool(BaseTradingTool newTool)
		{
			if (newTool is OrderTool)
			{
				// The same order arriving again replaces this row instead of being grouped with
				// itself.
				if (this.Id == newTool.Id)
					return newTool;
				// The group receives the new tool first, then this row.
				ToolGroup toolInfo = new ToolGroup(this.renderer);
				toolInfo.AddTool(newTool);
				toolInfo.AddTool(this);
				return toolInfo;
			}
			if (newTool is PositionTool)
			{
				SplitTool orderBundle = new SplitTool(this.renderer);
				orderBundle.AddTool(newTool);
				orderBundle.AddTool(this);
				return orderBundle;
			}
			if (newTool is ToolGroup)
				return newTool.AddTool(this);
			return base.AddTool(newTool);
		}
		public override void ProcessMoveFinish(Resources.VisualTradingController visualTradingController, double newPrice)
		{
			// Runs on success: if the row is found at the dropped price, it is re-placed at the
			// price the order now carries, rounded to the instrument, so the row follows the order
			// rather than the cursor.
			ChartStyles.UpdateCallback acceptMoveHandler = () =>
			{
                if (this.renderer.TryRemoveToolAt(newPrice, this))
                {
                    double price = this.Order.GetOrderType() == StopLimitOrderType
                        ? this.Order.GetStopPrice()
                        : ((OrderTypes.PositionBase) this.Order).GetPrice();
                    price = (double)((OrderTypes.PositionBase) this.Order).Instrument.RoundPriceToNearestPointSize(price); // округляем до точности инструмента
                    this.renderer.PlaceTool(price, this);
                }

                // Nested tools are reset even when the row was not found at the dropped price.
                ResetAssignedTools(this.renderedOrders);
			};
			ChartStyles.UpdateCallback declineMoveHandler = () =>
			{
				IsDragging = false;
			};
			// Raised before the request goes out; only the decline handler clears it, the success
			// handler leaves it set.
			IsDragging = true;
			visualTradingController.VisualTrading(Order, ChartStyles.VisualTradingAction.ModifyPrice,
				new ChartStyles.TradingContext {NewPrice = newPrice, OnSuccess = acceptMoveHandler, OnCancel = declineMoveHandler});
		}
		/// <summary>
		/// Возвращает вложенные отложенные заявки на их исходные цены
		/// </summary>
		/// <param name="assignedTools">Другие объекты рендеринга, лежащие в инструменте</param>
		protected static void ResetAssignedTools(List<BaseTradingTool> assignedTools)
		{
			// Null or empty lists end the recursion.
			if (assignedTools == null || assignedTools.Count == 0)
				return;
			foreach (BaseTradingTool tool in assignedTools)
			{
				// Depth first: a tool's own nested tools are reset before the tool itself.
				ResetAssignedTools(tool.renderedOrders);

				if (tool is PendingOrderTool pendingTool)
				{
					double value;
					// Only pending tools with a non-empty Id and a recorded initial price move:
					// removed from that initial price, placed at ValidPrice, and OriginalPrice set
					// to match.
					if (!string.IsNullOrEmpty(tool.Id) && pendingTool.renderer.InitialPrices.TryGetValue(tool.Id, out value))
					{
						// изменяем начальную цену и конечную цену заявки
						pendingTool.renderer.TryRemoveToolAt(value, tool);
						pendingTool.renderer.PlaceTool(pendingTool.ValidPrice, tool);
						pendingTool.OriginalPrice = pendingTool.ValidPrice;
					}
				}
			}
		}
		public override bool ProcessButtonXClick(Point location, int cellRectWidth, Resources.VisualTradingController visualTradingController)
		{
			// The hit zone is the last 15 pixels of the cell; a click there returns true, which
			// reports it as handled even when the action is not allowed or no controller is given.
			if (location.X > cellRectWidth - 15 && location.X < cellRectWidth)
			{
				if (AllowClose && visualTradingController != null)
				{
					visualTradingController.VisualTrading(Order, ChartStyles.VisualTradingAction.TrailingStopOnPosition, null);
				}
				return true;
			}
			return false;
		}

		
		/// <summary>
		/// получить текстовую подпись с информацией о заявке
		/// </summary>
		/// <param name="isAbbreviate"></param>
		/// <returns></returns>
		private string getInfoText(bool isAbbreviate)
		{
			// информация об объеме и сроке действия заявки
			if (Order == null)
				return string.Empty;
			// OrderQty is already scaled by the lot setting, and the same setting is passed so the
			// formatting matches it.
			string quantityInfo = Trading.Orders.LotLimits.FormatVolume(((OrderTypes.PositionBase)this.Order).Instrument, OrderQty,
				Charting.AppContext.Instance.GetSettings().IsQuantityInLots,
				((OrderTypes.PositionBase)Order).ProductCategory);
			if (isAbbreviate)
			{
				// In short mode the formatted volume is shortened from the numeric quantity.
				quantityInfo = com.TalnoNor.Trading.util.Utils.truncateNumbers(OrderQty, quantityInfo, true);
			}

			// The time-in-force name becomes a localisation key under the "property." prefix.
			string validityInfo = Charting.Localization2.Translate("property." + Charting.ActiveTradeManager.GetTifName(Order.GetTimeInForce()));
			if (Order.GetTimeInForce() == TimeInForceGtd ||
			    Order.GetTimeInForce() == TimeInForceGtt)
			{
				DateTime expDatetime = Charting.AppContext.Instance.GetSettings().ConvertToAccountTime(Order.GetExpireTime(), ((OrderTypes.PositionBase) Order).GetAccount());
				// GTT expiry always shows date and time; GTD shows time only when the session
				// allows FUNCTION_SHOW_TIME_FOR_GTD, otherwise the short date.
				string expDatetimeString = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SHOW_TIME_FOR_GTD") || Order.GetTimeInForce() == TimeInForceGtt
					? expDatetime.ToString("dd.MM.yyyy HH:mm")
					: expDatetime.ToShortDateString();
				validityInfo += " (" + expDatetimeString + ")";
			}

			// Volume and validity are joined by one space.
			return quantityInfo + ' ' + validityInfo;
		}
	}
}
