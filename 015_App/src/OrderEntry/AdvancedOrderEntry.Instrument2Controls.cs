/*
 * Builds and refreshes the order-entry panel's instrument-dependent controls: the market data and
 * margin info panels, the time-in-force and order-type combo boxes, the advanced parameter panel
 * and the position-size risk calculator. PopulateOrderTypes fills the order-type list and always
 * ends in UpdateDependentProperties. PopulateAdvancedControls builds parameters for
 * currentOrderType, restores saved values when order type, instrument and account match, and feeds
 * each parameter to ApplyAdvancedParam. ApplyAdvancedParam derives advancedLimitPrice and
 * advancedStopPrice and pushes them to the SL/TP control and trade flow. UpdateRiskControls then
 * combines those prices with the SL/TP settings in riskCalculator and writes the resulting
 * quantity back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountDetails;
using AccountDetails2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Globals;
using IOrderEntry;
using Orders2;
using ParamControls;
using Selection;
using SlTp;
using UiCommon;

namespace OrderEntry
{
	[PanelName("AdvancedOE")]
	public partial class AdvancedOrderEntry : UserControl, IQuoteListener, ISettingsHolder, IThemeLocalizable, ILocalizableScreen, ICommandReceiver<AdvancedComboBoxCommand>, ISelectionProvider, IStateHolder, IMultiSelector, IOrderEntryPanel
	{
		#region Методы
		#region Public

		protected virtual void InitializeMarginInfoControlState()
		{
			// The info block is forced visible only when the margin control exists and the English
			// value of this resource key is the literal "true". The menu check and the panel
			// visibility are set together so they stay in step.
			if (marginInfoControl == null || Localizer.GetByLanguage("panel.newOrderEntry.menu.view.InfoBlockModeShowAllTime", "en") != "true")
			{
				return;
			}

			menuShowInfoBlock.Checked = marginInfoControl.IsPanelVisible = true;
		}

		protected virtual void InitializeMarketDataControl()
		{
			// The panel shares orderModel with the rest of the entry form, and its indicator
			// changes rerun UpdateControls. Trade flow drawing starts from the current radio
			// button state.
			marketDataPanel = new MarketDataPanel(orderModel);
			marketDataPanel.IndicatorsChanged = UpdateControls;
			marketDataPanel.TradeFlowParams.IsVisualize = rbShowTradeFlow.Checked;

			Controls.Add(marketDataPanel);
		}

		protected virtual void InitializeMarginInfoControl()
		{
			marginInfoControl = new MarginInfoControl(marginInfoSource, orderModel);
			Controls.Add(marginInfoControl);
		}

		protected virtual void PopulateTifs(int orderType, Instrument2 instrument, string Account, int? currentTif = null, bool setExpireTime = true)
		{
			// Cross-thread callers are marshalled synchronously with the same arguments, so the
			// body below only ever runs on the UI thread.
			if (InvokeRequired)
			{
				Invoke(new Action<int, Instrument2, string, int?, bool>(PopulateTifs),
					new object[] { orderType, instrument, Account, currentTif, setExpireTime});

				return;
			}

			// The flag stays raised for the whole rebuild and is cleared in finally. This holds
			// even when the disallowed-order-type return below exits early.
			isPopulatingTifs = true;

			try
			{
				// The selection priority is the item already selected in the combo, then
				// currentTif, then the order type's default. For example, with currentTif 5 and
				// the combo showing value 7, value 7 is re-selected if it is still offered.
				var selectedTif = currentTif ?? Utils.GetDefaultTifForOrderType(orderType, instrument);

				if (cmbTif.SelectedItem != null)
				{
					selectedTif = (int)((Utils.ComboItem)cmbTif.SelectedItem).value;
				}

				// The list is cleared before the permission check, so an unknown or disallowed
				// order type leaves the combo empty.
				cmbTif.Items.Clear();

				var selectedOrderType = Session.AppContext.GetInstance().Trading.OrderTypes.GetById(orderType);

				if (selectedOrderType?.IsAllowed(new OrderContext
					{
						Instrument = instrument,
						Account = SelectedAccount,
						Side = direction
					}
					) != true)
				{
					return;
				}

				// TifCodes and TifResourceKeys are parallel arrays read at the same index. A code
				// is listed only if the instrument and order type allow it.
				for (int i = 0; i < EnumLocalizer.TifCodes.Length; ++i)
				{
					int tif = EnumLocalizer.TifCodes[i];

					if (OrderProcessor.IsTifAllowed(instrument, tif, orderType))
					{
						cmbTif.Items.Add(new Utils.ComboItem(Localizer.Get(EnumLocalizer.TifResourceKeys[i]), tif));
					}
				}

				// If the previous choice is not in the new list, the first item is used. An empty
				// list leaves nothing selected.
				if (!ControlUtils.TrySelectItem(cmbTif, selectedTif) && cmbTif.Items.Count > 0)
				{
					cmbTif.SelectedIndex = 0;
				}

				// The expire time is recalculated only on request and only for TIF values 11003 or
				// 11005. Other values keep the current ExpireTime.
				if (setExpireTime && cmbTif.SelectedItem != null &&
					((int)((Utils.ComboItem)cmbTif.SelectedItem).value == 11003 || (int)((Utils.ComboItem)cmbTif.SelectedItem).value == 11005))
				{
					ExpireTime = Utils.GetExpireTime(orderType, Utils.ExpireTimeDefault, Utils.ExpireTimeEmptyResource, Utils.ExpireTimeSettings, instrument);
				}
			}
			finally
			{
				isPopulatingTifs = false;
				// Runs on every exit path so the expiry text matches the combo. The Refresh below
				// is reached only when the try block finishes without returning.
				UpdateTifExpiryText(ExpireTime, cmbTif);
			}
			cmbTif.Refresh();
		}

		protected virtual void PopulateAdvancedControls()
		{
			var selectedOrderType = currentOrderType;

			var sps = new ArrayList();

			// Both prices are reset first so values from a previous order type cannot survive. An
			// order type with no advanced parameters leaves them null.
			advancedLimitPrice = null;
			advancedStopPrice = null;

			if (selectedOrderType?.AdvancedParams.Count > 0)
			{
				var savedParams = OrderTypeAdvancedParams;

				var getAdvancedPanelSettings = GetAdvancedPanelSettings();

				for (int i = 0; i < selectedOrderType.AdvancedParams.Count; ++i)
				{
					var sp = selectedOrderType.CreateParam(
						((OrderParam)selectedOrderType.AdvancedParams[i]).GetName(),
						savedParams);

					// A parameter's ExpandedState is overridden only when the panel settings
					// report that the expanded state was changed.
					if (getAdvancedPanelSettings.ExpandedChanged)
					{
						sp.ExpandedState = GetOrderTypeCode(
							((OrderParam)selectedOrderType.AdvancedParams[i]).GetName(),
							selectedOrderType.GetOrderTypeId());
					}

					sps.Add(sp);
				}

				// Values, enabled state and mode are copied from prevOrderTypeAdvancedParams only
				// for the same order type, instrument and account. Parameters missing from that
				// saved list keep their freshly created values.
				if (IsSavedParamsMatch(prevOrderTypeAdvancedParams, selectedOrderType))
				{
					foreach (OrderParam sp in sps)
					{
						var spAdv = OrderParam.FindByName(prevOrderTypeAdvancedParams.SavedAdvancedParams, sp.GetName());

						if (spAdv is null)
							continue;

						sp.SetValue(spAdv.GetValue());
						sp.IsEnabled = spAdv.IsEnabled;
						sp.Mode = spAdv.Mode;
					}
				}

				// Parameters are applied in definition order, so a later price-bearing parameter
				// overwrites prices set by an earlier one. Sorting afterwards changes only display
				// order.
				foreach (OrderParam sp in sps)
				{
					ApplyAdvancedParam(sp);
				}

				sps.Sort(new ByExpandedSortComparer());

				// The rebuild callback reruns this whole method, so a rebuild recreates the
				// parameters from scratch.
				AdvancedParamsBuilder.Build(advancedParamsPanel, sps, () => AdvancedParamsBuilder.Rebuild(advancedParamsPanel, PopulateAdvancedControls), UpdateDependentProperties, false, true, false, 300, getAdvancedPanelSettings, 8, 0);
			}
			// Assigned even when empty, so the SL/TP control then receives an empty parameter
			// list.
			advancedParams = sps;

			if (slTpControl != null)
				slTpControl.DynamicParams = advancedParams;

			if (selectedOrderType != null)
			{
				UpdateOrderTypeProperties(selectedOrderType.GetOrderTypeId(), advancedParams);
			}
		}

		protected bool IsSavedParamsMatch(OrderContext savedParams, IInstrumentRule selectedOrderType)
		{
			// All three keys must match, and a null saved context, instrument or account yields
			// false. Instrument and login are compared against orderModel, not against the
			// selected order type.
			return
				savedParams != null &&
				savedParams.OrderTypeId == selectedOrderType.GetOrderTypeId() &&
				savedParams.Instrument != null &&
				savedParams.Instrument.Description == orderModel.GetInstrument().Description &&
				savedParams.Account != null &&
				savedParams.Account.AccountLogin == orderModel.GetAccountLogin();
		}

		protected virtual void Subscribe()
		{
			if (SelectedSymbol == null)
			{
				return;
			}

			SelectedSymbol.SubscribeListener(this, Session.SubscriptionType.SL_QUOTES, Session.SubscriptionMode.Default);
			// Pushes the last known quote straight through newQuote so prices show at once, rather
			// than only after the next quote arrives.
			newQuote(SelectedSymbol.GetLastQuote(QuoteValid.ALL));
		}

		protected virtual void Unsubscribe()
		{
			SelectedSymbol?.UnsubscribeListener(this, Session.SubscriptionType.SL_QUOTES, Session.SubscriptionMode.Default);
		}

		#endregion

		#region Private
		void PopulateOrderTypes()
		{
			// The combo is used as the thread target once its handle exists, otherwise
			// ControlUtils.InvokeTarget. Unlike PopulateTifs, the call is queued asynchronously
			// with BeginInvoke.
			Control threadControl = cmbOrderType.Created ? cmbOrderType : ControlUtils.InvokeTarget;

			if (threadControl == null)
				return;

			if (threadControl.InvokeRequired)
			{
				threadControl.BeginInvoke(new Callback(PopulateOrderTypes));
				return;
			}

			var newTradingAlgorithmProvider = Session.AppContext.GetInstance().Trading.OrderTypes;

			if (newTradingAlgorithmProvider == null)
			{
				return;
			}

			// Captured before the rebuild so a change from visible to hidden can trigger the
			// parameter refresh below.
			bool prevIsTradingLimitationVisible = IsTradingLimitationVisible;

			cmbOrderType.Items.Clear();

			var listAllowedOrderType = GetAllowedTifs(SelectedAccount, SelectedSymbol, IsProtectedOrdersMode, direction, OrderEntryPanelType);

			IInstrumentRule stopLimitOrder = null;

			// Only order types whose id is in the allowed list are added. The last one with the
			// default behaviour is kept as a fallback selection.
			foreach (var item in newTradingAlgorithmProvider.GetNamedOrderTypes().Where(kvp => listAllowedOrderType.Contains(kvp.Value.GetOrderTypeId())))
			{
				cmbOrderType.Items.Add(new Utils.ComboItem(Localizer.Get(item.Key), item.Value));
				if (item.Value.GetBehavior() == Utils.DefaultBehavior)
				{
					stopLimitOrder = item.Value;
				}
			}
			// The selection order is the current order type, then the fallback, then the first
			// item. When UpdateStopLimitState has swapped 10073 for 10033, the 10073 entry is
			// re-selected instead.
			var newSelectedOrder = currentOrderType?.GetOrderTypeId() == 10033 && isStopLimitReplaced
				? FindOrderTypeItem(10073)
				: currentOrderType;
			if (!ControlUtils.TrySelectItem(cmbOrderType, newSelectedOrder) && !ControlUtils.TrySelectItem(cmbOrderType, stopLimitOrder) && cmbOrderType.Items.Count > 0)
			{
				cmbOrderType.SelectedIndex = 0;
			}

			// Since && binds tighter than ||, this runs when the list is empty or when the trading
			// limitation has just been hidden. currentOrderType is cleared only in the first case.
			if (cmbOrderType.Items != null && cmbOrderType.Items.Count == 0 || prevIsTradingLimitationVisible && !IsTradingLimitationVisible)
			{
				if (!prevIsTradingLimitationVisible)
				{
					currentOrderType = null;
				}

				PopulateAdvancedControls();

				UpdateControls();
			}

			UpdateDependentProperties(null);
		}

		void UpdateStopLimitState()
		{
			if (currentOrderType == null)
			{
				return;
			}

			// The replacement flag is reset on every call. A null filter and a null message are
			// published unless a case below sets them.
			isStopLimitReplaced = false;
			string infoMessage = null;

			OrderFilter orderFilter = null;
			if (Utils.IsInstrumentContainsMinimumCancelTif)
				switch (currentOrderType.GetOrderTypeId())
				{
					// Order type 10073 is swapped for the 10033 entry when that entry is listed,
					// and a tooltip explains the swap.
					case 10073:
						isStopLimitReplaced = true;
						currentOrderType = FindOrderTypeItem(10033) ?? currentOrderType;
						infoMessage = Localizer.Get("panel.OrderEntry.StopLimitInsteadStop.Tooltip");
						break;

					case 10076:
						// For 10076, a filter is installed on orderModel that maps type 10033 with
						// the current Duration to type 10030 with the default TIF.
						orderFilter = new OrderFilter()
						{
							Operation = Operation,
							OriginalOrderTypeId = 10033,
							TargetTifId = Utils.DefaultTifId,
							OriginalTifId = Duration,
							TargetOrderTypeId = 10030
						};
						break;
				}

			orderModel.SetOrderFilter(orderFilter);
			cmbOrderType.InfoMessage = infoMessage;
		}

		IInstrumentRule FindOrderTypeItem(int orderType)
		{
			// Only the current combo items are searched, so the result depends on
			// PopulateOrderTypes having filled the list. Returns null when the id is not listed.
			foreach (var item in cmbOrderType.Items)
			{
				if (item is Utils.ComboItem cmbItem)
				{
					if (cmbItem.value is IInstrumentRule order && order.GetOrderTypeId() == orderType)
						return order;
				}
			}

			return null;
		}

		void SetParentDialogResult(DialogResult dialogResult)
		{
			try
			{
				Form formToSetDialogResult = null;
				if (Parent != null)
				{
					// The nearest Form is looked for two, three and four levels up the parent
					// chain. Any exception is swallowed, which leaves the dialog result unchanged.
					if (Parent.Parent is Form parentForm)
						formToSetDialogResult = parentForm;
					else if (Parent.Parent != null && Parent.Parent.Parent is Form parentForm2)
						formToSetDialogResult = parentForm2;
					else if (Parent.Parent.Parent != null && Parent.Parent.Parent.Parent is Form parentForm3)
						formToSetDialogResult = parentForm3;

					if (formToSetDialogResult != null)
					{
						formToSetDialogResult.DialogResult = dialogResult;
					}
				}
			}
			catch
			{ }
		}

		void ApplyAdvancedParam(OrderParam prop)
		{
			if (prop == null)
				return;

			switch (prop.GetName())
			{
				case "Price":
					// The price is taken only when the value is a boxed double; otherwise the
					// earlier advancedLimitPrice stays.
					if (prop.GetValue() is double advPrice)
						advancedLimitPrice = (decimal)advPrice;
					break;

				case "StopPrice":
					if (prop.GetValue() is double advStopPrice)
						advancedStopPrice = (decimal)advStopPrice;
					break;

				case "Tr. Stop Price":
					var orderType = Session.AppContext.GetInstance().Trading.OrderTypes.GetById(10034);

					// When order type 10034 exists and the saved parameters contain the trailing
					// parameter, the price is computed from the saved parameters. Otherwise the
					// parameter's own value is rounded.
					if (orderType != null && OrderTypeAdvancedParams.SavedAdvancedParams != null && OrderParam.FindByName(OrderTypeAdvancedParams.SavedAdvancedParams, "Tr. Stop Price") != null)
					{
						advancedLimitPrice = (decimal)orderType.CalculateTrailingPrice(OrderTypeAdvancedParams);
					}
					else
					{
						advancedLimitPrice = Utils.RoundPrice(SelectedSymbol, SelectedAccount, Operation, (decimal)(double)prop.GetValue(), false, false);
					}

					// A second rounding with both flags true always follows. A null price is
					// rounded as 0.
					advancedLimitPrice = Utils.RoundPrice(SelectedSymbol, SelectedAccount, Operation, advancedLimitPrice.GetValueOrDefault(), true, true);
					break;

				case "controls.Manual.Commission":
					if (marginInfoControl != null)
					{
						// A commission change only marks the margin figures for recalculation and
						// leaves both prices as they are.
						marginInfoControl.IsRecalcPending = true;
					}
					break;

				default:
					var currentSelectedOrderType = currentOrderType;

					if (currentSelectedOrderType != null)
					{
						// Any other parameter makes the current order type recompute both prices
						// from all saved parameters. Without an order type, the prices are left
						// unchanged.
						currentSelectedOrderType
							.GetPrices(OrderTypeAdvancedParams, out var limitPrice,
								out var triggerPrice);

						advancedLimitPrice = limitPrice;
						advancedStopPrice = triggerPrice;
					}
					break;
			}

			// Runs after every parameter, and null prices reach the SL/TP control and the trade
			// flow level as 0.
			PublishSelection();

			if (slTpControl != null)
			{
				slTpControl.LimitPrice = advancedLimitPrice ?? 0;
				slTpControl.StopPrice = advancedStopPrice ?? 0;
			}

			if (marketDataPanel != null)
			{
				marketDataPanel.TradeFlowParams.PriceLevel = advancedLimitPrice ?? 0;
			}
		}

		double CalculateRoundedQuantity()
		{
			Instrument2 instrument = SelectedSymbol;
			// Example: a quantity of 250 with LotSize 100 in lots mode gives 2.5. That is clamped
			// to MaxLotValue and made a multiple of the lot increment. Infinity skips clamping,
			// and NaN skips rounding.
			var rezLotVal = riskCalculator.GetQuantity();

			if (Session.AppContext.GetInstance().GetSettings().IsLotsInput() && instrument != null)
				rezLotVal /= instrument.LotSize;

			if (quantityControl != null && !double.IsInfinity(rezLotVal))
			{
				rezLotVal = Utils.ClampToMax(rezLotVal, quantityControl.MaxLotValue);

				if (!double.IsNaN(rezLotVal))
				{
					rezLotVal =
						(double)Utils.RoundToIncrement((decimal)rezLotVal, quantityControl.LotControl.Increment);
				}
			}

			return rezLotVal;
		}

		void InitializeCalculationTypes()
		{
			// The keys are the localized captions, so the two captions must differ, because
			// Dictionary.Add throws on a duplicate key.
			var calculationTypes = new Dictionary<string, object>();

			var cashAmount = Localizer.Get("panel.OrderEntry.PositionSizeCalculator.Type.Fixed");

			var percentPriceRisk = Localizer.Get("panel.OrderEntry.PositionSizeCalculator.Type.Percentage");

			var defaultItem = riskCalculator.GetCalculationType() ==
			                  PositionSizeCalculator.CalculationType.Cash
				? cashAmount
				: percentPriceRisk;

			calculationTypes.Add(cashAmount, PositionSizeCalculator.CalculationType.Cash);
			calculationTypes.Add(percentPriceRisk, PositionSizeCalculator.CalculationType.PercentageRisk);

			riskInput.RefreshCalculationType(calculationTypes, defaultItem);
		}

		void ApplyCalculationType(PositionSizeCalculator.CalculationType newType)
		{
			riskInput.NUDControl.RemoveCustomError();

			double savedNumericValue;

			if (newType == PositionSizeCalculator.CalculationType.Cash)
			{
				var balance = selectedAssetBalance ?? SelectedAccount?.assetBalanceDefault;
				// The stored risk for the new type is read before SetCalculationType and written
				// back into the input at the end.
				savedNumericValue = riskCalculator.GetCashRisk();

				// Cash mode takes precision and step from the asset, defaulting to 2 places and
				// 0.01. The minimum equals one step, and the maximum is decimal.MaxValue, since
				// all bits are set with scale 0.
				riskInput.SpeedBtPriceDecimalPlaces = balance?.Asset?.Point ?? 2;

				decimal stepValue;
				riskInput.SpeedBtPriceIncrement = stepValue = riskInput.Increment = (decimal)(balance?.Asset?.MinChange ?? 0.01);

				riskInput.Minimum = stepValue;

				riskInput.Maximum = new decimal(-1, -1, -1, false, 0);

				riskInput.LabelControl.Font = Session.AppStyle.GetInstance().UserFonts.GetLatinTextFont();
				riskInput.LabelControl.Text = balance?.ToString();

				lblRiskCaption.Text = Localizer.Get("panel.OrderEntry.PositionSizeCalculator.PercentageRisk");
			}
			else
			{
				savedNumericValue = riskCalculator.GetPercentRisk();

				riskInput.SpeedBtPriceDecimalPlaces = 2;
				// new decimal(1, 0, 0, false, 2) is 0.01, so percentage input ranges from 0.01 to
				// 100 in 0.01 steps.
				riskInput.SpeedBtPriceIncrement = new decimal(1, 0, 0, false, 2);

				riskInput.Maximum = new decimal(100);
				riskInput.Minimum = new decimal(1, 0, 0, false, 2);
				riskInput.Increment = new decimal(1, 0, 0, false, 2);

				riskInput.LabelControl.Font = Session.AppStyle.GetInstance().UserFonts.GetOriginalTextFont();
				riskInput.LabelControl.Text = "%";

				// Each caption names the other figure because lblRiskResult shows the
				// complementary value, which is percent in cash mode and cash in percent mode.
				lblRiskCaption.Text = Localizer.Get("panel.OrderEntry.PositionSizeCalculator.CashRisk");
			}

			riskCalculator.SetCalculationType(newType);
			AdvancedNumeric.SetNumericValue(riskInput.NUDControl, savedNumericValue);
		}

		void UpdateRiskControls()
		{
			Instrument2 instrument = SelectedSymbol;
			Account account = SelectedAccount;
			AssetBalance currentBalance = selectedAssetBalance ?? SelectedAccount?.assetBalanceDefault;
			ISlTpHolder slTpHolder = slTpControl.GetSlTpHolder();

			// Nothing is recalculated without an instrument, account, balance and an SL/TP
			// selection.
			if (instrument is null || account is null || currentBalance is null ||
			    slTpHolder.IsNothingSelected())
				return;

			riskCalculator.SetAssetPrecision(currentBalance.Asset.Point);
			riskCalculator.SetContractSize(Position2.GetContractSize(instrument));
			riskCalculator.SetPointValue(Utils.GetPointValue(PriceValueKind.AccountCurrency, account, currentBalance, null));
			riskCalculator.SetCrossPrice(account.DataCache.DataProvider.GetCrossPrice(currentBalance.Asset.Name, instrument.Exp2, CrossPriceMode.Absolute, RateSource.Bid));
			riskCalculator.SetOperation(Operation);
			// Order type 10031 opens at the ask when Operation is 10000 and otherwise at the bid.
			// Type 10073 opens at the stop price, and every other type at the limit price, with
			// null read as 0.
			if (orderModel.GetOrderTypeId() == 10031)
			{
				riskCalculator.SetOpenPrice(Operation == 10000
					? instrument.Level1.getAsk(account)
					: instrument.Level1.getBid(account));
			}
			else if (orderModel.GetOrderTypeId() == 10073)
			{
				riskCalculator.SetOpenPrice((double)(advancedStopPrice ?? 0));
			}
			else
			{
				riskCalculator.SetOpenPrice((double)(advancedLimitPrice ?? 0));
			}

			if (slTpHolder.CurrentCalculationType != AccountState.ByOrderCurrency)
			{
				// The distance in points, plus the offset when StopLossType is false, is applied
				// from the open price and negated for Operation 10000. For example, sl 50 becomes
				// -50.
				double sl = slTpHolder.StopLossPoint;

				if (!slTpHolder.StopLossType)
					sl += slTpHolder.StopLossOffsetPoint;

				riskCalculator.SetStopLossPrice((double)instrument.CalculatePrice(riskCalculator.GetOpenPrice(), (decimal)(Operation == 10000 ? -sl : sl), true));
			}
			else
			{
				// In order-currency mode the holder's value is used directly as the stop-loss
				// price.
				riskCalculator.SetStopLossPrice(slTpHolder.StopLossType ? slTpHolder.StopLossPoint : slTpHolder.StopLossOffsetPoint);
			}

			if (riskCalculator.GetCalculationType() == PositionSizeCalculator.CalculationType.Cash)
			{
				lblRiskResult.Text = $"{riskCalculator.GetPercentRisk()}%";

				// The input is flagged when the risk exceeds the maximum cash risk, or 100 in
				// percent mode.
				if (riskCalculator.GetRiskValue() > riskCalculator.GetMaxCashRisk())
				{
					riskInput.NUDControl.SetCustomError(
						Localizer.Get("UserControl.AdvancedNumeric.ValueGreaterMax") +
						riskCalculator.GetMaxCashRisk().ToString());
				}
				else
				{
					riskInput.NUDControl.RemoveCustomError();
				}
			}
			else
			{
				lblRiskResult.Text = currentBalance.formatPrice(riskCalculator.GetCashRisk());

				if (riskCalculator.GetRiskValue() > 100)
				{
					riskInput.NUDControl.SetCustomError(
						Localizer.Get("UserControl.AdvancedNumeric.ValueGreaterMax") +
						$" {100}");
				}
				else
				{
					riskInput.NUDControl.RemoveCustomError();
				}
			}

			var maxLotValue = CalculateRoundedQuantity();

			// Infinity leaves the quantity untouched. Other values pass through SanitizeValue with
			// 0 as the fallback.
			if (!double.IsInfinity(maxLotValue))
			{
				quantityControl.SetValueInternal((decimal)Utils.SanitizeValue(maxLotValue, 0d));
			}
		}

		void UpdatePriceLabelColors()
		{
			// The highlight colour is used only while max lots are calculated by opened position;
			// otherwise Color.Empty is used.
			var customForeColor = quantityControl.CalculateMaxLotsByOpenedPositionEnabled
				? Session.AppStyle.GetInstance().UserColors.Colors.TableTotalForeColor
				: Color.Empty;

			lblQuantity.CustomForeColor = lblMaxLots.CustomForeColor = lblRiskCaption.CustomForeColor = customForeColor;

			string priceLabelTag;
			// The tags match the parameter names handled in ApplyAdvancedParam, so only the label
			// of the price that drives the order is coloured.
			switch (orderModel.GetOrderTypeId())
			{
				case 10034:
					priceLabelTag = "Tr. Stop Price";
					break;

				case 10073:
					priceLabelTag = "StopPrice";
					break;

				default:
					priceLabelTag = "Price";
					break;
			}

			foreach (var priceLabel in advancedParamsPanel.GetParamControls().OfType<AdvancedLabel>()
				.Where(label => label.Tag?.ToString() == priceLabelTag).ToList())
				priceLabel.CustomForeColor = customForeColor;

			if (slTpControl != null)
			{
				slTpControl.PriceForeColor = slTpControl.StopLossForeColor = slTpControl.TakeProfitForeColor = customForeColor;
			}
		}

		void UpdateCommissionState(bool isForceTurnOff)
		{
			// The mode is switched off when forced or when its panel would be hidden. For example,
			// with the calculator enabled but open-position mode unavailable, the mode is turned
			// off while the max-lot mode selector stays visible.
			bool allowChangeMaxLotCalculationMode =
				PositionSizeSettings.IsCalculatePositionSizeVisible && isPositionSizeCalculatorEnabled;

			bool pnlIsVisible = allowChangeMaxLotCalculationMode && isOpenPositionsModeAvailable;

			if (isForceTurnOff || quantityControl.CalculateMaxLotsByOpenedPositionEnabled && !pnlIsVisible)
			{
				quantityControl.CalculateMaxLotsByOpenedPositionEnabled = false;
			}

			quantityControl.MaxLotCalculationModeVisible = allowChangeMaxLotCalculationMode;
			quantityControl.OpenPositionSizeCalculationModeVisible = pnlIsVisible;
		}

		#endregion
		#endregion
	}
}
