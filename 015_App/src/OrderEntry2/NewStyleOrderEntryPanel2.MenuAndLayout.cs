/*
 * Builds and refreshes the context menu, tooltips, child controls and layout of an order entry
 * panel, and decides whether an order may be placed. The SL/TP and market data controls are
 * created and wired so that their actions call UpdateControls, and resize, handle creation and
 * account changes also end in UpdateControls. The "New" menu is built once, and each item's
 * visibility is checked again from user permissions every time the menu opens. ProcessIsTrading
 * chains permission and order checks and then updates the place-order button, the combo boxes and
 * the numeric field errors. Static theme colors are loaded once and reloaded on every theme
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Grid;
using IOrderEntryView;
using Localization;
using OrderEntry;
using Panels;
using Ui3;

namespace OrderEntry2
{
    /// <summary>
    /// Simplified Order Entry Panel.
    /// </summary>
    [ControlName("AdvancedOE")]
    public partial class NewStyleOrderEntryPanel2 : OrderEntryBase, IQuoteListener
    {
        #region Logic

        /// <summary>
        /// Push the current order parameters to the advanced order control
        /// </summary>
        private void PushParamsToControl()
        {
            // Does nothing until the advanced order control exists; the margin radio button's
            // checked state and the model's product type are passed along with the cached current
            // values.
            if (advancedOrderControl != null)
            {
                advancedOrderControl.ForceUpdateAll(currentAccount, currSymbol, currOppositeText, currStoredText, marginRadioButton.Checked, currAccountText, currTag, currSettingsText, currCustomData, orderModel.ProductType);
            }
        }

        /// <summary>
        /// Create the SL/TP control
        /// </summary>
        protected virtual void InitializeSLTPControl()
        {
            // Virtual so a derived panel can create its own SL/TP control; the new control takes
            // its direction from Operation at creation time.
            currSlTpControl = new SltpPanel();
            currSlTpControl.Direction = Operation;
            // After an SL/TP action the whole panel is re-evaluated through UpdateControls.
            currSlTpControl.OnActionAfterSLTP = new Action(UpdateControls);
            this.Controls.Add(currSlTpControl);
        }

        /// <summary>
        /// Create the market data control
        /// </summary>
        protected virtual void InitializeMarketDataControl()
        {
            // The control shares the panel's order model rather than getting its own.
            currMarketDataControlNew = new OrderMarketDataControl(orderModel);
            currMarketDataControlNew.UpdateVisibilities = new ActionCallback(UpdateControls);
            // IsCustom copies the margin radio state only once, when the control is created.
            currMarketDataControlNew.SwitchMode.IsCustom = marginRadioButton.Checked;
            this.Controls.Add(currMarketDataControlNew);
        }

        /// <summary>
        /// Update the price control
        /// </summary>
        public void SetPriceProperty(decimal price)
        {
            // The property name depends on the current order type: 10034 uses "Tr. Stop Price" and
            // any other type uses "Price".
            string priceName = OrderProcessor.GetOrderType() == 10034 ? "Tr. Stop Price" : "Price";

            DynProperty dp = DynProperty.FindProperty(currCustomData, priceName);
            if (dp != null)
            {
                // Property values are stored as double, so the decimal price is converted here.
                dp.Value = (double)price;
            }

            ActionDispatcher.SetAdvancedControlValue(dp, FindControlForProperty(dp));
        }

        /// <summary>
        /// Update the stop price control
        /// </summary>
        public void SetStopPriceProperty(decimal price)
        {
            // Same flow as SetPriceProperty, but the property name is always "StopPrice" whatever
            // the order type.
            DynProperty dp = DynProperty.FindProperty(currCustomData, "StopPrice");
            if (dp != null)
            {
                dp.Value = (double)price;
            }

            ActionDispatcher.SetAdvancedControlValue(dp, FindControlForProperty(dp));
        }

        /// <summary>
        /// Add the "New" sub menu to the panel context menu
        /// </summary>
        protected virtual void AddMenuNew()
        {
            // A separator goes in front of "New" only when the menu already holds items, so an
            // empty menu does not start with a separator.
            if (panelContextMenu.Items.Count > 0)
            {
                menuSeparator = new ToolStripSeparator();
                panelContextMenu.Items.Add(menuSeparator);
            }

            // Tag holds the localization key, which matches how CreateMenuItem tags each child
            // item.
            newMenuItem = new ToolStripMenuItem(Localizer.Get("panel.menu.new"));
            newMenuItem.Tag = "panel.menu.new";
            panelContextMenu.Items.Add(newMenuItem);

            // Child items are collected in a list and attached in one AddRange call at the end.
            List<ToolStripItem> items = new List<ToolStripItem>();

            copyPanelMenuItem = CreateMenuItem("panel.copypanel", new EventHandler(OnCopyPanelClick), items);
            // Visibility set here reflects permissions at build time only; OnMenuOpening sets it
            // again each time the menu opens.
            copyPanelMenuItem.Visible = IsFunctionAllowed("FUNCTION_TRADING");

            items.Add(new ToolStripSeparator());

            chartMenuItem = CreateMenuItem("panel.chart", new EventHandler(OnChartClick), items);
            chartMenuItem.Visible = IsFunctionAllowed("FUNCTION_CHART");

            level2MenuItem = CreateMenuItem("panel.level2", new EventHandler(OnLevel2Click), items);
            level2MenuItem.Visible = IsFunctionAllowed("FUNCTION_LEVEL2");

            optionsMenuItem = CreateMenuItem("panel.options", new EventHandler(OnOptionsClick), items);
            // The options item is created but kept hidden, both here and in OnMenuOpening.
            optionsMenuItem.Visible = false;

            tradesMenuItem = CreateMenuItem("panel.trades", new EventHandler(OnTradesClick), items);
            tradesMenuItem.Visible = IsFunctionAllowed("FUNCTION_TRADES");

            // Unlike the named handlers below, this lambda calls AccessControl.Instance without
            // first checking it for null.
            marginInfoMenuItem = CreateMenuItem("panel.MarginInfo", new EventHandler((sender, args) =>
            {
                App.Panels.AccessControl.Instance.ShowMarginInfo(this.FindForm() as ApplicationPanel, EventArgs.Empty);
            }), items);
            marginInfoMenuItem.Visible = IsFunctionAllowed("FUNCTION_MARGIN_INFO");

            newMenuItem.DropDownItems.AddRange(items.ToArray());
        }

        /// <summary>
        /// Create a localized menu item and add it to the list
        /// </summary>
        private static ToolStripMenuItem CreateMenuItem(string key, EventHandler onClick, List<ToolStripItem> items)
        {
            // The item text is the localized string, the key is kept in Tag, and the item is added
            // to the caller's list as well as returned.
            ToolStripMenuItem item = new ToolStripMenuItem(Localizer.Get(key), null, onClick);
            item.Tag = key;
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Check whether the current user may use the function
        /// </summary>
        private static bool IsFunctionAllowed(string function)
        {
            // A null account is passed, so the permission is checked for the current user without
            // tying it to any account.
            return AppContext2.AppContext.CurrentUser().Permissions.IsAllowed(function, (Account)null);
        }

        private void OnCopyPanelClick(object sender, EventArgs e)
        {
            OpenAdvancedOrderEntry();
        }

        /// <summary>
        /// Open an advanced order entry panel filled with the current order parameters
        /// </summary>
        public ApplicationPanel OpenAdvancedOrderEntry()
        {
            // Fullscreen mode is turned off on the hosting form before the new panel is created.
            ApplicationPanel currentForm = this.FindForm() as ApplicationPanel;
            if (currentForm != null && currentForm.IsFullscreen)
            {
                currentForm.IsFullscreen = false;
            }

            ApplicationPanel form = App.Panels.AccessControl.Instance.CreatePanel("NAME_ADVANCED_ORDER_ENTRY_PANEL", true, true, true);
            // The new panel receives this panel's Properties before any order parameters are
            // copied into it.
            form.callBack(Properties);

            if (form is AdvancedOrderEntryPanel)
            {
                // The current form values are read into the model first, so TryFillParams works
                // from up-to-date input.
                GetDataFromForm();

                NewStyleOrderEntryPanel2 panel = ((AdvancedOrderEntryPanel)form).ContentPanel as NewStyleOrderEntryPanel2;
                // Order parameters and DynProperties are copied only when the content is this
                // panel type and TryFillParams succeeds; otherwise the new panel opens without
                // them.
                if (panel != null && orderModel.TryFillParams(orderSource, false, (OrderType2)null, true))
                {
                    Hashtable orderParams = orderModel.GetParams();
                    panel.OrderParams = orderParams;
                    panel.DynProperties = DynProperties;
                }
            }

            // The created form is returned whether or not the parameters were copied.
            return form;
        }

        private void OnChartClick(object sender, EventArgs e)
        {
            if (App.Panels.AccessControl.Instance != null)
            {
                // The click's event args are passed through here, while the Level2 and Options
                // handlers pass EventArgs.Empty.
                App.Panels.AccessControl.Instance.ShowChart(this.FindForm() as ApplicationPanel, e);
            }
        }

        private void OnTradesClick(object sender, EventArgs e)
        {
            if (App.Panels.AccessControl.Instance != null)
            {
                App.Panels.AccessControl.Instance.ShowTrades(this.FindForm() as ApplicationPanel, e);
            }
        }

        private void OnLevel2Click(object sender, EventArgs e)
        {
            if (App.Panels.AccessControl.Instance != null)
            {
                App.Panels.AccessControl.Instance.ShowLevel2(this.FindForm() as ApplicationPanel, EventArgs.Empty);
            }
        }

        private void OnOptionsClick(object sender, EventArgs e)
        {
            if (App.Panels.AccessControl.Instance != null)
            {
                App.Panels.AccessControl.Instance.ShowOptions(this.FindForm() as ApplicationPanel, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs once for the type, before first use, so these static settings are shared by every
        /// panel instance.
        /// </summary>
        static NewStyleOrderEntryPanel2()
        {
            // The limit order buttons are shown unless the localization entry marks that key as
            // hidden.
            limitOrderButtonsVisible = !Localizer.IsHidden("panel.newOrderEntry.LimitOrderButtons.Visibility");
            LoadPanelColors();
            // Registering LoadPanelColors means the shared colors are reloaded whenever the theme
            // changes.
            ThemeManager.Current2().AddThemeChangedHandler(new ThemeChangedHandler(LoadPanelColors), true);
        }

        /// <summary>
        /// Refresh menu items visibility before the context menu opens
        /// </summary>
        private void OnMenuOpening(object sender, CancelEventArgs e)
        {
            // When branding disables menus, opening is cancelled and no visibility is
            // recalculated.
            if (BrandingSettings.IsMenuDisabled())
            {
                e.Cancel = true;
                return;
            }

            // Each item is null-checked because this handler may run before AddMenuNew has built
            // the items.
            if (chartMenuItem != null)
            {
                chartMenuItem.Visible = IsFunctionAllowed("FUNCTION_CHART");
            }
            if (level2MenuItem != null)
            {
                level2MenuItem.Visible = IsFunctionAllowed("FUNCTION_LEVEL2");
            }
            if (optionsMenuItem != null)
            {
                optionsMenuItem.Visible = false;
            }
            if (tradesMenuItem != null)
            {
                tradesMenuItem.Visible = IsFunctionAllowed("FUNCTION_TRADES");
            }
            if (marginInfoMenuItem != null)
            {
                marginInfoMenuItem.Visible = IsFunctionAllowed("FUNCTION_MARGIN_INFO");
            }
            if (copyPanelMenuItem != null)
            {
                // Copy panel needs both the trading permission and the instance flag
                // isCopyAllowed, which AddMenuNew does not check.
                copyPanelMenuItem.Visible = IsFunctionAllowed("FUNCTION_TRADING") && isCopyAllowed;
            }
            if (newMenuItem != null)
            {
                newMenuItem.Visible = !BrandingSettings.IsMenuDisabled();
            }

            // Separators are adjusted only after every visibility is settled, since hidden items
            // can leave separators next to each other.
            AccountToolStrip.UpdateSeparators(panelContextMenu.Items);
        }

        /// <summary>
        /// Set controls Tool Tips
        /// </summary>
        private void SetToolTips()
        {
            try
            {
                // The order type tooltip text depends on whether initial margin in orders is
                // active in the application state.
                string orderTypeToolTip = AppState.ApplicationState.IsInitMarginInOrderActive() ? Localizer.Get("panel.newOrderEntry.typePanel.TradingIdeaWithOrder.descr") : Localizer.Get("panel.newOrderEntry.typePanel.descr");
                var toolTips = ToolTipHelper.ToolTipService();

                toolTips.SetToolTip(advancedComboOrderType, orderTypeToolTip, false, false);

                toolTips.SetToolTip(powerOfAttorneyRadioButton, Localizer.Get("panel.newOrderEntry.PowerOfAttorney.descr"), false, false);
                toolTips.SetToolTip(powerOfAttorneyPanel, Localizer.Get("panel.newOrderEntry.PowerOfAttorney.Tooltip"), TooltipDirection2.Bottom, Rectangle.Empty, false, false);

                toolTips.SetToolTip(trandingIdeaReceivedByAdvancedComboBox, Localizer.Get("panel.newOrderEntry.ReceivedBy.descr"), false, false);
                toolTips.SetToolTip(tifAdvancedComboBox, Localizer.Get("panel.newOrderEntry.tifPanel.descr"), false, false);
                toolTips.SetToolTip(productTypeAdvancedComboBox, Localizer.Get("panel.newOrderEntry.ProductType.descr"), false, false);
                toolTips.SetToolTip(counterpartyAdvancedComboBox, Localizer.Get("panel.newOrderEntry.Counterparty.descr"), false, false);
                // The amount tooltip is attached to the inner text box rather than to the numeric
                // control itself.
                toolTips.SetToolTip(advancedNumericAmount.GetTextBox(), Localizer.Get("panel.newOrderEntry.amountPanel.descr"), false, false);
                toolTips.SetToolTip(disclosedPanel, Localizer.Get("panel.newOrderEntry.disclosedPanel.descr"), false, false);
                toolTips.SetToolTip(initialMarginPanel, Localizer.Get("panel.newOrderEntry.initalMarginPanel.descr"), false, false);

                // The SL/TP control sets its own tooltips, so only a call is needed here.
                if (currSlTpControl != null)
                {
                    currSlTpControl.UpdateToolTips();
                }

                toolTips.SetToolTip(placeOrderButton, Localizer.Get("panel.newOrderEntry.placeOrderButton.descr"), false, false);
                toolTips.SetToolTip(cancelButton, Localizer.Get("panel.newOrderEntry.cancelButton.descr"), false, false);
            }
            catch (Exception exc)
            {
                // An exception is reported through Utils.ProcessException, and the tooltips after
                // the failing call stay unset.
                Utils.ProcessException(exc, "NewStyleOrderEntryPanel::SetToolTip");
            }
        }

        /// <summary>
        /// Update Controls on the UI thread
        /// </summary>
        private void RefreshControlsSafe()
        {
            // Called from another thread, this queues itself on the UI thread with BeginInvoke and
            // returns at once without waiting for the update.
            if (InvokeRequired)
            {
                BeginInvoke(new ActionCallback(RefreshControlsSafe));
                return;
            }

            UpdateControls();
        }

        /// <summary>
        /// on resize
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Controls are updated first, then the margin panel is placed, and both run on every
            // resize.
            UpdateControls();
            LayoutMarginPanel();
        }

        /// <summary>
        /// Update module right panel control location
        /// </summary>
        public void LayoutMarginPanel()
        {
            if (contractInfoControl == null)
            {
                return;
            }

            // The offset comes from the advanced order control and is 0 when that control is
            // absent.
            int advancedOrderControlOffset = advancedOrderControl != null ? advancedOrderControl.AdvancedOffset(this.Width, IsPanelActive) : 0;
            // A 6 pixel gap is kept only when the host is visible and the advanced panel is absent
            // or hidden.
            int space = IsHostVisible && (advancedOrderControl == null || !advancedOrderControl.PanelVisible) ? 6 : 0;

            // The X position uses the control's width from before this assignment: for a 500 wide
            // panel, offset 0, gap 6 and a current width of 120, X is 374.
            contractInfoControl.Bounds = new Rectangle(this.Width - advancedOrderControlOffset - contractInfoControl.Width - space, 0, 10, this.Height);

            if (advancedOrderControl != null)
            {
                // If the right edge runs past the visible advanced panel's left edge, the control
                // is moved left so its right edge ends 5 pixels inside that panel.
                if (contractInfoControl.Bounds.Right > advancedOrderControl.Bounds.X && advancedOrderControl.PanelVisible)
                {
                    contractInfoControl.Location = new Point(advancedOrderControl.Bounds.X - contractInfoControl.Bounds.Width + 5, contractInfoControl.Location.Y);
                }
            }
        }

        /// <summary>
        /// OnHandleCreated
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            try
            {
                // Any exception from UpdateControls during handle creation is caught and
                // discarded.
                UpdateControls();
            }
            catch
            {
            }
        }

        public void UpdateAllControls()
        {
            // Public entry point for outside callers, which do the same work as the private
            // UpdateControls.
            UpdateControls();
        }

        /// <summary>
        /// Get This panel default size
        /// </summary>
        /// <returns>Panel default size</returns>
        public override Size GetDefaultHeight()
        {
            // The Size is 500 wide and 700 high.
            return new Size(500, 700);
        }

        /// <summary>
        /// Refresh account dependent data on Account/Symbol change
        /// </summary>
        private void RefreshAccountData()
        {
            // Both limits are cached for the currently selected symbol and account pair.
            selectedAccountHistoryLimit = Utils.GetAccountOE_HistoryLimit(SelectedSymbol, SelectedAccount);
            selectedAccountConditionalOrdersLimit = Utils.GetAccountOE_ConditionalOrdersLimit(SelectedSymbol, SelectedAccount);

            currentAccount = SelectedAccount;

            if (currMarketDataControlNew != null)
            {
                // Child controls are given the new account before the trailing stop check and
                // UpdateControls run, so those see the updated account.
                currMarketDataControlNew.CurrentAccount = currentAccount;
            }

            if (currSlTpControl != null)
            {
                currSlTpControl.Account = SelectedAccount;
            }

            // Both the single tracked account and the tracked list are replaced with the current
            // selection.
            trackedAccount = SelectedAccount;
            trackedAccounts = SelectedAccounts;

            IsAllowableTS_ForSL();

            UpdateControls();
        }

        /// <summary>
        /// Module set account.
        /// </summary>
        /// <param name="account">Account name</param>
        public override void SetAccount(string account)
        {
            // The literal "All" is ignored, and neither lastSelectedAccount nor any combo box
            // changes.
            if (account == "All")
            {
                return;
            }

            lastSelectedAccount = account;
            if (string.IsNullOrEmpty(account))
            {
                // A null or empty account clears the account combo selection, but the MAM combo
                // below is still assigned the same value.
                accountAdvancedComboBox.SelectedIndex = -1;
            }
            else
            {
                accountAdvancedComboBox.SelectedItems = account;
            }
            mainMamComboBox.SelectedItems = account;
        }

        /// <summary>
        /// Set amount.
        /// </summary>
        /// <param name="amount">Amount</param>
        public virtual void SetAmount(decimal amount)
        {
            // Amounts outside the inclusive range are dropped silently: with a range of 1 to 1000,
            // 0 is ignored and 1000 is accepted.
            if (advancedNumericAmount == null || amount < advancedNumericAmount.MinimumValue || amount > advancedNumericAmount.MaximumValue)
            {
                return;
            }
            advancedNumericAmount.CurrentValue = amount;
        }

        /// <summary>
        /// Select order type item.
        /// </summary>
        /// <param name="OrderType">Order type</param>
        public void SelectOrderTypeItem(int OrderType)
        {
            // An item with a null value is selected at once and the loop stops there. A match on
            // order type is also selected at once and stops the loop.
            for (int i = 0; i < advancedComboOrderType.Items.Count; i++)
            {
                // Entries that are not ComboItems are skipped, and if nothing matches the current
                // selection is left unchanged.
                Utils.ComboItem ComboItem = advancedComboOrderType.Items[i] as Utils.ComboItem;

                if (ComboItem != null)
                {
                    if (ComboItem.value == null)
                    {
                        advancedComboOrderType.SelectedIndex = i;
                        return;
                    }
                    else
                    {
                        if ((ComboItem.value as OrderType2).getOrderType() == OrderType)
                        {
                            advancedComboOrderType.SelectedIndex = i;
                            return;
                        }
                    }
                }
            }
        }

        private OrderType2 FindOrderTypeItem(int orderType)
        {
            // Returns the first item in list order whose order type matches, or null if none does;
            // unlike SelectOrderTypeItem, an item with a null value does not end the search.
            foreach (object ComboItem in advancedComboOrderType.Items)
            {
                Utils.ComboItem item = ComboItem as Utils.ComboItem;
                if (item != null)
                {
                    OrderType2 orderWithCustomOrderType = item.value as OrderType2;
                    if (orderWithCustomOrderType != null)
                    {
                        if (orderWithCustomOrderType.getOrderType() == orderType)
                        {
                            return orderWithCustomOrderType;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Property for place order button
        /// </summary>
        public bool IsTradingAllowed
        {
            get
            {
                // Reading this property runs the full ProcessIsTrading, including its updates to
                // the button and controls.
                return ProcessIsTrading(SelectedSymbol, SelectedAccounts).isAllowed;
            }
        }

        /// <summary>
        /// Process is trading
        /// </summary>
        /// <param name="symb">Symbol</param>
        /// <param name="accs">Account list</param>
        /// <returns>Trading state</returns>
        protected virtual MenuState ProcessIsTrading(Instrument2 symb, List<Account> accs)
        {
            // The order type is read from the model before any check and is passed to the
            // IsAllowedOrder calls below.
            int orderType = orderModel.OrderType;

            // Each check runs only if everything before it allowed the order, so the first
            // failure's reason is the one kept.
            MenuState res = MenuState.IsAllowed();

            if (IsMamDisableTrading)
            {
                res = MenuState.IsNotAllowed("MAM trading not allowed");
            }

            if (res.isAllowed && orderEntryOrderType == null)
            {
                res = MenuState.IsNotAllowed("Not selected order type");
            }

            if (res.isAllowed)
            {
                // No selected order kind means this check is skipped and the order stays allowed.
                OrderKind? selectedOrderType = SelectedComboValue;
                if (selectedOrderType.HasValue)
                {
                    res = OrderService.IsOrderAllowed(selectedOrderType.Value);
                }
            }

            if (res.isAllowed && CounterpartyIsAllowed)
            {
                res = OrderService.IsCounterpartyOrderAllowed(SelectedRoute, counterpartyAdvancedComboBox.Enabled);
            }

            if (res.isAllowed)
            {
                // The two calls differ in the duration argument (Duration against -1) and in the
                // two boolean flags that follow the trade mode.
                res = currentFromOperation ? OrderService.IsAllowedOrder(accs, symb,
                    orderType, orderModel.ProductType, Duration, -1, -1, selectedTradeMode, false, true, true, (DataCache2)null, currentTif, false)
                    :
                    OrderService.IsAllowedOrder(accs, symb, orderType, orderModel.ProductType, -1, -1, -1, selectedTradeMode, true, false, true, (DataCache2)null, currentTif, false);

                // A non-empty SL/TP error string replaces whatever IsAllowedOrder returned,
                // allowed or not.
                string errorReason = currSlTpControl?.BuildSltpString();
                if (!String.IsNullOrEmpty(errorReason))
                {
                    res = MenuState.IsNotAllowed(errorReason);
                }
            }

            if (res.isAllowed)
            {
                res = ProcessIsTradingAdditional();
            }

            // These updates run whatever the outcome, so the button's enabled state and tooltip
            // always match the returned state.
            placeOrderButton.SetEnabilityByIsAllowed(res.isAllowed, res.GetMessageIfNotAllowed());
            UpdateOrderComboboxesEnability();
            ApplyAdvancedNumericErrors();
            currSlTpControl?.ValidateLimits();

            return res;
        }

        /// <summary>
        /// Set error when order may exceed limits.
        /// </summary>
        private void ApplyAdvancedNumericErrors()
        {
            try
            {
                // The order type is read into a local once so every field in the loop is validated
                // against the same object.
                OrderType2 orderTypeObject = orderEntryOrderType;
                if (this.experimentalAdvancedDynPropertyRenderer == null || orderTypeObject == null)
                {
                    return;
                }

                for (int i = 0; i < experimentalAdvancedDynPropertyRenderer.ControlsList().Count; ++i)
                {
                    AdvancedNumeric anField = experimentalAdvancedDynPropertyRenderer.ControlsList()[i] as AdvancedNumeric;

                    // Only visible, enabled trading numerics whose text parses as a double and
                    // whose Tag is a PropertyTag are checked.
                    if (anField != null && anField.Visible && anField.Enabled && anField.TradingNumeric)
                    {
                        double value;
                        if (double.TryParse(anField.TextBoxText, out value))
                        {
                            PropertyTag tag = anField.Tag as PropertyTag;
                            if (tag != null)
                            {
                                // The parsed value goes into the object returned by GetClone, not
                                // into tag.Property, and that object is then validated inside a
                                // list built around it.
                                DynProperty clonedDp = tag.Property.GetClone();
                                clonedDp.Value = value;
                                AdvancedOrderParams advancedParams = OrderTypeAdvancedParams;
                                ArrayList errors = orderTypeObject.Validate(clonedDp, BuildPropertyList(clonedDp), advancedParams);
                                if (errors == null || errors.Count == 0)
                                {
                                    // A passing value clears the error only when it contains the
                                    // localized min or max message, so other custom errors stay in
                                    // place.
                                    if (anField.ErrorText.Contains(Localizer.Get("UserControl.AdvancedNumeric.ValueGreaterMax")) || anField.ErrorText.Contains(Localizer.Get("UserControl.AdvancedNumeric.ValueLessMin")))
                                    {
                                        anField.RemoveCustomError();
                                    }
                                }
                                else
                                {
                                    // A failing value gets an error only when the advanced
                                    // parameters carry a message; otherwise the field's current
                                    // error is left as it is.
                                    if (!string.IsNullOrEmpty(advancedParams.messageIfNotAllowed))
                                    {
                                        anField.SetCustomError(advancedParams.messageIfNotAllowed);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copy the current properties, replacing the property with the same name
        /// </summary>
        /// <param name="prop">property to put in place of the one with the same name</param>
        /// <returns>copy of the property list with the replaced property</returns>
        private ArrayList BuildPropertyList(DynProperty prop)
        {
            // Null custom data or a null property gives an empty list rather than null.
            ArrayList lst = new ArrayList();

            if (currCustomData == null || prop == null)
            {
                return lst;
            }

            foreach (DynProperty dp in currCustomData)
            {
                // The match is by name and keeps the original order; prop itself is inserted,
                // uncloned, at each match, and if no name matches prop is not in the list.
                if (prop.Name == dp.Name)
                {
                    lst.Add(prop);
                }
                else
                {
                    lst.Add(dp.GetClone());
                }
            }

            return lst;
        }

        /// <summary>
        /// Process is trading, additional checks
        /// </summary>
        /// <returns>Trading state</returns>
        protected virtual MenuState ProcessIsTradingAdditional()
        {
            // The base panel adds no further checks; derived panels override this for extra rules,
            // which run only after all the base checks pass.
            return MenuState.IsAllowed();
        }

        /// <summary>
        /// Update order combobox enability.
        /// </summary>
        protected virtual void UpdateOrderComboboxesEnability()
        {
            // A null item list counts as non-empty here; both combos are enabled only when neither
            // has an empty list, and this method never disables them.
            if (advancedComboOrderType.Items == null || advancedComboOrderType.Items.Count != 0)
            {
                if (tifAdvancedComboBox.Items == null || tifAdvancedComboBox.Items.Count != 0)
                {
                    advancedComboOrderType.Enabled = true;
                    tifAdvancedComboBox.Enabled = true;
                }
            }
        }

        /// <summary>
        /// IsAllowableTS_ForSL
        /// </summary>
        public virtual void IsAllowableTS_ForSL()
        {
            // When there is no order model, the default product type is used for the check.
            currAllowTrailingStopForSL = IsTrailingStopAllowed(SelectedSymbol, SelectedAccount, orderModel?.ProductType ?? Utils.DEFAULT_PRODUCT_TYPE);
            // This only turns a trailing stop off when it is no longer allowed; it never turns one
            // on.
            if (currSlTpControl != null && currSlTpControl.TrailingStopEnabled && !currAllowTrailingStopForSL)
            {
                currSlTpControl.TrailingStopEnabled = false;
            }
        }

        /// <summary>
        /// Is trailing stop allowed
        /// </summary>
        private bool CanUseTrailingStop(bool isSL)
        {
            // Returns true if either the history limit or the conditional orders limit allows it
            // for the selected symbol and account.
            return Utils.GetAccountOE_HistoryLimit(SelectedSymbol, SelectedAccount) || Utils.GetAccountOE_ConditionalOrdersLimit(SelectedSymbol, SelectedAccount);
        }

        #endregion
    }
}
