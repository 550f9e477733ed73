/*
 * Lays out the advanced order entry's controls, reacts to incoming quotes, submits the order, and
 * pushes theme colors and translated text into child controls. UpdateControls stacks visible rows
 * top to bottom with a running yPos, a label column of width LeftControlWidth and an input column
 * clamped to 100–200 px, then sizes the control and reports the new size through HeightChanged.
 * newQuote keeps the latest Quote1Message and may refresh the form on the UI thread;
 * newQuoteAction marshals onto that thread and re-evaluates trading status for the selected
 * symbol. SubmitOrder checks the connection, validates, builds an OrderParameters request, and
 * either hands it to OnPlaceOrder or submits it through OrderEntryState.
 */
using App.Panels;
using Bindings2;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using OrderEntry2;
using Resources;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UiContracts;
using App.Shared;
using Control = System.Windows.Forms.Control;
using Utils = com.TalnoNor.Trading.util.Utils;
using QuoteActionHandler = App.Alerts.QuoteMessageHandler;
// The quote handler's symbol: the entry's selected instrument (SelectedSymbol).
using TradableSymbol = Trading.Orders.IInstrument;

namespace OrderEntry
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;

	[ScreenName("AdvancedOE")]
	public partial class AdvancedOrderEntry : UserControl, IQuoteListener, ICustomizable, IThemeable, ILocalizable, ICommandHandler<AdvancedComboBoxCommand>, IChartQuantityHost, IPropertyProvider, CellBase, ChartSymbol
	{
		/// <summary>
		/// Rebuilds the whole layout on each call: every optional row either gets bounds and
		/// advances yPos by one row step (height 25 plus gap 8 = 33 px) or is hidden without moving
		/// yPos, so row order here is the on-screen order.
		/// </summary>
		public virtual void UpdateControls()
		{
            int x = 10;
            int num = LeftControlWidth;
            int yPos = 14;
            int w = RightPanelWidth;
            // The side panel lays itself out first so its real width, not the RightPanelWidth
            // default, is subtracted from the space left for the form.
            if (sidePanel != null) {
                sidePanel.UpdateLayout(Width, IsOrderEntryReadOnly);
                w = sidePanel.Width;
            }
            
            // width becomes the input column's space and num3 the total form width without the
            // side panel; in read-only mode both are pinned to 334 whatever the control's width.
            int width = Width - 3 - w;
            int num3 = Width - w;
            if (IsOrderEntryReadOnly) {
                width = 334;
                num3 = 334;
            }
            // Both margins and the label column are removed. Example: Width 600, side panel 200,
            // label column 100 gives 397 − 20 − 100 = 277.
            width -= x;
            width -= x;
            width -= num;
            // The side toolbar's width is taken away only when the form is editable, hosted in a
            // visible tab and the toolbar exists.
            int num4 = width - ((IsOrderEntryReadOnly || !IsHostedInVisibleTab || sideToolbar == null) ? 0 : sideToolbar.Width);
            // The input column is clamped to 100–200 px; any surplus over 200 shifts x right by
            // half of it, centering the form. Example: 277 gives x = 10 + 77/2 − 1 = 47 and num4 =
            // 200.
            if (num4 < 100) {
                num4 = 100;
            } else if (num4 > 200) {
                x += (num4 - 200) / 2 - 1;
                num4 = 200;
            }

            // num5 is the input column's left edge; num7 keeps the centered x for full-width items
            // further down.
            int num5 = x + num;
            int height = 25;
            int num6 = 8;
            int num7 = x;
            // The account row appears only with break-even enabled, a multi-account session and
            // more than one account in the list.
            if (IsBreakEvenEnabled 
                && !Charting.UserSession.Current.IsSingleAccount 
                && AccountList.Items.Count > 1)
            {
                accountLabel.Bounds = new Rectangle(x, yPos, num, 21);
                AccountList.Bounds = new Rectangle(num5, yPos, num4, 21);
                yPos += height + num6;
                accountLabel.Visible = (AccountList.ShowEnabled = true);
            }
            else
            {
                accountLabel.Visible = (AccountList.ShowEnabled = false);
            }

            if (global::OrderTypes.PowerOfAttorneyService.IsPowerOfAttorneyEnabled())
            {
                powerOfAttorneyLabel.Bounds = new Rectangle(x, yPos, num, 21);
                powerOfAttorneyList.Bounds = new Rectangle(num5, yPos, num4, 21);
                yPos += height + num6;
                powerOfAttorneyLabel.Visible = (powerOfAttorneyList.Visible = true);
            }
            else
            {
                powerOfAttorneyLabel.Visible = (powerOfAttorneyList.Visible = false);
            }

            //instrument
            instrumentLabel.Bounds = new Rectangle(x, yPos, num, 21);
            symbolSelector.Bounds = new Rectangle(num5, yPos, num4, 21);
            yPos += height + num6;
            instrumentLabel.Visible = (symbolSelector.Visible = true);
            // The symbol selector is only ever disabled here; nothing in this method enables it
            // again.
            if (!IsAdvancedDurationVisible)
            {
                symbolSelector.Enabled = false;
            }

            //buyside sellside
            sideLabel.Bounds = new Rectangle(x, yPos, num, 21);
            // For right-to-left layouts the two side boxes swap halves. Example with num4 = 200:
            // one box sits at num5 − 3 and the other at num5 + 95, each 100 px wide.
            if (!Utils.IsRightToLeft)
            {
                buySideCheckBox.Bounds = new Rectangle(num5 - 3, yPos, num4 / 2, 21);
                sellSideCheckBox.Bounds = new Rectangle(num5 + num4 / 2 - 5, yPos, num4 / 2, 21);
            }
            else
            {
                buySideCheckBox.Bounds = new Rectangle(num5 + num4 / 2 - 5, yPos, num4 / 2, 21);
                sellSideCheckBox.Bounds = new Rectangle(num5 - 3, yPos, num4 / 2, 21);
            }

            // This row advances 2 px less than the usual 33.
            yPos += height + num6 - 2;

            // Nested panels get the full width, less the side panel only when it is expanded; they
            // place their own rows from the column values passed in.
            int num8 = ((sidePanel != null && sidePanel.IsExpanded) ? (Width - sidePanel.Width) : Width);
            if (lotsInput != null)
            { 
                // The panel is given zero height; its LayoutControls sets the real height, which
                // is read afterwards to advance yPos.
                lotsInput.Bounds = new Rectangle(0, yPos, num8, 0);
                lotsInput.LayoutControls(IsOcoEnabled, x, num, num5, num4, height, num6);
                yPos += lotsInput.Height;
                lotsInput.UpdateCalculatorState(false, IsAutoRefreshEnabled, IsStopLossEnabled);
            }
            //disclosed
            separatingPanel.Visible = false;
            // The disclosed quantity row needs its localization key not hidden, the numeric
            // enabled, at least one order type and no open position.
            if (!Localizer.IsHidden("panel.newOrderEntry.disclosedLabel")
                && disclosedQtyNumeric.Enabled
                && orderTypeComboBox.Items.Count > 0 && !IsPositionOpen)
            {
                disclosedLabel.Visible = (disclosedQtyNumeric.Visible = true);
                disclosedLabel.Bounds = new Rectangle(x, yPos, num, disclosedLabel.Height);
                disclosedQtyNumeric.Bounds = new Rectangle(num5, yPos, num4, disclosedQtyNumeric.Height);
                yPos += height + num6;
            }
            else
            {
                disclosedLabel.Visible = (disclosedQtyNumeric.Visible = false);
            }
            //type
            orderTypeLabel.Bounds = new Rectangle(x, yPos, num, 21);
            orderTypeComboBox.Bounds = new Rectangle(num5, yPos, num4, 21);
            yPos += height + num6;
            orderTypeLabel.Visible = (orderTypeComboBox.Visible = true);
            // The time-in-force row is always shown, since visible is fixed to true.
            bool visible = true;
            tiffButtonList.Visible = visible;
            tifLabel.Visible = visible;
            if (visible)
            {
                tifLabel.Bounds = new Rectangle(x, yPos, num, 21);
                tiffButtonList.Bounds = new Rectangle(num5, yPos, num4, 21);
                yPos += height + num6;
            }
            if (HasPendingOrders)
            {
                labelProductType.Visible = (productTypeComboBox.Visible = true);
                labelProductType.Bounds = new Rectangle(x, yPos, num, 21);
                productTypeComboBox.Bounds = new Rectangle(num5, yPos, num4, 21);
                yPos += height + num6;
            }
            else
            {
                labelProductType.Visible = (productTypeComboBox.Visible = false);
            }

            if (leverageControl != null)
            {
                if (HasLeverages)
                {
                    leverageControl.Bounds = new Rectangle(0, yPos, num8, height);
                    leverageControl.LayoutControls(x, num, num5, num4);
                    leverageControl.Visible = true;

                    yPos += height + num6;
                }
                else
                {
                    leverageControl.Visible = false;
                }
            }

            // Order parameter controls are arranged only once an order type is selected;
            // ArrangeParamControls advances yPos through the ref argument.
            if (orderTypeComboBox.SelectedItem != null)
            {
                ArrangeParamControls(num, num4, height, num6, x, ref yPos);
            }
            else
            {
                advancedControlsPanel.Visible = false;
            }
            // With the position size calculator on, two extra rows appear: account risk input and
            // the risk result.
            if (lotsInput != null && lotsInput.IsCalculatorEnabled)
            {
                accountRiskLabel.Visible = (positionSizingRiskNumeric.Visible = true);
                accountRiskLabel.Bounds = new Rectangle(x, yPos, num, 21);
                positionSizingRiskNumeric.Bounds = new Rectangle(num5, yPos, num4, 21);
                yPos += height + num6;
                riskTypeLabel.Visible = (riskResultLabel.Visible = true);
                riskTypeLabel.Bounds = new Rectangle(x, yPos, num, 21);
                riskResultLabel.Bounds = new Rectangle(num5, yPos, num4, 21);
                yPos += height + num6;
            }
            else
            {
                // All four calculator controls are hidden together through chained assignments.
                AdvancedLabel label = accountRiskLabel;
                AdvancedNumericGroup input = positionSizingRiskNumeric;
                bool hidden;
                riskTypeLabel.Visible = hidden = (riskResultLabel.Visible = false);
                label.Visible = input.Visible = hidden;
            }
            UpdatePriceLabelColors();
            if (overnightExecutionCheckBox != null)
            {
                if (IsOtherTradingAllowed && CanTradeOtherSymbol)
                {
                    // The overnight checkbox spans both columns (num + num4).
                    overnightExecutionCheckBox.Bounds = new Rectangle(x, yPos, num + num4, height);
                    overnightExecutionCheckBox.Visible = true;
                    yPos += height + num6;
                }
                else
                {
                    overnightExecutionCheckBox.Visible = false;
                }
            }

            if (_slTpPanel != null)
            {
                _slTpPanel.Bounds = new Rectangle(0, yPos, num8, 0);
                _slTpPanel.UpdateControls(currentSessionSettings, IsCareModeEnabled, IsStopLossEnabled, IsTakeProfitEnabled, x, num, num5, num4, height, num6);
                // The stop-loss activating button is shown only while the position size calculator
                // is off.
                _slTpPanel.SL_ShowActivatingButton = !lotsInput.IsCalculatorEnabled;
                yPos += _slTpPanel.Height;
            }
            careCommentLabel.Visible = (careCommentTextBox.Visible = IsCareCommentVisible);
            if (IsCareCommentVisible)
            {
                careCommentLabel.Bounds = new Rectangle(x, yPos, num, 21);
                careCommentTextBox.Bounds = new Rectangle(num5, yPos, num4, 21);
                yPos += height + num6;
            }
            if (riskInfoPanel != null)
            {
                yPos += num6;
                // The risk info panel starts at the saved left edge num7, spans both columns and
                // advances yPos itself.
                riskInfoPanel.ArrangeControls(num7, ref yPos, num4 + num, true);
            }
            bool flag = false;
            if (expiryInfoPanel != null)
            {
                // The expiry panel shows only when advanced expiry is visible and a custom expiry
                // is set; it sits 1 px lower when the risk panel above is visible.
                flag = IsAdvancedExpiryVisible && expiryInfoPanel.HasCustomExpiry;
                if (flag)
                {
                    if (riskInfoPanel != null && riskInfoPanel.Visible)
                    {
                        yPos++;
                    }
                    expiryInfoPanel.ArrangeBelow(num7, ref yPos, num4 + num);
                }
                expiryInfoPanel.Visible = flag;
            }

            // Either info panel being shown adds 14 px of padding before the buttons.
            if (riskInfoPanel != null && riskInfoPanel.Visible || flag)
            {
                yPos += 14;
            }

            riskDetailsPanel.UpdateLayout(sidePanel != null && sidePanel.IsExpanded);

            yPos += 2;

            // The buttons panel loses 6 px when hosted in a visible tab with the side panel
            // collapsed, and the side toolbar's width if a toolbar exists.
            int num9 = (IsHostedInVisibleTab && sidePanel != null && !sidePanel.IsExpanded) ? 6 : 0;
            int num10 = sideToolbar?.Width ?? 0;
            buttonsPanel.Bounds = new Rectangle(0, yPos, num3 - num9 - num10, 26);


            // While loading, the buttons are hidden and the loading state shown instead.
            if (isLoading)
            {
                buttonsPanel.Visible = false;
                SetLoadingState(true);
            }
            else
            {
                // When initialized the place button takes half of both columns minus 4 px, leaving
                // the right half for the cancel button; otherwise it spans both. Example: num +
                // num4 = 300 gives 146 px instead of 300.
                if (IsInitialized)
                {
                    placeOrderButton.Bounds = new Rectangle(num7, 0, (num + num4) / 2 - 4, 26);
                }
                else
                {
                    placeOrderButton.Bounds = new Rectangle(num7, 0, num4 + num, 26);
                }
                buttonsPanel.Visible = true;
                SetLoadingState(false);
            }

            yPos += height + num6;

            //requests
            if(IsInitialized || (CancelRequestObject != null && !CancelRequestObject.IsCancelled && CancelRequestObject.CanCancel()))
            {
                if (!IsInitialized)
                {
                    labCancelInfo.Text = Charting.Localization2.Translate("Panels.NewStyleOE.CanCancelRequest");
                }
                labCancelInfo.Bounds = new Rectangle(x, 0, num + num4, 25);
                int dimension = (num4 + num) / 2;
                // Example: num + num4 = 300 makes dimension 150, so the cancel button starts at x
                // + 152 and is 146 px wide, mirroring the place button.
                cancelButton.Bounds = new Rectangle(x + dimension + 2, 0, dimension - 4, 26);
                cancelButton.Visible = true;
                // The cancel panel overlays the buttons panel's bounds and is shown, with an extra
                // row step, only when not initialized.
                cancelPanel.Bounds = buttonsPanel.Bounds;
                cancelPanel.Visible = !IsInitialized;
                yPos += !IsInitialized ? height + num6 : 0;
            }
            else
            {
                cancelPanel.Visible = false;
                cancelButton.Visible = false;
            }

            int num12 = yPos + 8;
            // An editable form stretches to fill a taller parent; otherwise its height is the
            // content height plus 8 px.
            if (!IsOrderEntryReadOnly && Parent != null && Parent.Height > num12)
            {
                Height = Parent.Height;
            }
            else
            {
                Height = yPos + 8;
            }
            
            // The reported width adds back the side panel width w and 2 px to num3.
            RaiseHeightChanged(new Size(num3 + 2 + w, Height));
        }

        protected void RaiseHeightChanged(Size size)
		{
            // The null-conditional call lets layout run with no HeightChanged subscriber.
            HeightChanged?.Invoke(size);
		}

        public virtual void newQuote(QuoteMessage message)
		{
			// Quote1Message updates are stored and mark the SL/TP panel dirty on the caller's
			// thread; any other message goes to newQuoteAction.
			if (message is Quote1Message)
			{
				lastQuote = (Quote1Message)message;
				if (_slTpPanel != null)
				{
					_slTpPanel.MarkDirty();
				}
				if (quoteRequestTime.HasValue)
				{
					// 10,000,000 ticks is one second: only a quote arriving within a second of the
					// request triggers the UI refresh, which is queued onto the UI thread.
					if ((DateTime.UtcNow - quoteRequestTime.Value).Ticks < 10000000L)
					{
                        ComboBoxHelper.UiThreadControl.BeginInvoke((Action)delegate
                        {
                            UpdateInterface(DefaultValueUpdate.QuoteReceived);
                            PopulateAdvancedControls();
                        });
                    }
					// The request time is cleared after the first quote, early or late, so at most
					// one refresh follows each request.
					quoteRequestTime = null;
				}
				pendingQuote = message;
			}
			else
			{
				newQuoteAction(message);
			}
		}

        public virtual void newQuoteAction(QuoteMessage message)
		{
            
            // Calls from other threads are re-queued onto the UI thread with the same message and
            // return immediately.
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.BeginInvoke(new QuoteActionHandler(newQuoteAction), message);
                return;
            }

            // A control being or already disposed ignores late quotes queued before disposal.
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }

            TradableSymbol thisSymbol = SelectedSymbol;
            if (message == null || thisSymbol == null)
            {
                return;
            }

            Quote1Message xMessage = message as Quote1Message;
            if (xMessage == null)
            {
                return;
            }

            // A quote is dropped only when both its tradable id and quote route id differ from the
            // selected symbol; a match on either is enough.
            if (xMessage.TradableId != thisSymbol.TradableId && xMessage.QuoteRouteId != thisSymbol.QuoteRouteId)
            {
                return;
            }

            try
            {
                // When status checking is on and both ask and bid are NaN, trading status is
                // re-evaluated and the form refreshed and re-laid out.
                if (checkTradingStatus && double.IsNaN(xMessage.Ask) && double.IsNaN(xMessage.Bid))
                {
                    UpdateIsAllowTS();
                    UpdateInterface(DefaultValueUpdate.Symbol);
                    UpdateControls();
                }

                if (_slTpPanel != null)
                {
                    _slTpPanel.MarkDirty();
                }
            }
            catch { }
        }

        public virtual void SetPlacedFrom()
		{
            OrderEntryState.SetPlacedFrom(PlacedFrom.OE);
		}

		public virtual void SubmitOrder()
		{
            // Walks up the parent chain and stops at the first Form; the result is null when no
            // ancestor is a Form.
            Form GetParentForm()
            {
                Control control = this;
                while (control.Parent != null)
                {
                    control = control.Parent;
                    if (control is Form)
                    {
                        break;
                    }
                }
                return control as Form;
            }
            
            // The order is marked as placed from OE before any check, so even a refused submit has
            // set it.
            SetPlacedFrom();

            // The offline check runs first, so no validation or order building happens while
            // disconnected (the session's connection state, as the positions panel asks it).
            if (global::Charting.UserSession.Current.IsDisconnected())
            {
                string disconnected_text = Charting.Localization2.Translate("panel.watchlist.cell.disconnected");
                AdvancedMessageBox.ShowErrorDialog(disconnected_text, null);

                var logText = disconnected_text;
                // A null translation is logged as an empty string.
                if (logText == null) { logText = ""; }

                Utils.LogWarn(logText);
                return;
            }
            
            // The third validation flag is off only for order type 10031; a failed validation ends
            // the submit without building a request.
            if (!ValidateInput(true, true, OrderEntryState.OrderType != 10031, true))
            {
                return;
            }

            // Form data is gathered after validation and before the OnBeforeSubmitOrder hook,
            // which receives the current order type.
            GetDataFromForm();
            if (OnBeforeSubmitOrder != null)
            {
                OnBeforeSubmitOrder(OrderEntryState.OrderType);
            }

            try
            {
                // A failed PrepareRequest yields null, and the submit ends silently with no
                // dialog.
                OrderParameters aChargsOrderEntrie = ((!OrderEntryState.PrepareRequest(sessionSettings, false)) ? null : OrderEntryState.CreateOrderParameters());
                if (aChargsOrderEntrie == null)
                {
                    return;
                }

                // With an OnPlaceOrder subscriber the request is handed over instead of submitted,
                // after applying settings from a second freshly created parameter set.
                if (OnPlaceOrder != null)
                {
                    aChargsOrderEntrie.ApplySettings(OrderEntryState.CreateOrderParameters());
                    if (isAlgoOrder)
                    {
                        // Algo orders are tagged with source id 10073 before being handed over.
                        aChargsOrderEntrie.SetSourceId(new int?(10073));
                    }

                    OnPlaceOrder(aChargsOrderEntrie);
                }
                else
                {
                    // Before a direct submit the cancel request object is reset to not pending and
                    // not cancelled; the parent form is passed to Submit as owner.
                    CancelRequestObject.SetPending(false);
                    CancelRequestObject.IsCancelled = false;
                    // A refused order is checked against the instrument's pre-trade price limits
                    // (only limit orders, type 10030, as PretradeRiskGuard does).
                    if (OrderEntryState.Submit(null, true, GetParentForm()))
                    {
                        OnSubmitOrderSuccess?.Invoke();
                    }
                    else if (OrderEntryState.Instrument != null && OrderEntryState.Instrument.PretradeRiskInfos.Count > 0 && OrderEntryState.OrderType == 10030 && !string.IsNullOrEmpty(PretradeRiskInfo.GetErrorByPretradeRisk(OrderEntryState.Instrument, SelectedAccount, Operation, OrderEntryState.Price)))
                    {
                        // The pre-trade risk acknowledgement is reset and the price change
                        // handling re-run, so the price check is raised again.
                        PretradeRiskNotifier.IsAcknowledged = false;
                        HandleControlChanged("Price");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or submitting is logged and shown in an error
                // dialog instead of propagating.
                Utils.LogException(ex);
                AdvancedMessageBox.ShowErrorDialog(ex.Message, null);
            }
        }

		/// <summary>
		/// Button fonts, background and separator colors and side colors come from the current
		/// theme; child controls and panels are then re-themed, price label colors recomputed and
		/// the form repainted.
		/// </summary>
		public virtual void ThemeChanged()
		{
			if (cancelButton != null)
			{
				cancelButton.Font = AppContext2.Instance.GetFonts().GetButtonFont();
			}
			if (placeOrderButton != null)
			{
				placeOrderButton.Font = AppContext2.Instance.GetFonts().GetButtonFont();
			}

			com.TalnoNor.Trading.ThemeColors themeColors = AppContext2.Instance.ThemeColors.Colors;
			disclosedQtyNumeric.BackColor = themeColors.Window_BackgroundColor;
			separatingPanel.BackColor = themeColors.Window_BackgroundColor;
			separatingPanel.TopBorder.SetTopColor(themeColors.Window_SeparatorTopColor);
			separatingPanel.TopBorder.InnerColor = themeColors.Window_SeparatorBottomColor;
			// Side checkboxes get an empty background and take buy and sell colors only as
			// foreground.
			buySideCheckBox.BackColor = Color.Empty;
			sellSideCheckBox.BackColor = Color.Empty;
			buySideCheckBox.CustomForeColor = themeColors.BuyColor;
			sellSideCheckBox.CustomForeColor = themeColors.SellColor;
			// Only the high-contrast black theme gives the sell checkbox its own border and fill
			// colors; the buy checkbox keeps its defaults.
			if (AppContext2.Instance.GetTheme() == ThemeCode.HighContrastBlack)
			{
				sellSideCheckBox.SetCustomColors(themeColors.RadioButton_DefaultBorderColor, themeColors.SellColor, themeColors.RadioButton_DisabledBorderColor, themeColors.SellColor, themeColors.RadioButton_CheckedDisabledBackgroundColor);
			}
			symbolSelector.LoadThemeResources();
			AccountList.ThemeChanged();
			disclosedQtyNumeric.ThemeChanged();
			if (_slTpPanel != null)
			{
				_slTpPanel.ThemeChanged();
			}
			lotsInput.ThemeChanged();
			BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			if (sidePanel != null)
			{
				sidePanel.ThemeChanged();
			}
			if (riskInfoPanel != null)
			{
				riskInfoPanel.ThemeChanged();
			}
			expiryInfoPanel.ThemeChanged();
			// Parameter controls (the scrollable panel's content controls) are themed only if they
			// implement IThemeable.
			foreach (IThemeable item in advancedControlsPanel.GetContentControls().OfType<IThemeable>())
			{
				item.ThemeChanged();
			}
			riskDetailsPanel.ThemeChanged();
			UpdatePriceLabelColors();
			advancedControlsPanel.Refresh();
			Refresh();
		}

		/// <summary>
		/// Sets translated label texts and tooltips, then has child panels localize themselves and
		/// refreshes translated lists.
		/// </summary>
		public virtual void Localize()
		{
			disclosedQtyNumeric.InnerNumeric.SetCustomErrorHeader(Charting.Localization2.Translate("advancedNumeric.ErrorHeaderText"));
			orderTypeLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.typePanel");
			powerOfAttorneyLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.PowerOfAttorney");
			tifLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.tifPanel");
			labelProductType.Text = Charting.Localization2.Translate("panel.newOrderEntry.ProductType");
			sellSideCheckBox.Text = Charting.Localization2.Translate("panel.newOrderEntry.sellSideCheckBox");
			buySideCheckBox.Text = Charting.Localization2.Translate("panel.newOrderEntry.buySideCheckBox");
			sideLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.Side");
			careCommentLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.careCommentLabel");
			TooltipTypes.ToolTipR.Instance().SetToolTip(riskDetailsPanel, Charting.Localization2.Translate("panel.newOrderEntry.riskDetailsPanel"), false, false);
			placeOrderButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.placeOrderButton");
			instrumentLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.instrumentLabel");
			accountLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.accountLabel");
			cancelButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.cancelButton");
			// A hidden localization key hides the cancel button here, but a later UpdateControls
			// call sets its visibility again from request state.
			cancelButton.Visible = !Localizer.IsHidden("panel.newOrderEntry.cancelButton");
			TooltipTypes.ToolTipR.Instance().SetToolTip(AccountList, Charting.Localization2.Translate("panel.newOrderEntry.usersLookup.ToolTip"), false, false);
			symbolSelector.Localize();
			disclosedLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.disclosedLabel");
			if (sidePanel != null)
			{
				sidePanel.Localize();
			}
			if (overnightExecutionCheckBox != null)
			{
				overnightExecutionCheckBox.Text = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution");
				overnightExecutionCheckBox.ActiveInfoText = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Info.Active");
				overnightExecutionCheckBox.InactiveInfoText = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Info.InActive");
			}
			if (_slTpPanel != null)
			{
				_slTpPanel.Localize();
			}
			lotsInput?.Localize();
			leverageControl?.Localize();
			// After the labels, order types, power-of-attorney choices for the selected account
			// and calculation types are refreshed too.
			RefreshOrderTypes();
			PopulatePowerOfAttorneyCombo(powerOfAttorneyList, SelectedAccount);
			if (riskInfoPanel != null)
			{
				riskInfoPanel.Localize();
			}
			expiryInfoPanel.Localize();
			AccountList?.Localize();
			InitializeCalculationTypes();
			accountRiskLabel.Text = Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.AccountRisk");
			TooltipTypes.ToolTipR.Instance().SetToolTip(positionSizingRiskNumeric.GetNumeric(), Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.AccountRisk.Tooltip"), false, false);
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.orderTypeComboBox, Charting.Localization2.Translate("panel.newOrderEntry.typePanel.descr"), false, false);
			TooltipTypes.ToolTipR.Instance().SetToolTip(powerOfAttorneyList, Charting.Localization2.Translate("panel.newOrderEntry.PowerOfAttorney.descr"), false, false);
			// The power-of-attorney label uses SetTooltip with left-center placement, unlike the
			// plain SetToolTip calls around it.
			TooltipTypes.ToolTipR.Instance().SetTooltip(powerOfAttorneyLabel, Charting.Localization2.Translate("panel.newOrderEntry.PowerOfAttorney.Tooltip"), AdvancedControls.TooltipPlacement.LeftCenter, Rectangle.Empty, false, false);
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.tiffButtonList, Charting.Localization2.Translate("panel.newOrderEntry.tifPanel.descr"), false, false);
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.productTypeComboBox, Charting.Localization2.Translate("panel.newOrderEntry.ProductType.descr"), false, false);
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.disclosedQtyNumeric, Charting.Localization2.Translate("panel.newOrderEntry.disclosedPanel.descr"), false, false);
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.placeOrderButton, Charting.Localization2.Translate("panel.newOrderEntry.placeOrderButton.descr"), false, false);
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.cancelButton, Charting.Localization2.Translate("panel.newOrderEntry.cancelButton.descr"), false, false);
			TooltipTypes.ToolTipR.Instance().SetTooltip(this.careCommentTextBox, Charting.Localization2.Translate("panel.newOrderEntry.careCommentTextboxTooltip"), AdvancedControls.TooltipPlacement.Default, Rectangle.Empty, false, false);
		}
    }
}
