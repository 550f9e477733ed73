/*
 * Shows an existing order or position as a read-only summary (instrument, route, side, leverage,
 * quantity, market price) and lets the user edit its stop-loss and take-profit before sending an
 * OrderModifyRequest. The constructor reads the modify permissions, creates the controls and
 * registers in rowTops which rows this panel has. Populate then fills them from the order, and
 * UpdateControls stacks the registered rows top to bottom and sizes the panel. Quotes arrive
 * through newQuote and are marshalled to the UI thread, and Tick applies the pending price
 * refresh. SendModifyOrderAsync fills the request from the SL/TP control and panel state, sends it
 * under sendLock and then requests closing; OnOrderChanged takes the same lock so that order
 * updates wait for a send in flight.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LorbeVik.Cache.Orders;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using App.Trading.Protective;
using Bindings2;
using Controls2;
using Core2;
using Execution;
using Instruments2;
using OrderEntry2;
using Pricing;
using OrderSide = App.Alerts.OffsetType;
using Resources;
using Screens;
using DataEventHandler = TradeHistory.OrderEventHandler;
using QuoteMessageHandler = App.Alerts.QuoteMessageHandler;
// The SL/TP of an order or position (PositionBase.SlTpHolder), read off the order model.
using static Charting.OrderNames;

using HistoryRequests2;
namespace OrderEntry
{
	public partial class ModifyOrderPanel : AdvancedOrderEntry
	{
		/// <summary>
		/// Keys record which rows exist on this panel (AddStaticControls adds each with 0), and
		/// values hold the top y that UpdateControls computes for some rows. A row missing from the
		/// dictionary takes no vertical space. Dictionary.Add throws on a duplicate key, so a row
		/// can be registered only once.
		/// </summary>
		protected Dictionary<OrderPanelRow, int> rowTops = new Dictionary<OrderPanelRow, int>();
		/// <summary>
		/// Quick SL/TP parameters attached to every modify request; OnOrderChanged reports a fill
		/// or cancel only while requestState.IsSent() is false.
		/// </summary>
		protected QuickSlTpParams requestState = new QuickSlTpParams();
		/// <summary>
		/// Expiry in local time. DateTime.MinValue means none, and the value is converted to server
		/// time on sending only when it is neither MinValue nor Utils.GetEmptyDate().
		/// </summary>
		protected DateTime expireTime = DateTime.MinValue;
		/// <summary>
		/// Single-count semaphore shared by SendModifyOrderAsync, which holds it around the send,
		/// and OnOrderChanged, which takes it and releases it at once.
		/// </summary>
		protected SemaphoreSlim sendLock = new SemaphoreSlim(1);

		/// <summary>
		/// Backed by the cancelRequest field that the constructor sets; SendModifyOrderAsync copies
		/// it into each request.
		/// </summary>
		protected override CancelRequest CancelRequestObject
		{
			get{return cancelRequest;}
			set{cancelRequest = value;}
		}
		
		/// <summary>
		/// Read live from the order on every access; InitializeSLTPControl passes it to the
		/// protective SL/TP control.
		/// </summary>
		public override int Operation
		{
			get{return orderPosition.GetSide();}
		}
		
		/// <summary>
		/// Derived from the order's time in force; the setter discards its value, so the duration
		/// cannot be changed through this property.
		/// </summary>
		public override int Duration
		{
			get{return TimeInForce.GetDuration(orderPosition);}
			set{}
		}
		
		/// <summary>
		/// The instrument always comes from the order being modified; there is no setter.
		/// </summary>
		public override IInstrument SelectedSymbol
		{
			get{return orderPosition.GetInstrument();}
		}
		
		/// <summary>
		/// The account always comes from the order being modified; there is no setter.
		/// </summary>
		public override Account SelectedAccount
		{
			get{return orderPosition.GetAccount();}
		}
		
		public override DateTime ExpireTime
		{
			get{return expireTime;}
			set{expireTime = value;}
		}
		
		/// <summary>
		/// Raised with no arguments by RaiseCloseRequested, both after a send finishes
		/// (UnblockAndClose) and when OnOrderChanged finds the order filled or cancelled.
		/// </summary>
		public event RefreshHandler CloseRequested;
		
		/// <summary>
		/// Mirrors the product-type control's checkbox; when it is on for a position that may
		/// change product type, IsOrderValid also requires that control's numeric input to be
		/// enabled.
		/// </summary>
		public bool ProductTypeAllowed
		{
			get{return modifyProductTypeControl.ModifyQuantityChecked;}
			set{modifyProductTypeControl.ModifyQuantityChecked = value;}
		}
		
		protected ProductType ProductType
		{
			get{return modifyProductTypeControl.TargetProductType;}
		}
		
		protected double ProductTypeAmount
		{
			get{return modifyProductTypeControl.AvailableQuantity;}
		}

		/// <summary>
		/// The assignment order matters: orderPosition and isByGroup must be set before
		/// InitializeParamTables, jbInit and AddStaticControls, because all three read the order
		/// (permissions, SL/TP control choice, route mode, leverage, product category).
		/// </summary>
		public ModifyOrderPanel(OrderTypes.PositionBase baseOrderPosition, CancelRequest CancelRequestObject, bool isByGroup = false)
		{
			app = global::Charting.UserSession.Current;
			cancelRequest = CancelRequestObject;
			orderPosition = baseOrderPosition;
			// The panel's order state holds the order's instrument and product type, as the new-order entry's holds its own.
			OrderEntryState = new OrderBuilder(app);
			OrderEntryState.Instrument = baseOrderPosition.GetInstrument();
			OrderEntryState.ProductType = baseOrderPosition.ProductCategory;
			// isPosition selects the position branch throughout: order type, price source, layout
			// spacing, breakeven and market-price display.
			isPosition = baseOrderPosition is OrderTypes.Position2;
			this.isByGroup = isByGroup;

			// Reads the four modify permissions for this order, or for its group when isByGroup is
			// true.
			InitializeParamTables();

			DoubleBuffered = true;
			IsQuantityLocked = false;
			IsOrderTypeEnabled = false;
			// jbInit creates the controls and AddStaticControls adds them to mainGroupBox, so the
			// second would hit null controls if run first.
			jbInit();
			AddStaticControls();
			// Starting size only; UpdateControls later sets Height to the laid-out total.
			ClientSize = new Size(346, 637);
			IsAdvancedExpiryVisible = false;
			IsSkipConfirmation = true;
			IsSkipRiskWarning = false;
			IsOtherTradingAllowed = true;
		}
		
		public virtual void ModifyOrder(bool showConfirm = true)
		{}
		
		/// <summary>
		/// Uses the protective SL/TP control only when the order is a ProtectiveOrder and power of
		/// attorney is allowed for its instrument and account; every other case falls back to the
		/// base control. It runs from jbInit inside the constructor, so orderPosition must already
		/// be assigned.
		/// </summary>
		protected override void InitializeSLTPControl(SltpMode mode)
		{
			OrderTypes.ProtectiveOrder order = orderPosition as OrderTypes.ProtectiveOrder;
			
			if (order != null && TradeHistory.TradeAllowance.AllowPowerOfAttorney(orderPosition.GetInstrument(), orderPosition.GetAccount()))
			{
				// A managed order's protective orders are not edited here (the control shows nothing for it).
				ProtectiveOrdersMode orderMode = order.IsManaged ? ProtectiveOrdersMode.Hidden : ProtectiveOrdersMode.SlTpOnly;
				_slTpPanel = new ProtectiveSlTpControl(orderMode, mode);
				_slTpPanel.SL_ShowActivatingButton = false;
				_slTpPanel.Operation = Operation;
				// Parameter edits in the control are forwarded as order-parameter updates, and any
				// change in the control's layout re-runs UpdateControls, so the panel height
				// follows the control's height.
				_slTpPanel.OrderParamsChanged += RaiseUpdateOrderParams;
				_slTpPanel.LayoutChanged = UpdateControls;
				Controls.Add(_slTpPanel);
			}
			else
			{
				base.InitializeSLTPControl(mode);
			}
		}
		
		/// <summary>
		/// Copies SL/TP, overnight-execution flags, confirmation, block handler, quick SL/TP state,
		/// cancel request, expiry, advanced parameters and power of attorney into the request
		/// before sending. _slTpPanel is dereferenced first, so it must exist.
		/// </summary>
		protected async Task SendModifyOrderAsync(OrderModifyRequest data, bool showConfirm = true)
		{
			data.SlTpHolder = _slTpPanel.GetSlTpHolder();
			data.SetSlOvernightExecution(_slTpPanel.SlOvernightExecution);
			data.SetTpOvernightExecution(_slTpPanel.TpOvernightExecution);
			data.SetRequiresConfirmation(showConfirm);
			data.BlockHandler = SetBlocked;
			data.SetQuickSlTpParams(requestState);
			data.CancelRequest = CancelRequestObject;
			// Only a real date is converted to server time; either sentinel (MinValue or the empty
			// date) is sent unchanged, for example MinValue stays MinValue.
			data.SetExpireTime(ExpireTime != Utils.GetEmptyDate() && ExpireTime != DateTime.MinValue ? Charting.AppContext.Instance.GetSettings().ToServerTime(ExpireTime, global::Charting.UserSession.Current.DCache, false) : ExpireTime);
			data.AdvancedParameters = advancedParamList;
			// With a non-empty power-of-attorney combo, the selected ComboItem's value is sent,
			// and it must be a string or the cast throws; with no combo or no items, "-1" is sent.
			data.PowerOfAttorney = powerOfAttorney != null && powerOfAttorney.Items.Count > 0 ? (string)((Utils.ComboItem)powerOfAttorney.SelectedItem).value : "-1";

			// ReceivedBy is set only when the validation context allows it. An int in the
			// "panel.newOrderEntry.ReceivedBy" advanced parameter is used as given; a missing
			// parameter or a non-int value falls back to 8.
			if (OrderTypeAdvancedParams.IsReceivedByAvailable())
			{
				PropertyItem receivedByField = PropertyItem.Find(data.AdvancedParameters, "panel.newOrderEntry.ReceivedBy");
				if (receivedByField != null)
				{
					object res = receivedByField.Value;
					if (res is int)
					{
						var receivedby = (int)res;
						data.ReceivedBy = receivedby;
					}
					else
					{
						data.ReceivedBy = 8;
					}
				}
				else
				{
					data.ReceivedBy = 8;
				}
			}

			// The semaphore wait starts before the send and is awaited after it. The finally block
			// always releases it, unblocks the panel and raises CloseRequested, whether SendAsync
			// completes or throws.
			Task lockTask = sendLock.WaitAsync();
			try
			{
				await data.SendAsync();
				await lockTask;
			}
			finally
			{
				sendLock.Release();
				UnblockAndClose();
			}
		}
		
		/// <summary>
		/// Fills every display control and the SL/TP control from the order. For anything that is
		/// not a position, orderPosition must be a ProtectiveOrder, because order is dereferenced
		/// unguarded.
		/// </summary>
		public override void Populate()
		{
			OrderTypes.ProtectiveOrder order = orderPosition as OrderTypes.ProtectiveOrder;
			// A position always uses order type 10031; an order uses its own type. The same rule
			// is repeated for the SL/TP control's PriceType below.
			int orderType = isPosition ? 10031 : order.GetOrderType();
			// FindOrderType may return null, in which case advancedOrderType stays null and the
			// price and permission steps are skipped.
			advancedOrderType = global::Charting.UserSession.Current.OrderTypes.FindOrderType(orderType)?.CreateAdvanced();
			
			if (advancedOrderType != null)
			{
				advancedOrderType.UpdatePricesFromPosition(orderPosition);
				// Permissions are applied with IsEnabled equal to isByGroup.
				advancedOrderType.ApplyPermissions(orderPosition, new OrderValidationContext{IsEnabled = isByGroup});
			}
			
			RefreshAccountSymbolState();
			Subscribe();
			advancedParamList = null;
			// Seeds the market price from the last valid quote, so the field has a value before
			// newQuote delivers a fresh one.
			UpdateMarketPrice(orderPosition.GetInstrument().GetLastValidQuote(orderType));
			
			if (order != null)
			{
				// Converted from server to local time when the order has a real expiry; either
				// sentinel becomes MinValue, which SendModifyOrderAsync later sends unconverted.
				expireTime = order.GetExpireTime() != Utils.GetEmptyDate() && order.GetExpireTime() != DateTime.MinValue ? Charting.AppContext.Instance.GetSettings().ToLocalTime(order.GetExpireTime(), global::Charting.UserSession.Current.DCache) : DateTime.MinValue;
			}
			
			instrumentLabel.Text = CachedInstrument.FormatName(orderPosition.InstrumentRoute.DisplayName);
			string orderer = orderPosition.GetOrderNumber();

			// In group mode the number field shows the group id in place of the order number.
			if (isByGroup)
				orderer = orderPosition.GetGroupId().ToString();

			orderNumberValue.Text = orderer;
			routeNameLabel.Text = orderPosition.InstrumentRoute.RouteName;
			productTypeLabel.Text = CachedInstrument.FormatProductType(orderPosition.GetInstrument(), orderPosition.ProductCategory);
			// The side word (Buy/Sell, or Long/Short for a position), coloured by side below.
			orderTypeLabel.Text = orderPosition.GetDescription(false, isPosition, null);

			// Sides other than 10000 and 10001 leave the label's colour unchanged.
			if (orderPosition.GetSide() == 10000)
			{
				orderTypeLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.BuyColor;
			}
			else if (orderPosition.GetSide() == 10001)
			{
				orderTypeLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.SellColor;
			}
			
			// Uses the localized leverage format when the order has leverage, otherwise the N/A
			// text.
			leverageLabel.Text = (orderPosition.GetLeverage().HasValue)?
				string.Format(Charting.Localization2.Translate("controls.LeverageListControl.LeverageFormat"), orderPosition.GetLeverage().Value):
				Charting.Localization2.Translate("general.N_A");

			// Group members are fetched from the trading cache (positions or orders, matching this
			// object's kind) only when the order has a group id. The list is used only for the
			// group totals below; with isByGroup set but no group id it stays empty and both
			// totals become 0.
			List<OrderTypes.PositionBase> list = new List<OrderTypes.PositionBase>();

			if (orderPosition.HasGroupId())
			{
				if (isPosition)
				{
					list.AddRange(global::Charting.UserSession.Current.GetTradingCache().GetGroupPositions(orderPosition.GetGroupId()));
				}
				else
				{
					list.AddRange(global::Charting.UserSession.Current.GetTradingCache().GetGroupOrders(orderPosition.GetGroupId()));
				}
			}

			int productMult = Trading.Orders.LotLimits.GetProductMultiplier(orderPosition.InstrumentRoute);
			orderQuantity = orderPosition.GetQuantity();
			// The visible quantity is the display quantity when nonzero, otherwise the full
			// quantity, capped by the remaining quantity for an order or the quantity for a
			// position. Example: quantity 100, display 20, remaining 15 gives 15; display 0 and
			// remaining 40 gives min(40, 100) = 40.
			visibleQuantity = (order != null && order.GetDisplayQuantity() != 0d) ? order.GetDisplayQuantity() : orderPosition.GetQuantity();
			visibleQuantity = Math.Min((order != null) ? order.RemainingQuantity : orderPosition.GetQuantity(), visibleQuantity);

			// Group totals: every member adds its quantity, and only ProtectiveOrder members add a
			// display quantity. Members of 10 and 5 with display 2 and 0 give orderQuantity 15 and
			// visibleQuantity 2.
			if (isByGroup)
			{
				orderQuantity = 0;
				visibleQuantity = 0;

				for (int i = 0; i < list.Count; i++)
				{
					orderQuantity += list[i].GetQuantity();
					var tmpOrder = list[i] as OrderTypes.ProtectiveOrder;
					if (tmpOrder != null)
						visibleQuantity += tmpOrder.GetDisplayQuantity();
				}
			}

			orderAmountValue.Text = FormatQuantity(orderQuantity, Charting.AppContext.Instance.GetSettings());
			StopLossValue = (decimal)(Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? orderQuantity : orderQuantity * productMult);
			StopLossValue = (decimal)(Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? visibleQuantity : visibleQuantity * productMult);
			PopulateAdvancedControls();
			// These three flags feed UpdateControls, ValidateSltpParams and the SL/TP control's
			// layout. Care mode depends on the FUNCTION_SLTP permission for the order's account.
			isSlAllowed = Utils.IsStopLossAllowed(orderPosition.InstrumentRoute, orderPosition.GetAccount());
			isTpAllowed = Utils.IsTakeProfitAllowed(orderPosition.InstrumentRoute, orderPosition.GetAccount());
			IsCareModeEnabled = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", (object)orderPosition != null && orderPosition.GetAccount() != null ? orderPosition.GetAccount() : null);
			
			// The control gets account, instrument, price type and quantity from the order. SL and
			// TP both start from the order's price through Utils.ValueOrDefault with 0 as the
			// default. The order's own SlTpHolder is assigned last.
			if (_slTpPanel != null)
			{
				_slTpPanel.Account = orderPosition.GetAccount();
				_slTpPanel.CurrentOrder = orderPosition.GetInstrument();
				_slTpPanel.PriceType = !isPosition ? order.GetOrderType() : 10031;
				_slTpPanel.Quantity = (decimal)orderPosition.GetQuantity();
				_slTpPanel.SlValue = (decimal)Utils.ValueOrDefault(orderPosition.GetPrice(), 0d);
				_slTpPanel.TpValue = (decimal)Utils.ValueOrDefault(orderPosition.GetPrice(), 0d);
				_slTpPanel.OrderPosition = orderPosition;

				if (isPosition)
				{
					// Breakeven applies only to positions; its visibility follows the localizer's
					// hidden key.
					_slTpPanel.IsBreakevenVisible = !Localizer.IsHidden("panel.newOrderEntry.breakeven");
					_slTpPanel.BreakevenPrice = Utils.GetBreakevenPrice((OrderTypes.Position2)(object)orderPosition);
				}

				_slTpPanel.SlTpState = orderPosition.SlTpHolder;
			}
			
			// For a Position2 the side is first swapped between 10000 and 10001, so a position and
			// an order with the same side get opposite colours. A resulting 10001 picks BuyColor;
			// any other value picks SellColor.
			if ((orderPosition is OrderTypes.Position2 ? orderPosition.GetSide() == 10000 ? 10001 : 10000 : orderPosition.GetSide()) == 10001)
			{
				marketPriceValue.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.BuyColor;
			}
			else
			{
				marketPriceValue.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.SellColor;
			}
		}
		
		/// <summary>
		/// Adds 9 px to the base panel height when there is one, so 120 becomes 129; a null height
		/// stays null.
		/// </summary>
		protected override AdvancedPanelSettings GetAdvancedPanelSettings()
		{
			var ret = base.GetAdvancedPanelSettings();

			int? tmpheight = ret.PanelHeight;
			ret.PanelHeight = tmpheight.HasValue ? tmpheight.GetValueOrDefault() + 9 : (int?)null;

			return ret;
		}
		
		/// <summary>
		/// Only level-1 quote messages go past the base handling. quoteChanged tells Tick to
		/// refresh the position price. The synchronous Invoke runs UpdateMarketPrice on the UI
		/// thread and blocks the caller until it finishes; before the handle exists the flag is
		/// still set, but the label is not updated.
		/// </summary>
		public override void newQuote(QuoteMessage message)
		{
			base.newQuote(message);
			if (message == null || !(message is Quote1Message)) return;

			quoteChanged = true;
			if (Created) Invoke(new QuoteMessageHandler(UpdateMarketPrice), message);
		}
		
		/// <summary>
		/// Called from Tick after a quote; for positions only, it moves the SL value back to the
		/// position's price, using 0 as the Utils.ValueOrDefault default.
		/// </summary>
		void RefreshPositionPrice()
		{
			if (_slTpPanel == null) return;
			if (!isPosition) return;
			_slTpPanel.SlValue = (decimal)Utils.ValueOrDefault(orderPosition.GetPrice(), 0.0);
		}

		/// <summary>
		/// Order type is 0 for anything that is not a ProtectiveOrder. The parameter table is
		/// applied on the UI thread of ComboBoxHelper.UiThreadControl. Any exception is only
		/// logged, so on failure the controls keep their previous state.
		/// </summary>
		protected override void UpdateInterface(DefaultValueUpdate updateToDefaultValue)
		{
			try
			{
				int orderType = (orderPosition as OrderTypes.ProtectiveOrder)?.GetOrderType() ?? 0;

				if (ComboBoxHelper.UiThreadControl.InvokeRequired)
				{
					ComboBoxHelper.UiThreadControl.Invoke(new Action(() => { ApplyControlsParamsTable(CreateParamSettings(orderPosition.GetAccount().ToString(), orderPosition.GetInstrument(), orderType, orderPosition.ProductCategory), updateToDefaultValue); }));
				}
				else
				{
					ApplyControlsParamsTable(CreateParamSettings(orderPosition.GetAccount().ToString(), orderPosition.GetInstrument(), orderType, orderPosition.ProductCategory), updateToDefaultValue);
				}
			}
			catch (Exception ex)
			{
				Utils.LogError("OrderEntryBase::UpdateInterface() erro: " + ex.Message);
			}
		}
		
		public override void UpdateControls()
		{
			((DataCacheBusinessObject)orderPosition.GetAccount()).DataCache?.Rules.isAllowedForMyUser("FUNCTION_POSITIONSADMIN");
			// Positions use x 177 and a 28 px step; orders use x 123 for inputs, x 120 for labels
			// and a 31 px step. The header rows below always advance by 28, whatever yStep is.
			int controlValueXloc = isPosition ? 177 : 123;
			int controlXloc = isPosition ? 177 : 120;
			int top = 11;
			int yStep = isPosition ? 28 : 31;
			// Rows are stacked top to bottom in a fixed order; only rows registered in rowTops by
			// AddStaticControls or elsewhere take space, and for some rows the computed top is
			// stored back for later lookup. The rows the subclasses add (ModifyOrderPanel2's order
			// type, market price, duration and bind-to, ModifyOrderPanel3's created time and SL)
			// get their tops here too; their UpdateControls places their controls there.
			void PlaceRow(OrderPanelRow row, int step)
			{
				if (rowTops.ContainsKey(row))
				{
					rowTops[row] = top;
					top += step;
				}
			}
			if(rowTops.ContainsKey(OrderPanelRow.OrderNumber))
			{
				orderNumberValue.Location = new Point(controlXloc, top);
				orderNumberLabel.Location = new Point(9, top);
				orderNumberLabel.Height = 22;
				top += 28;
			}
			if (rowTops.ContainsKey(OrderPanelRow.Instrument))
			{
				instrumentLabel.Location = new Point(controlXloc, top);
				instrumentLabelLbl.Location = new Point(9, top);
				instrumentLabelLbl.Height = 22;
				top += 28;
			}
			if(rowTops.ContainsKey(OrderPanelRow.Route))
			{
				routeNameLabel.Location = new Point(controlXloc, top);
				routeNameLabelLbl.Location = new Point(9, top);
				routeNameLabelLbl.Height = 22;
				top += 28;
			}
			// The account row only reserves its top and height here; no control is positioned for
			// it.
			if (rowTops.ContainsKey(OrderPanelRow.Account))
			{
				rowTops[OrderPanelRow.Account] = top;
				top += 28;
			}
			if(rowTops.ContainsKey(OrderPanelRow.ProductType))
			{
				productTypeLabel.Location = new Point(controlXloc, top);
				productTypeLabelLbl.Location = new Point(9, top);
				productTypeLabelLbl.Height = 22;
				top += 28;
			}
			PlaceRow(OrderPanelRow.OrderType, 28);
			// The step after the operation row is 28 when a leverage row follows; otherwise it is
			// yStep for a position and yStep + 8 (39) for an order. Example for an order with
			// order number, instrument and operation rows only: tops 11, 39, 67, then top becomes
			// 106.
			if(rowTops.ContainsKey(OrderPanelRow.Operation))
			{
				orderTypeLabel.Location = new Point(controlXloc, top);
				orderTypeLabelLbl.Location = new Point(9, top);
				orderTypeLabelLbl.Height = 22;
				if(rowTops.ContainsKey(OrderPanelRow.Leverage))
					top += 28;
				else
					top += isPosition ? yStep : yStep + 8;
			}
			if(rowTops.ContainsKey(OrderPanelRow.Leverage))
			{
				leverageLabel.Location = new Point(controlXloc, top);
				leverageLabelLbl.Location = new Point(9, top);
				leverageLabelLbl.Height = 22;
				top += yStep;
			}
			PlaceRow(OrderPanelRow.Created, yStep);
			PlaceRow(OrderPanelRow.MarketPrice, yStep);
			
			if(rowTops.ContainsKey(OrderPanelRow.PowerOfAttorney))
			{
				powerOfAttorney.Location = new Point(controlValueXloc, top);
				powerOfAttorneyLbl.Location = new Point(9, top);
				powerOfAttorneyLbl.Height = 22;
				rowTops[OrderPanelRow.PowerOfAttorney] = top;
				top += yStep;
			}

			if (rowTops.ContainsKey(OrderPanelRow.Amount))
			{
				orderAmountValue.Location = new Point(controlValueXloc, top);
				orderAmountLbl.Location = new Point(9, top);
				orderAmountLbl.Height = 22;
				rowTops[OrderPanelRow.Amount] = top;
				top += yStep;
			}

			// The disclosed-quantity row shows only when it is registered, its checkbox is enabled
			// and no position is open; in every other case both controls are hidden and the row
			// takes no space.
			if (rowTops.ContainsKey(OrderPanelRow.DisclosedQuantity) && checkBoxDisplayQuantity.Enabled && !IsPositionOpen)
			{
				displayQuantityTitle.Visible = checkBoxDisplayQuantity.Visible = true;

				displayQuantityTitle.Location = new Point(9, top);
				displayQuantityTitle.Height = 22;
				rowTops[OrderPanelRow.DisclosedQuantity] = top;
				top += yStep;
			}
			else
			{
				displayQuantityTitle.Visible = checkBoxDisplayQuantity.Visible = false;
			}
			
			// Price and stop price rows only reserve their tops here; no control is moved for them
			// in this method.
			if (rowTops.ContainsKey(OrderPanelRow.Price))
			{
				rowTops[OrderPanelRow.Price] = top;
				top += yStep;
			}
			
			if (rowTops.ContainsKey(OrderPanelRow.StopPrice))
			{
				rowTops[OrderPanelRow.StopPrice] = top;
				top += yStep;
			}
			PlaceRow(OrderPanelRow.SL, yStep);

			// Every panel except ModifyOrderPanel3 arranges the advanced parameter controls after
			// the SL row; ModifyOrderPanel3 arranges them after the comment row instead.
			if (!(this is ModifyOrderPanel3))
			{
				ArrangeParamControls(controlValueXloc - 9 - 3, 200, 25, 8, 9, ref top);
			}

			if (rowTops.ContainsKey(OrderPanelRow.Validity))
			{
				rowTops[OrderPanelRow.Validity] = top;
				top += yStep;
			}
			PlaceRow(OrderPanelRow.Duration, yStep);
			
			if (rowTops.ContainsKey(OrderPanelRow.ExpirationDate))
			{
				rowTops[OrderPanelRow.ExpirationDate] = top;
				top += yStep + 2;
			}
			PlaceRow(OrderPanelRow.BindTo, yStep);

			if (rowTops.ContainsKey(OrderPanelRow.Comment))
			{
				rowTops[OrderPanelRow.Comment] = top;
				top += yStep + 6;
			}
			
			if (this is ModifyOrderPanel3)
			{
				ArrangeParamControls(controlValueXloc - 9 - 3, 200, 25, 8, 9, ref top);
			}
			// The group box is sized to its rows plus 2 px. The sections below it stack from 6 px
			// under its bottom, each adding its height only when shown.
			mainGroupBox.Height = top + 2;

			top = mainGroupBox.Bottom + 6;
			
			// The product-type section appears only on ModifyOrderPanel3 and only when a change of
			// product type is allowed for the position; for an order the cast yields null.
			if (this is ModifyOrderPanel3 && TradeHistory.TradeAllowance.GetProductTypeModifyState(orderPosition as OrderTypes.Position2).IsAllowed)
			{
				modifyProductTypeControl.Bounds = new Rectangle(0, top, Width, yStep);
				modifyProductTypeControl.LayoutControls(9, controlValueXloc - 9 - 3, controlValueXloc - 3, 200, 25, 8);
				modifyProductTypeControl.Visible = true;
				top += modifyProductTypeControl.Height;
			}
			else
			{
				modifyProductTypeControl.Visible = false;
			}
			
			// On ModifyOrderPanel3 with power of attorney enabled, the label and combo are moved
			// to y 0 inside their own panel, overriding any position set in the group-box row
			// above.
			if (global::OrderTypes.PowerOfAttorneyService.IsPowerOfAttorneyEnabled() && this is ModifyOrderPanel3)
			{
				powerOfAttorneyPanel.Bounds = new Rectangle(0, top, Width, yStep);
				powerOfAttorneyPanel.Visible = true;
				powerOfAttorneyLbl.Location = new Point(9, 0);
				powerOfAttorneyLbl.Height = 22;
				powerOfAttorneyLbl.Width = 98;
				powerOfAttorney.Location = new Point(controlXloc - 3, 0);
				powerOfAttorney.Width = 200;
				top += yStep + 5;
			}
			else{
				powerOfAttorneyPanel.Visible = false;
			}
			
			if(_slTpPanel != null)
			{
				// Bounds start with height 0, and top then advances by whatever Height the control
				// has after its own UpdateControls.
				_slTpPanel.Bounds = new Rectangle(0, top, Width, 0);
				_slTpPanel.UpdateControls(isSltpEditable, IsCareModeEnabled, isSlAllowed, isTpAllowed, 9, controlValueXloc - 9 - 3, controlValueXloc - 3, 200, 25, 8);
				top += _slTpPanel.Height;	
			}
			
			careCommentLabel.Visible = careCommentTextBox.Visible = IsCareCommentVisible;
			
			// The care comment row adds an 8 px gap and then 33 px.
			if(IsCareCommentVisible)
			{
				top += 8;
				careCommentLabel.Bounds = new Rectangle(9, top, 98, 25);
				careCommentTextBox.Bounds = new Rectangle(controlXloc, top, 200, 25);
				top += 33;
			}
			
			// The final total becomes the panel height, and listeners are told of the new size.
			Height = top;
			RaiseHeightChanged2(new Size(Width, top));
		}
		
		public override void Localize()
		{
			instrumentLabelLbl.Text = Charting.Localization2.Translate("screen.modifyOrder.instrument");
			routeNameLabelLbl.Text = Charting.Localization2.Translate("screen.modifyOrder.route");
			orderTypeLabelLbl.Text = Charting.Localization2.Translate("screen.modifyOrder.operation");
			leverageLabelLbl.Text = Charting.Localization2.Translate("screen.modifyOrder.leverage");
			orderAmountLbl.Text = Charting.Localization2.Translate("screen.modifyOrder.amount");
			displayQuantityTitle.Text = Charting.Localization2.Translate("screen.modifyOrder.disclosedQty");
			marketPriceText.Text = Charting.Localization2.Translate("screen.modifyOrder.market_price");

			mainGroupBox.Text = Charting.Localization2.Translate("screen.modifyOrder.Main parameters");
			// The power-of-attorney label gets a trailing colon on every panel except
			// ModifyOrderPanel3.
			powerOfAttorneyLbl.Text = Charting.Localization2.Translate("panel.newOrderEntry.PowerOfAttorney") + (this is ModifyOrderPanel3 ? "" : ":");
			
			if (_slTpPanel != null)
			{
				_slTpPanel.Localize();
			}

			modifyProductTypeControl?.Localize();
			TooltipTypes.ToolTipR.Instance().SetToolTip(powerOfAttorney, Charting.Localization2.Translate("panel.newOrderEntry.PowerOfAttorney.descr"), false, false);
		}
		
		/// <summary>
		/// quoteChanged is set on the quote path and cleared here, so several quotes between two
		/// ticks cause one refresh.
		/// </summary>
		public override void Tick()
		{
			if (_slTpPanel != null) _slTpPanel.Tick();
			if (quoteChanged)
			{
				RefreshPositionPrice();
				quoteChanged = false;
			}

			modifyProductTypeControl?.CheckQuantity();
		}
		
		/// <summary>
		/// Returns the control's CheckSLTPOrderParams result only when the control exists and SL,
		/// TP or SL/TP editing is allowed; otherwise it returns null.
		/// </summary>
		public string ValidateSltpParams()
		{
			if(_slTpPanel != null)
			{
				if(isSlAllowed || isTpAllowed || isSltpEditable)
				{
					return _slTpPanel.CheckSLTPOrderParams();
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Valid requires valid lots, a correct disclosed quantity when that field is shown and
		/// enabled, and the product-type input when it applies. With an SL/TP control, it also
		/// requires non-empty care comment text when that is visible and correct SL/TP values when
		/// they are enabled; an enabled SL with a bad value fails even if everything else passes.
		/// </summary>
		public bool IsOrderValid()
		{
			bool flag = !Localizer.IsHidden("screen.modifyOrder.disclosedQty") && checkBoxDisplayQuantity.Enabled;
			if (flag)
			{
				// Disclosed-quantity validation touches controls, so it runs on the UI thread.
				if (InvokeRequired)
				{
					Invoke(new Action(UpdateDisclosedValidation));
				}
				else
				{
					UpdateDisclosedValidation();
				}
			}
			bool result = lotsInput != null && lotsInput.IsValid && (disclosedQtyNumeric.CorrectValue || !flag);

			OrderTypes.Position2 position = orderPosition as OrderTypes.Position2;
			if (position != null && ProductTypeAllowed && TradeHistory.TradeAllowance.GetProductTypeModifyState(position).IsAllowed)
			{
				result = result && modifyProductTypeControl.IsNumericEnabled;
			}

			if (_slTpPanel == null)
			{
				return result;
			}

			return (!IsCareCommentVisible || careCommentTextBox.Text.Length != 0)
				&& ((result
						 && (!_slTpPanel.IsSlEnabled || _slTpPanel.IsSlCorrectValue)
						 && (!_slTpPanel.IsTpEnabled || _slTpPanel.IsTpCorrectValue)
					 )
					);
		}
		
		/// <summary>
		/// Sends immediately and without confirmation only when SL or TP is selected; otherwise
		/// only the control's state changes. Overnight-execution flags are set for positions only.
		/// </summary>
		public void ApplyQuickSltp(QuickSlTpParams isQuickSLTPParams, double offset)
		{
			// The holder BuildSltpParams makes is the control's state, so the control takes its
			// kinds (a price) along with its values.
			OrderTriggerState slTp = BuildSltpParams(orderPosition, isQuickSLTPParams.IsSlSelected(), isQuickSLTPParams.IsTpSelected(), offset);
			_slTpPanel.SlTpState = slTp;
			var position = orderPosition as OrderTypes.Position2;

			if (position != null)
			{
				_slTpPanel.SlOvernightExecution = ModifyOrderScreen.GetSltpAllowed(true, position, slTp);
				_slTpPanel.TpOvernightExecution = ModifyOrderScreen.GetSltpAllowed(false, position, slTp);
			}
			
			if(isQuickSLTPParams.IsSlSelected() || isQuickSLTPParams.IsTpSelected()) ModifyOrder(false);
		}
		
		/// <summary>
		/// The permissions dictionary must contain all four keys, or the indexer throws
		/// KeyNotFoundException.
		/// </summary>
		void InitializeParamTables()
		{
			Dictionary<String, Boolean> dict = TradeHistory.TradeAllowance.GetModifyPermissions(orderPosition, isByGroup);
			allowModifyOrderType = dict["allowModifyOrderType"];
			allowModifyAmount = dict["allowModifyAmount"];
			allowModifyPrice = dict["allowModifyPrice"];
			allowModifyTif = dict["allowModifyTif"];
		}
		
		/// <summary>
		/// Bid and ask spreads come only from a Quote1Message and stay 0 for any other message. A
		/// position shows its current price or N/A; an order shows the bid for side 10001 and the
		/// ask otherwise, so a non-level-1 message shows a formatted 0.
		/// </summary>
		void UpdateMarketPrice(QuoteMessage message)
		{
			if (message == null) return;
			
			double bidSpread = 0, askSpread = 0;
			
			if (message is Quote1Message) // a level-1 quote (the QUOTE1 message code)
			{
				Quote1Message quoteMessage = (Quote1Message)message;
				
				bidSpread = quoteMessage.BidSpread(orderPosition.GetAccount(), orderPosition.InstrumentRoute, true);
				askSpread = quoteMessage.AskSpread(orderPosition.GetAccount(), orderPosition.InstrumentRoute, true);
			}
			
			OrderTypes.Position2 position = orderPosition as OrderTypes.Position2;
			if (position != null)
			{
				// A position with no current price (HasQuote: none applied from a quote yet), or a NaN
				// one, shows N/A in place of a number.
				if (position.HasQuote && !double.IsNaN(((OrderTypes.PositionBase)position).GetCurrentPrice()))
				{
					marketPriceValue.Text = ((OrderTypes.PositionBase)position).GetInstrument().formatPrice(((OrderTypes.PositionBase)position).GetCurrentPrice(), true);
				}
				else
				{
					marketPriceValue.Text = Charting.Localization2.Translate("general.N_A");
				}
			}
			else
			{
				if (orderPosition.GetSide() == 10001)
				{
					marketPriceValue.Text = orderPosition.InstrumentRoute.formatPrice(bidSpread, true);
				}
				else
				{
					marketPriceValue.Text = orderPosition.InstrumentRoute.formatPrice(askSpread, true);
				}
			}
		}
		
		/// <summary>
		/// Paineis das caixas de agrupamento de campos de tela.
		/// </summary>
		protected virtual void jbInit()
		{
			// Most value labels are created but not added here; AddStaticControls puts them into
			// mainGroupBox, and only for the rows it registers.
			InitializeComponents();
			marketPriceValue = new AdvancedLabel();
			mainGroupBox = new GroupPanel();
			mainGroupBox.AutoSize = false;
			mainGroupBox.Location = new Point(0, 0);
			mainGroupBox.Name = "mainGroupBox";
			mainGroupBox.Padding = new Padding(0, 0, 0, 8);
			mainGroupBox.Size = new Size(342, 252);
			mainGroupBox.TabIndex = 34;
			mainGroupBox.Text = "Main parameters";
			Controls.Add(mainGroupBox);
			modifyProductTypeControl = new ModifyProductTypeControl();
			modifyProductTypeControl.AutoSize = false;
			modifyProductTypeControl.Name = "modifyProductTypeControl";
			modifyProductTypeControl.Padding = new Padding(0, 0, 0, 8);
			modifyProductTypeControl.TabIndex = 34;
			modifyProductTypeControl.Text = "modifyProductType";
			Controls.Add(modifyProductTypeControl);
			powerOfAttorneyPanel = new GroupPanel();
			powerOfAttorneyPanel.AutoSize = false;
			powerOfAttorneyPanel.Location = new Point(0, 0);
			powerOfAttorneyPanel.Name = "powerOfAttorneyPanel";
			powerOfAttorneyPanel.Padding = new Padding(0, 0, 0, 8);
			powerOfAttorneyPanel.Size = new Size(342, 252);
			powerOfAttorneyPanel.TabIndex = 34;
			powerOfAttorneyPanel.Text = "powerOfAttorney";
			Controls.Add(powerOfAttorneyPanel);
			marketPriceText = new AdvancedLabel();
			marketPriceText.CustomBackColor = Color.Empty;
			marketPriceText.CustomForeColor = Color.Empty;
			marketPriceText.CustomShadowColor = Color.Empty;
			marketPriceText.Location = new Point(3, 110);
			marketPriceText.Name = "marketPriceLabel";
			marketPriceText.ShowToolTip = false;
			marketPriceText.Size = new Size(100, 25);
			marketPriceText.TabIndex = 9;
			marketPriceText.Text = "NameMarketPrice";
			marketPriceText.TextAlign = ContentAlignment.MiddleLeft;
			marketPriceText.TextAlignment = StringAlignment.Near;
			marketPriceText.TextLineAlignment = StringAlignment.Center;
			routeNameLabelLbl = new AdvancedLabel();
			routeNameLabelLbl.ShowToolTip = false;
			routeNameLabelLbl.Size = new Size(100, 25);
			routeNameLabelLbl.Text = "routeName";
			routeNameLabelLbl.TextAlign = ContentAlignment.MiddleLeft;
			routeNameLabelLbl.TextAlignment = StringAlignment.Near;
			routeNameLabelLbl.TextLineAlignment = StringAlignment.Center;
			orderNumberValue = new AdvancedLabel();
			orderNumberValue.Name = "orderNumberValue";
			orderNumberValue.ShowToolTip = false;
			orderNumberValue.Size = new Size(220, 25);
			orderNumberValue.Text = "<Instrument>";
			orderNumberValue.TextAlign = ContentAlignment.MiddleLeft;
			orderNumberValue.TextAlignment = StringAlignment.Near;
			orderNumberValue.TextLineAlignment = StringAlignment.Center;
			orderNumberLabel = new AdvancedLabel();
			orderNumberLabel.Name = "orderNumberLabel";
			orderNumberLabel.ShowToolTip = false;
			orderNumberLabel.Size = new Size(100, 25);
			orderNumberLabel.Text = "Order number";
			orderNumberLabel.TextAlign = ContentAlignment.MiddleLeft;
			orderNumberLabel.TextAlignment = StringAlignment.Near;
			orderNumberLabel.TextLineAlignment = StringAlignment.Center;
			orderTypeLabelLbl = new AdvancedLabel();
			orderTypeLabelLbl.Name = "operationLabel";
			orderTypeLabelLbl.ShowToolTip = false;
			orderTypeLabelLbl.Size = new Size(100, 25);
			orderTypeLabelLbl.Text = "NameOperation";
			orderTypeLabelLbl.TextAlign = ContentAlignment.MiddleLeft;
			orderTypeLabelLbl.TextAlignment = StringAlignment.Near;
			orderTypeLabelLbl.TextLineAlignment = StringAlignment.Center;
			leverageLabelLbl = new AdvancedLabel();
			leverageLabelLbl.Name = "leverageLabel";
			leverageLabelLbl.ShowToolTip = false;
			leverageLabelLbl.Size = new Size(100, 25);
			leverageLabelLbl.Text = "Leverage";
			leverageLabelLbl.TextAlign = ContentAlignment.MiddleLeft;
			leverageLabelLbl.TextAlignment = StringAlignment.Near;
			leverageLabelLbl.TextLineAlignment = StringAlignment.Center;
			productTypeLabel = new AdvancedLabel();
			productTypeLabel.CustomBackColor = Color.Empty;
			productTypeLabel.CustomForeColor = Color.Empty;
			productTypeLabel.CustomShadowColor = Color.Empty;
			productTypeLabel.Location = new Point(119, 44);
			productTypeLabel.Name = "productTypeValue";
			productTypeLabel.ShowToolTip = false;
			productTypeLabel.Size = new Size(200, 25);
			productTypeLabel.TabIndex = 30;
			productTypeLabel.Text = "productTypeValue";
			productTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
			productTypeLabel.TextAlignment = StringAlignment.Near;
			productTypeLabel.TextLineAlignment = StringAlignment.Center;
			instrumentLabel = new AdvancedLabel();
			instrumentLabel.WordWrap = false;
			instrumentLabel.Width = 200;
			routeNameLabel = new AdvancedLabel();
			routeNameLabel.WordWrap = false;
			orderTypeLabel = new AdvancedLabel();
			leverageLabel = new AdvancedLabel();
			orderAmountValue = new AdvancedLabel();
			// Creates the SL/TP control during construction, so it exists before Populate and
			// UpdateControls run.
			InitializeSLTPControl(SLTPMode);
			((UserControl)careCommentTextBox).TextChanged += OnCareCommentTextChanged;
			Controls.Add(careCommentLabel);
			Controls.Add(careCommentTextBox);
		}
		
		/// <summary>
		/// The order of registration is irrelevant; UpdateControls decides the vertical order. The
		/// route, leverage, disclosed-quantity and product-type rows are conditional; the others
		/// are always registered.
		/// </summary>
		protected virtual void AddStaticControls()
		{
			mainGroupBox.Controls.Add(instrumentLabelLbl);
			mainGroupBox.Controls.Add(instrumentLabel);
			rowTops.Add(OrderPanelRow.Instrument, 0);
			
			if (!orderPosition.InstrumentRoute.IsHideRouteMode)
			{
				mainGroupBox.Controls.Add(routeNameLabel);
				mainGroupBox.Controls.Add(routeNameLabelLbl);
				rowTops.Add(OrderPanelRow.Route, 0);
			}
			
			mainGroupBox.Controls.Add(orderTypeLabelLbl);
			mainGroupBox.Controls.Add(orderTypeLabel);
			rowTops.Add(OrderPanelRow.Operation, 0);
			
			if (orderPosition.GetLeverage().HasValue)
			{
				mainGroupBox.Controls.Add(leverageLabelLbl);
				mainGroupBox.Controls.Add(leverageLabel);
				rowTops.Add(OrderPanelRow.Leverage, 0);
			}
			
			mainGroupBox.Controls.Add(orderNumberLabel);
			mainGroupBox.Controls.Add(orderNumberValue);
			rowTops.Add(OrderPanelRow.OrderNumber, 0);
			
			mainGroupBox.Controls.Add(orderAmountLbl);
			rowTops.Add(OrderPanelRow.Amount, 0);
			
			if (!Localizer.IsHidden("screen.modifyOrder.disclosedQty"))
			{
				mainGroupBox.Controls.Add(displayQuantityTitle);
				rowTops.Add(OrderPanelRow.DisclosedQuantity, 0);
			}
			
			// The product type row is shown only for a product type other than the default
			// (General, the enum's zero value).
			if (orderPosition.ProductCategory != ProductType.General)
			{
				mainGroupBox.Controls.Add(productTypeLabelLbl);
				mainGroupBox.Controls.Add(productTypeLabel);
				rowTops.Add(OrderPanelRow.ProductType, 0);
			}
		}
		
		/// <summary>
		/// A new context is built on every read, reflecting the panel's current lock, visibility
		/// and care-mode flags. It is inactive and carries advancedParamList as its legs.
		/// </summary>
		protected override OrderValidationContext OrderTypeAdvancedParams
		{
			get 
			{ 
				OrderValidationContext param = new OrderValidationContext{Request = orderPosition.GetInstrument(), TradingAccount = orderPosition.GetAccount(), Operation = orderPosition.GetSide(), IsActive = false, Legs = advancedParamList};
				param.SetQuantityLocked(IsQuantityLocked);
				param.SetAdvancedQuantityVisible(IsAdvancedQuantityVisible);
				param.SetAdvancedPriceVisible(IsAdvancedPriceVisible);
				param.SetPriceLocked(IsPriceLocked);
				param.SetCareModeEnabled(IsCareModeEnabled);
				param.SetPanelType(OrderEntryPanelType);
				return param;
			}
		}
		
		/// <summary>
		/// Formata a quantidade
		/// </summary>
		string FormatQuantity(double OrderAllAmount, SessionSettings settings)
		{
			double quantity = 0;
			
			if (!settings.IsQuantityInLots)
			{
				// In units mode, lots are multiplied by the lot size. The double-to-decimal cast
				// rounds to 15 significant digits, so 3 × 0.1 (0.30000000000000004) becomes 0.3.
				quantity = (double)(double)(decimal)(orderQuantity * orderPosition.GetInstrument().LotSize);
			}
			else
			{
				quantity = orderQuantity;
			}
			
			// Formatted by LotLimits.FormatVolume when the order has a route; otherwise plain
			// ToString.
			if (orderPosition != null && orderPosition.GetRoute() != null)
			{
				return Trading.Orders.LotLimits.FormatVolume(orderPosition.InstrumentRoute, quantity, settings.IsQuantityInLots, orderPosition.ProductCategory);
			}
			
			return quantity.ToString();
		}
		
		/// <summary>
		/// Passed to each request as its BlockHandler. It does nothing before the handle exists and
		/// re-runs itself on the UI thread when called from elsewhere.
		/// </summary>
		private void SetBlocked(bool block)
		{
			if (!IsHandleCreated) return;
			
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(() => { SetBlocked(block); return; }));
				return;
			}
			
			isBlocked = block;
			mainGroupBox.Enabled = !block;
			_slTpPanel.Enabled = !block;
		}
		
		/// <summary>
		/// The panel is unblocked before CloseRequested fires.
		/// </summary>
		protected void UnblockAndClose()
		{
			SetBlocked(false);
			RaiseCloseRequested();
		}
		
		/// <summary>
		/// Reapplies theme colours; the side colouring follows the same rule as Populate, and
		/// Refresh repaints afterwards.
		/// </summary>
		public virtual void ThemeChanged()
		{			
			BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			
			marketPriceValue.CustomShadowColor = AppContext2.Instance.ThemeColors.Colors.ContentShadowColor;
			orderNumberValue.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			orderNumberValue.CustomShadowColor = AppContext2.Instance.ThemeColors.Colors.ContentShadowColor;
			orderAmountValue.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			orderAmountValue.CustomShadowColor = AppContext2.Instance.ThemeColors.Colors.ContentShadowColor;
			productTypeLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			productTypeLabel.CustomShadowColor = AppContext2.Instance.ThemeColors.Colors.ContentShadowColor;
			
			productTypeLabelLbl.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			productTypeLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			
			if (orderPosition != null)
			{
				if (orderPosition.GetSide() == 10000)
				{
					orderTypeLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.BuyColor;
				}
				else if (orderPosition.GetSide() == 10001)
				{
					orderTypeLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.SellColor;
				}
			}
			
			orderTypeLabel.CustomShadowColor = AppContext2.Instance.ThemeColors.Colors.ContentShadowColor;
			instrumentLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			instrumentLabel.CustomShadowColor = AppContext2.Instance.ThemeColors.Colors.ContentShadowColor;
			routeNameLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			routeNameLabel.CustomShadowColor = AppContext2.Instance.ThemeColors.Colors.ContentShadowColor;
			orderNumberValue.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			orderNumberLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			instrumentLabelLbl.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			instrumentLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			routeNameLabelLbl.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			routeNameLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			orderTypeLabelLbl.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			orderTypeLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			leverageLabelLbl.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			leverageLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
			
			if (_slTpPanel != null)
			{
				_slTpPanel.ThemeChanged();
			}
			
			modifyProductTypeControl?.ThemeChanged();
			Refresh();
		}

		private void OnCareCommentTextChanged(object sender, EventArgs e)
		{
			// An empty care comment shows an error tip; IsOrderValid rejects the same empty text
			// when the box is visible.
			if(careCommentTextBox.Text.Length == 0)
			{
				careCommentTextBox.SetTextBoxState(AdvancedTextBoxState.Error, null, false);
				ErrorTipManager.SetError(careCommentTextBox, Charting.Localization2.Translate("screen.error.title"), Charting.Localization2.Translate("panel.newOrderEntry.careCommentTextboxError"), ErrorTipIcon.Error, true);
			}
			else
			{
				ErrorTipManager.ClearError(careCommentTextBox);
				careCommentTextBox.ResetState();
			}
		}
		
		protected void OnOrderChanged(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
		{
			// Waiting and releasing at once makes order updates block while a modify request is in
			// flight, so a fill or cancel that arrives mid-send is checked only after requestState
			// has been updated by that send.
			// On the UI thread a busy lock is waited for on a worker, because the send's
			// continuation that releases it needs the UI thread.
			if (InvokeRequired)
			{
				sendLock.Wait();
			}
			else if (!sendLock.Wait(0))
			{
				Task.Run(() =>
				{
					sendLock.Wait();
					sendLock.Release();
					OnOrderChanged(sender, order);
				});
				return;
			}
			// The lock is released right after it is acquired; holding it is only a wait for any
			// send in progress.
			sendLock.Release();

			// Only changes to this panel's own order are handled, and only while requestState is
			// not marked sent. BeginInvoke re-enters on the UI thread and repeats the lock check
			// there.
			if (order == orderPosition && !requestState.IsSent())
			{
				if (InvokeRequired)
				{
					BeginInvoke(new DataEventHandler(OnOrderChanged), sender, order);
					return;
				}
				
				// A cancelled status shows the cancelled message; any other status is reported as
				// filled. Either way, closing is then requested.
				if (order.GetStatus() == OrderStatus.STATUS_CANCELED)
				{
					AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.modifyOrder.orderWasCanceledMessage"), Charting.Localization2.Translate("screen.modifyOrder.modifyingOrder"));
				}
				else
				{
					AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.modifyOrder.orderWasFilledMessage"), Charting.Localization2.Translate("screen.modifyOrder.modifyingOrder"));
				}
				
				RaiseCloseRequested();
			}
		}
		
		protected void RaiseCloseRequested()
		{
			CloseRequested?.Invoke();
		}
		
		/// <summary>
		/// Geração de dados de SL/TP afim de obter o preço
		/// </summary>
		/// <param name="baseOrderPosition">Ordem ou Posição</param>
		/// <param name="isSLSelected">Ordem ou Posição com Stop?</param>
		/// <param name="isTPSelected">Ordem ou Posição com TP?</param>
		public static OrderTriggerState BuildSltpParams(OrderTypes.PositionBase baseOrderPosition, bool isSLSelected, bool isTPSelected, double offset)
		{
			IInstrument instrument = baseOrderPosition.GetInstrument();
			bool isBuy = baseOrderPosition.GetSide() == 10000;
			OrderTriggerState currentSlTp = baseOrderPosition.SlTpHolder;
			double orderPosPrice = baseOrderPosition.GetPrice();
			
			if (isSLSelected)
			{
				// Uses the SL mode stored in the holder, or the instrument's default mode when the
				// holder has none.
				OffsetModeView modeSL = PriceCalculator.GetSlMode(instrument, currentSlTp)
					.GetValueOrDefault(PriceCalculator.GetDefaultMode(instrument));
				if (offset != 0)
				{
					OrderSide slMode = PriceCalculator.ToOffsetType(modeSL);
					
					// The offset is turned into an absolute price from the order's or position's
					// price (an order's SL/TP kept as an offset reads back as a level).
					double sl = PriceCalculator.CalculatePositionSlTp(instrument, isBuy, true, orderPosPrice, offset, slMode);
					currentSlTp.StopTriggerType = OrderSide.Price;
					currentSlTp.StopPrice = sl;
				}
				else
				{
					currentSlTp.StopPrice = double.NaN;
				}
			}
			
			if (isTPSelected)
			{
				// An offset of zero clears the TP price; otherwise TP follows the same rule as SL.
				if (offset != 0)
				{
					OrderSide tpMode = PriceCalculator.ToOffsetType(PriceCalculator.GetTpMode(instrument, currentSlTp)
						.GetValueOrDefault(PriceCalculator.GetDefaultMode(instrument)));
					double tp = PriceCalculator.CalculatePositionSlTp(instrument, isBuy, false, orderPosPrice, offset, tpMode);
					
					currentSlTp.LimitTriggerType = OrderSide.Price;
					currentSlTp.TrailingPrice = tp;
				}
				else
				{
					currentSlTp.TrailingPrice = double.NaN;
				}
			}
			
			return currentSlTp;
		}
	}
}
