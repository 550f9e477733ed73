/*
 * Validates the order being entered, lays out the entry panel, handles incoming quotes and submits
 * the order. CheckIsAllowed runs an ordered chain of checks, keeps the first failing result and
 * passes it to ApplyIsAllowed, which enables or disables the submit button. newQuote may store the
 * newest quote in pendingQuote, and Tick later takes it out atomically, so quotes that arrive
 * between two Tick calls collapse into one. Parameter values are saved per order type by
 * ResetOrderTypeProperties and written back by UpdateOrderTypeProperties, which uses lastAccount,
 * lastSymbol and the lots-mode fields to decide which values to skip. UpdateControls stacks the
 * visible rows from top to bottom, sizes the panel from the final row and raises HeightChanged.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using UiHelpers;

#endregion

namespace OrderEntry
{
    public partial class AdvancedOrderEntry
    {
        #region OnFunctions

        /// <summary>
        /// Each check after the first runs only while returnValue is still allowed, so the first
        /// failing check supplies the reason. One exception: within the validator block, a
        /// non-empty SL/TP error replaces whatever the validator returned. The result is always
        /// pushed to the submit button through ApplyIsAllowed before it is returned.
        /// </summary>
        protected Session.ActionResult CheckIsAllowed(Orders2.Instrument2 symb, List<Account> accs)
        {
            var returnValue = Session.ActionResult.Allowed();

            // Without a selected order type rule, every later check is skipped because each one
            // first tests IsAllowed.
            if (returnValue.IsAllowed && selectedOrderTypeRule == null)
            {
                returnValue = Session.ActionResult.NotAllowed(
                    Globals.Localizer.Get("NoAllowedResponse.NotSelectedOrderType"));
            }

            if (returnValue.IsAllowed)
            {
                // A null time in force skips this check, leaving the result allowed.
                var valTIF = SelectedTimeInForce;
                if (valTIF != null)
                    returnValue = Session.OrderValidator.CheckTimeInForce(valTIF.Value);
            }

            if (returnValue.IsAllowed && ShowCounterparty)
            {
                // The counterparty parameter is looked up by key in currentParams. A null value is
                // passed on as a null string, and the mandatory flag lets the validator decide
                // whether an empty counterparty is acceptable.
                var propRecipient = Globals.OrderParam.Find(currentParams, "panel.newOrderEntry.Counterparty");
                if (propRecipient != null)
                {
                    returnValue = Session.OrderValidator.CheckCounterparty(propRecipient.GetValue()?.ToString(),
                        propRecipient.IsMandatory);
                }
            }

            if (returnValue.IsAllowed)
            {
                int op = CurrentOrder.GetOrderType();
                // The request combines the given accounts and instrument with the current order's
                // type and amount, then adds duration, prices, extra parameters and trailing
                // offset before validation.
                var isAllowedOrder = new Session.ValidationRequest(accs, symb, op, CurrentOrder.GetAmount());
                isAllowedOrder.SetDuration(Duration);
                isAllowedOrder.SetPrice(OrderPrice);
                isAllowedOrder.SetStopPrice(OrderStopPrice);
                isAllowedOrder.SetParams(orderExtraParams);
                isAllowedOrder.SetTrailingOffset(OrderTrailingOffset);
                returnValue = Session.OrderValidator.Validate(isAllowedOrder);

                // A non-empty error string from the SL/TP panel overrides the validator result,
                // even when the validator allowed the order.
                var slTPErrors = slTpPanel.CheckSLTPOrderParams();
                if (!String.IsNullOrEmpty(slTPErrors))
                {
                    returnValue = Session.ActionResult.NotAllowed(slTPErrors);
                }
            }

            // In risk mode the quantity is derived rather than typed, so the rounded result must
            // lie within the control's min and max.
            if (returnValue.IsAllowed && quantityControl != null && quantityControl.IsRiskMode)
            {
                double val = CalculateRoundedQuantity();
                // With Decimals = 2 the format is "0.##", so a minimum of 0.50 is shown as "0.5"
                // and 1.00 as "1".
                string format = "0." + new string('#', quantityControl.Decimals);

                // An infinite quantity is reported as a calculation error before the range checks
                // run.
                if (Double.IsInfinity(val))
                {
                    returnValue = Session.ActionResult.NotAllowed(
                        Globals.Localizer.Get("IsAllowedResponceReason.NotAllowedQuantityCalculationError"));
                }
                else if (val < (double) quantityControl.MinValue)
                {
                    returnValue = Session.ActionResult.NotAllowed(
                        string.Concat(Globals.Localizer.Get("IsAllowedResponceReason.NotAllowedQuantityLessThanMinAllowed"),
                            " (", quantityControl.MinValue.ToString(format), ")"));
                }
                else if (val > (double) quantityControl.MaxValue)
                {
                    returnValue = Session.ActionResult.NotAllowed(
                        string.Concat(Globals.Localizer.Get("IsAllowedResponceReason.NotAllowedQuantityMoreThanMaxAllowed"),
                            " (", quantityControl.MaxValue.ToString(format), ")"));
                }
            }
            if (returnValue.IsAllowed)
            {
                // If the comment parameter's text box is in its error state, the order is blocked
                // and the box's own error label becomes the reason.
                var propComment = Globals.OrderParam.Find(
                    currentParams, "controls.Manual.Comment");
                if (propComment != null)
                {
                    var txt =
                        FindPropertyControl(propComment) as
                        AdvancedTextBox;
                    if (txt != null && txt.State == AdvancedTextBoxState.Error)
                    {
                        returnValue = Session.ActionResult.NotAllowed(txt.ErrorStateLabel);
                    }
                }
            }
            ApplyIsAllowed(returnValue);
            return returnValue;
        }

        /// <summary>
        /// A null result is ignored. Otherwise the submit button's enabled state and reason follow
        /// the result, and the SL/TP panel then shows its own errors again.
        /// </summary>
        protected void ApplyIsAllowed(Session.ActionResult isAllowedResponce)
        {
            if (isAllowedResponce == null) return;

            submitButton.SetEnabilityByIsAllowed(isAllowedResponce.IsAllowed, isAllowedResponce.GetReason());

            slTpPanel?.ProcessCustomErrors();
        }

        /// <summary>
        /// Stores, under this order type, every current parameter whose RefreshMode is not Default.
        /// An existing list is cleared and reused, so each call replaces the earlier snapshot for
        /// that type. Nothing happens while currentParams is null.
        /// </summary>
        protected void ResetOrderTypeProperties(int orderType)
        {
            if (currentParams == null) return;

            if (savedParams.ContainsKey(orderType))
            {
                savedParams[orderType].Clear();
            }
            else
            {
                savedParams[orderType] = new System.Collections.ArrayList();
            }

            for (int i = 0; i < currentParams.Count; i++)
            {
                // Parameters in Default mode are left out, so they are never written back by
                // UpdateOrderTypeProperties.
                if ((currentParams[i] as Globals.OrderParam).RefreshMode != Globals.ParamRefreshMode.Default)
                {
                    savedParams[orderType].Add(currentParams[i]);
                }
            }
        }

        /// <summary>
        /// Writes the saved values for this order type onto the matching parameters in actualProps,
        /// matched by name, and rebinds each one to its control. It returns without changes if no
        /// snapshot exists for the type.
        /// </summary>
        protected void UpdateOrderTypeProperties(int orderType, System.Collections.ArrayList actualProps)
        {
            // Account or symbol differing from the last ones seen marks a grid refresh, which
            // suppresses parameters flagged OnGridRefresh.
            var gridRefresh = lastAccount != SelectedAccount || lastSymbol != SelectedSymbol;

            if (currentParams == null || savedParams == null || !savedParams.ContainsKey(orderType) || savedParams[orderType] == null)
                return;

            // True only while UpdateLots is running and the lots mode differs from lastLotsMode.
            // UpdateLots updates lastLotsMode only after it finishes, so the old mode is still
            // visible here during the call.
            var singleRefresh = isUpdatingLots && !(lastLotsMode == Utils.LotsMode);
            var props = savedParams[orderType];
            for (int i = 0; i < props.Count; i++)
            {
                var prop = props[i] as Globals.OrderParam;

                // HasFlag is used, so a parameter carrying both flags is skipped when either
                // condition holds.
                if (((Enum) prop.RefreshMode).HasFlag(Globals.ParamRefreshMode.OnGridRefresh) && gridRefresh)
                    continue;

                if (((Enum) prop.RefreshMode).HasFlag(Globals.ParamRefreshMode.OnSingleRefresh) && singleRefresh)
                    continue;

                // Saved parameters whose name no longer exists in actualProps are dropped without
                // notice.
                var currentProp = Globals.OrderParam.Find(actualProps, prop.GetName());
                if (currentProp != null)
                {
                    currentProp.SetValue(prop.GetValue());

                    ParamControls.ParamControlBinder.Apply(currentProp, FindPropertyControl(currentProp));
                }
            }
        }

        protected void RaiseUpdateOrderParams()
        {
            OnUpdateOrderParams?.Invoke();
        }

        /// <summary>
        /// After the SL/TP panel receives the new operation, its entries are collected into an
        /// empty dictionary and applied back to it.
        /// </summary>
        protected void SetAdvancedOperation()
        {
            if (slTpPanel != null)
            {
                slTpPanel.Operation = Operation;
                Dictionary<string, DqEntry> dqEntries = new Dictionary<string, DqEntry>();
                slTpPanel.CollectEntries(dqEntries);
                slTpPanel.ApplyEntries(dqEntries);
            }
        }

        /// <summary>
        /// Does nothing when there is no loading indicator.
        /// </summary>
        protected void SetLoadingState(bool isLoading)
        {
            if (loadingIndicator != null)
            {
                if (isLoading)
                {
                    loadingIndicator.StartLoading();
                }
                else
                {
                    loadingIndicator.StopLoading();
                }
            }
        }

        /// <summary>
        /// Two balances are resolved: one that depends on the operation and one that does not. Only
        /// the operation-specific balance is given to the SL/TP panel. The checkbox panel is
        /// refreshed only while it is expanded.
        /// </summary>
        protected void RefreshSelectedState()
        {
            assetBalanceForOperation = ResolveAssetBalanceForOperation(SelectedAccount, SelectedSymbol, Operation);
            assetBalance = ResolveAssetBalance(SelectedAccount, SelectedSymbol);

            PublishSelection();
            if (checkBoxPanel != null && checkBoxPanel.IsExpanded)
            {
                checkBoxPanel.RefreshItems();
            }
            if (slTpPanel != null)
            {
                slTpPanel.AssetBalance = assetBalanceForOperation;
            }
        }

        /// <summary>
        /// Scans the params panel linearly and returns the first control whose ParamControlTag
        /// parameter has the same name. Matching is by name rather than by instance, so a parameter
        /// object from another list still finds its control. Returns null for a null parameter or
        /// when nothing matches.
        /// </summary>
        protected Control FindPropertyControl(Globals.OrderParam prop)
        {
            if (prop == null)
                return null;

            for (int i = 0; i < paramsPanel.GetControls().Count; i++)
            {
                if (paramsPanel.GetControls()[i].Tag is ParamControls.ParamControlTag && (paramsPanel.GetControls()[i].Tag as ParamControls.ParamControlTag).Param.GetName() == prop.GetName())
                    return paramsPanel.GetControls()[i];
            }
            return null;
        }

        /// <summary>
        /// Maps a parameter display name to a code object. "Price" gives a different code for order
        /// type 10070. Any name other than the three listed returns null, so callers must check for
        /// it.
        /// </summary>
        protected Globals.OrderTypeCode GetOrderTypeCode(string parameter, int orderTypeId)
        {
            switch (parameter)
            {
                case "StopPrice":
                    return new Globals.OrderTypeCode("STP", 32,
                        2);
                case "Price":
                    if (orderTypeId == 10070)
                        return new Globals.OrderTypeCode("MNL", 35,
                            2);
                    return new Globals.OrderTypeCode("LMT", 32,
                        2);
                case "Tr. Stop Price":
                    return new Globals.OrderTypeCode("Offset", 45,
                        2);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The selected order type rule reports which parameters change because prop changed, and
        /// each of them is rebound to its control before ApplyAdvancedParam handles prop itself.
        /// Without a rule nothing happens.
        /// </summary>
        protected void UpdateDependentProperties(Globals.OrderParam prop)
        {
            var oe = selectedOrderTypeRule;
            if (oe == null) return;

            ArrayList changedProps = null;
            changedProps = oe.GetChangedParams(prop, currentParams, OrderTypeAdvancedParams);

            for (int i = 0; i < changedProps.Count; i++)
            {
                ParamControls.ParamControlBinder.Apply(changedProps[i] as Globals.OrderParam,
                    FindPropertyControl(changedProps[i] as Globals.OrderParam));

            }

            ApplyAdvancedParam(prop);
        }

        /// <summary>
        /// Keeps the disclosed quantity between tick × OrderQuantity and OrderQuantity. The minimum
        /// in the message is rounded up to the lot step: with tick 0.1, quantity 50 and lot step 1,
        /// the bound is 5 and the message shows 5. A lot step of 0 gives 0, which avoids dividing
        /// by zero.
        /// </summary>
        protected void ValidateDisclosedValue()
        {
            var tick = Orders2.NumberFormatter.GetTickSize(SelectedSymbol);
            string errorMessage = null;
            if (tick != null && DisclosedQuantity < tick * (decimal) OrderQuantity)
            {
                var lot = disclosedQuantityBox.GetLotStep();
                var minValidValue =
                    lot == 0
                        ? 0
                        : (double) (Math.Ceiling((double) (tick * (decimal) OrderQuantity / lot)) * (double) lot);
                errorMessage =
                    Globals.Localizer.Get(
                        "panel.newOrderEntry.disclosedPanel.ValueLess", new[] { minValidValue.ToString() }, null);
            }
            else if (DisclosedQuantity > OrderQuantity)
            {
                errorMessage =
                    Globals.Localizer.Get(
                        "panel.newOrderEntry.disclosedPanel.ValueMore", new[] { OrderQuantity.ToString() }, null);
            }

            // On error the custom error is set, and the quantity editor is refreshed when its
            // CorrectValue flag is set.
            if (errorMessage != null)
            {
                disclosedQuantityBox.Validator.SetCustomError(errorMessage);
                if (quantityControl.Editor.CorrectValue)
                    quantityControl.Editor.Refresh();
            }
            else
            {
                // With no error, the tooltip text falls back to the localized description, and the
                // box is refreshed only when it is not being edited.
                errorMessage =
                    Globals.Localizer.Get(
                        "panel.newOrderEntry.disclosedPanel.descr");
                disclosedQuantityBox.Validator.RemoveCustomError();

                if (!disclosedQuantityBox.IsEditing())
                {
                    disclosedQuantityBox.Refresh();
                }
            }
            // The tooltip is set on every call, showing either the error or the description.
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(disclosedQuantityBox,
                errorMessage,false, false);
        }

        #endregion

        #region Public
        /// <summary>
        /// Does nothing until the cache reports loaded. Accounts are populated before the
        /// power-of-attorney combo because that combo is filled for the account chosen by
        /// PopulateAccounts.
        /// </summary>
        public virtual void Populate()
        {
            if (!Session.AppContext.GetInstance().Cache.IsLoaded()) return;

            SetLoadingState(false);
            PopulateAccounts();

            PopulatePowerOfAttorneyCombo(powerOfAttorneyCombo, SelectedAccount);

            infoPanel?.Reload();
        }

        public virtual void Reinitilize()
        {

        }

        /// <summary>
        /// Interlocked.Exchange takes the pending quote and clears the field in one step, so a
        /// quote stored by newQuote is processed at most once, and only the newest one stored since
        /// the last call.
        /// </summary>
        public virtual void Tick()
        {
            var quote = Interlocked.Exchange(ref pendingQuote, null);
            if (quote != null)
            {
                newQuoteAction(quote);
            }

            if (slTpPanel != null)
                slTpPanel.Tick();

            if (quantityControl != null && quantityControl.IsRiskMode)
            {
                UpdateRiskControls();
            }

            ValidateDisclosedValue();

            if (SelectedSymbol != null)
            {
                ProcessIsTrading();
            }

            // The flag is cleared before repopulating, so a failed attempt is logged once and not
            // repeated on every call. The trading status is then recomputed for the new order
            // types.
            if (orderTypesChanged)
            {
                orderTypesChanged = false;
                try
                {
                    PopulateOrderTypes();
                }
                catch (Exception val)
                {
                    Utils.LogError(val);
                }
                ProcessIsTrading();
            }
        }

        public virtual void UpdateGraphics()
        {
            if (infoPanel != null)
                infoPanel.UpdateGraphics();
        }

        /// <summary>
        /// isUpdatingLots stays true for the whole refresh so that UpdateOrderTypeProperties can
        /// detect a lots-mode change. lastLotsMode is recorded only at the end.
        /// </summary>
        public virtual void UpdateLots(bool showLots)
        {
            isUpdatingLots = true;
            UpdateControls();
            InitializeMarginInfoControlState();
            UpdateInterface(UpdateKind.new_order);
            Localize();
            isUpdatingLots = false;
            lastLotsMode = Utils.LotsMode;
        }

        /// <summary>
        /// Each visible row advances row by inch + ix = 33. Labels sit at osave with width
        /// setWidth, and controls at setpos with width ncset, which is clamped to 100..200.
        /// Example: Width 400, no checkbox or side panel, LeftControlWidth 100 gives testWidth 277,
        /// so ncset becomes 200, osave becomes 10 + 37 = 47 and setpos 147.
        /// </summary>
        public virtual void UpdateControls()
        {
            int osave = 10;
            int setWidth = LeftControlWidth;
            int row = 14;

            int checkBoxPanelROWidth = 0;
            if (checkBoxPanel != null)
            {
                checkBoxPanel.UpdateLayout(Width, IsFixedLayout);
                checkBoxPanelROWidth = checkBoxPanel.Width;
            }
            int testWidth = Width - 3 - checkBoxPanelROWidth;
            int halfWidth = Width - checkBoxPanelROWidth;
            if (IsFixedLayout)
            {
                // A fixed layout ignores the actual width and always works from 334.
                testWidth = 334;
                halfWidth = 334;
            }

            testWidth = testWidth - osave;
            testWidth = testWidth - osave;
            testWidth = testWidth - setWidth;
            int ncset = testWidth - (!IsFixedLayout && ShowSideButtons && sideButtonsPanel != null ? this.sideButtonsPanel.Width : 0);
            if (ncset < 100)
                ncset = 100;
            else if (ncset > 200)
            {
                // Half of the width beyond 200 is added to the left margin, which centres the two
                // columns in the spare space.
                osave += (((ncset - 200) / 2) - 1);
                ncset = 200;
            }

            int setpos = osave + setWidth;
            int inch = 25;
            int ix = 8;
            int x = osave;

            // The route row appears only when there is more than one route to choose from.
            if (ShowRoutes && !TerminalApplication.App.OnlyAuxQ() && this.RouteCombo.Items.Count > 1)
            {
                this.routeLabel.Bounds = new Rectangle(osave, row, setWidth, 21);
                this.RouteCombo.Bounds = new Rectangle(setpos, row, ncset, 21);
                row = row + inch + ix;

                this.routeLabel.Visible = this.RouteCombo.IsShown = true;
            }
            else
                this.routeLabel.Visible = this.RouteCombo.IsShown = false;

            if (Orders2.AccountsControl.IsPowerOfAttorneyEnabled())
            {
                this.powerOfAttorneyLabel.Bounds = new Rectangle(osave, row, setWidth, 21);
                this.powerOfAttorneyCombo.Bounds = new Rectangle(setpos, row, ncset, 21);
                row = row + inch + ix;

                this.powerOfAttorneyLabel.Visible = this.powerOfAttorneyCombo.Visible = true;
            }
            else
                this.powerOfAttorneyLabel.Visible = this.powerOfAttorneyCombo.Visible = false;

            this.symbolLabel.Bounds = new Rectangle(osave, row, setWidth, 21);
            this.symbolBox.Bounds = new Rectangle(setpos, row, ncset, 21);
            row = row + inch + ix;
            this.symbolLabel.Visible = this.symbolBox.Visible = true;

            // The symbol box is only ever disabled here, never re-enabled.
            if (!CanChangeSymbol)
                this.symbolBox.Enabled = false;

            this.sideLabel.Bounds = new Rectangle(osave, row, setWidth, 21);

            // In right-to-left mode the buy and sell buttons swap places. Each button is ncset / 2
            // wide.
            if (!Utils.IsRightToLeft)
            {
                this.buyButton.Bounds = new Rectangle(setpos - 3, row, ncset / 2, 21);
                this.sellButton.Bounds = new Rectangle(setpos + ncset / 2 - 5, row, ncset / 2, 21);
            }
            else
            {
                this.buyButton.Bounds = new Rectangle(setpos + ncset / 2 - 5, row, ncset / 2, 21);
                this.sellButton.Bounds = new Rectangle(setpos - 3, row, ncset / 2, 21);
            }
            // The side row advances 2 pixels less than the other rows.
            row = row + inch + ix - 2;

            if (ShowQuantity)
            {
                this.quantityLabel.Bounds = new Rectangle(osave, row, setWidth, 21);
                this.quantityControl.Bounds = new Rectangle(setpos, row, ncset, this.quantityControl.Height);
                row = row + inch + ix;

                UpdateCommissionState(false);
            }
            else
                this.quantityLabel.Visible = this.quantityControl.Visible = false;

            this.quantityHintLabel.Visible = false;

            // The disclosed row is hidden when its label key is hidden, when the box is disabled,
            // or when there are no order types.
            if (!Globals.Localizer.IsHidden("panel.newOrderEntry.disclosedLabel") && this.disclosedQuantityBox.Enabled && this.orderTypeCombo.Items.Count > 0)
            {
                this.disclosedLabel.Visible = this.disclosedQuantityBox.Visible = true;
                this.disclosedLabel.Bounds = new Rectangle(osave, row, setWidth, this.disclosedLabel.Height);
                this.disclosedQuantityBox.Bounds = new Rectangle(setpos, row, ncset, this.disclosedQuantityBox.Height);
                row = row + inch + ix;
            }
            else
                this.disclosedLabel.Visible = this.disclosedQuantityBox.Visible = false;

            this.orderTypeLabel.Bounds = new Rectangle(osave, row, setWidth, 21);
            this.orderTypeCombo.Bounds = new Rectangle(setpos, row, ncset, 21);
            row = row + inch + ix;
            this.orderTypeLabel.Visible = this.orderTypeCombo.Visible = true;

            var showIsTrading = true;
            this.tradingStatusBox.Visible = this.tradingStatusLabel.Visible = showIsTrading;
            if (showIsTrading)
            {
                this.tradingStatusLabel.Bounds = new Rectangle(osave, row, setWidth, 21);
                this.tradingStatusBox.Bounds = new Rectangle(setpos, row, ncset, 21);
                row = row + inch + ix;
            }

            if (ShowValidity)
            {
                this.validityLabel.Visible = this.validityCombo.Visible = true;
                this.validityLabel.Bounds = new Rectangle(osave, row, setWidth, 21);
                this.validityCombo.Bounds = new Rectangle(setpos, row, ncset, 21);
                row = row + inch + ix;
            }
            else
            {
                this.validityLabel.Visible = this.validityCombo.Visible = false;
            }

            var widthParent = checkBoxPanel != null && checkBoxPanel.IsExpanded ? Width - checkBoxPanel.Width : Width;
            if (extraParamsPanel != null)
            {
                if (ShowExtraParams)
                {
                    extraParamsPanel.Bounds = new Rectangle(0, row, widthParent, inch);
                    extraParamsPanel.LayoutColumns(osave, setWidth, setpos, ncset);
                    extraParamsPanel.Visible = true;
                    row = row + inch + ix;
                }
                else
                {
                    extraParamsPanel.Visible = false;
                }
            }

            // The params and SL/TP area is laid out only once an order type is selected; otherwise
            // the params panel is hidden.
            if (this.orderTypeCombo.SelectedItem != null)
            {
                LayoutSlTpPanel(setWidth, ncset, inch, ix, osave, ref row);
            }
            else
            {
                this.paramsPanel.Visible = false;
            }

            if (quantityControl.IsRiskMode)
            {
                this.riskAmountLabel.Visible = riskAmountValue.Visible = true;
                this.riskAmountLabel.Bounds = new Rectangle(osave, row, setWidth, 21);
                this.riskAmountValue.Bounds = new Rectangle(setpos, row, ncset, 21);
                row = row + inch + ix;

                this.riskQuantityLabel.Visible = riskQuantityValue.Visible = true;
                this.riskQuantityLabel.Bounds = new Rectangle(osave, row, setWidth, 21);
                this.riskQuantityValue.Bounds = new Rectangle(setpos, row, ncset, 21);
                row = row + inch + ix;

            }
            else
            {
                this.riskQuantityLabel.Visible = riskQuantityValue.Visible = this.riskAmountLabel.Visible = riskAmountValue.Visible = false;
            }

            UpdatePriceLabelColors();

            // The SL/TP panel sets its own height in UpdateControls, and row then advances by that
            // height.
            if (slTpPanel != null)
            {
                slTpPanel.Bounds = new Rectangle(0, row, widthParent, 0);
                slTpPanel.UpdateControls(slTpMode, ShowSlTp, showStopLoss, showTakeProfit, osave, setWidth, setpos, ncset, inch, ix);
                slTpPanel.SL_ShowActivatingButton = !quantityControl.IsRiskMode;
                row = row + slTpPanel.Height;
            }

            if (infoPanel != null)
            {
                row = row + ix;
                infoPanel.Layout(x, ref row, ncset + setWidth, true);
            }

            var showDQ = false;
            if (dqPanel != null)
            {
                // The DQ panel is shown only when it is enabled and has entries. It is placed one
                // pixel lower when the info panel is visible above it.
                showDQ = ShowDq && dqPanel.HasEntries;
                if (showDQ)
                {
                    if (infoPanel != null && infoPanel.Visible)
                        row++;
                    dqPanel.Layout(x, ref row, ncset + setWidth);
                }

                dqPanel.Visible = showDQ;
            }

            if ((infoPanel != null && infoPanel.Visible) || showDQ)
            {
                row = row + 14;
            }

            this.separatorLine.SetShifted(checkBoxPanel != null && checkBoxPanel.IsExpanded);
            row = row + 2;

            int rightOffset = ShowSideButtons && checkBoxPanel != null && !checkBoxPanel.IsExpanded ? 6 : 0;
            int sideButtonsWidth = sideButtonsPanel?.Width ?? 0;
            // The buttons panel width leaves room for the side buttons, plus a 6-pixel offset
            // while the checkbox panel is collapsed.
            this.buttonsPanel.Bounds = new Rectangle(0, row, halfWidth - rightOffset - sideButtonsWidth, 26);

            // While loading, the buttons are hidden and the indicator runs in their place.
            if (isLoading)
            {
                this.buttonsPanel.Visible = false;
                SetLoadingState(true);
            }
            else
            {
                // In modify mode the submit button takes half the width, leaving room for the
                // cancel button placed at osave + width + 2.
                if (IsModifyMode)
                    this.submitButton.Bounds = new Rectangle(x, 0, ((setWidth + ncset) / 2) - 4, 26);
                else
                    this.submitButton.Bounds = new Rectangle(x, 0, (ncset + setWidth), 26);

                this.buttonsPanel.Visible = true;
                SetLoadingState(false);
            }

            row = row + inch + ix;

            // The cancel area is laid out in modify mode or when a pending request can still be
            // cancelled. Only the non-modify case shows cancelRequestPanel and adds an extra row.
            if (IsModifyMode || (CancelRequestObject != null && !CancelRequestObject.IsCancelled &&
                         CancelRequestObject.CanCancel()))
            {
                if (!IsModifyMode)
                {
                    this.cancelRequestLabel.Text =
                        Globals.Localizer.Get("Panels.NewStyleOE.CanCancelRequest");
                }

                this.cancelRequestLabel.Bounds = new Rectangle(osave, 0, setWidth + ncset, 25);
                int width = (ncset + setWidth) / 2;
                this.cancelButton.Bounds = new Rectangle(osave + width + 2, 0, width - 4, 26);
                this.cancelButton.Visible = true;
                this.cancelRequestPanel.Bounds = buttonsPanel.Bounds;
                this.cancelRequestPanel.Visible = !IsModifyMode;
                row = row + (!IsModifyMode ? inch + ix : 0);
            }
            else
            {
                this.cancelRequestPanel.Visible = false;
                this.cancelButton.Visible = false;
            }

            var bottomMargin = row + 8;
            // Outside a fixed layout the panel fills a taller parent; otherwise its height is the
            // content height plus 8.
            if (!IsFixedLayout && Parent != null && Parent.Height > bottomMargin)
            {
                this.Height = Parent.Height;
            }
            else
            {
                this.Height = row + 8;
            }


            // The reported width adds 2 pixels and the checkbox panel width to halfWidth.
            RaiseHeightChanged(new Size(halfWidth + 2 + checkBoxPanelROWidth, this.Height));
        }

        protected void RaiseHeightChanged(Size size)
        {
            HeightChanged?.Invoke(size);
        }

        /// <summary>
        /// A Quote1Message is stored for the next Tick and passed to the SL/TP panel at once. If a
        /// quote request time is set, a quote arriving within 1 second of it (10,000,000 ticks)
        /// schedules a full refresh on the main thread. The time is then cleared, so this happens
        /// at most once per request. Other message types go straight to newQuoteAction.
        /// </summary>
        public virtual void newQuote(QuoteMessage message)
        {
            if (message is Quote1Message)
            {
                pendingQuote = (Quote1Message) message;
                slTpPanel?.UpdateQuote(pendingQuote);
                if (!quoteRequestTime.HasValue)
                    return;
                if ((DateTime.UtcNow - quoteRequestTime.Value).Ticks < 10000000)
                {
                    ControlUtils.Main.BeginInvoke((Action) delegate
                    {
                        UpdateInterface(UpdateKind.new_order);
                        PopulateAdvancedControls();
                    });
                }
                quoteRequestTime = null;
            }
            else
                newQuoteAction(message);
        }

        /// <summary>
        /// Re-posts itself to the main control's thread when called from another thread. Quotes are
        /// ignored after disposal, when there is no selected symbol, or when both the tradable id
        /// and the quote route id differ from the symbol's; a match on either one is accepted.
        /// </summary>
        public virtual void newQuoteAction(QuoteMessage message)
        {
            if (ControlUtils.Main.InvokeRequired)
            {
                ControlUtils.Main.BeginInvoke(new QuoteHandler(newQuoteAction), new object[] {message});
                return;
            }

            if (Disposing || IsDisposed)
                return;

            var symbol = SelectedSymbol;
            if (message == null || symbol == null) return;
            var message1 = message as Quote1Message;
            if (message1 == null)
                return;
            if (message1.TradableId != symbol.TradableId && message1.QuoteRouteId != symbol.QuoteRouteId) return;

            try
            {
                // A quote with both ask and bid NaN triggers a full status, price and layout
                // refresh, but only when checkEmptyQuotes is set.
                if (checkEmptyQuotes && double.IsNaN(message1.Ask) && double.IsNaN(message1.Bid))
                {
                    UpdateIsAllowTS();
                    UpdateInterface(UpdateKind.prices);
                    UpdateControls();
                }

                if (slTpPanel != null)
                    slTpPanel.UpdateQuote(message1);
            }
            catch
            {
            }
        }

        public virtual void SetPlacedFrom()
        {
            CurrentOrder.SetPlacedFrom(PlacedFrom.OrderEntry);
        }

        /// <summary>
        /// Steps in order: mark the source, refuse to continue while disconnected, validate (the
        /// third flag is false for order type 10031), read the form, notify OnBeforeSubmitOrder,
        /// then create the order. If CanPlace fails, it returns without any message.
        /// </summary>
        public virtual void SubmitOrder()
        {
            SetPlacedFrom();
            if (Session.AppContext.GetInstance().GetConnection().IsDisconnected())
            {
                string text = Globals.Localizer.Get("panel.watchlist.cell.disconnected");
                AccountDetails2.MessageBox.ShowError(text, null);
                Utils.LogError(text ?? "");
                return;
            }

            if (!ValidateOrderParams(true, true, CurrentOrder.GetOrderType() != 10031, true)) return;
            GetDataFromForm();

            OnBeforeSubmitOrder?.Invoke(CurrentOrder.GetOrderType());

            try
            {
                Orders2.ScalperPanelData orderOrError =
                    CurrentOrder.CanPlace(selectedAccounts, false)
                        ? CurrentOrder.CreateOrder()
                        : null;
                if (orderOrError == null) return;

                // When OnPlaceOrder has a subscriber, the created order is handed to it together
                // with the request id, and the order type is overridden with 10073 when
                // overrideOrderType is set. Nothing is sent from here in that case.
                if (OnPlaceOrder != null)
                {
                    orderOrError.SetRequestId(CurrentOrder.GetRequestId());
                    if (overrideOrderType)
                        orderOrError.SetOrderTypeOverride(10073);

                    OnPlaceOrder.Invoke(orderOrError);
                }
                else
                {
                    // The cancel-request state is reset before sending so that the cancel area in
                    // UpdateControls reflects the new request.
                    CancelRequestObject.SetRequested(false);
                    CancelRequestObject.IsCancelled = false;
                    if (CurrentOrder.Send(null, true, GetParentForm()))
                    {
                        OnSubmitOrderSuccess?.Invoke();
                    }
                    else
                    {
                        // After a failed send of order type 10030 that has a pretrade risk error,
                        // popups are disabled and focus moves to the price field.
                        if (CurrentOrder.GetPretradeRiskResult() != null &&
                            CurrentOrder.GetPretradeRiskResult().PretradeRiskInfos.Count>0&&
                           CurrentOrder.GetOrderType() == 10030 && !String.IsNullOrEmpty(PretradeRiskInfo.GetErrorByPretradeRisk(CurrentOrder.GetPretradeRiskResult(),SelectedAccount, Operation, CurrentOrder.GetPrice())))
                        {
                            PanelNameAttribute.PopupManager.SetEnabled(false);
                            FocusControl(nameof(OrderBase.Price));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogError(ex);
                AccountDetails2.MessageBox.ShowError(ex.Message, null);
            }

        }

        #endregion

        #region Privates

        /// <summary>
        /// Walks up the parent chain and stops at the first Form. Returns null when the topmost
        /// ancestor is not a Form, and also when this control has no parent, unless this control is
        /// itself a Form.
        /// </summary>
        private Form GetParentForm()
        {
            Control parentControl = this;
            while (parentControl.Parent != null)
            {
                parentControl = parentControl.Parent;
                if (parentControl is Form)
                    break;
            }

            return parentControl as Form;
        }

        #endregion
    }
}
