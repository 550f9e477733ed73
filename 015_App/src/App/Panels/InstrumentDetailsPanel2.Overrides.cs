/*
 * Shows trading and fee details for one instrument and one account in a grouped two-column table,
 * with an instrument lookup in a header strip above it. A user pick in the lookup raises
 * OnInstrumentChanged. That handler moves the quote subscription from the instrument held in anyj
 * to the new one, refills the table and sends the symbol to linked panels. SymbolLinking_In runs
 * the other way: it loads an instrument by its description and selects it in the lookup.
 * RemoveForbiddenItems and CollectForbiddenKeys work out which row keys to drop for the chosen
 * instrument and account. Settings are saved and restored through XmlSettings and the
 * Properties/callBack pair, and destroy detaches the handlers that jbInit and the lookup code
 * attach.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using AccountEvents;
using Instruments2;
using MarketDepth;
using QuickTableControls;
using Resources;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AccountChangedHandler = Accounts2.AccountEventHandler;
using PropertySerializer = Charting.JsonFallbackParser;

#endregion

using ISymbolLinking = Charting.ILocalizable;
using IAccountLinking = Resources.IThemeable;
using SyntheticInstrument = Trading.Orders.SyntheticBasket;
using ItemInfo = QuickTableControls.ColumnSetting;
namespace App.Panels
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    [Controls2.ScreenName("InstrumentDetailsPanel")]
    public partial class InstrumentDetailsPanel2 : VerticalApplicationPanel, ISymbolLinking, IAccountLinking, IQuoteListener, IDetailsPanelProvider
    {
        /// <summary>
        /// Builds a list of row keys to hide, removes them from list in place and returns that same
        /// list, or null when list is null. Keys are added in layers. The provider check drops a
        /// large fixed block of trading, lot, limit, swap, short-position and margin rows. If that
        /// check fails and TradingBalance equals 254, only the margin and swap rows are dropped.
        /// The checks after the if/else apply in every case, and CollectForbiddenKeys then adds
        /// keys for each product type.
        /// </summary>
        private static List<string> RemoveForbiddenItems(List<string> list, VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            // Value must hold an IInstrument. The member reads below, such as Limits at the skip
            // checks, assume a non-null instance.
            IInstrument currentInstrument = (IInstrument)VerticalPanelDataProvider.Value;
            Account account = VerticalPanelDataProvider.Account;
            var forbidden = new List<string>();
            // The else-if below is only reached when this provider check is false, so the two
            // blocks never both run.
            if (InstrumentDetailsPanel2.IsTradableInstrumentFromProvider(VerticalPanelDataProvider))
            {
                forbidden.AddRange(
                    new string[]
                    {
                        InstrumentDetailsPanel2._ALLOWED_OPERATIONS,
                        InstrumentDetailsPanel2._ALLOWED_ORDER_TYPES,
                        InstrumentDetailsPanel2.ChangeMarginModesKey,
                        InstrumentDetailsPanel2._DELIVERY_STATUS,
                        InstrumentDetailsPanel2._NEXT_HOLIDAY,
                        InstrumentDetailsPanel2._TICK_COST,
                        InstrumentDetailsPanel2._MIN_LOT,
                        InstrumentDetailsPanel2._MIN_LOT_CFD,
                        InstrumentDetailsPanel2._MIN_LOT_TR,
                        InstrumentDetailsPanel2.MarginAvailableKey,
                        InstrumentDetailsPanel2._MAX_LOT,
                        InstrumentDetailsPanel2._MAX_LOT_CFD,
                        InstrumentDetailsPanel2._MAX_LOT_TR,
                        InstrumentDetailsPanel2._MAX_POSITION_QTY_PER_SYMBOL,
                        InstrumentDetailsPanel2._MAX_POSITION_QTY_PER_SYMBOL_CFD,
                        InstrumentDetailsPanel2._MAX_POSITION_QTY_PER_SYMBOL_TR,
                        InstrumentDetailsPanel2._MAX_POSITION_VALUE_PER_SYMBOL,
                        InstrumentDetailsPanel2._MAX_POSITION_VALUE_PER_SYMBOL_CFD,
                        InstrumentDetailsPanel2._MAX_POSITION_VALUE_PER_SYMBOL_TR,
                        InstrumentDetailsPanel2._LOT_STEP,
                        InstrumentDetailsPanel2.SkipStopAndProfitKey,
                        InstrumentDetailsPanel2.SkipEntryRateKey,
                        CommissionItem.KEY_ShortSwapInfo,
                        CommissionItem.KEY_SwapBuy,
                        CommissionItem.KEY_SwapSell,
                        "InstrumentDetailsPanel.AllowShortPositions",
                        InstrumentDetailsPanel2._ALLOW_SHORT_POSITIONS_CFD,
                        InstrumentDetailsPanel2._ALLOW_SHORT_POSITIONS_TOTALRETURN,
                        InstrumentDetailsPanel2._MARGIN,
                        InstrumentDetailsPanel2._MARGIN_OVERNIGHT,
                        InstrumentDetailsPanel2._MARGIN_DAY,
                        InstrumentDetailsPanel2._MARGIN_BUY,
                        InstrumentDetailsPanel2._MARGIN_SELL,
                        InstrumentDetailsPanel2._MARGIN_DAY_BUY,
                        InstrumentDetailsPanel2._MARGIN_DAY_SELL,
                        InstrumentDetailsPanel2._MARGIN_OVERNIGHT_BUY,
                        InstrumentDetailsPanel2._MARGIN_OVERNIGHT_SELL,
                        InstrumentDetailsPanel2._MARGIN_CFD,
                        InstrumentDetailsPanel2._MARGIN_OVERNIGHT_CFD,
                        InstrumentDetailsPanel2._MARGIN_DAY_CFD,
                        InstrumentDetailsPanel2._MARGIN_BUY_CFD,
                        InstrumentDetailsPanel2._MARGIN_SELL_CFD,
                        InstrumentDetailsPanel2._MARGIN_DAY_BUY_CFD,
                        InstrumentDetailsPanel2._MARGIN_DAY_SELL_CFD,
                        InstrumentDetailsPanel2._MARGIN_OVERNIGHT_BUY_CFD,
                        InstrumentDetailsPanel2._MARGIN_OVERNIGHT_SELL_CFD,
                        InstrumentDetailsPanel2._MARGIN_TR,
                        InstrumentDetailsPanel2._MARGIN_OVERNIGHT_TR,
                        InstrumentDetailsPanel2._MARGIN_DAY_TR,
                        InstrumentDetailsPanel2._MARGIN_BUY_TR,
                        InstrumentDetailsPanel2._MARGIN_SELL_TR,
                        InstrumentDetailsPanel2._MARGIN_DAY_BUY_TR,
                        InstrumentDetailsPanel2._MARGIN_DAY_SELL_TR,
                        InstrumentDetailsPanel2._MARGIN_OVERNIGHT_BUY_TR,
                        InstrumentDetailsPanel2._MARGIN_OVERNIGHT_SELL_TR
                    });
            }
            else if (currentInstrument.TradingBalance == 254)
            {
                // This narrower block keeps the lot, limit and short-position rows visible. It
                // hides the margin rows of each product suffix and the two swap rows.
                forbidden.AddRange(new string[]
                {
                    InstrumentDetailsPanel2._MARGIN,
                    InstrumentDetailsPanel2._MARGIN_OVERNIGHT,
                    InstrumentDetailsPanel2._MARGIN_DAY,
                    InstrumentDetailsPanel2._MARGIN_BUY,
                    InstrumentDetailsPanel2._MARGIN_SELL,
                    InstrumentDetailsPanel2._MARGIN_DAY_BUY,
                    InstrumentDetailsPanel2._MARGIN_DAY_SELL,
                    InstrumentDetailsPanel2._MARGIN_OVERNIGHT_BUY,
                    InstrumentDetailsPanel2._MARGIN_OVERNIGHT_SELL,
                    InstrumentDetailsPanel2._MARGIN_CFD,
                    InstrumentDetailsPanel2._MARGIN_OVERNIGHT_CFD,
                    InstrumentDetailsPanel2._MARGIN_DAY_CFD,
                    InstrumentDetailsPanel2._MARGIN_BUY_CFD,
                    InstrumentDetailsPanel2._MARGIN_SELL_CFD,
                    InstrumentDetailsPanel2._MARGIN_DAY_BUY_CFD,
                    InstrumentDetailsPanel2._MARGIN_DAY_SELL_CFD,
                    InstrumentDetailsPanel2._MARGIN_OVERNIGHT_BUY_CFD,
                    InstrumentDetailsPanel2._MARGIN_OVERNIGHT_SELL_CFD,
                    InstrumentDetailsPanel2._MARGIN_TR,
                    InstrumentDetailsPanel2._MARGIN_OVERNIGHT_TR,
                    InstrumentDetailsPanel2._MARGIN_DAY_TR,
                    InstrumentDetailsPanel2._MARGIN_BUY_TR,
                    InstrumentDetailsPanel2._MARGIN_SELL_TR,
                    InstrumentDetailsPanel2._MARGIN_DAY_BUY_TR,
                    InstrumentDetailsPanel2._MARGIN_DAY_SELL_TR,
                    InstrumentDetailsPanel2._MARGIN_OVERNIGHT_BUY_TR,
                    InstrumentDetailsPanel2._MARGIN_OVERNIGHT_SELL_TR,
                    CommissionItem.KEY_SwapBuy,
                    CommissionItem.KEY_SwapSell
                });
            }
            // Each skip row is hidden when the limits report the skip as allowed. The key may
            // already be in forbidden from the first block; a duplicate only means a second Remove
            // is attempted for it.
            if (currentInstrument.Limits.IsAllowSkipStopAndProfit())
            {
                forbidden.Add(InstrumentDetailsPanel2.SkipStopAndProfitKey);
            }
            if (currentInstrument.Limits.IsAllowSkipEntryRate())
            {
                forbidden.Add(InstrumentDetailsPanel2.SkipEntryRateKey);
            }
            // Both rates must be exactly 0.0 for the rows to go. For example, SwapBuy 0.0 with
            // SwapSell -1.5 keeps both swap rows.
            if (currentInstrument.SwapBuy == 0.0 && currentInstrument.SwapSell == 0.0)
            {
                forbidden.Add(CommissionItem.KEY_SwapBuy);
                forbidden.Add(CommissionItem.KEY_SwapSell);
            }

            // Adds the keys for each available product type, with a product suffix when more than
            // one type exists.
            InstrumentDetailsPanel2.CollectForbiddenKeys(currentInstrument, account, forbidden);

            // The && binds tighter than ||, so the mode-change row is hidden when mode changes are
            // globally off, or when the only available product type is the default (General).
            if (!Utils.AllowChangeMarginModes 
                || RiskPlan.GetAvailableProductTypes(account, currentInstrument).Count == 1 
                && RiskPlan.GetAvailableProductTypes(account, currentInstrument)[0] == ProductType.General)
            {
                forbidden.Add(InstrumentDetailsPanel2.ChangeMarginModesKey);
            }

            // DateTime.MinValue is the value this code treats as having no settlement date, so
            // that row is dropped.
            if (currentInstrument.SettlementDate == DateTime.MinValue)
            {
                forbidden.Add(InstrumentDetailsPanel2._SETTLEMENT_DATE);
            }

            // All returns true on an empty sequence. If no product types are available, the
            // unsuffixed margin row is hidden as well.
            bool cond=RiskPlan.GetAvailableProductTypes(account, currentInstrument).All((ProductType p) => RiskPlan.GetCalculateMarginTypeNullable(account, currentInstrument, p) == MarginTypes.FlatRate);
            if (cond)
            {
                forbidden.Add(_MARGIN);
            }

            // With a null list nothing is removed, and null is returned to the caller.
            if (list != null)
            {
                foreach (string item in forbidden)
                {
                    // Remove drops only the first match. Each entry in forbidden therefore removes
                    // at most one occurrence of its key from list.
                    if (list.Contains(item))
                    {
                        list.Remove(item);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Walks every available product type and gathers the base keys of rows that do not apply
        /// to it. It then appends those keys to forbidden, suffixed by the product type when more
        /// than one type is available. For example, with two types where type A has 0 available
        /// margin, forbidden gains MarginAvailableKey + "." + the suffix for A. With a single type,
        /// the plain MarginAvailableKey is added.
        /// </summary>
        private static void CollectForbiddenKeys(IInstrument instrument, Account account, List<string> forbidden)
        {
            List<ProductType> availableProductTypes2 = RiskPlan.GetAvailableProductTypes(account, instrument);
            foreach (ProductType productType in availableProductTypes2)
            {
                List<string> list = new List<string>();
                double num = global::Trading.Orders.LotLimits.GetAvailableMargin(instrument, account, productType);

                // Zero or negative available margin hides the available-margin row for this
                // product type.
                if (num <= 0.0)
                {
                    list.Add(MarginAvailableKey);
                }

                int? num2 = RiskPlan.GetMaxPositionQtyPerSymbol(account, instrument, productType);
                bool condMarginType = RiskPlan.GetCalculateMarginTypeNullable(account, instrument, productType) == MarginTypes.FlatRate;

                // With several product types, this hides only this type's suffixed margin row. The
                // unsuffixed _MARGIN row is hidden separately by the All check in
                // RemoveForbiddenItems.
                if (condMarginType)
                {
                    list.Add(_MARGIN);
                }

                // A null limit and the value -1 are both handled as no quantity limit, and the row
                // is hidden.
                if (!num2.HasValue || num2.Value == -1)
                {
                    list.Add(_MAX_POSITION_QTY_PER_SYMBOL);
                }

                double? valueOrDefault = RiskPlan.GetMaxPositionValuePerSymbol(account, instrument, productType);

                // Same rule for the value limit, using an exact comparison with -1.0.
                if (!valueOrDefault.HasValue || valueOrDefault.Value == -1.0)
                {
                    list.Add(_MAX_POSITION_VALUE_PER_SYMBOL);
                }

                // The suffix is used only when there are several product types. An empty suffix
                // from GetProductTypeSuffix also falls back to the plain key in the loop below.
                string text = availableProductTypes2.Count > 1 ? GetProductTypeSuffix(productType) : string.Empty;

                foreach (string item in list)
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        forbidden.Add(item + "." + text);
                    }
                    else
                    {
                        forbidden.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Restricts the lookup to AvailableInstrumentTypes and clears it. Before the lookup exists
        /// it does nothing, and any exception is logged rather than thrown to the caller.
        /// </summary>
        public override void populate()
        {
            try
            {
                if (this.instrumentsLookup == null)
                {
                    return;
                }
                this.instrumentsLookup.SetInstrumentTypeFilter(AvailableInstrumentTypes);
                this.instrumentsLookup.ResetLookup(null, false);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "InstrumentDetailesPanel::populate");
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Repositions the lookup inside the header for the new panel width on every resize.
            AccountSelection.SelectorLayout.SetMultiModeComboBoxPosition(this.Width, this.instrumentsLookup, null, 200, 98);
        }

        /// <summary>
        /// Builds the controls. instrumentsLookup must already exist here, because its properties
        /// are set without a null check. The handlers attached here to the lookup and the table are
        /// the ones destroy detaches.
        /// </summary>
        public override void jbInit()
        {
            this.PositionStore = new QuickTable();
            // Edits made in the table go to OnLookupValueChanged.
            this.PositionStore.AfterEditItem += this.OnLookupValueChanged;
            this.headerPanel = new Controls2.HeaderPanel();
            this.instrumentsLookup.Location = new Point(0, 0);
            this.instrumentsLookup.MinimumSize = new Size(47, 25);
            this.instrumentsLookup.Name = "instrumentsLookup";
            this.instrumentsLookup.Size = new Size(200, 25);
            this.instrumentsLookup.Padding = new Padding(0);
            this.instrumentsLookup.TabIndex = 0;
            // User picks in the lookup reach OnInstrumentChanged, which refills the table and
            // sends the symbol out.
            this.instrumentsLookup.SymbolChanged += this.OnInstrumentChanged;
            this.instrumentsLookup.Visible = true;

            this.headerPanel.Location = new Point(0, 0);
            this.headerPanel.Dock = DockStyle.Top;
            this.headerPanel.Name = "panel1";
            this.headerPanel.Size = new Size(364, 26);
            this.headerPanel.TabIndex = 8;
            this.headerPanel.AutoSize = false;
            this.headerPanel.BackColor = Color.Transparent;
            // Header visibility takes the ShowToolBar value at the moment jbInit runs.
            this.headerPanel.Visible = this.ShowToolBar;

            this.PositionStore.BindTable(new AccountDetailRow(), null);
            this.PositionStore.Location = new Point(10, 26);
            this.PositionStore.Dock = DockStyle.Fill;
            this.PositionStore.ShowGridLines = false;
            this.PositionStore.AllowColumnReorder = false;
            this.PositionStore.ColoringRowsEnabled = false;
            this.PositionStore.FullRowSelect = true;
            this.PositionStore.HeaderVisible = false;
            this.PositionStore.ShowRowHeaders = false;
            this.PositionStore.SortColumnIndex2 = 2;
            this.PositionStore.SortColumnIndex = 3;
            this.PositionStore.AutoSizeRows = true;
            this.PositionStore.AllowTotal = false;
            this.PositionStore.PopupMenu = this.PopupMenu;
            this.PositionStore.AllowGrouping = true;
            this.PositionStore.CollapsibleGroups = true;
            this.PositionStore.ColumnSelectMode = ColumnSelectMode.Left;
            // Cells are drawn by DrawTwoColumnText, and group header text comes from
            // GetGroupDisplayText.
            this.PositionStore.DrawCell += this.DrawTwoColumnText;
            this.PositionStore.GroupTextProvider = this.GetGroupDisplayText;
            this.PositionStore.AllowDrop = true;
            this.PositionStore.DragEnter += this.OnDragEnter;
            this.PositionStore.DragDrop += this.OnDragDrop;
            // Column 2 is the same index given to SortColumnIndex2 above. Hiding it leaves that
            // sort setting in place.
            this.PositionStore.tableColumns[2].Hidden = true;
            this.BuildPopupMenu(true);
            ProcessHotkeysMenu();
            this.headerPanel.Controls.Add(instrumentsLookup);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.PositionStore);
            this.Name = "InstrumentdetailsPanel";
            this.SetSizeLimited(410, 450);
            PositionOnOwner();
            // Keyboard focus lands on the lookup when the panel is activated.
            this.DefaultFocusControl = this.instrumentsLookup;
            // Runs after the lookup is created, so ThemeChanged also loads the lookup's theme
            // resources.
            this.ThemeChanged();

            // WinForms docks controls from the back of the z-order to the front. Bringing the Fill
            // table to the front makes it lay out last, in the space the Top header leaves,
            // instead of being covered by the header.
            this.PositionStore.BringToFront();
        }

        /// <summary>
        /// The fees group header shows the session date text for the current instrument provider.
        /// Every other group value is passed through translation.
        /// </summary>
        private string GetGroupDisplayText(string groupValue)
        {
            if (groupValue == InstrumentDetailsPanel2.SYMBOL_CATEGORY_FEES)
            {
                return GetSessionDateText(this.anyj);
            }

            return global::Charting.Localization2.Translate(groupValue);
        }

        public override void preparePopup()
        {
            base.preparePopup();
            // The sort item is hidden, matching the removal of the AutoSort and sortLocked
            // properties in Properties. The row order is therefore not user-sortable from this
            // panel.
            if (this.sortMenuItem != null && this.PositionStore != null)
            {
                this.sortMenuItem.Visible = false;
            }
        }

        public override string PanelHeader
        {
            get
            {
                return global::Charting.Localization2.Translate("panel.instrumentsInfo");
            }
        }

        /// <summary>
        /// The lookup is localized and its tooltip is set again with freshly translated text, so a
        /// language change also updates the tooltip. base.Localize runs last.
        /// </summary>
        public override void Localize()
        {
            if (this.instrumentsLookup != null)
            {
                this.instrumentsLookup.Localize();
                string advancedSymbolLookupTooltipMessage = global::Charting.Localization2.Translate("symbolsLookup.Tooltip.Text");

                TooltipTypes.ToolTipR.Instance().SetToolTip(this.instrumentsLookup, advancedSymbolLookupTooltipMessage, false, false);
            }
            base.Localize();
        }

        public override XmlElement XmlSettings
        {
            get
            {
                // When an instrument is shown, an Instrument element carrying its formatted name
                // is appended to the base settings. If anything throws, the exception is logged
                // and a fresh base.XmlSettings without that element is returned.
                try
                {
                    if (this.anyj.Value != null)
                    {
                        XmlElement xmlElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Instrument");
                        xmlElement.SetAttribute("Name", CachedInstrument.FormatName((IInstrument)this.anyj.Value));
                        XmlElement xmlSettings = base.XmlSettings;
                        xmlSettings.AppendChild(xmlElement);
                        return xmlSettings;
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "InstrumentDetailesPanel::XmlSettings(get)");
                }
                return base.XmlSettings;
            }
            // Applies the base settings first, then relinks the symbol from each Instrument child.
            // Attributes[0] is taken as the name, which matches the getter writing Name as the
            // only attribute. A null value leaves the settings untouched.
            set
            {
                try
                {
                    if (value == null)
                    {
                        return;
                    }
                    base.XmlSettings = value;

                    foreach (XmlNode xmlNode in value.ChildNodes)
                    {
                        // The double negation means the child's name equals "Instrument".
                        if (!(xmlNode.Name != "Instrument"))
                        {
                            this.SymbolLinking_In(CachedInstrument.ParseName(xmlNode.Attributes[0].Value), null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "InstrumentDetailesPanel::XmlSettings(set)");
                }
            }
        }

        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            // The table is refilled after account linking, because the rows depend on the account
            // that GetAccount returns.
            base.AccountLinking_In(accounts, app);
            this.PopulateTable();
        }

        /// <summary>
        /// Undoes the subscriptions in turn: the quote listener, the lookup handler and the lookup
        /// itself, the cache listeners, the drag handlers and the table handlers, then
        /// base.destroy. Every exception is swallowed. If one step throws, the remaining steps,
        /// including base.destroy, do not run.
        /// </summary>
        public override void destroy()
        {
            try
            {
                this.UnsubscribeInstrumentUpdates(this.anyj);
                if (this.instrumentsLookup != null)
                {
                    this.instrumentsLookup.SymbolChanged -= this.OnInstrumentChanged;
                    this.instrumentsLookup.Dispose();
                    // After this, getInstrument and GetLinkingSymbol return null, and code that
                    // reads the lookup without a check would throw.
                    this.instrumentsLookup = null;
                }
                global::Charting.UserSession.Current.GetInstrumentCache().OnUpdateInstrumentEvent -= this.OnInstrumentChanged;
                global::Charting.UserSession.Current.GetAccountCache().RemoveAccountListener(new AccountChangedHandler(this.OnAccountChanged));
                global::Charting.UserSession.Current.RemoveCommissionPlanListener(new Action<CommissionPlan>(this.OnCommissionPlanChanged));
                base.DragEnter -= this.OnDragEnter;
                this.DragDrop -= this.OnDragDrop;
                if (this.PositionStore != null)
                {
                    this.PositionStore.AfterEditItem -= this.OnLookupValueChanged;
                    this.PositionStore.DrawCell -= this.DrawTwoColumnText;
                    this.PositionStore.GroupTextProvider = null;
                    this.PositionStore.DragEnter -= this.OnDragEnter;
                    this.PositionStore.DragDrop -= this.OnDragDrop;
                }
                base.destroy();
            }
            catch
            {
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            if (instrumentsLookup != null)
            {
                instrumentsLookup.LoadThemeResources();
            }
        }

        /// <summary>
        /// Loads the two info icons into static fields shared by every panel instance.
        /// PopulateTable copies whatever these fields hold into the fees column settings, so the
        /// icons appear only after this has run.
        /// </summary>
        public static void LoadIcons2()
        {
            Theme theme = AppContext2.Instance.ThemeColors;
            InstrumentDetailsPanel2.infoIconDefault = theme.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", App.Runtime.ScaleMode.Default);
            InstrumentDetailsPanel2.infoIconHover = theme.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", App.Runtime.ScaleMode.Default);
        }

        public override string ToString()
        {
            return "INSTRUMENTDETAILSPANEL";
        }

        /// <summary>
        /// A null description is ignored. Because the method is async void, the caller continues at
        /// the first await, and any exception, including one after the await, is swallowed by the
        /// catch below. The instrument is fetched only when none is shown or the description
        /// differs from the current one; otherwise only the base linking runs.
        /// </summary>
        public override async void SymbolLinking_In(InstrumentDescription newName, ApplicationPanelBase app = null)
        {
            if (newName == null)
            {
                return;
            }

            base.SymbolLinking_In(newName, app);

            try
            {
                IInstrument instrument = (IInstrument)this.anyj.Value;

                if (instrument == null || !newName.Equals(instrument?.InstrumentDescription))
                {
                    instrument = await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(newName);
                    // An unfinished edit in the lookup is cleared before the fetched instrument is
                    // selected, so typed text does not stay over the new selection.
                    if (this.instrumentsLookup.IsEditing && this.FeatureToggles != null && global::Charting.UserSession.Current != null)
                    {
                        this.instrumentsLookup.ResetLookup(null, false);
                    }

                    if (instrument != null)
                    {
                        // A null result from the cache leaves the lookup and table as they were.
                        this.instrumentsLookup.SelectInstrumentInternalAsync(instrument, false);
                    }
                }
            }
            catch
            { //Suppress exception
            }
        }

        /// <summary>
        /// Returns the base properties without the two sort settings. It adds one entry with type
        /// code 221 per row-setting item, in a fixed group order: the three day periods, instrument
        /// keys, fees, margins, limits and rebates. When an instrument is shown, a "symbol" entry
        /// with type code 3 follows. callBack looks up the same keys to restore them.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList arrayList = base.Properties;
                PropertyItem.RemoveProperty(arrayList, "property.AutoSort");
                PropertyItem.RemoveProperty(arrayList, "sortLocked");
                // The loop covers the DayPeriods values 0, 1 and 2.
                for (int index = 0; index < 3; ++index)
                {
                    string panelId = GetDayPeriodText((DayPeriods)index);
                    arrayList.Add(new PropertyItem(panelId, this.dayPeriodItems[panelId].Properties, 221, "property.hidden"));
                }
                for (int index = 0; index < this.instrumentKeys.Length; ++index)
                {
                    arrayList.Add(new PropertyItem(this.instrumentKeys[index], this.instrumentItems[this.instrumentKeys[index]].Properties, 221, "property.hidden"));
                }
                for (int index = 0; index < CommissionItem.Fee.Length; ++index)
                {
                    arrayList.Add(new PropertyItem(CommissionItem.Fee[index], this.feeItems[CommissionItem.Fee[index]].Properties, 221, "property.hidden"));
                }
                for (int index = 0; index < this.marginKeys.Length; ++index)
                {
                    arrayList.Add(new PropertyItem(this.marginKeys[index], this.marginItems[this.marginKeys[index]].Properties, 221, "property.hidden"));
                }
                for (int index = 0; index < this.limitKeys.Length; ++index)
                {
                    arrayList.Add(new PropertyItem(this.limitKeys[index], this.limitItems[this.limitKeys[index]].Properties, 221, "property.hidden"));
                }
                for (int index = 0; index < CommissionItem.Rebate.Length; ++index)
                {
                    arrayList.Add(new PropertyItem(CommissionItem.Rebate[index], this.rebateItems[CommissionItem.Rebate[index]].Properties, 221, "property.hidden"));
                }
                // The workspace keeps the panels' settings from these properties (not from XmlSettings), so the
                // shown instrument goes with them, as the other symbol panels' does.
                if (this.anyj.Value != null)
                {
                    arrayList.Add(new PropertyItem("symbol", CachedInstrument.FormatName((IInstrument)this.anyj.Value), 3, "property.hidden"));
                }
                return arrayList;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Restores what Properties saved, after base.callBack. Each group is matched by key. Type
        /// code 221 means the value is the ArrayList the getter stored; any other code is read as
        /// text and deserialized, and the `as` cast yields null when the result is not a
        /// VerticalPanelDataProviderItem. The whole body sits in one catch-all, so a failure stops
        /// the remaining groups without notice.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            try
            {
                for (int index = 0; index < 3; ++index)
                {
                    string key = GetDayPeriodText((DayPeriods)index);
                    PropertyItem property = PropertyItem.Find(properties, key);
                    if (property != null)
                    {
                        VerticalPanelDataProviderItem dataProviderItem = property.TypeCode == 221 ? new VerticalPanelDataProviderItem((System.Collections.ArrayList)property.Value) : (PropertySerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem);
                        this.dayPeriodItems[key].Apply(dataProviderItem);
                    }
                }
                for (int index = 0; index < this.instrumentKeys.Length; ++index)
                {
                    PropertyItem property = PropertyItem.Find(properties, this.instrumentKeys[index]);
                    if (property != null)
                    {
                        VerticalPanelDataProviderItem dataProviderItem = property.TypeCode == 221 ? new VerticalPanelDataProviderItem((System.Collections.ArrayList)property.Value) : (PropertySerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem);
                        this.instrumentItems[this.instrumentKeys[index]].Apply(dataProviderItem);
                    }
                }
                for (int index = 0; index < CommissionItem.Fee.Length; ++index)
                {
                    PropertyItem property = PropertyItem.Find(properties, CommissionItem.Fee[index]);
                    if (property != null)
                    {
                        VerticalPanelDataProviderItem dataProviderItem = property.TypeCode == 221 ? new VerticalPanelDataProviderItem((System.Collections.ArrayList)property.Value) : (PropertySerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem);
                        this.feeItems[CommissionItem.Fee[index]].Apply(dataProviderItem);
                    }
                }

                for (int index = 0; index < this.marginKeys.Length; ++index)
                {
                    PropertyItem property = PropertyItem.Find(properties, this.marginKeys[index]);
                    if (property != null)
                    {
                        VerticalPanelDataProviderItem dataProviderItem = property.TypeCode == 221 ? new VerticalPanelDataProviderItem((System.Collections.ArrayList)property.Value) : (PropertySerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem);
                        this.marginItems[this.marginKeys[index]].Apply(dataProviderItem);
                    }
                }

                for (int index = 0; index < this.limitKeys.Length; ++index)
                {
                    PropertyItem property = PropertyItem.Find(properties, this.limitKeys[index]);
                    if (property != null)
                    {
                        VerticalPanelDataProviderItem dataProviderItem2 = property.TypeCode == 221 ? new VerticalPanelDataProviderItem((System.Collections.ArrayList)property.Value) : (PropertySerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem);
                        VerticalPanelDataProviderItem dataProviderItem;
                        // Only the limits group uses TryGetValue, so a saved limit key with no
                        // matching item is skipped here. The other groups index their dictionaries
                        // directly.
                        if (this.limitItems.TryGetValue(this.limitKeys[index], out dataProviderItem))
                            dataProviderItem.Apply(dataProviderItem2);
                    }
                }

                for (int index = 0; index < CommissionItem.Rebate.Length; ++index)
                {
                    PropertyItem property = PropertyItem.Find(properties, CommissionItem.Rebate[index]);
                    if (property != null)
                    {
                        VerticalPanelDataProviderItem dataProviderItem = property.TypeCode == 221 ? new VerticalPanelDataProviderItem((System.Collections.ArrayList)property.Value) : (PropertySerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem);
                        this.rebateItems[CommissionItem.Rebate[index]].Apply(dataProviderItem);
                    }
                }

                // The symbol is linked after all row settings have been applied.
                PropertyItem symbol = PropertyItem.Find(properties, "symbol");
                if (symbol != null)
                {
                    this.SymbolLinking_In(CachedInstrument.ParseName(symbol.Value.ToString()), null);
                }
            }
            catch { }
        }

        /// <summary>
        /// Takes the lookup's current selection and moves the quote subscription to it. The old
        /// instrument is unsubscribed before anyj.Value is overwritten; in the other order it would
        /// keep this panel as a listener. Then the table is refilled.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            IInstrument instrument = this.instrumentsLookup.SelectedInstrument;
            this.UnsubscribeInstrumentUpdates(this.anyj);
            this.anyj.Value = instrument;
            this.SubscribeInstrumentUpdates(this.anyj);
            this.PopulateTable();
        }

        /// <summary>
        /// Reads the lookup's selection rather than anyj, and returns null once destroy has
        /// released the lookup.
        /// </summary>
        public override IInstrument getInstrument()
        {
            if (this.instrumentsLookup != null)
            {
                return this.instrumentsLookup.SelectedInstrument;
            }
            return null;
        }

        public override IInstrument GetLinkingSymbol()
        {
            if (this.instrumentsLookup != null)
            {
                return this.instrumentsLookup.SelectedInstrument;
            }
            return null;
        }

        /// <summary>
        /// Picks the account in this order. The linked account is used unless none is set or global
        /// account linking is on. Otherwise the cache's current account is used, then the current
        /// user's account, and null is returned when there is no user. For example, a linked
        /// account with IsAccountLinking false returns the linked account.
        /// </summary>
        public override Account GetAccount()
        {
            Account account;

            if (this.linkedAccount == null || AccountDetailsPanel.IsAccountLinking)
            {
                account = global::Charting.UserSession.Current.GetAccountCache().GetCurrentAccount();
            }
            else
            {
                account = this.linkedAccount;
            }

            if (account == null)
            {
                User user = global::Charting.UserSession.Current.GetCurrentUser();

                if (user == null)
                {
                    return null;
                }
                account = user.Account;
            }

            return account;
        }

        private void OnInstrumentChanged(object sender)
        {
            IInstrument instrument = this.instrumentsLookup.SelectedInstrument;
            // Synthetic instruments get a translated not-allowed tooltip on the table, and any
            // other pick clears it.
            this.PositionStore.CustomToolTip = (instrument is SyntheticInstrument) ? global::Charting.Localization2.Translate("IsAllowedResponceReason.NotAllowedForSynthetic") : (string)null;
            // The same unsubscribe, assign, subscribe, populate order as in ReInitialize. A null
            // selection leaves anyj.Value null, refills the table and sends nothing out.
            this.UnsubscribeInstrumentUpdates(this.anyj);
            this.anyj.Value = instrument;
            this.SubscribeInstrumentUpdates(this.anyj);
            this.PopulateTable();
            if (instrument != null)
            {
                this.SymbolLinking_Out(instrument?.InstrumentDescription);
            }
            this.UpdatePanelName();
        }

        /// <summary>
        /// After the base fills the rows, the fees column gets an explanatory tooltip and info
        /// icons. This happens only when the account cache has no fees table value and the panel
        /// follows the current account, meaning no linked account and no global linking.
        /// </summary>
        protected override void PopulateTable()
        {
            base.PopulateTable();
            bool hasFeesTableValue = global::Charting.UserSession.Current.DCache.AccountCache.HasFeesTableValue();
            if (!hasFeesTableValue && this.linkedAccount == null && !AccountDetailsPanel.IsAccountLinking)
            {
                string text = string.Format(global::Charting.Localization2.Translate("InstrumentDetailsPanel.Fees.Tooltip"), global::Charting.UserSession.Current.GetAccountCache().GetCurrentAccount());
                if (this.PositionStore == null)
                {
                    // The tooltip text is built before this check, so a missing table only skips
                    // the column settings.
                    return;
                }
                // Set, not added: the panel populates again on each session start (ReInitialize).
                this.PositionStore.ColumnSettingsByName["InstrumentDetailsPanel.4.Fees"] = new ItemInfo
                {
                    ToolTipText = text,
                    Image = InstrumentDetailsPanel2.infoIconDefault,
                    HotImage = InstrumentDetailsPanel2.infoIconHover
                };
            }
        }

        /// <summary>
        /// Uses the same flags and source as SubscribeInstrumentUpdates so the removal matches that
        /// subscription. A null provider or a value that is not an instrument does nothing.
        /// </summary>
        private void UnsubscribeInstrumentUpdates(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            if (VerticalPanelDataProvider != null && VerticalPanelDataProvider.Value is IInstrument)
            {
                (VerticalPanelDataProvider.Value as IInstrument).UnsubscribeListener(this, TradeHistory.SubscriptionFlags.IndexValue, TradeHistory.SubscriptionSource.Default);
            }
        }

        private void OnQuoteMessage(QuoteMessage msg)
        {
        }

        private void SubscribeInstrumentUpdates(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            // The extra true argument exists only on the subscribe call.
            if (VerticalPanelDataProvider != null && VerticalPanelDataProvider.Value is IInstrument)
            {
                (VerticalPanelDataProvider.Value as IInstrument).SubscribeListener(this, TradeHistory.SubscriptionFlags.IndexValue, TradeHistory.SubscriptionSource.Default, true);
            }
        }

        /// <summary>
        /// A string payload is wrapped into a one-element array, and an object[] payload is passed
        /// as it is. The string format is checked first, so data offering both formats takes the
        /// string route. Any other format is ignored.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(string)))
            {
                object data = e.Data.GetData(typeof(string));
                if (data != null)
                {
                    this.list1_DropOperation(new object[] { data });
                    return;
                }
            }
            else if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] array = (object[])e.Data.GetData(typeof(object[]));
                if (array != null)
                {
                    this.list1_DropOperation(array);
                }
            }
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            // Drag-enter handling is delegated to the panel manager. Without a manager instance
            // the event's settings are left untouched.
            if (PanelManager.Instance != null)
            {
                PanelManager.Instance.HandleDragEnter(this, e);
            }
        }
    }
}
