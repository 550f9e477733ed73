/*
 * Partial class of the chart panel that connects the chart control with its side order-entry
 * panel, the bound-order quantity bar, the panel title and cross-panel account and symbol linking,
 * and saves and restores all of these as a flat list of property items. Properties builds that
 * list from the chart control, the order-entry panel and the toolbars, and callBack reads the same
 * keys back in a fixed order. Symbol and account values restored by callBack are only stored in
 * pending fields here, not applied. The order-entry panel is created once by InitializeOESystem,
 * and every later visibility change goes through UpdateOrderEntryVisibility, which can override
 * the requested state.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls;
using LorbeVik.Cache.Instruments;
using Charting;
using ChartContainers;
using Controls2;
using Instruments2;
using Interfaces;
using OrderEntry;
using OrderEntry2;
using Resources;
using App.Shared;
using NewStyleOrderEntryPanel = OrderEntry.NewStyleOrderEntryPanel;
// The chart control itself (the casts call its HasCorrectData, RefreshChart, CancelAction).
using ChartHost = Charting.AdvancedChartControl;

namespace App.Panels
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    // The order action the quantity bar checks is the session's order type of that id.
    using OrderParams = global::OrderTypes.OrderTypeBase;
    [ScreenName("AdvancedChartPanel")]
    internal partial class AdvancedChartPanel2 : ApplicationPanelBase, IClientConnectionManagerHolder, VisualTradingController, IPanelLinking, Products.IProductChangedTarget<ChartProduct>, ICommandHandler<ChartsExecutorTarget>, IChartQuantityHost
    {
        #region public functions

        /// <summary>
        /// Forwards the refresh to the side panel and the items view, each only if it has been
        /// created.
        /// </summary>
        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();
            if (_sidePanel != null) _sidePanel.UpdateItemsAsync();
            if (_itemsView != null) _itemsView.UpdateItemsAsync();
        }

        /// <summary>
        /// Applies the lots-display switch to the order-entry panel, refreshes its stop-loss and
        /// take-profit fields and asks the chart to redraw; any exception is only written to the
        /// debug output.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            try
            {
                if (_orderEntry != null)
                {
                    _orderEntry.RefreshSlTp();
                    _orderEntry.UpdateLots(showLots);
                }
                chartControl?.RequestRedraw();
            }
            catch (Exception e)
            {
                Utils.DebugPrint(e.Message);
            }
        }

        /// <summary>
        /// Builds the caption shown for the panel, for example PanelName2 "My chart" with
        /// instrument "ABC" gives "My chart ABC", followed by a space and the drawing type text if
        /// the chart reports one.
        /// </summary>
        public override void UpdatePanelName()
        {
            // The caption is set on the UI thread: calls from other threads are re-sent through
            // the shared UI control, and the original call returns at once.
            if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.Invoke((Action)UpdatePanelName);
                return;
            }

            try
            {
                // PanelName2 replaces the default header only when it is non-empty.
                string panelName = PanelHeader;

                if (!string.IsNullOrEmpty(PanelName2))
                    panelName = PanelName2;

                string instrTxt = Instrument != null ? Instrument.DisplayName : string.Empty;

                string chartModeText = string.Empty;

                if (chartControl != null && chartControl.GetDrawingType() != null)
                {
                    chartModeText = $" {chartControl.GetDrawingType().ToString()}";
                }

                string panelNameFull = $"{panelName} {instrTxt}{chartModeText}";
                VisName = panelNameFull;
            }
            catch (Exception ex)
            {
            }
        }

        public override List<Account> GetLinkingAccount()
        {
            // Returns null when no account is set, so linking callers must handle a null list.
            return Account?.ToList();
        }

        public override IInstrument GetLinkingSymbol()
        {
            return Instrument;
        }

        /// <summary>
        /// Receives accounts from a linked panel: a list that means "all accounts" is ignored,
        /// otherwise the first account becomes the panel account if it differs.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            if (Account.IsAllLookupAccount(accounts))
                return;

            Account account = Account.GetFirstAccount(accounts);

            if (account != null && Account != account)
                Account = account;

            // The lookup selection is written only when it differs from the incoming list.
            if (accountLookup != null && !Account.IsEqualLists(accountLookup.SelectedItems, accounts))
                accountLookup.SelectedItems = accounts;
        }

        /// <summary>
        /// Receives a symbol from a linked panel; because the method is async void, every exception
        /// is caught here so none escapes to the caller.
        /// </summary>
        public override async void SymbolLinking_In(InstrumentDescription symbol, ApplicationPanelBase app = null)
        {
            if (symbol == null)
                return;

            try
            {
                // Nothing happens when the symbol already matches the current instrument.
                if (Instrument == null || !symbol.Equals(Instrument?.InstrumentDescription))
                {
                    if (symbolLookup != null)
                    {
                        // While the symbol lookup is busy, the symbol is parked in
                        // _wastakenInstrumentId and not selected now; callBack fills the same
                        // field from a saved layout.
                        if (symbolLookup.IsBusy)
                        {
                            _wastakenInstrumentId = symbol;
                            return;
                        }

                        if (FeatureToggles != null && UserSession.Current != null)
                        {
                            // The instrument is resolved through the session's instrument cache;
                            // an unknown symbol gives null and leaves the selection unchanged.
                            IInstrument instrument = await UserSession.Current.GetInstrumentCache().GetInstrumentAsync(symbol);

                            if (instrument != null)
                            {
                                // The selection call is started without awaiting it.
                                symbolLookup.SelectInstrumentInternalAsync(instrument, false);
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        public override IInstrument getInstrument()
        {
            return Instrument;
        }

        public override Account GetAccount()
        {
            return Account;
        }

        /// <summary>
        /// Base re-initialization runs first, then the visibility rules are applied again before
        /// the order-entry panel re-initializes.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            UpdateOrderEntryVisibility();
            _orderEntry?.Reinitilize();
        }

        /// <summary>
        /// Opens a new panel of the same kind and gives it these settings minus the entry named
        /// "ID", so the copy does not take this panel's ID.
        /// </summary>
        protected override ApplicationPanelBase CreateCopyPanel()
        {
            ApplicationPanelBase copyPanel = AccessControl.Instance.OpenPanel(ToString());
            XmlElement xmlElement = XmlSettings;
            // Searches only the children of the first child of the settings element, reading each
            // child's "name" attribute.
            XmlNode idNode = xmlElement.FirstChild.ChildNodes.OfType<XmlNode>()
                .FirstOrDefault(node => node.Attributes["name"].Value == "ID");

            if (idNode != null)
                xmlElement.FirstChild.RemoveChild(idNode);

            copyPanel.XmlSettings = xmlElement;

            // For chart copies, each bottom container whose parent is this chart is cloned under
            // the new chart's ID.
            if (copyPanel is AdvancedChartPanel2)
            {
                AdvancedChartPanel2 chartPanel = (AdvancedChartPanel2)copyPanel;
                List<BottomContainer> list = new List<BottomContainer>();

                for (int i = 0; i < BottomChartContainerCreator.GetInstance().Displayers.Count; i++)
                {
                    BottomContainer container = BottomChartContainerCreator.GetInstance().Displayers[i];

                    if (container.GetParentDisplayerId() == chartControl.ChartID)
                    {
                        BottomContainer bob = container.CloneAs(chartPanel.chartControl.ChartID);
                        list.Add(bob);
                    }
                }

                // The clones are registered only after the scan over Displayers has finished.
                for (int j = 0; j < list.Count; j++)
                {
                    BottomChartContainerCreator.GetInstance().AddBottomContainer(list[j]);
                }
            }

            return copyPanel;
        }

        #endregion

        #region Headers

        /// <summary>
        /// Reads and writes the order-entry visibility through the chart control; with no chart
        /// control it reads false and ignores writes.
        /// </summary>
        public bool ShowOrderEntry
        {
            get
            {
                if (chartControl == null)
                    return false;

                return chartControl.IsOrderEntryVisible();
            }
            set
            {
                if (chartControl == null)
                    return;

                // The requested state can be reset right away by UpdateOrderEntryVisibility, so
                // reading the property after setting true may still give false.
                chartControl.SetOrderEntryVisible(value);
                UpdateOrderEntryVisibility();
            }
        }

        /// <summary>
        /// Applies the visibility rules, then makes the order-entry panel and the toolbar button
        /// match the state the chart control reports.
        /// </summary>
        private void UpdateOrderEntryVisibility()
        {
            if (chartControl == null)
                return;

            // Order entry is forced hidden when trading is not allowed, when the chart runs in
            // embedded mode, or when the PROTECTIVE_ORDERS function is allowed.
            if (!UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING")
                || global::Charting.AdvancedChartControl.IsEmbeddedMode
                || UserSession.Current.IsFunctionAllowed("PROTECTIVE_ORDERS"))
            {
                chartControl.SetOrderEntryVisible(false);
            }

            if (_orderEntry != null)
            {
                _orderEntry.Visible = chartControl.IsOrderEntryVisible();

                // The panel is repainted only when it ends up visible.
                if (_orderEntry.Visible)
                {
                    _orderEntry.Refresh();
                    _orderEntry.Invalidate();
                }
            }

            if (oeButton != null)
            {
                oeButton.Checked = chartControl.IsOrderEntryVisible();
                oeButton.Invalidate();
            }
        }

        #endregion

        #region OESys

        /// <summary>
        /// Creates the order-entry panel docked on the right of the container with a fixed width of
        /// 126, the same value RefreshOrderEntryWidth restores.
        /// </summary>
        public virtual void InitializeOESystem()
        {
            _orderEntry = new NewStyleOrderEntryPanel(UserSession.Current, global::Charting.AppContext.Instance.GetSettings());
            _orderEntry.Visible = false;
            _orderEntry.IsChartEmbedded = true;
            _orderEntry.Dock = DockStyle.Right;

            _orderEntry.MinimumSize = new Size(0, 0);
            _orderEntry.Width = 126;
            customToolStripContainer1.Controls.Add(_orderEntry);
            _orderEntry.UpdateControls();
            _orderEntry.ThemeChanged();

            // The panel's account list, when present, joins the panel's account list boxes.
            if (_orderEntry.AccountList != null)
                AccountListBoxes.Add(_orderEntry.AccountList);

            // These handlers keep the chart's OCO mode and the quantity bar state in step with the
            // order-entry panel.
            _orderEntry.UpdateOrderParams += OnOrderEntryRefresh;
            _orderEntry.AccountSelected += OnAccountSelected;
            _orderEntry.SymbolSelected += OnSymbolSelected;
            // Setting false here goes through the chart control, so it works only if chartControl
            // already exists, and it also syncs the toolbar button.
            ShowOrderEntry = false;
        }

        /// <summary>
        /// Needs chartControl to exist; the bar is linked to the order-entry panel only if that
        /// panel has already been created.
        /// </summary>
        private void InitializeBindedOrders()
        {
            _quantityBar = new ChartQuantityBarControl(chartControl);
            _orderEntry?.AttachQuantityBar(_quantityBar);
            customToolStripContainer1.ContentPanel.Controls.Add(_quantityBar);
        }

        /// <summary>
        /// Order buttons on the quantity bar are shown only when the account rules allow
        /// FUNCTION_BINDEDORDERS and the firewall allows the order type with id 10076 for the
        /// current instrument and chart account.
        /// </summary>
        private void UpdateBindedOrdersState()
        {
            if (_quantityBar != null)
            {
                OrderParams quAction = UserSession.Current.OrderTypes.FindOrderType(10076);
                var isAllowed = false;
                // If that order type is not found in the session, isAllowed stays false and the
                // buttons are hidden.
                if (quAction != null)
                    isAllowed = quAction.FirewallIsAllowed(new OrderValidationContext
                        { Request = Instrument, TradingAccount = chartControl?.CurrentAccount });

                _quantityBar.ShowOrderButtons = Account?.FDataCache?.Rules.IsAllowed("FUNCTION_BINDEDORDERS", Account) == true && isAllowed;
                // The overnight option follows whether the order-entry panel can trade another
                // symbol.
                _quantityBar.OvernightVisible = _orderEntry.CanTradeOtherSymbol;
            }
        }

        /// <summary>
        /// Called when the order-entry panel updates its order parameters: copies its OCO mode to
        /// the chart and redraws; any error is ignored.
        /// </summary>
        public void OnOrderEntryRefresh()
        {
            if (chartControl == null)
                return;

            try
            {
                chartControl.OcoMode = _orderEntry.IsOcoModeActive;
                chartControl.RequestRedraw();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// The account chosen in the order-entry panel becomes the panel account, and the bar state
        /// is then checked again for it.
        /// </summary>
        public void OnAccountSelected(Account account)
        {
            Account = account;
            UpdateBindedOrdersState();
        }

        /// <summary>
        /// The symbol itself is not used; only the bar state is checked again.
        /// </summary>
        public void OnSymbolSelected(InstrumentDescription instrumentDescription)
        {
            UpdateBindedOrdersState();
        }

        /// <summary>
        /// Restores the fixed width of 126 and lets the panel lay out its controls again.
        /// </summary>
        public void RefreshOrderEntryWidth()
        {
            _orderEntry.Width = 126;

            _orderEntry.UpdateControls();
        }

        #endregion

        #region serialization

        /// <summary>
        /// Builds the saved and editable settings: base and chart-control items first, then
        /// order-entry, toolbar and hidden state items; each key here must match the key callBack
        /// looks up.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                    var arrayList = base.Properties;
                    if (chartControl != null)
                        arrayList.AddRange(chartControl.Properties);

                    PropertyItem property2;
                    // Group titles carry a "#n#" prefix in front of the translated text; the same
                    // prefix style is used for every group below.
                    var GroupDrawingTools = "#3#" + Localization2.Translate("property.SeparatorGroup.Additional");
                    // The drawing-tools option and the hidden "ShowToolsPanel" item below both
                    // carry IsRefreshEnabled.
                    property2 = new PropertyItem("property.ChartDrawingToolsToolBar", IsRefreshEnabled, 4, "property.appearance");
                    property2.ParentGroup = GroupDrawingTools;
                    property2.SortIndex = 1;
                    arrayList.Add(property2);

                    property2 = PropertyItem.Find(arrayList, "panel.caption.showHideToolbar");
                    // The toolbar toggle is grouped with the drawing tools when the toolbar action
                    // is visible, and moved to the hidden group otherwise.
                    if (chartControl.ActionProcessor.GetAdvancedChartActionState(ChartAction.Create(ChartActionType.ShowHideToolbar, ToolBarType.Main, true)).IsVisible)
                    {
                        property2.ParentGroup = GroupDrawingTools;
                    }
                    else
                    {
                        property2.Group = "property.hidden";
                    }

                    // Order-entry items are offered only when the panel exists and
                    // PROTECTIVE_ORDERS is not allowed, the same function that forces order entry
                    // hidden.
                    if (_orderEntry != null)
                        if (!UserSession.Current.IsFunctionAllowed("PROTECTIVE_ORDERS"))
                        {
                            var separatorVisibility = "#0#" + Localization2.Translate("property.VisibilitySeparatorGroup");

                            property2 = new PropertyItem("property.chart.showingOE", ShowOrderEntry, 4, "property.Chart OE");
                            property2.SortIndex = 0;
                            property2.ParentGroup = separatorVisibility;
                            // These nine ids are the order-entry items linked to the
                            // show-order-entry option.
                            property2.RelatedIds.AddRange(new string[9]
                            {
                                "property.OE_ShowBuyMarketSellMarket",
                                "property.OE_ShowSellBidBuyASk",
                                "property.OE_AddBidAddAsk",
                                "OE_ShowSLTP",
                                "OE_ClosePos",
                                "OE_ReversePos",
                                "OE_CancelBids",
                                "OE_CancelAsks",
                                "OE_CancelAll"
                            });
                            arrayList.Add(property2);

                            var groupQuickTrading = "#2#" + Localization2.Translate("property.SeparatorGroup.QuickTrading");

                            // Key names and the values they hold do not match by meaning, for
                            // example this key stores IsAdvancedCommentVisible; callBack writes
                            // each key back to the same member.
                            property2 = new PropertyItem("property.OE_ShowBuyMarketSellMarket", _orderEntry.IsAdvancedCommentVisible, 4, "property.Chart OE");
                            property2.SortIndex = 1;
                            property2.ParentGroup = groupQuickTrading;
                            // While order entry is shown, the quick-trading items and the SL/TP
                            // item are read-only.
                            property2.IsReadOnly = ShowOrderEntry;
                            arrayList.Add(property2);

                            // The limit and market button items exist only when
                            // AdvancedOrderEntry.CanChangeCloseReverseOrder is true.
                            if (AdvancedOrderEntry.CanChangeCloseReverseOrder)
                            {
                                property2 = new PropertyItem("property.OE_ShowSellBidBuyASk", _orderEntry.IsLimitButtonVisible, 4, "property.Chart OE");
                                property2.SortIndex = 2;
                                property2.ParentGroup = groupQuickTrading;
                                property2.IsReadOnly = ShowOrderEntry;
                                arrayList.Add(property2);

                                property2 = new PropertyItem("property.OE_AddBidAddAsk", _orderEntry.IsMarketButtonVisible, 4, "property.Chart OE");
                                property2.SortIndex = 3;
                                property2.ParentGroup = groupQuickTrading;
                                property2.IsReadOnly = ShowOrderEntry;
                                arrayList.Add(property2);
                            }

                            var groupViewButtons = "#3#" + Localization2.Translate("property.SeparatorViewButtons");

                            // Each button item is added only when its localization key is not
                            // hidden, and the translated label is attached as an extra value.
                            if (!Localizer.IsHidden("panel.newOrderEntry.closePosButton"))
                            {
                                property2 = new PropertyItem("OE_ClosePos", _orderEntry.ClosePosButtonVisible, 4, "property.Chart OE");
                                property2.SortIndex = 6;
                                property2.AddValue(Localization2.Translate("panel.newOrderEntry.closePosButton"));
                                property2.ParentGroup = groupViewButtons;
                                arrayList.Add(property2);
                            }

                            if (!Localizer.IsHidden("panel.newOrderEntry.reversePosButton"))
                            {
                                property2 = new PropertyItem("OE_ReversePos", _orderEntry.ReversePosButtonVisible, 4, "property.Chart OE");
                                property2.AddValue(Localization2.Translate("panel.newOrderEntry.reversePosButton"));
                                property2.SortIndex = 7;
                                property2.ParentGroup = groupViewButtons;
                                arrayList.Add(property2);
                            }

                            if (!Localizer.IsHidden("panel.newOrderEntry.cancelBidsButton"))
                            {
                                property2 = new PropertyItem("OE_CancelBids", _orderEntry.CancelBidsButtonVisible, 4, "property.Chart OE");
                                property2.AddValue(Localization2.Translate("panel.newOrderEntry.cancelBidsButton"));
                                property2.SortIndex = 9;
                                property2.ParentGroup = groupViewButtons;
                                arrayList.Add(property2);
                            }

                            if (!Localizer.IsHidden("panel.newOrderEntry.cancelAsksButton"))
                            {
                                property2 = new PropertyItem("OE_CancelAsks", _orderEntry.CancelAsksButtonVisible, 4, "property.Chart OE");
                                property2.AddValue(Localization2.Translate("panel.newOrderEntry.cancelAsksButton"));
                                property2.SortIndex = 10;
                                property2.ParentGroup = groupViewButtons;
                                arrayList.Add(property2);
                            }

                            if (!Localizer.IsHidden("panel.newOrderEntry.cancelAllButton"))
                            {
                                property2 = new PropertyItem("OE_CancelAll", _orderEntry.CancelAllButtonVisible, 4, "property.Chart OE");
                                property2.AddValue(Localization2.Translate("panel.newOrderEntry.cancelAllButton"));
                                property2.SortIndex = 11;
                                property2.ParentGroup = groupViewButtons;
                                arrayList.Add(property2);
                            }

                            var groupWidth = "#1#" + Localization2.Translate("property.SeparatorGroup.SeparatorOEWidth");

                            property2 = new PropertyItem("OE_ShowSLTP", _orderEntry.IsCareModeEnabled, 4, "property.Chart OE");
                            property2.SortIndex = 5;
                            property2.ParentGroup = groupWidth;
                            property2.IsReadOnly = ShowOrderEntry;
                            // The SL/TP item is always added but is visible only when
                            // FUNCTION_SLTP is allowed.
                            property2.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP");
                            arrayList.Add(property2);
                        }

                    if (chartToolBar != null)
                    {
                        // The toolbar's dock side is saved as the integer value of its parent's
                        // DockStyle, only when the toolbar has a parent.
                        if (chartToolBar.Parent != null)
                            arrayList.Add(new PropertyItem("ToolsToolStripDockPosition", (int)chartToolBar.Parent.Dock, 0, "property.hidden"));

                        arrayList.AddRange(chartToolBar.Properties);
                    }
                    if (chartControl.CurrentInstrument != null)
                    {
                        // Symbol and account are saved as serialized text in the hidden group so
                        // callBack can restore them.
                        arrayList.Add(new PropertyItem("symbol", chartControl.CurrentInstrument.InstrumentDescription.Serialize(), 3, "property.hidden"));
                    }

                    if (chartControl.CurrentAccount != null)
                    {
                        arrayList.Add(new PropertyItem("account", chartControl.CurrentAccount.AccountLogin, 3, "property.hidden"));
                    }

                    arrayList.Add(new PropertyItem("SnapToCandle", chartControl.SnapModeEnabled, 4, "property.hidden"));

                    arrayList.Add(new PropertyItem("ShowToolsPanel", IsRefreshEnabled, 4, "property.hidden"));

                    // Primary and secondary toolbar settings are saved only when the chart's
                    // visibility action reports visible.
                    if (chartControl.ActionProcessor.
                        GetAdvancedChartActionState(ChartAction.Create(ChartActionType.Visibility, null, true)).IsVisible)
                    {
                        arrayList.AddRange(_primaryToolbar.Properties);
                        arrayList.AddRange(_secondaryToolbar.Properties);
                    }

                    return arrayList;
            }
            set
            {
            }
        }

        /// <summary>
        /// Applies saved or edited settings; each order-entry value is set only if its item exists
        /// and has a value, so missing keys leave the current state.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            PropertyItem property = PropertyItem.Find(properties, "property.ChartDrawingToolsToolBar");

            if (property != null && property.Value != null)
            {
                IsRefreshEnabled = (bool)property.Value;
            }

            if (_orderEntry != null)
            {
                property = PropertyItem.Find(properties, "property.chart.showingOE");
                if (property != null && property.Value != null)
                {
                    ShowOrderEntry = (bool)property.Value;
                }

                property = PropertyItem.Find(properties, "OE_ShowSLTP");
                if (property != null && property.Value != null)
                {
                    _orderEntry.IsCareModeEnabled = (bool)property.Value;
                }

                property = PropertyItem.Find(properties, "property.OE_ShowBuyMarketSellMarket");
                if (property != null && property.Value != null)
                {
                    _orderEntry.IsAdvancedCommentVisible = (bool)property.Value;
                }

                property = PropertyItem.Find(properties, "property.OE_ShowSellBidBuyASk");
                if (property != null && property.Value != null)
                {
                    _orderEntry.IsLimitButtonVisible = (bool)property.Value;
                }

                property = PropertyItem.Find(properties, "property.OE_AddBidAddAsk");
                if (property != null && property.Value != null)
                {
                    _orderEntry.IsMarketButtonVisible = (bool)property.Value;
                }

                property = PropertyItem.Find(properties, "OE_ClosePos");
                if (property != null && property.Value != null)
                {
                    _orderEntry.ClosePosButtonVisible = (bool)property.Value;
                }

                property = PropertyItem.Find(properties, "OE_ReversePos");
                if (property != null && property.Value != null)
                {
                    _orderEntry.ReversePosButtonVisible = (bool)property.Value;
                }

                property = PropertyItem.Find(properties, "OE_CancelBids");
                if (property != null && property.Value != null)
                {
                    _orderEntry.CancelBidsButtonVisible = (bool)property.Value;
                }

                property = PropertyItem.Find(properties, "OE_CancelAsks");
                if (property != null && property.Value != null)
                {
                    _orderEntry.CancelAsksButtonVisible = (bool)property.Value;
                }

                property = PropertyItem.Find(properties, "OE_CancelAll");
                if (property != null && property.Value != null)
                {
                    _orderEntry.CancelAllButtonVisible = (bool)property.Value;
                }

                // The width is reset after all button flags are applied.
                RefreshOrderEntryWidth();
            }

            if (chartControl != null)
            {
                chartControl.callBack(properties);
            }

            property = PropertyItem.Find(properties, "symbol");
            if (property != null)
            {
                // The saved symbol is only parked in _wastakenInstrumentId and the account login
                // in _pendingAccountLogin; neither is applied in this method.
                _wastakenInstrumentId = CachedInstrument.Deserialize(property.Value.ToString());
            }

            property = PropertyItem.Find(properties, "account");
            if (property != null)
            {
                _pendingAccountLogin = property.Value.ToString();
            }

            property = PropertyItem.Find(properties, "ShowToolsPanel");
            if (property != null)
            {
                // This key is applied after "property.ChartDrawingToolsToolBar", so when both are
                // present its value decides IsRefreshEnabled.
                IsRefreshEnabled = (bool)property.Value;
            }

            property = PropertyItem.Find(properties, "SnapToCandle");
            if (property != null)
            {
                chartControl.SnapModeEnabled = (bool)property.Value;
            }

            _primaryToolbar.callBack(properties);
            _secondaryToolbar.callBack(properties);

            if (chartToolBar != null)
                chartToolBar.callBack(properties);
            // The dock is changed only when the saved value is a boxed int; if it is missing, the
            // toolbar keeps its current place and the Left default is not applied.
            DockStyle dockStyle = DockStyle.Left;
            property = PropertyItem.Find(properties, "ToolsToolStripDockPosition");
            if (property != null && property.Value != null && property.Value is int)
            {
                dockStyle = (DockStyle)property.Value;
                SetToolStripDock(dockStyle);
            }

            // Base settings are applied after the chart and toolbars, then the side panel, toolbar
            // visibility and chart views are refreshed.
            base.callBack(properties);

            _sidePanel?.ApplySettings();

            UpdateToolbarVisibility();

            chartControl.ActionProcessor.BringAdvancedChartViewsActive();
        }

        /// <summary>
        /// Moves the chart toolbar into the container's tool strip panel for the given side;
        /// nothing happens if it is already docked there.
        /// </summary>
        private void SetToolStripDock(DockStyle style)
        {
            if (customToolStripContainer1 == null)
                return;

            if (chartToolBar.Parent != null)
            {
                if (chartToolBar.Parent.Dock == style)
                    return;
                // The toolbar is removed from its current parent before being added to the new
                // panel.
                chartToolBar.Parent.Controls.Remove(chartToolBar);
            }

            switch (style)
            {
                case DockStyle.Right:
                    customToolStripContainer1.RightToolStripPanel.Controls.Add(chartToolBar);
                    break;
                case DockStyle.Top:
                    customToolStripContainer1.TopToolStripPanel.Controls.Add(chartToolBar);
                    break;
                case DockStyle.Bottom:
                    customToolStripContainer1.BottomToolStripPanel.Controls.Add(chartToolBar);
                    break;
                // Any other style, such as Left, Fill or None, puts the toolbar in the left panel;
                // for example a saved Fill value ends up on the left.
                default:
                    customToolStripContainer1.LeftToolStripPanel.Controls.Add(chartToolBar);
                    break;
            }
        }

        #endregion
    }
}
