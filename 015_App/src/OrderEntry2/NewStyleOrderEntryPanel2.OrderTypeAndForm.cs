/*
 * Keeps the order being edited in step with the advanced order entry form and builds the data it
 * hands out. Changes to the order type, transaction type and option part combos are written into
 * editedOrder, and an order-type change then refreshes the TIF list, the SL/TP panel, permissions
 * and the rest of the panel in a fixed order. GetDataFromForm copies the whole form into
 * editedOrder, and GetPrices turns the same state into a keyed price table. Per-order-type
 * snapshots in recoverableProperties let property values be carried across order type switches.
 * Other methods close the host dialog, reapply theme colors and sum the open position amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Panels;
using OrderEntry;
using System.Threading;
using AppSettings;
using Calendar;
using Localization;
using Ui3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace OrderEntry2
{
    [ControlName("AdvancedOE")]
    public partial class NewStyleOrderEntryPanel2 : OrderEntryBase, IQuoteListener, IThemeChanged
    {
        /// <summary>
        /// A null SelectedItem leaves selectedOrderType at its earlier value, so the early return
        /// below happens only when no order type has been chosen yet. After that, the panel is
        /// refreshed in order: order type info, advanced params, advanced controls, dependent
        /// properties, TIFs and the SL/TP panel, then permissions, controls and values.
        /// </summary>
        private void HandleOrderTypeChanged(object sender, EventArgs e)
        {
            // Read before any of the refresh calls below run, so it holds the type editedOrder had
            // when the event fired.
            currentOrderType = editedOrder.OrderType;
            if (((AdvancedComboBox) orderTypeCombo).SelectedItem != null)
            {
                selectedOrderType = (OrderType2) ((Utils.ComboItem) ((AdvancedComboBox) orderTypeCombo).SelectedItem).value;
            }
            if (selectedOrderType == null)
            {
                return;
            }
            UpdateOrderTypeInfo();
            editedOrder.SetOrderTypeAdvancedParams(orderTypeParams.GetNewOrderTypeAdvancedParams());
            PopulateAdvancedControls();
            RefreshDependentProperties(null);
            // The TIF list is rebuilt for the new order type with the order's current instrument
            // and account.
            PopulateTifs(editedOrder.OrderType, editedOrder.Instrument, editedOrder.GetAccount(), null, true);
            if (sltpPanel != null)
            {
                // GetNewOrderTypeAdvancedParams is called again here rather than reusing the
                // result given to editedOrder above.
                sltpPanel.OrderTypeParams = orderTypeParams.GetNewOrderTypeAdvancedParams();
            }
            // The interface update is skipped while isPopulating is set.
            if (!isPopulating)
            {
                UpdateInterface(InterfaceUpdateKind.OrderType, null);
            }
            optionTradingPermitted = Utils.IsOptionTradingPermitted(SelectedSymbol, SelectedAccount);
            optionLiquidationPermitted = Utils.IsOptionLiquidationPermitted(SelectedSymbol, SelectedAccount);
            // These flags are only ever cleared by this method, never set back to true, so
            // permission granted later is not reflected here.
            if (!optionTradingPermitted && sltpPanel != null)
            {
                sltpPanel.TradingAllowed = false;
            }
            if (!optionLiquidationPermitted && sltpPanel != null)
            {
                sltpPanel.LiquidationAllowed = false;
            }
            ProcessIsTrading(SelectedSymbol, SelectedAccounts);
            IsAllowableTS_ForSL();
            UpdateControls();
            RefreshPanelValues();
            if (propertiesPanel != null)
            {
                propertiesPanel.DoPropertyUpdated();
            }
            // Raised last, with the original sender and arguments, so subscribers see the panel
            // after every refresh above has run.
            if (OrderTypeCanged != null)
            {
                OrderTypeCanged(sender, e);
            }
        }

        private void HandleSecondaryComboChanged(object sender, EventArgs e)
        {
            // With no selection, editedOrder keeps its previous transaction type.
            if (((Utils.ComboItem)transactionTypeCombo.SelectedItem) != null)
            {
                editedOrder.SetTransactionType((string) ((Utils.ComboItem) transactionTypeCombo.SelectedItem).value);
            }
        }

        private void HandleTickCountChanged(object sender, EventArgs e)
        {
            if (!ReceivedByFeatures.IsOptionsEnabled())
            {
                editedOrder.SetOptionPartStatus(null);
            }
            else
            {
                // When options are enabled but no combo is selected, the fixed value 8 is stored
                // instead of a combo value.
                editedOrder.SetOptionPartStatus(ReceivedByFeatures.IsOptionsEnabled() && IsComboSelected ? (int) ((Utils.ComboItem) optionPartCombo.SelectedItem).value : 8);
            }
        }

        /// <summary>
        /// Snapshots, under the orderType key, every entry of dynProperties whose
        /// ValueRecoveryBehavior is not None. An existing list for that key is cleared and reused,
        /// so each call replaces the earlier snapshot. The list holds the DynProperty instances
        /// themselves, since `as` only works on reference types here. Returns at once when
        /// dynProperties is null.
        /// </summary>
        protected void CacheRecoverableProperties(int orderType)
        {
            if (dynProperties == null)
            {
                return;
            }
            if (recoverableProperties.ContainsKey(orderType))
            {
                recoverableProperties[orderType].Clear();
            }
            else
            {
                recoverableProperties[orderType] = new ArrayList();
            }
            for (int i = 0; i < dynProperties.Count; i++)
            {
                if ((dynProperties[i] as DynProperty).ValueRecoveryBehavior != ValueRecoveryParams.None)
                {
                    recoverableProperties[orderType].Add(dynProperties[i]);
                }
            }
        }

        /// <summary>
        /// For each property cached for orderType, finds the property with the same name in
        /// actualProps, copies the cached value into it and pushes it to its control through
        /// ActionDispatcher.EditControl. Names missing from actualProps are ignored, and nothing
        /// happens when no snapshot exists for orderType.
        /// </summary>
        protected void RestoreRecoverableProperties(int orderType, ArrayList actualProps)
        {
            // True when the account or the symbol differs from the last one seen, for example
            // after the user switches symbol between order type changes.
            bool flag2 = (lastAccount != SelectedAccount) || (lastSymbol != SelectedSymbol);

            if ((dynProperties == null) || (recoverableProperties == null) || !recoverableProperties.ContainsKey(orderType) || (recoverableProperties[orderType] == null))
            {
                return;
            }

            // True only when the entry came from an external source other than the ladder.
            bool flag3 = isExternalSource && (entrySource != Utils.LadderSource);

            ArrayList list2 = recoverableProperties[orderType];
            for (int i = 0; i < list2.Count; i++)
            {
                DynProperty property = list2[i] as DynProperty;

                // Either condition alone skips the property. For example, an
                // AsDefaultSymbolAccount property is not restored after a symbol switch, and an
                // AsNotLadder property is not restored for a non-ladder external entry.
                if (((property.ValueRecoveryBehavior.HasFlag(ValueRecoveryParams.AsDefaultSymbolAccount) & flag2) || (property.ValueRecoveryBehavior.HasFlag(ValueRecoveryParams.AsNotLadder) & flag3)))
                {
                    continue;
                }
                DynProperty propertyByName = DynProperty.FindProperty(actualProps, property.Name);
                if (propertyByName != null)
                {
                    propertyByName.Value = property.Value;
                    ActionDispatcher.EditControl(propertyByName, FindControlForProperty(propertyByName));
                }
            }
        }

        /// <summary>
        /// Flips the risk panel between expanded and collapsed, recalculating it only when it
        /// opens. Params, controls and the margin layout are then refreshed for the new size. Does
        /// nothing while riskPanel is null.
        /// </summary>
        private void ToggleAdvancedPanel(object sender, EventArgs e)
        {
            if (riskPanel == null)
            {
                return;
            }
            riskPanel.IsExpanded = !riskPanel.IsExpanded;
            if (riskPanel.IsExpanded)
            {
                riskPanel.Recalculate();
            }
            PushParamsToControl();
            UpdateControls();
            LayoutMarginPanel();
        }

        /// <summary>
        /// Chooses one of four images: long or short by RiskDetailsExpanded, and pressed when the
        /// risk panel is expanded. The back color comes from the static colors set by
        /// LoadPanelColors.
        /// </summary>
        protected void UpdateBackground()
        {
            if (RiskDetailsExpanded)
            {
                ((Control) riskDetailsButton).BackgroundImage = ((riskPanel != null) && riskPanel.IsExpanded) ? ButtonImages.risk_long_pressed : ButtonImages.risk_long;
                ((Control) riskDetailsButton).BackColor = riskHoverColor;
            }
            else
            {
                ((Control) riskDetailsButton).BackgroundImage = ((riskPanel != null) && riskPanel.IsExpanded) ? ButtonImages.risk_short_pressed : ButtonImages.risk_short;
                ((Control) riskDetailsButton).BackColor = riskDefaultColor;
            }
        }

        /// <summary>
        /// Copies the form into editedOrder step by step. Steps run in order, and later ones can
        /// overwrite earlier ones, for example the additional options for order type 10031. Any
        /// exception goes to Utils.ProcessException, leaving editedOrder with whatever the steps
        /// before the failure had set.
        /// </summary>
        protected virtual void GetDataFromForm()
        {
            try
            {
                Instrument2 transaction = SelectedSymbol;
                // With no selected symbol, the order keeps its earlier instrument.
                if (transaction != null)
                {
                    editedOrder.Instrument = transaction;
                }
                // The tick count and SL/TP offset are reset to -1 and 0 on every read before the
                // rest of the form is applied.
                editedOrder.SetNumberOfTicks(-1);
                editedOrder.SetSlTpOffset(0.0);
                editedOrder.OrderType = orderParamsPanel.OrderTypeId;
                orderParamsPanel.SelectOrderType(orderParamsPanel.OrderTypeId);
                editedOrder.Side = quantityControl.getTransactionType();
                editedOrder.SetAdditionalOrderOptions(OrderType2.db2us(orderTypeParams, OrderTypeAdvancedParams));
                editedOrder.SetPrice1(OrderType2.db2us(dynProperties, "StopPrice"));
                DynProperty spreadReference = DynProperty.FindProperty(dynProperties, "controls.SpreadControl.Spread");
                if (spreadReference != null)
                {
                    // Value must be a boxed int; anything else throws InvalidCastException, which
                    // the catch below reports.
                    SpreadDefinition.SpreadType spreadType = (SpreadDefinition.SpreadType)(int)spreadReference.Value;
                    SpreadDefinition.SpreadMeasure spreadMeasure = 0;
                    double spreadValue = 0.0;
                    spreadReference = DynProperty.FindProperty(dynProperties, "controls.SpreadControl.SpreadValue");
                    // SpreadValue is read as a pair {value, measure}; for example {1.5, 2} gives
                    // spreadValue 1.5 and measure (SpreadMeasure)2. When the pair is missing, the
                    // measure is 0 and the value 0.0.
                    if ((spreadReference != null) && (spreadReference.Value is object[]))
                    {
                        spreadValue = (double) ((object[]) spreadReference.Value)[0];
                        spreadMeasure = (SpreadDefinition.SpreadMeasure)(int) ((object[]) spreadReference.Value)[1];
                    }

                    editedOrder.SetNewSpread(new SpreadDefinition(spreadType, spreadMeasure, spreadValue));
                }
                // With no TIF selected, Duration falls back to 10011.
                Duration = tifCombo.SelectedItem != null ? (int) ((Utils.ComboItem) tifCombo.SelectedItem).value : 10011;
                if (orderTypeParams != null)
                {
                    editedOrder.SetOrderTypeAdvancedParams(orderTypeParams.GetNewOrderTypeAdvancedParams());
                }
                if (editedOrder.OrderType == 10031)
                {
                    // Replaces the options set from orderTypeParams earlier in this method.
                    editedOrder.SetAdditionalOrderOptions(IOrderProcessor.db2us(editedOrder.Instrument, Operation, quoteSource, QuoteValid.Any));
                }
                editedOrder.SetGTTStatusTrailing(SlTpOffsetMode);
                if (sltpPanel != null)
                {
                    AdvancedPanelState priceType = sltpPanel.GetState();
                    editedOrder.ProfitPriceType = priceType.ProfitPriceType;
                    editedOrder.LossPriceType = priceType.LossPriceType;
                    editedOrder.ProfitOffsetType = priceType.ProfitOffsetType;
                    editedOrder.SetLossOffsetType(priceType.LossOffsetType);
                    editedOrder.SetOffsetParams(priceType.OffsetParams);
                    editedOrder.GTT_Hidden = sltpPanel.GetHidden();
                }
                List<string> accounts = GetAccountNames();
                // Execution accounts are set only for BILL instruments when the to-account panel
                // is shown and more than one account name exists.
                if ((instrumentType == InstrumentTypeEnum.BILL) && Localizer.ShowPanel("panel.newOrderEntry.toAccount") && (accounts != null) && (accounts.Count > 1))
                {
                    Account account = GetSelectedAccount();
                    Account account2 = FirstSelectedAccount;
                    if ((account != null) && (account2 != null))
                    {
                        // Joins the two logins with "=", for example "A1=B2".
                        editedOrder.SetExecutionAccounts(account.AccountLogin + "=" + account2.AccountLogin);
                    }
                }
                // editedOrder is given the panel's dynProperties list itself, not a new list.
                editedOrder.DynPropertiesStored = dynProperties;
            }
            catch (Exception exception)
            {
                Utils.ProcessException(exception);
            }
        }

        /// <summary>
        /// Returns zero when instr is null. Otherwise it picks a price, rounds it to the
        /// instrument's point size and passes it with numberOfTicks to instr.CalculateOffset. A NaN
        /// bid or ask is replaced by zero before the price is chosen, and operation == 10000 is
        /// passed as the side flag.
        /// </summary>
        public static decimal CalculateTickOffset(Instrument2 instr, Account account, int orderType, int operation, decimal price, decimal stopPrice, decimal numberOfTicks, bool? isSl = null, ArrayList orderTypeAdvancedParams = null, bool ignoreFractionalTicks = false)
        {
            if (instr == null)
            {
                return decimal.Zero;
            }

            double instrAsk = instr.Level1.getAsk(account);
            double instrBid = instr.Level1.getBid(account);
            double price2 = 0;

            // A real price is used only when a last quote exists or the instrument has a variable
            // tick list. Otherwise MinDelta is passed as the price.
            if ((instr.LastQuote != null) || ((instr.VariableTickList != null) && (instr.VariableTickList.Count > 0)))
            {
                price2 = (double) instr.RoundPriceToNearestPointSize((double) Utils.GetCurrentPriceForOffsetCalculations(isSl, orderType, operation == 10000, !double.IsNaN(instrBid) ? (decimal) instrBid : decimal.Zero, !double.IsNaN(instrAsk) ? (decimal) instrAsk : decimal.Zero, price, stopPrice, orderTypeAdvancedParams, instr));
            }
            else
            {
                price2 = instr.MinDelta;
            }

            return instr.CalculateOffset(price2, numberOfTicks, ignoreFractionalTicks);
        }

        /// <summary>
        /// Reads and writes go straight to editedOrder; the panel keeps no copy.
        /// </summary>
        protected virtual CacheFilter CancelRequestObject
        {
            get
            {
                return editedOrder.GetCancelRequest();
            }
            set
            {
                editedOrder.SetCancelRequest(value);
            }
        }

        public void RefreshDependentPanel()
        {
            if (sltpPanel != null)
            {
                sltpPanel.LoadFromPreset();
            }
        }

        private void UpdateLastQuote()
        {
            // Calls from a non-UI thread are re-posted through BeginInvoke, and the method then
            // runs again on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateLastQuote));
            }
            else
            {
                Instrument2 transaction = SelectedSymbol;
                if (transaction != null)
                {
                    // sltpPanel is null-checked here, as elsewhere in this class.
                    if (sltpPanel != null)
                    {
                        sltpPanel.UpdateQuote(transaction.LastQuote);
                    }
                }
                // Runs even when no symbol is selected.
                PushParamsToControl();
            }
        }

        /// <summary>
        /// Disclosed quantity must lie between 10% of quantity and quantity. Below the range, the
        /// message shows the minimum rounded up to the lot step: quantity 250 and lot step 10 give
        /// 25 / 10 = 2.5, ceiling 3, so 30 is shown. Above the range, quantity itself is shown.
        /// When the value is valid, the error is removed and the description text is shown instead.
        /// </summary>
        protected void ValidateDisclosedQuantity()
        {
            string str = null;
            if (disclosedQuantity < 0.1M * quantity)
            {
                decimal group = quantityControl.GetLotStep();
                // A zero lot step shows 0 instead of dividing by zero.
                double num2 = (group != decimal.Zero) ? (Math.Ceiling((double) ((0.1M * quantity) / group)) * ((double) group)) : 0;
                str = Localizer.message("panel.newOrderEntry.disclosedPanel.ValueLess", new[] { num2.ToString() }, null);
            }
            else if (disclosedQuantity > quantity)
            {
                str = Localizer.message("panel.newOrderEntry.disclosedPanel.ValueMore", new[] { quantity.ToString() }, null);
            }
            if (str != null)
            {
                quantityControl.Validator.SetCustomError(str);
                // The disclosed editor is repainted only when its CorrectValue is true.
                if (orderParamsPanel.DisclosedEditor.CorrectValue)
                {
                    ((Control) orderParamsPanel.DisclosedEditor).Refresh();
                }
            }
            else
            {
                str = Localizer.message("panel.newOrderEntry.disclosedPanel.descr");
                quantityControl.Validator.RemoveCustomError();
                // The quantity control is not repainted while the user is editing it.
                if (!quantityControl.IsEditing())
                {
                    ((Control) quantityControl).Refresh();
                }
            }
            // The tooltip is always shown, holding either the error or the description.
            ToolTipHelper.ToolTipService().Show((Control) quantityControl, str, false, false);
        }

        /// <summary>
        /// Stores paramsTable, then in dialog mode looks for the nearest Form at two, three or four
        /// levels above this control and sets its DialogResult to OK. For a form shown with
        /// ShowDialog, that closes it. Any exception is discarded.
        /// </summary>
        private void CloseDialogWithOk(object sender, Hashtable paramsTable)
        {
            dialogParams = paramsTable;
            try
            {
                if (isDialogMode)
                {
                    Form form = null;
                    if (Parent != null)
                    {
                        if (Parent.Parent is Form)
                        {
                            form = (Form)Parent.Parent;
                        }
                        else if ((Parent.Parent != null) && (Parent.Parent.Parent is Form))
                        {
                            form = (Form)Parent.Parent.Parent;
                        }
                        else if (((Parent.Parent != null) && (Parent.Parent.Parent != null)) && (Parent.Parent.Parent.Parent is Form))
                        {
                            form = (Form)Parent.Parent.Parent.Parent;
                        }
                    }
                    if (form != null)
                    {
                        form.DialogResult = DialogResult.OK;
                    }
                }
            }
            catch
            {
            }
        }

        public void ActivateDialogMode(string placeOrderButtonText)
        {
            // Each call adds the handler again, so calling twice closes through two handler runs
            // per placed order.
            PlaceOrderRequested += CloseDialogWithOk;
            if (!string.IsNullOrEmpty(placeOrderButtonText))
            {
                ((Control)placeOrderButton).Text = placeOrderButtonText;
            }
            ControlsActive = true;
        }

        public void PopulatePanel()
        {
            Populate();
        }

        public virtual void ChartMode()
        {
        }

        private void RefreshPanelValues()
        {
            if (sltpPanel != null)
            {
                sltpPanel.RefreshValues();
            }
        }

        /// <summary>
        /// Builds the price table by order type. 10031 takes dPrice from the current execution
        /// price and adds isMarket and lBuySell. 10073 gets only dStopPrice. 10033, 10076 and 10060
        /// get both prices, with null read as zero. Other types get dPrice as is. isLimit or
        /// isTrStop flags, SL/TP prices, amount, tif and productType are then added.
        /// </summary>
        public virtual Hashtable GetPrices()
        {
            Hashtable hashtable = new Hashtable();
            if (editedOrder.OrderType == 10031)
            {
                hashtable["dPrice"] = (decimal) Utils.GetExecutionPrice(IOrderProcessor.db2us(editedOrder.Instrument, Operation, quoteSource, QuoteValid.Current), 0.0);
                hashtable["isMarket"] = true;
                hashtable["lBuySell"] = Operation;
            }
            else if (editedOrder.OrderType == 10073)
            {
                hashtable["dStopPrice"] = stopPrice ?? 0.0M;
            }
            else if (editedOrder.OrderType == 10033 || editedOrder.OrderType == 10076 || editedOrder.OrderType == 10060)
            {
                hashtable["dPrice"] = limitPrice ?? 0.0M;
                hashtable["dStopPrice"] = stopPrice ?? 0.0M;
            }
            else
            {
                // limitPrice is stored unchanged, so this key can hold null.
                hashtable["dPrice"] = limitPrice;
            }

            if (editedOrder.OrderType == 10030 || editedOrder.OrderType == 10033 || editedOrder.OrderType == 10076)
            {
                hashtable["isLimit"] = true;
            }
            else if (editedOrder.OrderType == 10034)
            {
                hashtable["isTrStop"] = true;
            }

            if (sltpPanel != null)
            {
                // tradeViaOe is added only when an SL/TP panel exists.
                if (tradeViaOe)
                {
                    hashtable["tradeViaOe"] = true;
                }
                sltpPanel.FillPrices(hashtable);
            }

            // When amounts are not shown in lots, quantity is converted to lots; for example, 500
            // with LotSize 100 gives 5.
            hashtable["amount"] = !AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots && (SelectedSymbol != null) ? (quantity / (decimal) SelectedSymbol.LotSize) : quantity;
            hashtable["tif"] = Duration;

            hashtable["productType"] = OrderProcessor.ProductType;
            return hashtable;
        }

        public void UpdateSettings()
        {
            UpdateLots(true);
        }

        private void HandleSetDefaultClicked(object sender, EventArgs e)
        {
            // The event is raised with this panel as sender and null arguments.
            if (SetDefaultEvent != null)
            {
                SetDefaultEvent(this, (EventArgs) null);
            }
        }

        private void ToggleLockAndRefresh(object sender, EventArgs e)
        {
            OrderEntryEnabled = !OrderEntryEnabled;
            UpdateControls();
        }

        /// <summary>
        /// Acts only when newName matches the current symbol's instrId and InstrumentType. In that
        /// case it fetches a fresh description, reapplies it and updates the quantity control. As
        /// an async void method it reports its own exceptions, except ThreadAbortException, because
        /// no caller can catch them.
        /// </summary>
        public async void ApplyInstrumentAsync(InstrumentDescription newName)
        {
            try
            {
                if ((SelectedSymbol == null) || (SelectedSymbol.instrId != newName.instrId) || (SelectedSymbol.InstrumentType != newName.InstrumentType))
                {
                    return;
                }

                // Started on the UI thread, the code after this await resumes there under the
                // WinForms synchronization context.
                InstrumentDescription fresh = await InstrumentFactory.tryGetInstrumentDescription(SelectedSymbol.instrId, SelectedSymbol.instrType);

                SetSymbol(fresh);

                if (SelectedSymbol != null)
                {
                    quantityControl.SetSelectedSymbol(SelectedSymbol, SelectedAccount);
                }
            }
            catch (Exception e)
            {
                if (!(e is ThreadAbortException))
                {
                    Utils.ProcessException(e);
                }
            }
        }

        public override void SetSymbol(Instrument2 symbol)
        {
            try
            {
                // Any exception from the selector is discarded.
                instrumentSelector.setAsset(symbol);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the cancel request as cancelled, then looks for the host Form with the same parent
        /// walk as CloseDialogWithOk and sets DialogResult.Cancel. Unlike the OK path, this does
        /// not check isDialogMode.
        /// </summary>
        private void CancelDialog(object sender, EventArgs e)
        {
            try
            {
                if (CancelRequestObject != null)
                {
                    CancelRequestObject.Cancelled = true;
                }
                Form form = null;
                if (Parent != null)
                {
                    if (Parent.Parent is Form)
                    {
                        form = (Form)Parent.Parent;
                    }
                    else if ((Parent.Parent != null) && (Parent.Parent.Parent is Form))
                    {
                        form = (Form)Parent.Parent.Parent;
                    }
                    else if (((Parent.Parent != null) && (Parent.Parent.Parent != null)) && (Parent.Parent.Parent.Parent is Form))
                    {
                        form = (Form)Parent.Parent.Parent.Parent;
                    }
                }
                if (form != null)
                {
                    form.DialogResult = DialogResult.Cancel;
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Reapplies the current palette's fonts and colors to this panel and its children, and
        /// calls ThemeChanged on every child and advanced control that supports it.
        /// UpdateBackground uses the static risk colors, which this method does not reload.
        /// </summary>
        public virtual void ThemeChanged()
        {
            if (cancelButton != null)
            {
                ((Control) cancelButton).Font = ThemeManager.Current2().ThemePalette.Font_13px_regular;
            }
            if (placeOrderButton != null)
            {
                ((Control) placeOrderButton).Font = ThemeManager.Current2().ThemePalette.Font_13px_regular;
            }
            // The chained assignment gives both controls the same window background color.
            orderParamsPanel.BackColor = ((Control) quantityControl).BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;

            ((Control) headerPanel).BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            headerPanel.lineControl1.SetBackColorTop(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
            headerPanel.lineControl1.BackColorBottom = ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;
            ((Control) buyButton).BackColor = Color.Empty;
            ((Control) sellButton).BackColor = Color.Empty;
            buyButton.CustomForeColor = ThemeManager.Current2().ThemePalette.BuyColor;
            sellButton.CustomForeColor = ThemeManager.Current2().ThemePalette.SellColor;
            ((Control) titleLabel).ForeColor = ThemeManager.Current2().ThemePalette.LabelForeColor;
            instrumentSelector.InstrumentPanel_ThemeChanged();
            accountSelector.ThemeChanged();
            orderParamsPanel.ThemeChanged();
            quantityControl.ThemeChanged();


            if (sltpPanel != null)
            {
                sltpPanel.ThemeChanged();
            }
            

            priceDownColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
            infoLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
            ((Control) infoLabel).BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;

            BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            if (riskPanel != null)
            {
                riskPanel.ThemeChanged();
            }
            if (propertiesPanel != null)
            {
                propertiesPanel.ThemeChanged();
            }

            foreach (Control control in advancedControlsPanel.GetControls())
            {
                if (control is IThemeChanged)
                {
                    ((IThemeChanged)control).ThemeChanged();
                }
            }


            // Run after the children are re-themed, then the advanced panel and this panel are
            // repainted.
            UpdateBackground();

            ((Control) advancedControlsPanel).Refresh();
            Refresh();
        }
        /// <summary>
        /// Static, so the two risk colors are shared by every panel instance until the next call.
        /// </summary>
        public static void LoadPanelColors()
        {
            riskDefaultColor = ThemeManager.Current2().ThemePalette.RiskDetailsPanelBackgroundDefaultColor;
            riskHoverColor = ThemeManager.Current2().ThemePalette.RiskDetailsPanelBackgroundHoverColor;
        }
        /// <summary>
        /// Sums the position amount for the current instrument and account, counting only positions
        /// that pass isQuantity. ONLY_LONG takes the first match in list order, ONLY_SHORT takes
        /// the latest by OpenTime, and LONG_AND_SHORT adds all matches. When amounts are not in
        /// lots, the result is multiplied by LotSize: matches of 2 and 3 lots with LotSize 100 give
        /// 500. No matches, or any other position type, give 0.
        /// </summary>
        public double GetPositionAmount()
        {
            var instrument = GetInstrument();
            var account = GetAccount();
            List<IPosition> positions = AppContext2.AppContext.CurrentUser().Trading.getInstance().getPositionsImmediately().OfType<IPosition>().Where(pos => (((Order) pos).GetInstrument() == instrument) && (((Order) pos).GetAccount() == account) && ((Order) pos).isQuantity()).ToList();
            double result = 0.0;
            if (positions.Count > 0)
            {
                IPosition position;
                switch (instrument.TradingPositionType)
                {
                    case TradingPositionType.ONLY_LONG:
                        position = positions.First();
                        result = AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots ? ((Order) position).Amount : ((Order) position).Amount * instrument.LotSize;
                        break;
                    case TradingPositionType.ONLY_SHORT:
                        position = positions.OrderBy(pos => pos.OpenTime).Last();
                        result = AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots ? ((Order) position).Amount : ((Order) position).Amount * instrument.LotSize;
                        break;
                    case TradingPositionType.LONG_AND_SHORT:
                        result = AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots ? positions.Sum(pos => ((Order) pos).Amount) : positions.Sum(pos => ((Order) pos).Amount) * instrument.LotSize;
                        break;
                    default: break;
                }
            }
            return result;
        }
    }
}
