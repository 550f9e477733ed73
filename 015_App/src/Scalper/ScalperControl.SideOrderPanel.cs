/*
 * Handles the scalper control's side order-entry panel: building it, copying its settings into the
 * control, placing orders, toggling guide lines and checking lot sizes. BuildPanel creates the
 * panel and subscribes OnOrderTypeChanged and RefreshFromOrder to its events, so later panel edits
 * reach the control through those handlers. RefreshFromOrder reads the panel's order request and
 * copies stop-loss, take-profit, quantity and expiry into the control's fields before redrawing.
 * Each Show* setter calls UpdateCursor after storing its flag. tradeDetailsUc stays null until
 * BuildPanel runs, which is why ResetPanel and SetLotsVisible check it first.
 */
using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Controls2;
using Execution;
using Instruments2;
using OrderEntry;
using Resources;

using HistoryRequests2;
using OrderSide = App.Alerts.OffsetType;
using ITrade = OrderTypes.PositionBase;
namespace Scalper
{
	using OrderParameters = Instruments2.OrderParameters;

	public partial class ScalperControl : Control, ITradingDropDownCaller, IQuoteListener, IPropertyProvider, ITradingPriceBox
	{

		/// <summary>
		/// Returns without placing anything when trading is disabled or ValidateOrder rejects the
		/// model quantity.
		/// </summary>
		public void PlaceOrder()
		{
			if (!IsTradingEnabled)
			{
				return;
			}

			if (!ValidateOrder(CurrentModel.Quantity, 10000))
			{
				return;
			}

			double quantity = CurrentModel.Quantity;
			// An active selected trade overrides the model quantity, so the order uses that
			// trade's own quantity.
			if (selectedTrade != null && selectedTradeActive)
			{
				quantity = ((ITrade)selectedTrade).GetQuantity();
			}

			orderBuilder.SetPlacedFrom(isFutureScalper ? PlacedFrom.SCALPER : PlacedFrom.CHART_OE);

			// This sets the builder's own Quantity from the account and instrument, separately
			// from the quantity argument passed below.
			orderBuilder.Quantity = Utils.GetProperAmount(account, instrument);

			// 10030 is given both as the order argument and to Utils.GetDefaultTif, so the time in
			// force is the default for that same value.
			PlaceOrder(orderBuilder, instrument, account, 10030, ask, 10000, quantity, Utils.GetDefaultTif(10030, instrument), SelectedProductType
				, 0d, false, false, 0d, OrderSide.Ticks, default(double?), false, 0d, OrderSide.Ticks, default(DateTime?), false, 0d, 0, true);
		}

		public bool ShowBidLine
		{
			get
			{
				return showBidLine;
			}
			set
			{
				showBidLine = value;
				UpdateCursor();
			}
		}

		public bool ShowAskLine
		{
			get
			{
				return showAskLine;
			}
			set
			{
				showAskLine = value;
				UpdateCursor();
			}
		}

		public bool ShowLastLine
		{
			get
			{
				return showLastLine;
			}
			set
			{
				showLastLine = value;
				UpdateCursor();
			}
		}

		public bool ShowPositionLine
		{
			get
			{
				return showPositionLine;
			}
			set
			{
				showPositionLine = value;
				UpdateCursor();
			}
		}

		public bool ShowLots
		{
			get
			{
				return showLots;
			}
			set
			{
				showLots = value;
				UpdateCursor();
			}
		}

		/// <summary>
		/// Hides the bid, ask, last and position lines and deactivates the selected trade, so the
		/// next PlaceOrder falls back to the model quantity; lots stay visible for the future
		/// scalper. Each setter calls UpdateCursor, so the cursor updates once per property.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			ShowBidLine = false;
			ShowAskLine = false;
			ShowLastLine = false;
			if (!isFutureScalper)
			{
				ShowLots = false;
			}

			selectedTradeActive = false;
			ShowPositionLine = false;
			base.OnLostFocus(e);
		}

		public void ResetPanel()
		{
			if (tradeDetailsUc != null)
			{
				tradeDetailsUc.ApplyPositionQuantity();
			}
		}

		/// <summary>
		/// Despite its name, this places no order: it delegates to
		/// AdvancedOrderEntry.CancelNearestPricedOrders with the control's instrument and account.
		/// </summary>
		public void SendOrder(int buySell, PlacedFrom panel)
		{
			AdvancedOrderEntry.CancelNearestPricedOrders(Instrument, TradingAccount, buySell, panel);
		}

		/// <summary>
		/// Makes the close column read-only and right-aligned and clears showCloseColumn before
		/// building the panel.
		/// </summary>
		public Control BuildPanel()
		{
			TmpCloseColumn.ReadOnly = true;
			TmpCloseColumn.Alignment = DataGridViewContentAlignment.MiddleRight;
			showCloseColumn = false;
			return CreateOrderPanel();
		}

		/// <summary>
		/// The entry panel fills a host docked right at 126 pixels wide; ordering stays disabled
		/// once the panel is built.
		/// </summary>
		private Control CreateOrderPanel()
		{
			tradeDetailsUc = new NewStyleOrderEntryPanel2(global::Charting.UserSession.Current, Charting.AppContext.Instance.GetSettings());
			tradeDetailsUc.Populate();
			tradeDetailsUc.Dock = DockStyle.Fill;
			var cotainedTradeDetailsControl = new OrderPanelHost
			{
				Dock = DockStyle.Right,
				Width = 126,
			};
			cotainedTradeDetailsControl.Controls.Add(tradeDetailsUc);
			tradeDetailsUc.BeforeSubmitOrder += OnOrderTypeChanged;
			tradeDetailsUc.UpdateOrderParams += RefreshFromOrder;
			IsOrderingEnabled = false;
			return cotainedTradeDetailsControl;
		}

		/// <summary>
		/// Only for the non-future scalper, resets duration and expiry to the defaults for the
		/// order type about to be submitted.
		/// </summary>
		private void OnOrderTypeChanged(int OrderType)
		{
			if (!isFutureScalper)
			{
				tradeDetailsUc.Duration = Utils.GetDefaultTif(OrderType, instrument);
				tradeDetailsUc.ExpireTime = Utils.GetExpireTime(OrderType, Utils.ExpireOrderTime, Utils.SetOrderExpiryTime, Utils.ChangeOrderExpiryTime, instrument);
			}
		}

		/// <summary>
		/// An exception anywhere in here is swallowed, and fields already assigned before it keep
		/// their new values.
		/// </summary>
		public void RefreshFromOrder()
		{
			try
			{
				OrderParameters orderParameters = tradeDetailsUc.BuildOrderRequest();
				ShowLots = tradeDetailsUc.IsOcoModeActive;

				OrderTriggerState holder = orderParameters.GetSlTpHolder();
				// Trailing is on only when a stop price is set and the holder is stop-limit.
				slTrailing = !holder.IsStopPriceUnset && holder.IsStopLimit;
				IsStopLossEnabled = !holder.IsStopPriceUnset;
				IsTakeProfitEnabled = !holder.IsTrailingPriceUnset;

				double? quantity;

				if (IsStopLossEnabled)
				{
					// Any trigger type other than Points, Price included, is stored as a ticks
					// offset.
					if (holder.StopTriggerType == OrderSide.Points)
					{
						slOffsetMode = OffsetModeView.Points;
						slPointsOffset = holder.StopPrice;
					}
					else
					{
						slOffsetMode = OffsetModeView.Ticks;
						slTicksOffset = holder.StopPrice;
					}

					// A NaN activation price is stored as null, meaning no activation.
					slActivationPrice = double.IsNaN(holder.ActivationPrice) ? (double?)null : holder.ActivationPrice;
				}

				if (IsTakeProfitEnabled)
				{
					if (holder.LimitTriggerType == OrderSide.Points)
					{
						tpOffsetMode = OffsetModeView.Points;
						tpPointsOffset = holder.TrailingPrice;
					}
					else
					{
						tpOffsetMode = OffsetModeView.Ticks;
						tpTicksOffset = holder.TrailingPrice;
					}
				}

				quantity = orderParameters.GetQuantity();
				// The model quantity is overwritten only when the panel supplies one.
				if (quantity.HasValue)
				{
					CurrentModel.Quantity = orderParameters.GetQuantity().Value;
				}

				// Expiry is copied only when an expiry label is in use and the request carries a
				// time.
				if (Utils.HasExpiryLabel)
				{
					if (orderParameters.GetExpireTime().HasValue)
					{
						ExpireDate = orderParameters.GetExpireTime().Value;
					}
				}

				ApplyColorsToChildren();
				RequestRedraw();
			}
			catch { }
		}

		/// <summary>
		/// SL/TP values are refreshed before the lot visibility changes.
		/// </summary>
		internal void SetLotsVisible(bool showLots)
		{
			if (tradeDetailsUc != null)
			{
				tradeDetailsUc.RefreshSlTp();
				tradeDetailsUc.UpdateLots(showLots);
			}
		}

		/// <summary>
		/// All three operands are the same Quantity, so lowest and highest both equal it. Checks
		/// run in order: minimum, maximum, step. The first failure's message is returned, or an
		/// empty string if all pass. A limit of zero or less skips that check; for example, minLot
		/// 1 with quantity 0.5 returns the minLotText message with "= 1".
		/// </summary>
		private string ValidateLots(double minLot, double maxLot, decimal lotStep, ScalperModel scalperWorkingSet)
		{
			double lowestLot = Math.Min(scalperWorkingSet.Quantity, Math.Min(scalperWorkingSet.Quantity, scalperWorkingSet.Quantity));
			double highestLot = Math.Max(scalperWorkingSet.Quantity, Math.Max(scalperWorkingSet.Quantity, scalperWorkingSet.Quantity));

			if (minLot > 0 && minLot > lowestLot)
			{
				return string.Format("{0} = {1}", minLotText, minLot);
			}

			if (maxLot > 0 && maxLot < highestLot)
			{
				return string.Format("{0} = {1}", Trading.Orders.LotLimits.QtyMoreMaxValueMessage, maxLot);
			}

			if (!Trading.Orders.LotLimits.IsMultipleOf((decimal)scalperWorkingSet.Quantity, lotStep)
				|| !Trading.Orders.LotLimits.IsMultipleOf((decimal)scalperWorkingSet.Quantity, lotStep)
				|| !Trading.Orders.LotLimits.IsMultipleOf((decimal)scalperWorkingSet.Quantity, lotStep))
			{
				return string.Format("{0} = {1}", Trading.Orders.LotLimits.WrongAmountMultiplicity, lotStep);
			}

			return string.Empty;
		}

		/// <summary>
		/// Same checks on a single quantity, but the minimum message uses WrongMinValue instead of
		/// minLotText.
		/// </summary>
		private string ValidateLots(double minLot, double maxLot, decimal lotStep, double quantity)
		{
			if (minLot > 0 && minLot > quantity)
			{
				return string.Format("{0} = {1}", Trading.Orders.LotLimits.WrongMinValue, minLot);
			}

			if (maxLot > 0 && maxLot < quantity)
			{
				return string.Format("{0} = {1}", Trading.Orders.LotLimits.QtyMoreMaxValueMessage, maxLot);
			}

			if (!Trading.Orders.LotLimits.IsMultipleOf((decimal)quantity, lotStep))
			{
				return string.Format("{0} = {1}", Trading.Orders.LotLimits.WrongAmountMultiplicity, lotStep);
			}

			return string.Empty;
		}
	}
}
