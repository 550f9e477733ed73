/*
 * Routes control events and string or enum commands on the order-entry screen into the shared
 * OrderEntryState, then mirrors each change into the lots input, submit panel, SL/TP panel and
 * margin calculator before recalculating. Symbol and account changes run a long fixed sequence:
 * unsubscribe, update state, rebuild order types, product types, TIFs and leverages, then
 * resubscribe and refresh controls. Side, quantity, product type, order type and time-in-force
 * handlers follow the same pattern on a smaller scale. The isTifUpdating flag keeps programmatic
 * TIF changes from reopening expire-time editing. UpdateControls is marshalled to the UI thread
 * wherever a handler may run off it.
 */
using Bindings2;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using Utils = com.TalnoNor.Trading.util.Utils;
// The order prompts the builder takes (the group and one-order confirmations), OrderSupport.OrderDialogs.
using OrderTypeFilter = OrderSupport.OrderDialogs;

#pragma warning disable 0183
#pragma warning disable 1718
#pragma warning disable 1591
#pragma warning disable 1572
#pragma warning disable 1573
#pragma warning disable 1570

namespace OrderEntry
{
 [Controls2.ScreenName("AdvancedOE")]
  public partial class AdvancedOrderEntry : UserControl, IQuoteListener,
      Resources.IInstrumentConsumer, Resources.IAccountConsumer, Resources.IOrderTicket,
      App.Shared.ICommandHandler<AdvancedComboBoxCommand>, IChartQuantityHost,
      Resources.IPropertyProvider, CellBase, App.Panels.ChartSymbol
    {
  /// <summary>
  /// Acts only on SetExpireTime and expects parameters[1] to hold a DateTime; index 0 is not read,
  /// and a missing or non-DateTime entry throws.
  /// </summary>
  public void ProcessCommand(AdvancedComboBoxCommand command, params object[] parameters)
		{
			if (command == AdvancedComboBoxCommand.SetExpireTime)
			{
				ExpireTime = (DateTime)parameters[1];
				try
				{
					// Both TIF list handlers check this flag, so selecting the item here does not
					// start expire-time editing again; finally clears it even if the text update
					// throws.
					isTifUpdating = true;
					// The selected item's text becomes the translated TIF name for Duration, a
					// space, and the short date of ExpireTime.
					ComboBoxHelper.SelectValue(tiffButtonList, 11003);
					(tiffButtonList.SelectedItem as ComboItem).Text = Charting.Localization2.Translate(Charting.ActiveTradeManager.GetTifName(Duration)) + " " + ExpireTime.ToShortDateString();
					tiffButtonList.Refresh();
				}
				finally
				{
					isTifUpdating = false;
				}
			}
		}
      public void ProcessCommand(string command, params object[] parameters)
		{
			// Enum.TryParse without ignoreCase, so the name must match exactly; unknown names are
			// silently ignored.
			if (Enum.TryParse(command, out AdvancedComboBoxCommand command2))
			{
				ProcessCommand(command2, parameters);
			}
		}
        /// <summary>
        /// The sender is not used. Any exception is logged and swallowed, so the steps after the
        /// failing one are skipped for this change.
        /// </summary>
        private void ApplySymbolChange(object sender)
		{
			try
			{
				// Unsubscribed before the instrument changes and resubscribed only after state and
				// dependents are updated.
				Unsubscribe();
				OrderEntryState.Instrument = SelectedSymbol;
				UpdateIsAllowTS();
				if (lotsInput != null)
				{
					lotsInput.SetEnabledState(isEnabled: true, IsAutoRefreshEnabled, isSellAllowed);
					lotsInput.SelectedInstrument = SelectedSymbol;
				}
				if (submitPanel != null)
				{
					submitPanel.Symbol = SelectedSymbol;
				}
				// Caches are cleared only on a switch between two symbols; the first selection,
				// with previousSymbol null, keeps them.
				if (previousSymbol != null && previousSymbol != SelectedSymbol)
				{
					orderTypeParamsCache.Clear();
					advancedParamList.Clear();
				}
				UpdateInterface(DefaultValueUpdate.fullUpdate);
				if (marginCalculator != null)
				{
					marginCalculator.Symbol = SelectedSymbol;
				}
				Subscribe();
				symbolInfoStrip.Symbol = SelectedSymbol;
				if (SelectedSymbol != null)
				{
					this.SymbolSelected?.Invoke(SelectedSymbol.InstrumentDescription);
				}
				else
				{
					this.SymbolSelected?.Invoke(null);
				}
				RefreshOrderTypes();
				// Stored after RefreshOrderTypes, so the next call compares against this symbol.
				previousSymbol = SelectedSymbol;
				RaiseUpdateOrderParams();
				ProcessIsTrading();
				RefreshProductTypes();
				RefreshAccountSymbolState();
				PopulateTifs(OrderEntryState.OrderType, OrderEntryState.Instrument, OrderEntryState.AccountName, null, true);
				PopulateLeverages();
				// Invoke blocks until UpdateControls has run on the UI thread.
				if (ComboBoxHelper.UiThreadControl.InvokeRequired)
				{
					ComboBoxHelper.UiThreadControl.Invoke(new Action(UpdateControls));
				}
				else
				{
					UpdateControls();
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}
      /// <summary>
      /// The accounts list only supplies the first account for AccountChanged; every other step
      /// uses SelectedAccount, and a null selection clears AccountName.
      /// </summary>
      protected void ApplyAccountChange(List<com.TalnoNor.Trading.cache.Account> accounts)
		{
			try
			{
				if (SelectedAccount != null)
				{
					OrderEntryState.AccountName = SelectedAccount.AccountLogin;
				}
				else
				{
					OrderEntryState.AccountName = null;
				}
				StartAsync();
				RefreshOrderTypes();
				PopulatePowerOfAttorneyCombo(powerOfAttorneyList, SelectedAccount);
				previousAccount = SelectedAccount;
				this.AccountChanged?.Invoke(com.TalnoNor.Trading.cache.Account.GetFirstAccount(accounts));
				// Recomputed before lotsInput.SetEnabledState below, which reads isSellAllowed.
				isSellAllowed = com.TalnoNor.Trading.util.Utils.IsInstrumentSellAllowed(SelectedSymbol, SelectedAccount);
				isBuyAllowed = com.TalnoNor.Trading.util.Utils.IsInstrumentBuyAllowed(SelectedSymbol, SelectedAccount);
				com.TalnoNor.Trading.cache.Account selAcc = SelectedAccount;
				if (marginCalculator != null)
				{
					marginCalculator.Account = selAcc;
				}
				UpdateIsAllowTS();
				if (ComboBoxHelper.UiThreadControl.InvokeRequired)
				{
					ComboBoxHelper.UiThreadControl.Invoke(new Action(UpdateControls));
				}
				else
				{
					UpdateControls();
				}
				UpdateInterface(DefaultValueUpdate.updateButtons);
				RefreshProductTypes();
				RefreshAccountSymbolState();
				if (submitPanel != null)
				{
					submitPanel.Account = selAcc;
				}
				if (lotsInput != null)
				{
					lotsInput.SetEnabledState(isEnabled: true, IsAutoRefreshEnabled, isSellAllowed);
					lotsInput.SelectedAccount = selAcc;
				}
				PopulateTifs(OrderEntryState.OrderType, OrderEntryState.Instrument, OrderEntryState.AccountName, null, true);
				PopulateLeverages();
				RaiseUpdateOrderParams();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}
      private void OnBuyOperationChecked(object sender, EventArgs e)
		{
			// Checked gives 10000, unchecked 10001; the submit panel receives the same code from
			// the checkbox state.
			if (buySideCheckBox.Checked)
			{
				Operation = 10000;
			}
			else
			{
				Operation = 10001;
			}
			if (marginCalculator != null)
			{
				marginCalculator.Parameters.IsBuy = buySideCheckBox.Checked;
			}
			submitPanel.RefreshState();
			RaiseUpdateOrderParams();
			if (submitPanel != null)
			{
				submitPanel.Operation = (buySideCheckBox.Checked ? 10000 : 10001);
			}
			SetSideButtonStyle(Operation);
			RefreshAccountSymbolState();
			if (marginCalculator != null)
			{
				marginCalculator.Recalculate();
			}
			UpdateDependentParams(null);
		}
      private void OnSellOperationChecked(object sender, EventArgs e)
		{
			// Same two codes as the buy handler with the mapping reversed; the submit panel is
			// updated through ApplyOperation.
			if (sellSideCheckBox.Checked)
			{
				Operation = 10001;
			}
			else
			{
				Operation = 10000;
			}
			if (marginCalculator != null)
			{
				marginCalculator.Parameters.IsBuy = buySideCheckBox.Checked;
			}
			submitPanel.RefreshState();
			RaiseUpdateOrderParams();
			ApplyOperation();
			SetSideButtonStyle(Operation);
			if (marginCalculator != null)
			{
				marginCalculator.Recalculate();
			}
			UpdateDependentParams(null);
		}
      private void OnQuantityChanged(object sender, EventArgs e)
		{
			// The lots quantity is copied into the state, StopLossValue, submit amount, SL/TP
			// panel, margin lots and the disclosed quantity numeric before recalculation.
			OrderEntryState.Quantity = (double)lotsInput.Quantity;
			StopLossValue = lotsInput.Quantity;
			TrailingPercent = lotsInput.PercentValue;
			if (submitPanel != null)
			{
				submitPanel.Amount = (double)lotsInput.Quantity;
			}
			if (_slTpPanel != null)
			{
				_slTpPanel.Quantity = StopLossValue;
			}
			if (marginCalculator != null)
			{
				marginCalculator.Parameters.Lots = StopLossValue;
			}
			AdvancedNumeric.SetNumericValue(disclosedQtyNumeric.InnerNumeric, StopLossValue);
			UpdateDependentParams(null);
			if (SelectedSymbol != null)
			{
				submitPanel.RefreshState();
			}
			RaiseUpdateOrderParams();
			if (marginCalculator != null)
			{
				marginCalculator.Recalculate();
			}
			RequestRecalculation(false);
			if (submitPanel != null)
			{
				submitPanel.RefreshState();
			}
		}
      private void OnLotAmountChanged(object sender, EventArgs e)
		{
			// When the account is not tradable, the entered value is divided by the lot size, e.g.
			// 500 with LotSize 100 stores 5; TakeProfitValue keeps the raw entered value.
			double num = (double)disclosedQtyNumeric.GetValue();
			if (!IsAccountTradable)
			{
				num /= OrderEntryState.Instrument.LotSize;
			}
			OrderEntryState.SetAmount(num);
			TakeProfitValue = disclosedQtyNumeric.GetValue();
		}
      private void OnProductTypeChanged(object sender, EventArgs e)
		{
			// Nothing changes while no product type is selected.
			if (productTypeComboBox.SelectedItem == null)
			{
				return;
			}
			com.TalnoNor.Trading.cache.ProductType productType = (com.TalnoNor.Trading.cache.ProductType)((ComboItem)productTypeComboBox.SelectedItem).value;
			OrderEntryState.ProductType = productType;
			if (submitPanel != null)
			{
				submitPanel.ProductType = productType;
			}
			if (lotsInput != null)
			{
				lotsInput.ProductKind = productType;
			}
			UpdateInterface(DefaultValueUpdate.updateButtons);
			// Leverages are repopulated after the new product type has reached the state and the
			// submit and lots controls.
			RequestRecalculation(true);
			PopulateLeverages();
		}
      private void OnAccountUpdated(com.TalnoNor.Trading.cache.Account account)
		{
			// Only updates to the selected account react, and they rerun the full symbol change so
			// order types, TIFs and leverages are rebuilt from the new account data.
			if (SelectedAccount == account)
			{
				ApplySymbolChange(symbolSelector);
			}
		}
      private void OnRiskPlanChanged(com.TalnoNor.Trading.cache.RiskPlan riskPlan)
		{
			// Product types and leverages are the parts rebuilt when the risk plan changes.
			RefreshProductTypes();
			PopulateLeverages();
		}
      private void RefreshControlsSafely()
		{
			if (InvokeRequired)
			{
				// BeginInvoke posts the call and returns at once; on the UI thread the method
				// re-enters and runs UpdateControls.
				BeginInvoke(new RefreshHandler(RefreshControlsSafely));
			}
			else
			{
				UpdateControls();
			}
		}
      private void OnOrderTypeSelected(object sender, EventArgs e)
		{
			// Parameters are cached under the outgoing order type id before
			// OrderEntryState.OrderType is overwritten below.
			CacheOrderTypeParams(OrderEntryState.OrderType);
			// With no selection, advancedOrderType keeps its previous value, and the handler stops
			// only if that is null.
			if (orderTypeComboBox.SelectedItem != null)
			{
				advancedOrderType = (global::OrderTypes.OrderTypeBase)((ComboItem)orderTypeComboBox.SelectedItem).value;
			}
			if (advancedOrderType == null)
			{
				return;
			}
			UpdateStopLimitTooltip();
			OrderEntryState.OrderType = advancedOrderType.OrderTypeId;
			if (_slTpPanel != null)
				_slTpPanel.PriceType = advancedOrderType.OrderTypeId;
			PopulateAdvancedControls();
			UpdateDependentParams(null);
			PopulateTifs(OrderEntryState.OrderType, OrderEntryState.Instrument, OrderEntryState.AccountName, null, true);
			if (submitPanel != null)
			{
				submitPanel.OrderTypeId = advancedOrderType.OrderTypeId;
			}
			// forceFullUpdate selects a full update instead of the per-order-type one.
			UpdateInterface(forceFullUpdate ? DefaultValueUpdate.fullUpdate : DefaultValueUpdate.forOrderType);
			bool isProxyInstrument = TradeHistory.TradeAllowance.IsProxyInstrument(SelectedSymbol, SelectedAccount);
			isSellAllowed = com.TalnoNor.Trading.util.Utils.IsInstrumentSellAllowed(SelectedSymbol, SelectedAccount);
			isBuyAllowed = com.TalnoNor.Trading.util.Utils.IsInstrumentBuyAllowed(SelectedSymbol, SelectedAccount);
			// Buttons are only disabled here, and only when trading that side is not allowed and
			// the instrument is not a proxy; they are never re-enabled in this handler.
			if (!isSellAllowed && !isProxyInstrument && submitPanel != null)
			{
				submitPanel.SellEnabled = false;
			}
			if (!isBuyAllowed && !isProxyInstrument && submitPanel != null)
			{
				submitPanel.BuyEnabled = false;
			}
			ProcessIsTrading();
			UpdateIsAllowTS();
			UpdateControls();
			RaiseUpdateOrderParams();
			if (marginCalculator != null)
			{
				marginCalculator.Recalculate();
			}
			this.OnOrderTypeChanged?.Invoke();
		}
		private Instruments2.OrderExtension CreateOrderParameters(int orderTypeId)
		{
			// Only order type 10076 gets an extension; every other id returns null.
			if (orderTypeId != 10076)
			{
				return null;
			}
			// Side is taken from Operation and the stop TIF from Duration, while the expire time
			// uses the default.
			return new Instruments2.OrderExtension
			{
				SideCode = Operation,
				OrderType = 10073,
				ExpireTime = Utils.DefaultExpireTime,
				StopTif = Duration,
				MainOrderType = 10030
			};
		}
      private void OnAccountComboChanged(object sender, EventArgs e)
		{
			// The selected value must be a string; with no selection nothing changes.
			if (powerOfAttorneyList.SelectedItem != null)
			{
				OrderEntryState.SetPowerOfAttorney((string)((ComboItem)powerOfAttorneyList.SelectedItem).value);
			}
		}
      private void ResetInterface()
		{
			UpdateInterface(DefaultValueUpdate.fullUpdate);
		}
      private void OnDataChanged(object sender, Core2.DataChangedEventArgs e)
		{
			UpdateIsAllowTS();
			// Without a window handle the control update is skipped; Invoke is synchronous.
			if (IsHandleCreated)
			{
				Invoke(new Action(UpdateControls));
			}
		}
      private void OnInstrumentUpdated(TradeHistory.DataCache2 sender, IInstrument instr)
		{
			if (SelectedSymbol != instr)
			{
				return;
			}
			// Only raises a flag for the selected symbol; no refresh happens here.
			isInstrumentChanged = true;
		}
      private void OnToggleEditorClicked(object sender, EventArgs e)
		{
			if (advancedEditor != null)
			{
				// Pending editor changes are applied right before the toggle, before the
				// recalculation and the layout update.
				CommitAndHideEditor();
				// CommitAndHideEditor applies changes only while expanded, so collapsing commits
				// pending edits and expanding does not.
				advancedEditor.IsExpanded = !advancedEditor.IsExpanded;
				RequestRecalculation(true);
				UpdateControls();
				ArrangeCareButton();
			}
		}
      private void OnOrderParametersConfirmed(Instruments2.OrderParameters orderParameters)
		{
			// The confirmed parameters are stored before the parent dialog closes with OK.
			OrderParams = orderParameters;
			CloseParentDialog(DialogResult.OK);
		}
      private void OnRefreshRequested(object sender, EventArgs e)
		{
			UpdateControls();
		}
		private bool ConfirmOrderForAccounts(List<OrderTypes.GroupOperation> accountInfos, OrderTypes.AccountGroup accountsGroup, string confirmMessage)
		{
			// Group orders use the group confirmation; every other order uses the single-order
			// prompt. The prompt's result is returned.
			if (OrderEntryState.IsGroupOrder())
			{
				return OrderTypeFilter.ConfirmGroupOrder(accountInfos, accountsGroup, confirmMessage);
			}
			return OrderTypeFilter.ShowOrderConfirmation(accountInfos, accountsGroup, confirmMessage);
		}
      private void OnSubmitStateChanged(object sender, EventArgs e)
		{
			// Sell is enabled only when lots have a value and selling is allowed or the instrument
			// is a proxy; nothing is disabled here.
			if (lotsInput.HasValue && (isSellAllowed || TradeHistory.TradeAllowance.IsProxyInstrument(SelectedSymbol, SelectedAccount)))
			{
				submitPanel.SellEnabled = true;
			}
			if (ComboBoxHelper.UiThreadControl.InvokeRequired)
			{
				ComboBoxHelper.UiThreadControl.Invoke(new Action(UpdateControls));
			}
			else
			{
				UpdateControls();
			}
		}
      private void OnCalculationTypeClicked(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
			// Other senders, or items whose Tag is not a CalculationType, are ignored.
			if (toolStripMenuItem != null && toolStripMenuItem.Tag is Pricing.PriceCalculator.CalculationType type)
			{
				OnCalculationTypeChanged(type);
			}
		}
      private void OnRiskAmountChanged(object sender, EventArgs e)
		{
			priceCalculator.SetOffset(riskResultLabel.GetValue());
		}
      protected virtual void tiffButtonList_OnSameItemSelected(object sender, EventArgs e)
		{
			// Reselecting the same item reopens expire-time editing unless a programmatic update
			// is running; the edited date is written back through the local copy.
			if (!isTifUpdating)
			{
				DateTime tiffCalendarThisDay = ExpireTime;
				ApplyExpireTimeToTif(tiffButtonList, ref tiffCalendarThisDay, FindForm());
				ExpireTime = tiffCalendarThisDay;
			}
		}
      protected virtual void tiffButtonList_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (tiffButtonList.SelectedItem != null)
			{
				// The item value must be a boxed int, or the cast throws.
				Duration = (int)((ComboItem)tiffButtonList.SelectedItem).value;
				if (marginCalculator != null)
				{
					marginCalculator.Parameters.TimeInForce = Duration;
				}
				RaiseUpdateOrderParams();
				DateTime tiffCalendarThisDay = ExpireTime;
				if (!isTifUpdating)
				{
					ApplyExpireTimeToTif(tiffButtonList, ref tiffCalendarThisDay, FindForm());
					ExpireTime = tiffCalendarThisDay;
				}
				// The per-order-type interface update runs only when this localization key is
				// absent.
				if (!Localization.Localizer.HasKey("panel.newOrderEntry.disclosedLabel"))
				{
					UpdateInterface(DefaultValueUpdate.forOrderType);
				}
				UpdateIsAllowTS();
				UpdateControls();
				if (marginCalculator != null)
				{
					marginCalculator.Recalculate();
				}
			}
		}
      protected void OnSubmitClicked(object sender, EventArgs e)
		{
			// Submission is blocked when the protection notice applies and stop loss is disabled.
			if (Utils.DisplayOrderProtNotif() && !IsStopLossEnabled)
			{
				return;
			}
			SubmitOrder();
		}
      private void OnCancelClicked(object sender, EventArgs e)
		{
			// The cancel flag is set before CancelRequested fires, then the dialog closes with
			// Cancel.
			if (CancelRequestObject != null)
			{
				CancelRequestObject.IsCancelled = true;
			}
			CancelRequested?.Invoke();
			CloseParentDialog(DialogResult.Cancel);
		}
      private void CommitAndHideEditor()
		{
			if (advancedEditor != null && advancedEditor.IsExpanded)
			{
				// Margin is refreshed before the editor's changes are applied.
				RefreshMargin();
				advancedEditor.ApplyChanges();
			}
		}
      protected void RaiseHeightChanged2(Size size)
		{
			this.HeightChanged?.Invoke(size);
		}
      public com.TalnoNor.Trading.cache.Account GetAccount()
		{
			// Null when no account is selected.
			return SelectedAccount;
		}
    }
}
