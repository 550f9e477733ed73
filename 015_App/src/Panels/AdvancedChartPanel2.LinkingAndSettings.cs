/*
 * Connects the advanced chart panel to the rest of the workspace. It takes account and symbol
 * changes from linked panels, hosts an embedded order entry panel beside the chart, and saves and
 * restores the panel's settings. A symbol or account that cannot be applied yet is kept in
 * pendingSymbol or pendingAccount. The Properties getter builds DynProperty entries from the
 * panel, chartView, the order entry, the drawing tool strip and the side panels, and callBack
 * reads them back by the same names. XmlSettings and the template methods write chartView state
 * plus nested allPricePanel and tsPanel elements, and read them back in the same shape.
 */
using AppSettings;
using Calendar;
using ChartObjects;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Localization;
using ModelBinding;
using OrderEntry;
using OrderEntry2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using LorbeVik.Cache.Instruments;
using WidgetKit;

namespace Panels
{
    [ControlName("AdvancedChartPanel")]
    public partial class AdvancedChartPanel2 : ApplicationPanel, Localization.IChartPanelHost, IChartPanelHost, IPanelDataSource<ChartDataContext>
    {
        #region Accounts Linking
        /// <summary>
        /// Applies an account name sent by a linked panel. "All" is ignored, so the current account
        /// and the selector stay as they are. A comma separated list is cut to its first non-empty
        /// entry, so "A1,A2" selects A1.
        /// </summary>
        public override void AccountLinking_In(string newName, ApplicationPanel app = null)
        {
            if (newName == "All")
                return;

            if (!string.IsNullOrEmpty(newName))
            {
                if (newName.Contains(","))
                    newName = newName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
            }
            // Account is replaced only when the lookup finds an account that differs from the
            // current one. An unknown login leaves Account unchanged.
            var account = AppContext2.AppContext.CurrentUser().Session.GetAccounts().FindByLogin(newName);
            if (account != null && Account != account)
            {
                Account = account;
            }

            // The selector is synced to the trimmed name even when the lookup found no account.
            if (accountSelector != null && accountSelector.SelectedItems != newName)
                accountSelector.SelectedItems = newName;
        }
        #endregion

        #region Symbol Linking

        /// <summary>
        /// Switches the chart to a symbol sent by a linked panel. The selection goes through
        /// TitleLabel.SelectInstrument rather than setting Instrument directly. Because the method
        /// is async void, callers do not wait for the lookup. Any exception, including one from the
        /// lookup, is caught and dropped.
        /// </summary>
        public override async void SymbolLinking_In(InstrumentDescription symbol, ApplicationPanel app = null)
        {
            if (symbol == null)
                return;			
            try
            {
                // A default Instrument counts as different, so the first symbol is never skipped
                // by the equality test. A symbol equal to the shown instrument's description does
                // nothing.
                if (Instrument == default || !symbol.Equals(Instrument?.InstrumentDescription))
                {
                    if (TitleLabel != null)
                    {
                        // While the title label has no items the symbol cannot be selected. It is
                        // stored in pendingSymbol and no lookup is made.
                        if (TitleLabel.ItemsProperty.Count == 0)
                        {
                            pendingSymbol = symbol;
                            return;
                        }

                        if (dataProvider != null)
                            if (dataProvider.Session != null)
                            {
                                // Resolves the description to a full instrument through the
                                // session's instrument service. A null result leaves the chart as
                                // it is.
                                Instrument2 instrument = await ((IInstrumentService)dataProvider.Session.GetInstrumentService()).FindInstrumentAsync(symbol);
                                if (instrument != null)
                                {
                                    TitleLabel.SelectInstrument(instrument);
                                }
                            }
                    }
                }
            }
            catch { }
        }

        #endregion

        public override Instrument2 getInstrument()
        {
            return Instrument;
        }
        public override Account getAccount()
        {
            return Account;
        }

        public override void ReInitialize()
        {
            base.ReInitialize();
            // Assigning the property to itself re-runs the setter. The setter re-applies the
            // trading permission check to the state stored in chartView and syncs the embedded
            // panel and the toggle with it.
            OrderEntryVisible = OrderEntryVisible;
            chartControl?.Reinitilize();
        }

        protected override ApplicationPanel CreateCopyPanel()
        {
            // The copy is a new panel of the same kind, created from ToString() and given this
            // panel's XML settings.
            ApplicationPanel d = PanelFactory.WindowManager.CreatePanel(ToString(), false, true, true);
            System.Xml.XmlElement s = XmlSettings;
            // The ID entry is removed so the copy is not loaded with this panel's ID. The lookup
            // reads Attributes["name"] on every child of the first node, so each of those children
            // is expected to carry a name attribute.
            XmlNode id = s.FirstChild.ChildNodes.OfType<XmlNode>().FirstOrDefault(node => node.Attributes["name"].Value == "ID");
            if (id != null)
                s.FirstChild.RemoveChild(id);
            d.XmlSettings = s;
            if (d is AdvancedChartPanel2 panel)
            {
                // Clones are gathered in a separate list and registered only after the scan over
                // Items finishes, so the loop only reads the registry.
                List<ChartObject> copies = new List<ChartObject>();
                for (int i = 0; i < ChartObjectRegistry.Instance().Items.Count; i++)
                {
                    ChartObject volume = ChartObjectRegistry.Instance().Items[i];
                    // Only objects bound to this panel's chart ID are copied. Each clone is bound
                    // to the new panel's chartView ID.
                    if (volume.GetChartId() == chartView.ChartID)
                    {
                        var r = volume.CloneForChart(panel.chartView.ChartID);
                        copies.Add(r);
                    }
                }
                for (int i = 0; i < copies.Count; i++)
                    ChartObjectRegistry.Instance().Register(copies[i]);
            }
            return d;
        }
    
        /// <summary>
        /// Reads as false when there is no chartView. The setter stores the requested value in
        /// chartView first, then corrects it below, so reading the property back after setting true
        /// can return false.
        /// </summary>
        public bool OrderEntryVisible
        {
            get
            {
                if (chartView == null)
                    return false;
                return chartView.IsOrderEntryShown();
            }
            set
            {
                if (chartView == null)
                    return;
                chartView.SetOrderEntryShown(value);

                // Trading is forced off when the session lacks FUNCTION_TRADING or
                // IAdvancedChart.TradingDisabled is set, overriding the value just stored.
                if (!AppContext2.AppContext.CurrentUser().Session.HasFunction("FUNCTION_TRADING") || IAdvancedChart.TradingDisabled)
                    chartView.SetOrderEntryShown(false);
                // The embedded panel and the toggle follow the final state read back from
                // chartView, not the requested value. Refresh and Invalidate run only when the
                // panel ends up visible.
                if (chartControl != null)
                {
                    chartControl.Visible = chartView.IsOrderEntryShown();
                    if (chartControl.Visible)
                    {
                        chartControl.Refresh();
                        chartControl.Invalidate();
                    }
                }
                if (orderEntryToggle != null)
                {
                    orderEntryToggle.Checked = chartView.IsOrderEntryShown();
                    orderEntryToggle.Invalidate();
                }
            }
        }

        /// <summary>
        /// With no embedded order entry panel the compact flag reads as true and writes are
        /// dropped.
        /// </summary>
        public bool OrderEntryCompact
        {
            get
            {
                if (chartControl == null)
                    return true;
                return chartControl.OE_Small;
            }
            set
            {
                if (chartControl != null)
                    chartControl.OE_Small = value;
            }
        }


        #region Methods
        /// <summary>
        /// Creates the embedded order entry panel from dataProvider's session and market data, so
        /// dataProvider must be set before this call. The panel is docked right at 126 pixels
        /// inside orderEntryHost and starts hidden.
        /// </summary>
        public virtual void InitializeOESystem()
        {
            chartControl = new NewStyleOrderEntryPanel(dataProvider.Session, dataProvider.GetMarketData());
            chartControl.Visible = false;
            chartControl.IsEmbedded = true;
            chartControl.Dock = DockStyle.Right;
            chartControl.MinimumSize = new Size(0, 0);
            chartControl.Width = 126;
            orderEntryHost.Controls.Add(chartControl);
            ((IPriceEditable)chartControl).ChartMode();
            // Its account controls are added to accountLookups. Its refresh and account callbacks
            // are routed back into ApplyQuickOcoPrices and SetAccountFromOrderEntry on this panel.
            if (chartControl.AccountControls != null)
                accountLookups.AddRange(chartControl.AccountControls.ToArray());
            ((IPriceEditable)chartControl).RefreshHandler = ApplyQuickOcoPrices;
            ((IPriceEditable)chartControl).SetAccountHandler = SetAccountFromOrderEntry;
            // Setting false also stores the hidden state in chartView and unchecks the toggle, so
            // all three agree from the start.
            OrderEntryVisible = false;
        }

        void AddOrderPanelToContent()
        {
            // The OCO entry panel is built over chartView. The quantity bar is attached only when
            // chartControl exists, and the panel is placed in the tool strip container's content
            // area.
            chartSettings = new SingleOcoEntryPanel(chartView);
            chartControl?.AttachQuantityBar(chartSettings);
            toolStripContainer.ContentPanel.Controls.Add(chartSettings);
        }

        /// <summary>
        /// Marks the order entry as available and hands it the chart instrument's description
        /// together with the fromChart flag. OrderParams is assigned only when both chartView's
        /// instrument and chartControl exist; otherwise the order entry keeps its previous
        /// parameters.
        /// </summary>
        void InitializeOrderParams()
        {
            if (chartControl != null)
                ((IPriceEditable)chartControl).IsOEAvailable = true;

            Hashtable orderParams = new Hashtable();
            if (chartView != null)
            {
                if (chartView.GetInstrument() != null && chartControl != null)
                {
                    string name = chartView.GetInstrument().FullName;
                    orderParams["InstrumentDescription"] = chartView.GetInstrument().InstrumentDescription;
                    orderParams["fromChart"] = true;
                    chartControl.OrderParams = orderParams;
                }
            }
        }

        /// <summary>
        /// Called back by the order entry panel. Quick OCO mode is switched on only when the price
        /// table holds a quickOCO key with a true value; a missing key turns it off. The chart is
        /// then redrawn. Exceptions, such as from a null chartControl or a non-bool value, are
        /// caught and dropped.
        /// </summary>
        public void ApplyQuickOcoPrices()
        {
            if (chartView == null)
                return;
            try
            {
                Hashtable prices = chartControl.GetPrices();
                if (prices.ContainsKey("quickOCO"))
                {
                    chartView.SetQuickOco((bool)prices["quickOCO"]);
                }
                else
                {
                    chartView.SetQuickOco(false);
                }
                ((IRedrawable)chartView).Redraw();
            }
            catch { }

        }

        /// <summary>
        /// Called back by the order entry panel with an account login. The lookup result is
        /// assigned directly, without the null check used in AccountLinking_In.
        /// </summary>
        public void SetAccountFromOrderEntry(string account)
        {
            Account = AppContext2.AppContext.CurrentUser().Session.GetAccounts().FindByLogin(account);
        }

        #endregion // Methods

        #region Events

        /// <summary>
        /// Has an event handler signature but is also called directly by RefreshOrderEntryLayout
        /// with a null argument; sender and e are not read. The width is taken from
        /// PreferredHeight.
        /// </summary>
        public void UpdateOrderEntryWidth(object sender, System.EventArgs e)
        {
            chartControl.Width = PreferredHeight;
        }

        /// <summary>
        /// Needs chartControl to be non-null. callBack calls it only inside its chartControl check.
        /// </summary>
        public void RefreshOrderEntryLayout()
        {
            UpdateOrderEntryWidth(chartControl, null);
            chartControl.UpdateAllControls();
        }

        #endregion //Events

        #region Properties

        /// <summary>
        /// Builds a fresh list each time it is read, starting from the base panel's list and
        /// chartView's properties. callBack reads each entry back by the same name, so renaming an
        /// entry here needs the same change there.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                if (chartView != null)
                {
                    properties.AddRange(chartView.Properties);
                }
                DynProperty property;
                // Separator group labels are a numeric tag joined to translated text. Entries
                // built with the same string share a separator group.
                string separatorFiguresToolBoolbar = "#3#" + Localizer.Translate("property.SeparatorGroup.Additional");
                property = new DynProperty("property.ChartDrawingToolsToolBar", IsLayoutLocked, 4, "property.appearance");
                property.SeparatorGroup = separatorFiguresToolBoolbar;
                property.SortIndex = 1;
                properties.Add(property);

                // Adjusts the toolbar toggle that the base list adds: it joins the drawing tools
                // group when the toolbar action is enabled and is hidden otherwise. The result is
                // used without a null check, so the base list must contain this entry.
                property = DynProperty.FindProperty(properties, "panel.caption.showHideToolbar");
                if (chartView.ActionHost.GetAdvancedChartActionState(ChartAction.Create(ChartActionKind.ShowHideToolbar, ChartActionTarget.Toolbar, true)).IsEnabled)
                    property.SeparatorGroup = separatorFiguresToolBoolbar;
                else
                    property.Group = "property.hidden";

                if (chartControl != null)
                {
                    string separatorOEVisibility = "#0#" + Localizer.Translate("property.VisibilitySeparatorGroup");
                    // The main order entry switch names its dependent entries in AssignedProperty.
                    // Several of those entries are built below with Enabled tied to the current
                    // visibility.
                    property = new DynProperty("property.chart.showingOE", OrderEntryVisible, 4, "property.Chart OE");
                    property.SortIndex = 0;
                    property.SeparatorGroup = separatorOEVisibility;
                    property.AssignedProperty.AddRange(new string[]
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
                    properties.Add(property);

                    string separatorOEQuickTrading = "#2#" + Localizer.Translate("property.SeparatorGroup.QuickTrading");
                    property = new DynProperty("property.OE_ShowBuyMarketSellMarket", chartControl.OE_ShowBuyMarketSellMarket, 4,"property.Chart OE");
                    property.SortIndex = 1;
                    property.SeparatorGroup = separatorOEQuickTrading;
                    property.Enabled = OrderEntryVisible;
                    properties.Add(property);
                    // The sell bid and add bid entries exist only while
                    // NewStyleOrderEntryPanel2.SellBidBuyAskEnabled is true. callBack skips them
                    // when they are absent.
                    if (NewStyleOrderEntryPanel2.SellBidBuyAskEnabled)
                    {
                        property = new DynProperty("property.OE_ShowSellBidBuyASk", chartControl.OE_ShowSellBidBuyASk, 4, "property.Chart OE");
                        property.SortIndex = 2;
                        property.SeparatorGroup = separatorOEQuickTrading;
                        property.Enabled = OrderEntryVisible;
                        properties.Add(property);
                        property = new DynProperty("property.OE_AddBidAddAsk", chartControl.OE_AddBidAddAsk, 4, "property.Chart OE");
                        property.SortIndex = 3;
                        property.SeparatorGroup = separatorOEQuickTrading;
                        property.Enabled = OrderEntryVisible;
                        properties.Add(property);
                    }
                    string separatorOEViewButtons = "#3#" + Localizer.Translate("property.SeparatorViewButtons");
                    // Each view button entry is offered only when its localized button is not
                    // disabled. They use sort indexes 6, 7, 9, 10 and 11, and each gets the
                    // translated button text as its comment.
                    if (!Localizer.IsButtonDisabled("panel.newOrderEntry.closePosButton"))
                    {
                        property = new DynProperty("OE_ClosePos", chartControl.ShowClosePosition, 4, "property.Chart OE");
                        property.SortIndex = 6;
                        property.PropertyComment = Localizer.Translate("panel.newOrderEntry.closePosButton");
                        property.SeparatorGroup = separatorOEViewButtons;
                        properties.Add(property);
                    }

                    if (!Localizer.IsButtonDisabled("panel.newOrderEntry.reversePosButton"))
                    {
                        property = new DynProperty("OE_ReversePos", chartControl.ShowReversePosition, 4, "property.Chart OE");
                        property.PropertyComment = Localizer.Translate("panel.newOrderEntry.reversePosButton");
                        property.SortIndex = 7;
                        property.SeparatorGroup = separatorOEViewButtons;
                        properties.Add(property);
                    }
                    if (!Localizer.IsButtonDisabled("panel.newOrderEntry.cancelBidsButton"))
                    {
                        property = new DynProperty("OE_CancelBids", chartControl.ShowCancelBids, 4, "property.Chart OE");
                        property.PropertyComment = Localizer.Translate("panel.newOrderEntry.cancelBidsButton");
                        property.SortIndex = 9;
                        property.SeparatorGroup = separatorOEViewButtons;
                        properties.Add(property);
                    }
                    if (!Localizer.IsButtonDisabled("panel.newOrderEntry.cancelAsksButton"))
                    {
                        property = new DynProperty("OE_CancelAsks", chartControl.ShowCancelAsks, 4, "property.Chart OE");
                        property.PropertyComment = Localizer.Translate("panel.newOrderEntry.cancelAsksButton");
                        property.SortIndex = 10;
                        property.SeparatorGroup = separatorOEViewButtons;
                        properties.Add(property);
                    }
                    if (!Localizer.IsButtonDisabled("panel.newOrderEntry.cancelAllButton"))
                    {
                        property = new DynProperty("OE_CancelAll", chartControl.ShowCancelAll, 4, "property.Chart OE");
                        property.PropertyComment = Localizer.Translate("panel.newOrderEntry.cancelAllButton");
                        property.SortIndex = 11;
                        property.SeparatorGroup = separatorOEViewButtons;
                        properties.Add(property);
                    }

                    string separatorOEWidth = "#1#" + Localizer.Translate("property.SeparatorGroup.SeparatorOEWidth");
                    property = new DynProperty("OE_ShowSLTP", chartControl.ShowStopLossTakeProfit, 4, "property.Chart OE");
                    property.SortIndex = 5;
                    property.SeparatorGroup = separatorOEWidth;
                    property.Enabled = OrderEntryVisible;
                    // The stop loss and take profit entry is always added, but it is visible only
                    // when the session has FUNCTION_SLTP.
                    property.Visible = AppContext2.AppContext.CurrentUser().Session.HasFunction("FUNCTION_SLTP");
                    properties.Add(property);


                }
                if (drawingToolStrip != null)
                {
                    if (drawingToolStrip.Parent != null)
                    {
                        // Hidden entries carry state for saving: the tool strip dock side as an
                        // int, the serialized instrument, the account login, the snap to candle
                        // flag and the layout lock.
                        properties.Add(new DynProperty("ToolsToolStripDockPosition", (int)drawingToolStrip.Parent.Dock, 0, "property.hidden"));
                    }
                    properties.AddRange(drawingToolStrip.Properties);
                }
                if (chartView.GetInstrument() != null)
                    properties.Add(new DynProperty("symbol", chartView.GetInstrument().InstrumentDescription.Serialize(), 3, "property.hidden"));
                if (chartView.GetAccount() != null)
                    properties.Add(new DynProperty("account", chartView.GetAccount().AccountLogin, 3, "property.hidden"));
                properties.Add(new DynProperty("SnapToCandle", chartView.IsSnapToCandle(), 4, "property.hidden"));
                properties.Add(new DynProperty("ShowToolsPanel", IsLayoutLocked, 4, "property.hidden"));
                // Side panel settings are included only while the side panels action is enabled.
                if (chartView.ActionHost.GetAdvancedChartActionState(ChartAction.Create(ChartActionKind.SidePanels, null, true)).IsEnabled)
                {

                    properties.AddRange(leftSidePanel.Properties);
                    properties.AddRange(rightSidePanel.Properties);
                }
                return properties;
            }
            set
            {
            }
        }

        /// <summary>
        /// Applies a property list produced by Properties or by a saved layout. Entries are looked
        /// up by name and missing ones are skipped, so a partial list changes only what it names.
        /// The order entry flags are applied only when chartControl exists, and its layout is then
        /// refreshed once.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            #region toolbar

            DynProperty property = DynProperty.FindProperty(properties, "property.ChartDrawingToolsToolBar");
            if (property != null && property.Value != null)
            {
                IsLayoutLocked = (bool)property.Value;
            }
            #endregion

            #region order entry
            if (chartControl != null)
            {
                property = DynProperty.FindProperty(properties, "property.chart.showingOE");
                if (property != null && property.Value != null)
                {
                    OrderEntryVisible = (bool)property.Value;
                }

                property = DynProperty.FindProperty(properties, "OE_ShowSLTP");
                if (property != null && property.Value != null)
                {
                    chartControl.ShowStopLossTakeProfit = (bool)property.Value;
                }

                property = DynProperty.FindProperty(properties, "property.OE_ShowBuyMarketSellMarket");
                if (property != null && property.Value != null)
                {
                    chartControl.OE_ShowBuyMarketSellMarket = (bool)property.Value;
                }

                property = DynProperty.FindProperty(properties, "property.OE_ShowSellBidBuyASk");
                if (property != null && property.Value != null)
                {
                    chartControl.OE_ShowSellBidBuyASk = (bool)property.Value;
                }

                property = DynProperty.FindProperty(properties, "property.OE_AddBidAddAsk");
                if (property != null && property.Value != null)
                {
                    chartControl.OE_AddBidAddAsk = (bool)property.Value;
                }


                property = DynProperty.FindProperty(properties, "OE_ClosePos");
                if (property != null && property.Value != null)
                {
                    chartControl.ShowClosePosition = (bool)property.Value;
                }
                property = DynProperty.FindProperty(properties, "OE_ReversePos");
                if (property != null && property.Value != null)
                {
                    chartControl.ShowReversePosition = (bool)property.Value;
                }

                property = DynProperty.FindProperty(properties, "OE_CancelBids");
                if (property != null && property.Value != null)
                {
                    chartControl.ShowCancelBids = (bool)property.Value;
                }
                property = DynProperty.FindProperty(properties, "OE_CancelAsks");
                if (property != null && property.Value != null)
                {
                    chartControl.ShowCancelAsks = (bool)property.Value;
                }
                property = DynProperty.FindProperty(properties, "OE_CancelAll");
                if (property != null && property.Value != null)
                {
                    chartControl.ShowCancelAll = (bool)property.Value;
                }

                RefreshOrderEntryLayout();
            }
            #endregion

            if (chartView != null)
            {
                // chartView reads its own entries from the same list.
                chartView.callBack(properties);
            }
            #region symbol and account
            // Symbol and account are not applied here. They are stored as pendingSymbol and
            // pendingAccount.
            property = DynProperty.FindProperty(properties, "symbol");
            if (property != null)
            {
                pendingSymbol = NumberFormat.DeserializeInstrument(property.Value.ToString());
            }
            property = DynProperty.FindProperty(properties, "account");
            if (property != null)
            {
                pendingAccount = property.Value.ToString();
            }
            #endregion

            #region tool settings
            // ShowToolsPanel is applied after property.ChartDrawingToolsToolBar, so when both are
            // present its value decides IsLayoutLocked. The Properties getter writes both from the
            // same value.
            property = DynProperty.FindProperty(properties, "ShowToolsPanel");
            if (property != null)
            {
                IsLayoutLocked = (bool)property.Value;
            }
            property = DynProperty.FindProperty(properties, "SnapToCandle");
            if (property != null)
            {
                chartView.SetSnapToCandle((bool)property.Value);
            }
            #endregion

            leftSidePanel.callBack(properties);
            rightSidePanel.callBack(properties);
            if (drawingToolStrip != null)
            {
                drawingToolStrip.callBack(properties);
            }
            DockStyle style = DockStyle.Left;
            // The dock position is stored as an int. DockToolStripPanel is called only when such a
            // value is present; otherwise the strip keeps its current side.
            property = DynProperty.FindProperty(properties, "ToolsToolStripDockPosition");
            if (property != null && property.Value != null && property.Value is int)
            {
                style = (DockStyle)property.Value;
                DockToolStripPanel(style);
            }
            // Base settings are applied after the panel-specific ones. The all price panel layout,
            // toolbar visibility and action states are refreshed last.
            base.callBack(properties);
            if (allPricePanel != null)
                allPricePanel.UpdateLayout();
            UpdateToolbarVisibility();
            chartView.ActionHost.RefreshActionStates();
        }

        /// <summary>
        /// Moves the drawing tool strip into the container panel for the given side. If its parent
        /// is already docked to that side nothing changes; otherwise it is removed from its parent
        /// first. Any style other than Right, Top or Bottom, such as Fill or None, places it on the
        /// left.
        /// </summary>
        void DockToolStripPanel(DockStyle style)
        {
            if (toolStripContainer == null)
                return;
            if (drawingToolStrip.Parent != null)
            {
                if (drawingToolStrip.Parent.Dock == style) return;
                else
                    drawingToolStrip.Parent.Controls.Remove(drawingToolStrip);
            }
            switch (style)
            {
                case DockStyle.Right:
                    toolStripContainer.RightToolStripPanel.Controls.Add(drawingToolStrip);
                    break;
                case DockStyle.Top:
                    toolStripContainer.TopToolStripPanel.Controls.Add(drawingToolStrip);
                    break;
                case DockStyle.Bottom:
                    toolStripContainer.BottomToolStripPanel.Controls.Add(drawingToolStrip);
                    break;
                default:
                    toolStripContainer.LeftToolStripPanel.Controls.Add(drawingToolStrip);
                    break;
            }
        }

        /// <summary>
        /// The getter extends the base XML with chartView's settings. When present, the all price
        /// panel and the time and sales panel settings are wrapped in allPricePanel and tsPanel
        /// elements. The setter reads the same structure back.
        /// </summary>
        public override XmlElement XmlSettings
        {
            get
            {
                XmlElement el = base.XmlSettings;
                chartView.WriteXmlSettings(el);
                if (allPricePanel != null)
                {
                    XmlElement el1 = XmlDocumentFactory.Document.CreateElement("allPricePanel");
                    el1.AppendChild(allPricePanel.XmlSettings);
                    el.AppendChild(el1);
                }

                if (timeSalesPanel != null)
                {
                    XmlElement el2 = XmlDocumentFactory.Document.CreateElement("tsPanel");
                    el2.AppendChild(timeSalesPanel.XmlSettings);
                    el.AppendChild(el2);
                }
                return el;
            }
            set
            {
                // chartView reads the element before the base class does.
                chartView.ReadXmlSettings(value);
                base.XmlSettings = value;
                // An instrument entry inside a leading properties node becomes pendingSymbol, and
                // the first match wins. Every child there is expected to carry a name attribute.
                XmlNode node = value.FirstChild;
                if (node != null && node.Name == "properties")
                {
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        if (node.ChildNodes[i].Attributes["name"].Value == "instrument")
                        {
                            pendingSymbol = NumberFormat.DeserializeInstrument(node.ChildNodes[i].Attributes["value"].Value);
                            break;
                        }
                    }
                }
                // Nested panel XML is not applied to the panels here. The first child of each
                // non-empty allPricePanel or tsPanel element is stored in ChartXmlSettings or
                // PanelXmlSettings.
                for (int j = 0; j < value.ChildNodes.Count; j++)
                {
                    if (value.ChildNodes[j].ChildNodes.Count != 0)
                    {
                        if (value.ChildNodes[j].Name == "allPricePanel")
                        {
                            ChartXmlSettings = (XmlElement)value.ChildNodes[j].ChildNodes[0];
                        }
                        else if (value.ChildNodes[j].Name == "tsPanel")
                        {
                            PanelXmlSettings = (XmlElement)value.ChildNodes[j].ChildNodes[0];
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Builds a settings template. With isCommon set, chartView's common and style sections are
        /// added. Nested panel templates are wrapped as in XmlSettings, and if building them
        /// throws, the element built so far is returned.
        /// </summary>
        public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
        {
            XmlElement el = base.GetXmlSettingsTemplate(isCommon, allowHidden);
            if (isCommon)
            {
                chartView.WriteCommonTemplate(el);
                chartView.WriteStyleTemplate(el);
            }
            try
            {
                if (allPricePanel != null)
                {
                    XmlElement el1 = XmlDocumentFactory.Document.CreateElement("allPricePanel");
                    el1.AppendChild(allPricePanel.GetXmlSettingsTemplate(isCommon, allowHidden));
                    el.AppendChild(el1);
                }
                if (timeSalesPanel != null)
                {
                    XmlElement el2 = XmlDocumentFactory.Document.CreateElement("tsPanel");
                    el2.AppendChild(timeSalesPanel.GetXmlSettingsTemplate(isCommon, allowHidden));
                    el.AppendChild(el2);
                }
                return el;
            }
            catch
            { return el; }
        }

        /// <summary>
        /// Reads a template in the shape GetXmlSettingsTemplate produces. When a nested panel does
        /// not exist yet, its template element is kept in allPricePanelTemplate or
        /// timeSalesPanelTemplate instead of being applied. An exception is logged and the rest of
        /// the template is skipped.
        /// </summary>
        public override void SetXmlSettingsTemplate(XmlElement element)
        {
            try
            {

                chartView.ReadCommonTemplate(element);
                chartView.ReadStyleTemplate(element);
                base.SetXmlSettingsTemplate(element);
                for (int j = 0; j < element.ChildNodes.Count; j++)
                {
                    if (element.ChildNodes[j].ChildNodes.Count != 0)
                    {
                        if (element.ChildNodes[j].Name == "allPricePanel")
                        {
                            if (allPricePanel != null)
                            {
                                allPricePanel.SetXmlSettingsTemplate((XmlElement)element.ChildNodes[j].ChildNodes[0]);
                            }
                            else
                            {
                                allPricePanelTemplate = (XmlElement)element.ChildNodes[j].ChildNodes[0];
                            }
                        }
                        else if (element.ChildNodes[j].Name == "tsPanel")
                        {
                            if (timeSalesPanel != null)
                            {
                                timeSalesPanel.SetXmlSettingsTemplate((XmlElement)element.ChildNodes[j].ChildNodes[0]);
                            }
                            else
                            {
                                timeSalesPanelTemplate = (XmlElement)element.ChildNodes[j].ChildNodes[0];
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }


        /// <summary>
        /// Applies the common template and then the style template through SetXmlSettingsTemplate,
        /// so a setting found in both ends with the style value. The chart view is rebuilt
        /// afterwards. Each call reads both chartView's common and style sections from its own
        /// element.
        /// </summary>
        public void ApplySettingsTemplate(string templateName, XmlElement common, XmlElement style)
        {
            PanelName = templateName;
            SetXmlSettingsTemplate(common);
            SetXmlSettingsTemplate(style);
            chartView.Rebuild(false, false, false);
        }

        #endregion
    }
}
