/*
 * Handles mouse movement over the scalper ladder and the order actions that follow from it.
 * HitTest maps a pixel to a screen area and a price. OnMouseMove uses that result to resize the
 * information bar, turn a drag on the order line into DraggingOrder entries whose target price
 * follows the mouse, and pick a cursor through ChooseCursor. GroupOrdersByPrice collects the
 * account's open orders for one instrument, adds stop-loss and take-profit orders built from each
 * order's trigger state, and buckets them by price. ModifyPositionAction turns a price chosen for
 * a position into a modify request or a close order. The order handlers mark the ladder for
 * redraw.
 */
using Instruments2;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Resources;
using System.Linq;
using Parties;
using Core2;
using Charting;
using Controls2;
using Execution;
using OrderProcessing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using HistoryRequests2;

using OrderBase = OrderTypes.PositionBase;
using InstrumentInfo = Trading.Orders.IInstrument;
using OrderExecutionHelper = OrderTypes.OrderStatusMapper;
using PositionInfoControl = com.TalnoNor.Trading.controls.element.PositionInfoControl;
namespace Scalper
{
	/// <summary>
	/// Market Depth Chart
	/// </summary>
	public partial class ScalperControl : Control, ISkinnable, IQuoteListener, IPropertyProvider, ILocalizable
	{
		/// <summary>
		/// Picks an order type from the position side, the target price against the open price and
		/// the ts flag, sends one request and returns its response JSON. For side 10000, a price
		/// above the open price gives 10071, otherwise 10072. For any other side, a price below the
		/// open price gives 10071 unless ts is set, otherwise 10072. Example: side 10000, open
		/// 1.2000, price 1.2050, ts false gives 10071.
		/// </summary>
		public static string ModifyPositionAction(OrderTypes.Position2 position, Double price, bool ts, PlacedFrom ModifyFromScreen)
		{
			int orderType = ((OrderBase)position).GetSide();
			Double openPrice = ((OrderBase)position).GetOpenPrice();

			int changedOrderType = 0;
			if (orderType == 10000)
			{
				if (price > openPrice)
				{
					changedOrderType = 10071;
				}
				else
				{
					changedOrderType = 10072;
				}
			}
			else
			{
				if (price < openPrice && !ts)
				{
					changedOrderType = 10071;
				}
				else
				{
					changedOrderType = 10072;
				}
			}
			// Checked after the side rules, so a set ts gives 10075 whatever the price.
			if (ts)
			{
				changedOrderType = 10075;
			}


			// Stays an empty string unless the user may use FUNCTION_USERSADMIN, which gives null;
			// only the close-order branch passes it on.
			String fromScreen = "";

			if (UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN", null))
				fromScreen = null;

			OrderProcessor orderProcessor = ((OrderBase)position).GetDataCache().GetOrderProcessor();
			String json = null;

			// An existing stop-loss order is modified for 10072 or 10075. Its id, quantity, time
			// in force, comment, side, expiry, trailing distance and reduce-only flag are carried
			// over, so only the type and price change.
			if ((changedOrderType == 10072 || changedOrderType == 10075) && position.GetStopLossOrder() != null)
			{
				var requestJson = OrderProcessor.CreateModifyRequest(
					((OrderBase)position.GetStopLossOrder()).GetId(),
					((OrderBase)position).Instrument,
					((OrderBase)position.GetStopLossOrder()).GetQuantity(),
					changedOrderType,
					position.GetStopLossOrder().GetTimeInForce(),
					price,
					0,
					position.GetStopLossOrder().GetComment(),
					((OrderBase)position).GetAccount(),
					((OrderBase)position.GetStopLossOrder()).GetSide(),
					null,
					position.GetStopLossOrder().GetExpireTime(),
					true,
					ModifyFromScreen, position.GetStopLossOrder().GetTrailingDistance(), null, null, null, null, position.GetStopLossOrder().GetReduceOnly());

				json = orderProcessor.SendModifyRequest(requestJson).ResponseJson;
			}
			else if (changedOrderType == 10071 && position.GetTakeProfitOrder() != null)
			{
				// Same modify path for 10071 when the position has a take-profit order.
				var requestJson = OrderProcessor.CreateModifyRequest(
					((OrderBase)position.GetTakeProfitOrder()).GetId(),
				((OrderBase)position).Instrument,
				((OrderBase)position.GetTakeProfitOrder()).GetQuantity(),
				changedOrderType,
				position.GetTakeProfitOrder().GetTimeInForce(),
				price,
				0,
				position.GetTakeProfitOrder().GetComment(),
				((OrderBase)position).GetAccount(),
				((OrderBase)position.GetTakeProfitOrder()).GetSide(),
				null,
				position.GetTakeProfitOrder().GetExpireTime(),
				true,
				ModifyFromScreen, position.GetTakeProfitOrder().GetTrailingDistance(), null, null, null, null, position.GetTakeProfitOrder().GetReduceOnly());

				json = orderProcessor.SendModifyRequest(requestJson).ResponseJson;
			}
			else
			{
				// With no matching protective order, a close order is built for the position id
				// using the position side and the first allowed priority type. Expiry is one year
				// after server time unless that type is 11003, which gets DateTime.MinValue.
				var requestJson = orderProcessor.CreateClosePositionOrder(((OrderBase)position).Instrument,
					orderType,
					0,
					price,
					0,
					GetPriorityOrderType(position, changedOrderType),
					changedOrderType,
					((OrderBase)position).GetAccount(),
					((OrderBase)position).GetLeverage(),
					0,
					"",
					fromScreen,
					((OrderBase)position).GetId(),
					-1,
					null,
					(GetPriorityOrderType(position, changedOrderType) != 11003 ? Utils.ServerTime.AddYears(1) : DateTime.MinValue),
					false,
					false,
					ModifyFromScreen,
					null,
					-1,
					null,
					null,
					null,
					null,
					((OrderBase)position).ProductCategory,
					"-1"
				, null, null, null, null, null, null, null, null, null, null,
				Utils.GetDefaultReduceOnly(((OrderBase)position).GetAccount(), ((OrderBase)position).GetTradingInstrument()));

				json = orderProcessor.SendModifyRequest(requestJson).ResponseJson;
			}
			return json;
		}

		/// <summary>
		/// Returns the first of 10008, 10011, 10010, 11000 and 11003 that TradeAllowance permits
		/// for the position's instrument and the given order type, tried in that order. A null
		/// position, or no permitted type, falls back to 10008.
		/// </summary>
		public static int GetPriorityOrderType(OrderTypes.Position2 position, int orderType)
		{
			if (position == null)
				return 10008;

			InstrumentInfo instrument = ((OrderBase)position).GetTradingInstrument();

			if (TradeHistory.TradeAllowance.IsOrderTypeAllowed(10008, instrument, orderType))
				return 10008;
			if (TradeHistory.TradeAllowance.IsOrderTypeAllowed(10011, instrument, orderType))
				return 10011;
			if (TradeHistory.TradeAllowance.IsOrderTypeAllowed(10010, instrument, orderType))
				return 10010;
			if (TradeHistory.TradeAllowance.IsOrderTypeAllowed(11000, instrument, orderType))
				return 11000;
			if (TradeHistory.TradeAllowance.IsOrderTypeAllowed(11003, instrument, orderType))
				return 11003;

			return 10008;
		}

		/// <summary>
		/// Does nothing without an instrument. The hit test is stored before anything else so the
		/// drag target price and the cursor choice below use the price now under the mouse.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (instrument == null)
				return;

			// Any mouse movement calls StopScalper while the initial movement is in progress.
			if (m_isInitialMovementInProgress)
				StopScalper();

			m_mouseInfo = this.HitTest(e.X, e.Y);

			// Sets m_positionWasMoved once the price under the mouse differs from the price stored
			// in m_lastMovementInfo; this method never clears it.
			if (m_lastMovementInfo != null)
			{
				if (m_mouseInfo.Price != m_lastMovementInfo.Price)
				{
					m_positionWasMoved = true;
				}
			}

			if ((e.Button == MouseButtons.Left))
			{
				if (m_movementSource == DragMode.InformationBar)
				{
					// The offset is the leftward distance from where the bar drag began, clamped
					// to 160..800. Example: a start x of 900 and a current x of 600 give 300; a
					// current x of 850 gives 50, which is raised to 160.
					m_initMouseOffsetX = m_initMousePosX - e.X;

					if (m_initMouseOffsetX < 160)
						m_initMouseOffsetX = 160;
					else if (m_initMouseOffsetX > 800)
						m_initMouseOffsetX = 800;

					LayoutControls();
				}
			}

			// The steps below need a drag origin in m_lastMovementInfo.
			if (m_lastMovementInfo == null)
				return;

			if ((e.Button == MouseButtons.Left))
			{
				// An order drag starts only after at least 3 pixels of vertical movement, so a
				// plain click moves nothing. m_movementSource is reset to None so the lookup runs
				// once per drag. Each chosen order becomes a DraggingOrder unless stop-loss or
				// take-profit is not allowed for its instrument and account.
				if (m_movementSource == DragMode.Orders && Math.Abs(m_lastMovementInfo.Y - e.Y) >= 3)
				{
					List<PriceLevelInfo> info = GroupOrdersByPrice(
								account,
								instrument,
								GetOrderPrice,
								m_lastMovementInfo.Price, null, SelectedProductType);
					m_movementSource = DragMode.None;
					// With no orders at the origin price, the method returns here and skips the
					// cursor, tooltip and redraw updates.
					if (info.Count == 0)
						return;
					List<OrderTypes.ProtectiveOrder> orders = GetOrdersForClick(info[0], m_lastMovementInfo.IsLimitPart, SecondarySwitcher);
					for (int i = 0; i < orders.Count; i++)
					{
						DraggingOrder movementInfo = new DraggingOrder();
						movementInfo.Order = orders[i];
						movementInfo.TargetPrice = m_mouseInfo.Price;
						if (movementInfo.Order.IsSLOrder && !Utils.IsStopLossAllowed(((OrderBase)movementInfo.Order).Instrument, ((OrderBase)movementInfo.Order).GetAccount()))
							continue;
						if (movementInfo.Order.IsTPOrder && !Utils.IsTakeProfitAllowed(((OrderBase)movementInfo.Order).Instrument, ((OrderBase)movementInfo.Order).GetAccount()))
							continue;

						m_movementOrders.Add(movementInfo);
					}
				}
			}

			// Every dragged order follows the current mouse price.
			for (int i = 0; i < m_movementOrders.Count; i++)
			{
				m_movementOrders[i].TargetPrice = m_mouseInfo.Price;
			}

			if ((e.Button == MouseButtons.Left))
			{
				if (m_movementSource == DragMode.EntryPrice)
				{
					// Vertical pixel distance becomes a whole tick count, for example 27 pixels at
					// 10 pixels per tick rounds to 3. The new entry price is then raised to at
					// least the next scale price from m_entryStartDragPrice, stepping down for a
					// positive count and up otherwise.
					int nrOfPipsFromSignal = (int)System.Math.Round(((double)((double)e.Y - m_lastMovementInfo.Y)) / scaleSettings.PixelsPerTick);

					double newEntryPrice = (double)instrument.CalculatePrice(m_entryStartDragPrice, nrOfPipsFromSignal, true);
					double minEntryRate = scaleSettings.NextPrice(m_entryStartDragPrice, nrOfPipsFromSignal > 0 ? PriceDirection.Down : PriceDirection.Up);
					if (newEntryPrice < minEntryRate) newEntryPrice = minEntryRate;
				}
			}

			UpdateCursor();

			// Position-info tooltips are handled only when the mouse is off the presenter's arrow.
			// A miss on every item hides the tooltip, and a hit shows the translated text keyed
			// PositionInfo.<item>ToolTip.
			if ((positionInfoPanel != null) && (!infoPresenter.HitTestArrow(e.X, e.Y)))
			{
				PositionInfoControl.PositionInfoTypeEnum typeEnum = positionInfoPanel.HitTestItem(e);

				if (typeEnum == PositionInfoControl.PositionInfoTypeEnum.None)
				{
					TooltipTypes.ToolTipR.Instance().HideTooltip(this);
					TooltipTypes.ToolTipR.Instance().ClearPending(); // drops a tooltip still waiting to appear
				}
				else
				{
					TooltipTypes.ToolTipR.Instance().SetToolTip(this, Localization2.Translate("PositionInfo." + typeEnum.ToString() + "ToolTip"), true, false);
				}
			}

			((IInstrumentView)infoPresenter).MouseMove(e.X, e.Y);

			// A redraw is requested on every move that reaches this point.
			panelHost.NeedsRedraw = true;
		}

		/// <summary>
		/// Sets the cursor only when ChooseCursor returns a different one, so an unchanged cursor
		/// is not reassigned on every move.
		/// </summary>
		private void UpdateCursor()
		{
			Cursor old_cursor = this.ChooseCursor(m_mouseInfo);
			if (old_cursor != this.Cursor)
				this.Cursor = old_cursor;
		}

		public CancelPopType PrimarySwitcher
		{
			get { return m_primarySwitcher; }
			set { m_primarySwitcher = value; }
		}

		/// <summary>
		/// Passed to GetOrdersForClick when an order drag starts; only None makes that method pick
		/// the last order of a level.
		/// </summary>
		public CancelPopType SecondarySwitcher
		{
			get { return m_secondarySwitcher; }
			set { m_secondarySwitcher = value; }
		}

		/// <summary>
		/// Picks orders from one price level. With ShowLastLine the whole chosen list is returned;
		/// otherwise one order, the last one when switcher is None and the first otherwise. Limit
		/// orders are chosen when only they exist, stop orders when only they exist, and
		/// limitPartClicked decides when both exist. Example: 3 limit orders, switcher None,
		/// ShowLastLine false returns LimitOrders[2]. An empty level gives an empty list.
		/// </summary>
		private List<OrderTypes.ProtectiveOrder> GetOrdersForClick(PriceLevelInfo info, bool limitPartClicked, CancelPopType switcher)
		{
			int slCount = 0;
			int tpCount = 0;

			if (switcher == CancelPopType.None)
			{
				if (info.LimitOrders.Count > 1)
					slCount = info.LimitOrders.Count - 1;
				if (info.StopOrders.Count > 1)
					tpCount = info.StopOrders.Count - 1;
			}

			List<OrderTypes.ProtectiveOrder> order = new List<OrderTypes.ProtectiveOrder>();

			if ((info.LimitOrders.Count > 0) && (info.StopOrders.Count == 0))
			{
				if (ShowLastLine)
				{
					order.AddRange(info.LimitOrders.ToArray());
				}
				else
				{
					order.Add(info.LimitOrders[slCount]);
				}
			}
			else if ((info.StopOrders.Count > 0) && (info.LimitOrders.Count == 0))
			{
				if (ShowLastLine)
				{
					order.AddRange(info.StopOrders.ToArray());
				}
				else
				{
					order.Add(info.StopOrders[tpCount]);
				}
			}
			else if ((info.LimitOrders.Count > 0) && (info.StopOrders.Count > 0))
			{
				if (limitPartClicked)
				{
					if (ShowLastLine)
					{
						order.AddRange(info.LimitOrders.ToArray());
					}
					else
					{
						order.Add(info.LimitOrders[slCount]);
					}
				}
				else
				{
					if (ShowLastLine)
					{
						order.AddRange(info.StopOrders.ToArray());
					}
					else
					{
						order.Add(info.StopOrders[tpCount]);
					}
				}
			}
			return order;
		}

		/// <summary>
		/// Tries rules in priority order and returns the first match: an active drag,
		/// m_isMoveAllowed, m_isDragAllowed over the bars, placement for m_advancedMovementInfo,
		/// the information bar, a line on a price level, ShowLots over the bars, the migration
		/// area, then the default. Null info gives the default cursor.
		/// </summary>
		private Cursor ChooseCursor(HitTestInfo2 info)
		{
			if (info == null)
				return Cursors.Default;

			if (IsOrderingEnabled && m_movementOrders.Count > 0)
				return m_movementCursor;
			if (IsOrderingEnabled && m_isMoveAllowed)
				return m_movementPrintCursor;
			if (IsOrderingEnabled && m_isDragAllowed)
			{
				if (info.Area == HitTestArea.SLBarLeft ||
					info.Area == HitTestArea.TPBarLeft)
				{
					return m_movementHorizontalCursor;
				}
			}
			if (IsOrderingEnabled && ShowPositionLine && (m_advancedMovementInfo != null))
			{
				if (info.Area == HitTestArea.SLBarLeft ||
					info.Area == HitTestArea.TPBarLeft)
				{
					// Green when the price at the mouse is below the position's open price for
					// side 10000, or above it for any other side; red otherwise, including an
					// equal price.
					bool result_succ = true;
					double interval_price = scaleSettings.PriceAtPixel(info.Y,
						ladderRect.Y,
						ladderRect.Height,
						bestBid,
						bestAsk);

					if (((OrderBase)m_advancedMovementInfo).GetSide() == 10000)
					{
						result_succ = interval_price < ((OrderBase)m_advancedMovementInfo).GetOpenPrice();
					}
					else
					{
						result_succ = interval_price > ((OrderBase)m_advancedMovementInfo).GetOpenPrice();
					}

					if (!result_succ)
						return m_movementOCOHorizontalCursorRed;

					return m_movementOCOHorizontalCursorGreen;
				}
			}
			if (info.Area == HitTestArea.InformationBar)
			{
				return Cursors.SizeWE;
			}
			if (IsOrderingEnabled && info.Area == HitTestArea.Line && HasStopLevelAt(info.Price))
			{
				return m_movementLineCursor;
			}
			if (IsOrderingEnabled && ShowLots)
			{
				if (info.Area == HitTestArea.TPBarLeft ||
					info.Area == HitTestArea.SLBarLeft)
				{
					return m_movementSplitCursor;
				}
			}

			if (info.Area == HitTestArea.OrderMigration)
			{
				return m_movingLimitOrderCursor;
			}

			return Cursors.Default;
		}

		/// <summary>
		/// Compares doubles exactly against priceLevels. Any exception raised during the scan is
		/// caught and the method returns false.
		/// </summary>
		private bool HasStopLevelAt(double price)
		{
			try
			{
				for (int i = 0; i < priceLevels.Count; i++)
				{
					if (priceLevels[i].Price == price)
						return true;
				}
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Rectangles are tested in a fixed order and the first one holding the point sets Area.
		/// The splitter counts only when ordering is disabled. A point on the left, middle or right
		/// ladder boundary, or in the order column when neither line flag is set, leaves Area as
		/// created. Price is computed from y for every point, even outside the ladder.
		/// </summary>
		public HitTestInfo2 HitTest(int x, int y)
		{
			HitTestInfo2 info = new HitTestInfo2();
			info.X = x;
			info.Y = y;

			if (!IsOrderingEnabled && splitterRect.Contains(x, y))
			{
				info.Area = HitTestArea.InformationBar;
			}
			else if (headerRect.Contains(x, y))
			{
				info.Area = HitTestArea.Header;
			}
			else if (m_priceScaleArea.Contains(x, y))
			{
				info.Area = HitTestArea.PriceScale;
			}
			else if (m_footerArea.Contains(x, y))
			{
				info.Area = HitTestArea.Footer;
			}
			else if (ladderRect.Contains(x, y))
			{
				int left = ladderRect.X;
				int middle = ladderRect.Right - scalperRenderer.OrderColumnWidth - scalperRenderer.InfoColumnWidth;
				int right = ladderRect.Right - scalperRenderer.OrderColumnWidth;

				if (x > left && x < middle)
				{
					info.Area = HitTestArea.SLBarLeft;
				}
				else if (x > middle && x < right)
				{
					info.Area = HitTestArea.TPBarLeft;
				}
				else if (m_showOrderLine || m_allowLineOrders)
				{
					info.Area = HitTestArea.Line;
					// True in the left half of the order column: with right at 500 and a column
					// width of 80, any x up to 540 counts as limit part.
					info.IsLimitPart = right + scalperRenderer.OrderColumnWidth / 2 >= x;
				}
			}
			else if (m_buyArea.Contains(x, y))
			{
				info.Area = HitTestArea.BuyButton;
			}
			else if (m_sellArea.Contains(x, y))
			{
				info.Area = HitTestArea.SellButton;
			}
			else if (m_orderMigrationArea.Contains(x, y))
			{
				info.Area = HitTestArea.OrderMigration;
			}
			else if (m_firstToolArea.Contains(x, y))
			{
				info.Area = HitTestArea.FirstButton;
			}
			else if (m_secondToolArea.Contains(x, y))
			{
				info.Area = HitTestArea.SecondButton;
			}
			else if (m_thirdToolArea.Contains(x, y))
			{
				info.Area = HitTestArea.ThirdButton;
			}

			info.Price = scaleSettings.PriceAtPixel(y, ladderRect.Y, ladderRect.Height, bestBid, bestAsk);
			return info;
		}

		/// <summary>
		/// Returns an empty list when account or instrument is null. Orders are filtered by product
		/// type, given their stop-loss and take-profit companions, then kept only for this
		/// instrument and account. A price of -1 keeps them all. Otherwise an order matches when
		/// its price (stop price for 10033, open price otherwise) is within half of MinDelta.
		/// Example: with MinDelta 0.0001 and price 1.2000, 1.20004 matches and 1.20006 does not.
		/// </summary>
		public static List<PriceLevelInfo> GroupOrdersByPrice(
			Account account,
			InstrumentInfo instrument,
			Func<OrderTypes.ProtectiveOrder, double> orderProcessingHandler,
			double price = -1,
			ScalperRenderer marketDepthChartRenderer = null,
			ProductType? productType = null)
		{

			List<PriceLevelInfo> info = new List<PriceLevelInfo>();

			if ((account == null) || (instrument == null))
				return info;

			List<OrderTypes.ProtectiveOrder> orders = new List<OrderTypes.ProtectiveOrder>();
			// A missing data cache is treated as having no open orders.
			List<OrderTypes.ProtectiveOrder> allOrders = account.FDataCache?.OpenOrdersCache.GetOrders() ?? new List<OrderTypes.ProtectiveOrder>();

			List<OrderTypes.ProtectiveOrder> orders_with_linked_orders = new List<OrderTypes.ProtectiveOrder>();

			for (int i = 0; i < allOrders.Count; i++)
			{
				var order = allOrders[i];

				if (!productType.HasValue || productType.Value == ((OrderBase)order).ProductCategory)
				{
					orders_with_linked_orders.Add(order);
					AddSlTpOrders(order, account, orders_with_linked_orders);
				}
			}

			foreach (var item in orders_with_linked_orders)
			{
				if (CachedInstrument.AreSameInstrument(((OrderBase)item).Instrument, instrument) &&
					((OrderBase)item).GetAccount() == account)
				{
					if ((price == -1) || ((item.GetOrderType() != 10033) &&
						(Math.Abs(price - ((OrderBase)item).GetOpenPrice()) < instrument.MinDelta / 2)) ||
						 ((item.GetOrderType() == 10033) &&
						(Math.Abs(price - item.GetStopPrice()) < instrument.MinDelta / 2)))
					{
						orders.Add(item);
					}
				}
			}

			// Sorting before bucketing keeps each level's lists in the comparer's order.
			orders.Sort(PlacedTimeComparer.Instance);

			// Brushes are refreshed only on full queries (price -1), and only when the renderer
			// reports OrdersChanged.
			if (price == -1)
			{
				if (marketDepthChartRenderer != null && marketDepthChartRenderer.OrdersChanged)
					marketDepthChartRenderer.UpdateOrderBrushes(orders);
			}

			// Keys are prices converted to decimal, and a level's Price is that decimal converted
			// back, so orders share a level when their prices convert to the same decimal.
			Dictionary<decimal, PriceLevelInfo> aggregatedOrders = new Dictionary<decimal, PriceLevelInfo>();

			for (int i = 0; i < orders.Count; i++)
			{
				OrderTypes.ProtectiveOrder order = orders[i];
				Double orderPrice = (order.GetOrderType() == 10033) ? order.GetStopPrice() :
					((OrderBase)order).GetOpenPrice();

				// The handler returns -1 for no override. Any other value replaces the price and
				// sets that side's PriceOverridden flag.
				Double overriden_price = orderProcessingHandler.Invoke(order);

				if (overriden_price != -1)
				{
					orderPrice = overriden_price;
				}

				PriceLevelInfo entry = null;
				if (!aggregatedOrders.TryGetValue((decimal)orderPrice, out entry))
				{
					entry = new PriceLevelInfo();
					entry.LimitOrders = new List<OrderTypes.ProtectiveOrder>();
					entry.StopOrders = new List<OrderTypes.ProtectiveOrder>();
					entry.Price = (Double)(Decimal)orderPrice;

					aggregatedOrders[(decimal)orderPrice] = entry;
				}

				// Limit types add their remaining quantity. Types 10073, 10033 and 10034 go to the
				// stop list with their full quantity. Any other type still creates its level if
				// that level is new, but joins neither list.
				if (OrderExecutionHelper.IsLimitOrderType(order.GetOrderType()))
				{
					entry.LimitOrders.Add(order);
					entry.LimitQuantity += order.GetRemainingQuantity();

					if (overriden_price != -1)
					{
						entry.LimitPriceOverridden = true;
					}

					continue;
				}
				else if (order.GetOrderType() == 10073 ||
					order.GetOrderType() == 10033 ||
					order.GetOrderType() == 10034)
				{
					entry.StopOrders.Add(order);
					entry.StopQuantity += ((OrderBase)order).GetQuantity();

					if (overriden_price != -1)
					{
						entry.StopPriceOverridden = true;
					}

					continue;
				}
			}

			info.AddRange(aggregatedOrders.Values.ToArray());

			return info;
		}

		/// <summary>
		/// Adds a stop-loss companion when the holder's stop price is set and a take-profit
		/// companion when its trailing price is set, so zero, one or two orders are added.
		/// </summary>
		private static void AddSlTpOrders(OrderTypes.ProtectiveOrder mainOrder, Account account, List<OrderTypes.ProtectiveOrder> orders)
		{
			OrderTriggerState slTpHolder = ((OrderBase)mainOrder).SlTpHolder;
			if (!slTpHolder.IsStopPriceUnset)
			{
				OrderTypes.ProtectiveOrder sl = CreateSlTpOrder(mainOrder, account, true);
				orders.Add(sl);
			}
			if (!slTpHolder.IsTrailingPriceUnset)
			{
				OrderTypes.ProtectiveOrder tp = CreateSlTpOrder(mainOrder, account, false);
				orders.Add(tp);
			}
		}

		/// <summary>
		/// The id is the main id plus -SL or -TP, and the type is 10073 for SL and 10030 for TP.
		/// The side is 10001 when the main side is 10000 and 10000 otherwise. Price comes from the
		/// main order's SL or TP price, quantity from the main order, and the main id is passed
		/// last.
		/// </summary>
		private static OrderTypes.ProtectiveOrder CreateSlTpOrder(OrderTypes.ProtectiveOrder mainOrder, Account account, bool isSl)
		{
			string id = ((OrderBase)mainOrder).GetId() + (isSl ? "-SL" : "-TP");
			int orderType = isSl ? 10073 : 10030;
			double price = isSl ? mainOrder.GetStopLossPrice() : mainOrder.GetTakeProfitPrice();
			int side = ((OrderBase)mainOrder).GetSide() == 10000 ? 10001 : 10000;
			return new OrderTypes.ProtectiveOrder(account.FDataCache, account.FDataCache?.QuoteController, id, orderType, side, price, ((OrderBase)mainOrder).GetQuantity(), ((OrderBase)mainOrder).GetAccount(), ((OrderBase)mainOrder).Instrument, ((OrderBase)mainOrder).GetId());
		}

		/// <summary>
		/// Only orders for the displayed instrument count. The order leaves the pending set, and
		/// both the redraw flag and the renderer's OrdersChanged flag are raised, so the next full
		/// GroupOrdersByPrice pass refreshes brushes.
		/// </summary>
		private void HandleBaseOrderChanged(TradeHistory.DataCache2 sender, OrderBase baseOrderPosition)
		{
			if (baseOrderPosition != null && CachedInstrument.AreSameInstrument(baseOrderPosition.Instrument, instrument))
			{
				RemovePendingOrder(baseOrderPosition);
				panelHost.NeedsRedraw = true;
				scalperRenderer.OrdersChanged = true;
			}
		}

		/// <summary>
		/// When an order in openedOrderIds receives a remote id that is neither empty nor "-1", its
		/// local id is removed and the remote id goes into m_placedOrderIds. The common handling
		/// runs for every update.
		/// </summary>
		private void HandleOrderUpdated(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
		{
			if (openedOrderIds.Contains(((OrderBase)order).GetId()) && !string.IsNullOrEmpty(order.GetRemoteId()) && order.GetRemoteId() != "-1")
			{
				openedOrderIds.Remove(((OrderBase)order).GetId());
				m_placedOrderIds.Add(order.GetRemoteId());
			}

			HandleBaseOrderChanged(sender, order);
		}
	}
}
