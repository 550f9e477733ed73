/*
 * Builds a compact three-column order entry strip for a market depth view, with buy, cancel-all
 * and sell buttons along its bottom. The constructor creates the buttons and a list of optional
 * controls, each paired with a visibility test. UpdateControls lays everything out from the
 * panel's width, places those optional controls through ModifyRow and sets the panel's height to
 * fit. PopulateAdvancedControls rebuilds the order type's parameter editors, and modifyPanel hands
 * them to the grid panel whose layout UpdateControls then reads. Buy and sell set an operation and
 * submit through the base class, while cancel-all collects the symbol's active orders and cancels
 * them from a thread pool work item.
 */
using Bindings2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using QuantityEnums;
using Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TableItems;
using AccountFilter = TradeHistory.AccountFilter;
using OrderParams = OrderTypes.OrderTypeBase;
using ApplicationHost = Charting.UserSession;
using InformationTooltip = TooltipTypes.ToolTipR;
using QuoteActionHandler = App.Alerts.QuoteMessageHandler;

// The editors' tag of the parameter layout (its parameter: Property) and an order of the book as its id is read.
using ParamControlTag = TableItems.AutoRowLayout;
using OrderInfo = OrderTypes.ProtectiveOrder;

namespace OrderEntry
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;

    public partial class StandardMarketDepthOrderEntryPanel : AdvancedOrderEntry
    {
        /// <summary>
        /// The three trading buttons are created in the constructor and get their bounds only in
        /// UpdateControls, along the bottom row; before that they are null.
        /// </summary>
        AdvancedButton buyButton;
        AdvancedButton sellButton;
        AdvancedButton cancelAllButton;
        /// <summary>
        /// Null means the localization key gave no value, so layout falls back to
        /// Utils.IsReversedButtonsOrder; true puts buy in the third column and sell in the first.
        /// </summary>
        bool? reverseButtonsOrder;
        /// <summary>
        /// Optional controls in placement order, each with the test that decides whether it is
        /// shown; ModifyRow counts only controls whose test is true, so the order of the Add calls
        /// in the constructor decides where each one lands.
        /// </summary>
        List<Tuple<Control, Func<bool>>> controlVisibilityRules;

        /// <summary>
        /// Raised by newQuoteAction on the UI thread, after the base has handled the quote.
        /// </summary>
        public event Action<object, QuoteMessage> QuoteReceived;
        public StandardMarketDepthOrderEntryPanel(ApplicationHost app, SessionSettings sessionSettings) : base(app, sessionSettings)
        {
            controlVisibilityRules = new List<Tuple<Control, Func<bool>>>();
            // Sets base-class flags before any layout runs; the price lock control is also hidden
            // outright.
            IsAdvancedQuantityVisible = false;
            IsPriceLocked = false;
            priceLockControl.Visible = false;
            IsCareModeEnabled = false;
            IsOrderTypeEnabled = false;
            IsOtherTradingAllowed = true;

            leverageControl.SetLabelVisible(false);

            // Each button is flagged as a trading button and added to Controls here, but its
            // position is set only by UpdateControls.
            buyButton = new AdvancedButton() { IsTradingButton = true };
            buyButton.Style = AdvancedButtonStyle.Buy;
            buyButton.Text = Charting.Localization2.Translate("panel.Level2.oe.BuyButton");
            buyButton.Name = "MD_OE_AVDVANCED_BUY_BUTTON_NAME";
            buyButton.Click += BuyButtonClick;
            this.Controls.Add(buyButton);
            InformationTooltip.Instance().SetToolTip(buyButton, Charting.Localization2.Translate("panel.Level2.oe.tooltip.buyButton"), false, false);

            cancelAllButton = new AdvancedButton() { IsTradingButton = true };
            cancelAllButton.Text = Charting.Localization2.Translate("Panels.MarketDepth.CancelAll");
            cancelAllButton.Name = "MD_OE_AVDVANCED_CANCELL_ALL_BUTTON_NAME";
            cancelAllButton.Style = AdvancedButtonStyle.CancelButton;
            cancelAllButton.Click += CancelAllButtonClick;
            this.Controls.Add(cancelAllButton);
            InformationTooltip.Instance().SetToolTip(cancelAllButton, Charting.Localization2.Translate("panel.Level2.oe.tooltip.clxButton"), false, false);

            sellButton = new AdvancedButton() { IsTradingButton = true };
            sellButton.Style = AdvancedButtonStyle.Sell;
            sellButton.Text = Charting.Localization2.Translate("panel.Level2.oe.SellButton");
            sellButton.Name = "MD_OE_AVDVANCED_SELL_BUTTON_NAME";
            sellButton.Visible = true;
            sellButton.Click += SellButtonClick;
            this.Controls.Add(sellButton);
            InformationTooltip.Instance().SetToolTip(sellButton, Charting.Localization2.Translate("panel.Level2.oe.tooltip.sellButton"), false, false);

            // Height has no minimum because UpdateControls sets Height itself; at the minimum
            // width of 100, columns come out 100/3-3 = 30 pixels wide.
            MinimumSize = new Size(100, 0);
            DoubleBuffered = true;

            // The button order is read from the English localization table; an empty or missing
            // value leaves the field null, and any value other than the exact text true counts as
            // false.
            string buttonsOrder = Charting.Localization2.TranslateIn("marketDepthPanel.ReverseButtonsOrder", "en");
            if (!string.IsNullOrEmpty(buttonsOrder))
            {
                reverseButtonsOrder = buttonsOrder == "true";
            }

            IsAdvancedExpiryVisible = false;
            // The quantity input is put in lots mode and the mode is applied before the first
            // layout.
            lotsInput.QuantityMode = QuantityMode.Lots;
            lotsInput.ApplyMode();

            ThemeChanged();

            // Rule order is placement order: product type, then leverage, care comment and the
            // overnight execution checkbox; the first visible one goes to the top row's third
            // column and the rest go below the parameter grid.
            controlVisibilityRules.Add(new Tuple<Control, Func<bool>>(productTypeComboBox, () => HasPendingOrders));
            controlVisibilityRules.Add(new Tuple<Control, Func<bool>>(leverageControl, () => HasLeverages));
            controlVisibilityRules.Add(new Tuple<Control, Func<bool>>(careCommentTextBox, () => IsCareCommentVisible));
            controlVisibilityRules.Add(new Tuple<Control, Func<bool>>(overnightExecutionCheckBox, () => CanTradeOtherSymbol));

            // The first full layout runs here, now that the rules exist.
            UpdateControls();

            // Sets the quantity minimum for the symbol already selected, if there is one.
            UpdateLotsMinimum(Charting.AppContext.Instance.GetSettings().IsQuantityInLots);
        }

        private void BuyButtonClick(object sender, EventArgs e)
        {
            // Operation is set and applied to the entry state before OnSubmitClicked, so the
            // submitted order carries it; the sell handler differs only in the value.
            Operation = 10000;
            ApplyOperation();

            OnSubmitClicked(sender, e);
        }

        private void CancelAllButtonClick(object sender, EventArgs e)
        {
            // Uses the instrument held in the entry state and the current account; the work itself
            // is done in CancelAllOrders.
            CancelAllOrders(OrderEntryState.Instrument, CurrentAccount);
        }

        private void SellButtonClick(object sender, EventArgs e)
        {
            Operation = 10001;
            ApplyOperation();
            OnSubmitClicked(sender, e);
        }

        /// <summary>
        /// Overridden with an empty body, so this panel runs none of the base class's version.
        /// </summary>
        protected override void InitializeMarginInfoControlState() { }

        protected override void UpdateQuantityStyle(DefaultValueUpdate updateToDefaultValue = DefaultValueUpdate.DoNotUpdate,
            bool applyControlsParams = false)
        {
            // Acts only when asked: the parameter settings table for the current account, symbol,
            // order type and product type is built and applied, resetting values as
            // updateToDefaultValue says; the base's quantity styling is never run.
            if (applyControlsParams)
            {
                ApplyControlsParamsTable(CreateParamSettings(OrderEntryState.AccountName,
                    OrderEntryState.Instrument, OrderEntryState.OrderType,
                    OrderEntryState.ProductType), updateToDefaultValue);
            }
        }

        public override void Localize()
        {
            base.Localize();

            // The buttons are created in this class's constructor, which runs after the base
            // constructor, so a call made before they exist stops here.
            if (buyButton == null)
            {
                return;
            }
            buyButton.Text = Charting.Localization2.Translate("panel.Level2.oe.BuyButton");
            cancelAllButton.Text = Charting.Localization2.Translate("Panels.MarketDepth.CancelAll");
            sellButton.Text = Charting.Localization2.Translate("panel.Level2.oe.SellButton");

            if (overnightExecutionCheckBox != null)
            {
                overnightExecutionCheckBox.Text = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Short");
                overnightExecutionCheckBox.ActiveInfoText =  Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Info.NoSLTP.Active");
                overnightExecutionCheckBox.InactiveInfoText =  Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Info.NoSLTP.InActive");
            }

            // localize tooltips
            InformationTooltip.Instance().SetToolTip(buyButton, Charting.Localization2.Translate("panel.Level2.oe.tooltip.buyButton"), false, false);
            InformationTooltip.Instance().SetToolTip(cancelAllButton, Charting.Localization2.Translate("panel.Level2.oe.tooltip.clxButton"), false, false);
            InformationTooltip.Instance().SetToolTip(sellButton, Charting.Localization2.Translate("panel.Level2.oe.tooltip.sellButton"), false, false);
        }

        protected override TradeHistory.TradeAccessResult ProcessIsTrading()
        {
            // The base decides first; only when it allows trading is its result replaced by a
            // check against this panel's account, symbol, order type and product type.
            TradeHistory.TradeAccessResult result = base.ProcessIsTrading();

            if (result.IsAllowed)
            {
                // -1 is passed when no advanced order type is selected.
                int placeFormId = -1;
                OrderParams orderType = advancedOrderType;
                if (orderType != null)
                {
                    placeFormId = orderType.OrderTypeId;
                }

                result = TradeHistory.TradeAllowance.Evaluate(new AccountFilter(new List<Account>()
                {
                    SelectedAccount
                },
                SelectedSymbol, placeFormId, OrderEntryState.ProductType));
            }
            // Buy and sell share the trading result, and its message is handed over together with
            // the enabled state.
            buyButton.SetEnabilityByIsAllowed(result.IsAllowed, result.Message);
            sellButton.SetEnabilityByIsAllowed(result.IsAllowed, result.Message);

            // Cancel-all gets its own result, independent of the trading check: a missing symbol,
            // or no active orders for this symbol and account, disables it with a message;
            // otherwise the session's permission to cancel decides.
            bool hasClientActiveOrders = global::Charting.UserSession.Current.GetTradingCache().HasOrders(SelectedSymbol, SelectedAccount, null);
            TradeHistory.TradeAccessResult cancelAllResult;
            if (SelectedSymbol == null)
            {
                cancelAllResult = TradeHistory.TradeAccessResult.Create("Symbol have not selected");

            }
            else if (!hasClientActiveOrders)
            {
                cancelAllResult = TradeHistory.TradeAccessResult.Create("Have not active orders");
            }
            else
            {
                cancelAllResult = TradeHistory.TradeAllowance.CheckSessionOperation(SelectedSymbol, SessionOpeartions.Cancel, SelectedAccount);
            }
            cancelAllButton.SetEnabilityByIsAllowed(cancelAllResult.IsAllowed, cancelAllResult.Message);

            return result;
        }

        public override void UpdateControls()
        {
            // Layout can run from the base constructor (its first layout and resizes) before this
            // entry's parts exist; it stops here until the constructor has made the visibility rules.
            if (controlVisibilityRules == null)
            {
                return;
            }
            // Every layout first hides the base controls this strip does not use.
            accountLabel.Visible = AccountList.ShowEnabled = false;
            routeSelector.Visible = routeLabel.Visible = false;
            stopLossSelector.Visible = takeProfitSelector.Visible = trailingStopSelector.Visible = false;
            marginInfoControl.Visible = false;
            expiryDatePicker.Visible = expiryTimePicker.Visible = false;
            expiryLabel.Visible = false;
            positionInfoControl.Visible = false;
            sideLabel.Visible = false;
            accountInfoControl.Visible = false;
            careCommentTextBox.Visible = false;
            quantityTypeSelector.Visible = false;
            if (advancedParamsView != null)
            {
                advancedParamsView.Visible = false;
            }

            // SL/TP is offered where the session allows the SL/TP function.
            bool isStopLossTakeProfitVisible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP");

            // With Width 300: columnWidth = 300/3-3 = 97, the middle column is at 101 and the
            // third at 202; with SL/TP shown, the top row is at Y 2, the order type row at 29 and
            // the parameter grid at 56; without it, the order type row is at 4 and the grid at 31.
            int paddingDelta = 0;
            int columnWidth = Width / 3 - 3;
            int columnX = 1;
            int middleColumnX = columnWidth + 4;
            int thirdColumnX = columnWidth * 2 + 8;
            int slOnlyPanelY = paddingDelta + 2;
            int leftColumnY = slOnlyPanelY + (isStopLossTakeProfitVisible ? 27 : 2);
            int acTifPriceY = leftColumnY + 25 + 2;
            int rowY = 0;

            _slTpPanel.Bounds = new Rectangle(columnX, slOnlyPanelY, columnWidth, 25);
            _slTpPanel.Visible = isStopLossTakeProfitVisible;

            orderTypeComboBox.Bounds = new Rectangle(columnX, leftColumnY, columnWidth, 25);
            orderTypeComboBox.Visible = true;

            tiffButtonList.Bounds = new Rectangle(middleColumnX, leftColumnY, columnWidth, 25);
            tiffButtonList.Visible = true;

            // Places the first visible rule control (skip 0) in the third column of the order type
            // row; the loop further down starts at 1, so that control is not moved again.
            ModifyRow(thirdColumnX, leftColumnY, 0);

            // Product type, leverage, care comment and ETH get their size and visibility here;
            // their positions come only from ModifyRow.
            if (HasPendingOrders)
            {
                productTypeComboBox.Size = new Size(columnWidth, 25);
                productTypeComboBox.Visible = true;
            }
            else
            {
                productTypeComboBox.Visible = false;
            }

            // Leverage
            if (leverageControl != null)
            {
                if (HasLeverages)
                {
                    leverageControl.Size = new Size(columnWidth, 25);
                    leverageControl.LayoutControls(0, columnWidth, 0, columnWidth);
                    leverageControl.Visible = true;
                    leverageControl.BringToFront();
                }
                else
                {
                    leverageControl.Visible = false;
                }
            }

            // Care comment
            if (careCommentTextBox != null)
            {
                careCommentTextBox.Size = new Size(columnWidth, 25);
                careCommentTextBox.Visible = IsCareCommentVisible;
            }

            // ETH
            if (overnightExecutionCheckBox != null)
            {
                if (CanTradeOtherSymbol)
                {
                    overnightExecutionCheckBox.Size = new Size(columnWidth, 25);
                    overnightExecutionCheckBox.Visible = true;
                }
                else
                {
                    overnightExecutionCheckBox.Visible = false;
                }
            }

            // Rows of the parameter grid are the visible properties plus one cell, three per row,
            // rounded up: 4 properties give ceil(5/3) = 2 rows and a panel 57 pixels high. Without
            // an advanced order type, one row is kept.
            int EachColumnControlsCount = advancedOrderType != 
                null ? (int) Math.Ceiling((global::OrderTypes.OrderTypeBase.CountVisibleProperties(advancedParamList) + (double) 1) / 3) :
                1;
            advancedControlsPanel.Bounds = new Rectangle(0, acTifPriceY, Width, 28 * EachColumnControlsCount + 1);
            // Walks the grid's controls and moves to the next column each time a control's tag
            // names a new row, either through a layout tag's panel name or a plain string;
            // controls with the same name or another kind of tag stay in the current column.
            int initdTblCellsCol = 0;
            int gridDefaultPadding = 3;
            int gridCellPadding = 4;
            int columnCount = gridDefaultPadding;
            string prevRowName = string.Empty;

            var dataGridControls = advancedControlsPanel.GetControls();
            for (int index = 0; index < dataGridControls.Count; index++)
            {
                if ((dataGridControls[index].Tag is ParamControlTag && ((ParamControlTag) dataGridControls[index].Tag).panelData.Name !=
                     prevRowName) ||
                    (dataGridControls[index].Tag is string && (string) dataGridControls[index].Tag != prevRowName))
                {
                    // Columns cycle 0, 1, 2: starting from 0, the first new name goes to column 1,
                    // the next to column 2, and the third wraps to column 0.
                    if (initdTblCellsCol >= columnCount - 1)
                    {
                        initdTblCellsCol = 0;
                    }
                    else
                    {
                        initdTblCellsCol++;
                    }

                    prevRowName = dataGridControls[index].Tag is ParamControlTag ? ((ParamControlTag) dataGridControls[index].Tag).panelData.Name : (string) dataGridControls[index].Tag;
                }

                // Only the width and left edge are set; vertical placement stays as the grid panel
                // arranged it.
                dataGridControls[index].Width = columnWidth;
                dataGridControls[index].Left = initdTblCellsCol * (columnWidth + gridCellPadding);
            }

            // Rule controls start in the column the grid walk ended on, or in column 0 when that
            // was the third column, on a row 4 pixels below the grid panel.
            if (initdTblCellsCol >= columnCount - 1)
            {
                initdTblCellsCol = 0;
            }
            rowY = advancedControlsPanel.Bottom + 4;

            int rowOrder = 1;
            bool anyRowPlaced = false;

            bool modified;
            // Places rule controls one by one: rowOrder 1, 2 and so on picks the next visible rule
            // control, filling columns left to right and moving down 29 pixels after the third;
            // the loop stops when ModifyRow finds no control for the index.
            do
            {
                int columnX1 = initdTblCellsCol * (columnWidth + gridCellPadding);
                int rowY1 = rowY;

                modified = ModifyRow(columnX1, rowY1, rowOrder++);
                if (modified)
                {
                    anyRowPlaced = true;

                    if (initdTblCellsCol >= columnCount - 1)
                    {
                        initdTblCellsCol = 0;
                        rowY += 29;
                    }
                    else
                    {
                        initdTblCellsCol++;
                    }
                }
            } while (modified);

            // Quantity
            if (lotsInput != null)
            {
                // Quantity takes the first column, at the SL/TP row's Y when SL/TP is shown and
                // otherwise at the order type row's Y.
                lotsInput.Bounds = new Rectangle(columnX, isStopLossTakeProfitVisible ? slOnlyPanelY : leftColumnY, columnWidth, 25);
            }

            // Buttons go below the last rule row: a partly filled row adds 29 pixels, while a row
            // that has just wrapped already added them.
            paddingDelta = rowY + (anyRowPlaced && initdTblCellsCol != 0 ? 29 : 0);

            // Trading buttons
            if (buyButton != null)
            {
                Rectangle buyButtonBounds = new Rectangle(columnX, paddingDelta, columnWidth, 26);
                Rectangle middleButtonBounds = new Rectangle(middleColumnX, paddingDelta, columnWidth, 26);
                Rectangle thirdButtonBounds = new Rectangle(thirdColumnX, paddingDelta, columnWidth, 26);

                // A value from localization overrides the application-wide
                // Utils.IsReversedButtonsOrder; reversing swaps only buy and sell, and cancel-all
                // stays in the middle.
                if (reverseButtonsOrder != null)
                {
                    buyButton.Bounds = !reverseButtonsOrder.Value ? buyButtonBounds : thirdButtonBounds;
                    sellButton.Bounds = !reverseButtonsOrder.Value ? thirdButtonBounds : buyButtonBounds;
                }
                else
                {
                    buyButton.Bounds = !Utils.IsReversedButtonsOrder ? buyButtonBounds : thirdButtonBounds;
                    sellButton.Bounds = !Utils.IsReversedButtonsOrder ? thirdButtonBounds : buyButtonBounds;
                }
                cancelAllButton.Bounds = middleButtonBounds;
            }

            // The panel's height is the bottom of the button row, so the strip grows and shrinks
            // with the rows it placed.
            paddingDelta += 26;
            Height = paddingDelta;

            // The minimum quantity is recomputed on every layout.
            UpdateLotsMinimum(Charting.AppContext.Instance.GetSettings().IsQuantityInLots);
            Refresh();
        }

        /// <summary>
        /// Returns whether a control was placed: it counts only controls whose rule is true and
        /// moves the one at position skip among them. With only leverage and ETH visible, skip 0
        /// moves leverage, skip 1 moves ETH, and skip 2 returns false, which ends the caller's
        /// loop.
        /// </summary>
        bool ModifyRow(int columnX, int rowY, int skip)
        {
            int visibleIndex = 0;
            foreach (Tuple<Control, Func<bool>> tuple in controlVisibilityRules)
            {
                Control control = tuple.Item1;
                Func<bool> controlVisibleFunc = tuple.Item2;

                if (controlVisibleFunc())
                {
                    if (visibleIndex >= skip)
                    {
                        control.Location = new Point(columnX, rowY);
                        return true;
                    }

                    visibleIndex++;
                }
            }

            return false;
        }

        public override void UpdateLots(bool showLots)
        {
            // The base switches the display mode first, then the minimum is recomputed.
            base.UpdateLots(showLots);
            UpdateLotsMinimum(showLots);
        }

        void UpdateLotsMinimum(bool showLots)
        {
            // Nothing happens without a symbol, and a missing or zero minimum leaves the previous
            // MinAllowed in place.
            IInstrument instrument = SelectedSymbol;
            if (instrument != null)
            {
                decimal minimalQuantity = (decimal) Utils.ValueOrDefault(
                    Trading.Orders.LotLimits.GetMinOrderLots(instrument, SelectedAccount,
                        OrderEntryState.ProductType), 0);
                if (minimalQuantity > 0M)
                {
                    // The unit comes from the application setting: in lots the minimum is used as
                    // it is; otherwise it is multiplied by the lot size, so 0.5 lots with a lot
                    // size of 100 gives 50.
                    lotsInput.MinAllowed =
                        Charting.AppContext.Instance.GetSettings().IsQuantityInLots
                            ? minimalQuantity : minimalQuantity * (decimal) instrument.LotSize;
                }
            }
        }

        protected override void PopulateAdvancedControls()
        {
            OrderParams orderType = advancedOrderType;
            if (orderType == null)
            {
                return;
            }
            // Every property of the current order type is cloned against the current advanced
            // parameters, giving fresh items for the editors.
            OrderValidationContext advancedParams = OrderTypeAdvancedParams;
            ArrayList actualProps = new ArrayList();

            if (orderType != null && orderType.Properties.Count > 0)
            {
                for (int i = 0; i < orderType.Properties.Count; i++)
                {
                    PropertyItem param = orderType.CloneAdvancedParam(((PropertyItem)orderType.Properties[i]).Name, advancedParams);
                    actualProps.Add(param);
                }
            }

            // Unless the session allows FUNCTION_DISABLE_STATIC_MD_CONTROLS, the listed order type
            // ids get extra fixed editors cloned from other order types: Price, StopPrice or both.
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_DISABLE_STATIC_MD_CONTROLS", null))
            {
                switch (orderType.OrderTypeId)
                {
                    case 10031:
                        populateTrailLimitProps(actualProps, advancedParams);
                        populateTriggerProps(actualProps, advancedParams);
                        break;
                    case 10030:
                    case 10034:
                    case 10077:
                        populateTriggerProps(actualProps, advancedParams);
                        break;
                    case 10073:
                        populateTrailLimitProps(actualProps, advancedParams);
                        break;
                }
            }

            // Sorted with ControlOrderComparer before storing, so the editors follow its order
            // rather than the order in which they were added.
            actualProps.Sort(new ControlOrderComparer());

            advancedParamList = actualProps;
            // Order matters here: descriptors are set on the new list before modifyPanel builds
            // editors from it, and values are refreshed afterwards.
            ApplyRateLimit();
            modifyPanel();

            if (orderType != null)
            {
                RefreshPropertyValues(orderType.OrderTypeId, advancedParamList);
            }

            if (advancedParamsView != null)
            {
                advancedParamsView.Parameters = advancedParamList;
            }
        }
        public override void newQuoteAction(QuoteMessage message)
        {
            // When called off the UI thread, the call is re-posted with BeginInvoke to the thread
            // owning ComboBoxHelper.UiThreadControl and returns at once; on that thread, a panel
            // that is being disposed or is already disposed ignores the quote.
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.BeginInvoke(new QuoteActionHandler(newQuoteAction), new object[] {message});
            }
            else if (!Disposing && !IsDisposed)
            {
                base.newQuoteAction(message);

                // Subscribers see the quote only after the base has processed it.
                QuoteReceived?.Invoke(this, message);
            }
        }

        void populateTriggerProps(ArrayList actualProps, OrderValidationContext orderTypeAdvancedParams)
        {
            // Adds a StopPrice editor cloned from order type 10073; when FindOrderType returns
            // null, nothing is added.
            OrderParams orderTypeProps =
                global::Charting.UserSession.Current.OrderTypes.FindOrderType(10073);
            if (orderTypeProps == null)
                return;
            PropertyItem actualParam = orderTypeProps.CloneAdvancedParam("StopPrice", orderTypeAdvancedParams);
            // Marking it not configurable makes ApplyRateLimit give it a null descriptor;
            // SortIndex 1 is set before the sort that follows.
            actualParam.IsConfigurable = false;
            actualParam.SortIndex = 1;
            actualProps.Add(actualParam);
        }

        void populateTrailLimitProps(ArrayList actualProps, OrderValidationContext orderTypeAdvancedParams)
        {
            // Works like populateTriggerProps but clones Price from order type 10030, with
            // SortIndex 0.
            OrderParams orderTypeProps =
                global::Charting.UserSession.Current.OrderTypes.FindOrderType(10030);
            if (orderTypeProps == null)
                return;
            PropertyItem actualParam =
                orderTypeProps.CloneAdvancedParam("Price", orderTypeAdvancedParams);
            actualParam.IsConfigurable = false;
            actualParam.SortIndex = 0;
            actualProps.Add(actualParam);
        }

        void modifyPanel()
        {
            // Fixed grid style: three columns of 100-pixel controls, 25 pixels high, without
            // labels.
            AdvancedPanelSettings tableStyle = new AdvancedPanelSettings();
            tableStyle.PanelWidth = 200;
            tableStyle.RowHeight = 21;
            tableStyle.MinControlWidth = 100;
            tableStyle.MaxControlWidth = 100;
            tableStyle.LayoutMode = PanelLayoutMode.Grid;
            tableStyle.HorizontalSpacing = 4;
            tableStyle.VerticalSpacing = 1;
            tableStyle.ControlHeight = 25;
            tableStyle.ColumnCount = 3;
            tableStyle.ColumnSpacing = 4;
            tableStyle.ShowLabels = false;
            tableStyle.AutoSize = true;
            tableStyle.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            // lotsInput is taken out while the editors are rebuilt and added back afterwards, so
            // it ends up as the last control in the panel's list; the grid walk in UpdateControls
            // treats it like any other control.
            advancedControlsPanel.GetControls().Remove(lotsInput);
            AdvancedLayoutHelper.UpdateValueListControl(advancedControlsPanel, advancedParamList,
                delegate
                {
                    // The callback passed in re-runs PopulateAdvancedControls under
                    // FreezeRefreshList.
                    AdvancedLayoutHelper.FreezeRefreshList(advancedControlsPanel,
                        delegate { PopulateAdvancedControls(); });
                }, UpdateDependentParams, false, true, false, -1, tableStyle, 10, 15);
            advancedControlsPanel.GetControls().Add(lotsInput);
        }

        void ApplyRateLimit()
        {
            if (advancedParamList == null)
            {
                return;
            }

            // 0 is used when no advanced order type is selected.
            int currentTypeID = advancedOrderType?.OrderTypeId ?? 0;

            foreach (PropertyItem param in advancedParamList)
            {
                // Non-configurable items, such as the fixed Price and StopPrice editors, get no
                // descriptor; the rest get the one for their name and the current type id.
                if (!param.IsConfigurable)
                {
                    param.Descriptor = null;
                }
                else
                {
                    param.Descriptor = GetParamDescriptor(param.Name,
                        currentTypeID);
                }
            }
        }

        public override void SetPlacedFrom()
        {
            // Orders from this panel are tagged as placed from market depth; CancelOrdersCallback
            // sends the same tag.
            OrderEntryState.SetPlacedFrom(PlacedFrom.MARKETDEPTH);
        }

        public ArrayList GetOrdersList()
        {
            return OrderEntryState.Legs;
        }

        /// <summary>
        /// Builds order parameters from the values entered in the controls.
        /// </summary>
        /// <returns> Order parameters, or null when validation fails </returns>
        public OrderParameters BuildOrderFromForm()
        {
            // GetDataFromForm copies the controls into OrderEntryState, then PrepareRequest checks
            // it with the current session settings; a false result gives null and no parameters
            // are built.
            GetDataFromForm();
            if (!OrderEntryState.PrepareRequest(currentSessionSettings, false))
            {
                return null;
            }

            return OrderEntryState.CreateOrderParameters();
        }

        protected override void Subscribe()
        {
        }

        protected override void Unsubscribe()
        {
        }

        protected override void InitializeMarketDataControl()
        {
        }

        /// <summary>
        /// Cancel all orders.
        /// </summary>
        static void CancelAllOrders(IInstrument instrument, Account account)
        {
            try
            {
                // A missing account or instrument cancels nothing.
                if (account == null || instrument == null)
                {
                    return;
                }

                // The active order list is read here on the calling thread; only the cancel
                // request runs on the pool thread, which receives the list and the instrument
                // packed in a two-item array.
                List<OrderTypes.ProtectiveOrder>
                    activeOrders =
                        global::Charting.UserSession.Current.GetTradingCache()
                            .GetOrdersFor(instrument, account, null, true);
                ThreadPool2.QueueUserWorkItem(CancelOrdersCallback,
                    new object[] {activeOrders, instrument});
            }
            catch (Exception ex)
            {
                // Any exception is logged with this tag and is not rethrown to the click handler.
                Utils.LogException(ex, "StandartOrderEntryPanelForMD::CancelAllOrders");
            }
        }

        /// <summary>
        /// callback for cancel all orders.
        /// </summary>
        /// <param name="obj"> input parameter</param>
        static void CancelOrdersCallback(object obj)
        {
            object[] parameters;
            // Anything other than the two-item array built by CancelAllOrders is ignored.
            if ((parameters = obj as object[]) == null || parameters.Length != 2)
            {
                return;
            }

            List<OrderTypes.ProtectiveOrder> activeOrders = parameters[0] as List<OrderTypes.ProtectiveOrder>;
            IInstrument instrument = (IInstrument) parameters[1];

            if (activeOrders == null)
            {
                return;
            }

            try
            {
                if (instrument == null)
                {
                    return;
                }

                // Collects the id of every order in the list; the request is sent only when there
                // is at least one.
                List<string> orderIds = new List<string>();
                foreach (OrderTypes.ProtectiveOrder activeOrder in activeOrders)
                {
                    orderIds.Add(((OrderInfo) activeOrder).GetId());
                }

                if (activeOrders.Count > 0)
                {
                    // The instrument is cast to CachedInstrument to reach its data cache and
                    // connection manager; a failed cast is caught and logged, and a missing cache
                    // or gateway returns, so in either case nothing is sent.
                    TradeHistory.DataCache2 dataCache = ((CachedInstrument)instrument).DataCache;
                    if (dataCache == null)
                    {
                        return;
                    }

                    var gateway = dataCache.ConnectionManager;
                    if (gateway == null)
                    {
                        return;
                    }

                    // All ids go in one CancelOrders call, with ShowParameterMessage passed as its
                    // callback and the market depth placement tag.
                    gateway.CancelOrders(orderIds, ShowParameterMessage, null, PlacedFrom.MARKETDEPTH);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "StandartOrderEntryPanelForMD::CancelOrderCallback");
            }
        }
    }
}
