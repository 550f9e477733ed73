/*
 * Shows a heatmap for one custom instrument list at a time, chosen through a tab strip above the
 * heatmap control. RefreshTabPanel builds one tab per list from the session's instrument cache,
 * sorted by display name. It selects the list restored from saved properties, or else the first
 * one. The tab selection handler then moves the panel's subscription from the old list's heatmap
 * algorithm to the new one and loads the heatmap. Settings travel both as property arrays and as
 * XML, and both paths delegate to the settings holder shared with the heatmap control; a context
 * menu acts on the heatmap's selected tile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Algorithms;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.commons.cache.Algorithm;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using GradationScale;
using Heatmap2;
using HeatmapAnalysis;
using HeatmapEvents;
using InstrumentCaching;
using InstrumentLists;
using OrderEntry2;
using Resources;
using SymbolMaps;
using LorbeVik.Cache.Instruments;
using InstrumentList = Trading.CustomLists.CustomList;
// The algorithm panels' message interface (as GainersLosersListPanel names it) and its message.
using IAlgorithmPanel = Algorithms.IMessageHandler;
using AlgorithmMessage = App.Alerts.AlgorithmBaseMessage;
using Algorithm2 = Algorithms.AlgorithmInfo;
using UserDataLists = App.DataSource.InstrumentCache;
using PanelMode = App.Panels.SymbolLinkMode;

namespace App.Panels
{
    /// <summary>
    /// The panel passes itself as the subscriber to Subscribe and Unsubscribe of the algorithm
    /// cache, and its ProcessMessage body is empty, so the messages it receives change nothing
    /// here.
    /// </summary>
    [ScreenName("HeatmapPanel")]
    internal class HeatmapPanel : ApplicationPanelBase, IAlgorithmPanel
    {
        private HeatmapAutoHideTabStrip _toolbarTabStrip;
        private HeatmapMainControl _heatmap;
        private Panel _toolbarPanel;
        /// <summary>
        /// Shared with the heatmap control, which receives it in the constructor. Its settings are
        /// written by Properties and GetXmlSettings and read back by callBack and SetXmlSettings,
        /// and it is disposed in destroy.
        /// </summary>
        private HeatmapSettingsHolder heatmapCache;
        /// <summary>
        /// Holds the list id and name read back by callBack. RefreshTabPanel uses them to pick the
        /// tab, then sets the field to null after a match, so the restored choice is applied once.
        /// </summary>
        private CustomListSettings heatmapRestoringSaver;
        /// <summary>
        /// Passed to HeatmapData.CleanListAndCacheInformation. Each RefreshHeatmap cancels the
        /// previous source before replacing it, and destroy cancels the current one.
        /// </summary>
        private CancellationTokenSource cancelHeatmapOptionsAbsenceChecking;
        /// <summary>The panel's settings are being saved as the defaults.</summary>
        private bool isDefaultSettingsSaving;

        public HeatmapPanel(AppContext app)
            : base(app)
        {
            heatmapCache = new HeatmapSettingsHolder();
            heatmapRestoringSaver = new CustomListSettings();

            this.Name = "HeatmapPanel";
            base.LinkingMode = PanelMode.LinkedControl;
            base.SupportsLinking = true;
            base.LinkingMode = PanelMode.LinkedControl;

            #region панель с tab'ами списков инструментов
            _toolbarPanel = new Panel
            {
                Dock = DockStyle.Top,
                Padding = new Padding(0, 5, 0, 5),
                Height = 41,
            };
            _toolbarTabStrip = new HeatmapAutoHideTabStrip()
            {
                TabStripStyle = AdvancedTabStripStyle.OhioState,
                Dock = DockStyle.Fill,
                Padding = new Padding(0, 0, 0, 6),
                ShowTooltips = false,
                Size = new Size(222, 41),
                TabIndex = 0,
                TabItemsBackgroundColor = Color.Empty,
                Text = "_toolbarTabStrip",
                TooltipDirection = AdvancedControls.TooltipPlacement.Auto
            };
            // Lists come only from the cache, so the user cannot add tabs by hand.
            _toolbarTabStrip.AddButton.Visible = false;
            // The tabs are as wide as their texts (the strip's standard width).
            _toolbarTabStrip.WidthStyle = AdvancedTabWidthStyle.Default;
            // Every tab change goes through this handler, which swaps the algorithm subscription
            // and loads the heatmap for the newly selected list.
            _toolbarTabStrip.TabSelectionChanged += 
                toolbarTabStrip_SelectAnotherItemByClosed;
            #endregion
            _heatmap = new HeatmapMainControl(app, heatmapCache);
            _heatmap.Dock = DockStyle.Fill;
            // A change of filter on the heatmap links the selected tile's instrument out to linked
            // panels.
            _heatmap.FilterChanged += 
                _heatmap_InstrumentSelected;

            // In WinForms the control added last is docked first, so the toolbar panel, added
            // after the heatmap, takes the top edge and the Fill-docked heatmap takes the
            // remaining space.
            this.Controls.Add(_heatmap);
            _toolbarPanel.Controls.Add(_toolbarTabStrip);
            this.Controls.Add(_toolbarPanel);

            base.Activable = false;

            // The context menu is set up before Localize, which then refreshes the tab texts and
            // tooltips.
            InitContexMenu();

            Localize();
            ThemeChanged();

            this.SetSizeLimited(967, 698);
            this.MinimumSize = new Size(100, 100);

            HelpTopic = "panel.Heatmap.helpIndex";

            _heatmap.HideHeatmap();
        }

        /// <summary>
        /// Attached to FilterChanged. It forwards the tile's instrument description through
        /// SymbolLinking_Out.
        /// </summary>
        private void _heatmap_InstrumentSelected(
           Heatmap2.StockTile symbolMapItem)
        {
            SymbolLinking_Out(symbolMapItem.HeatmapData.Instrument.InstrumentDescription);
        }


        public void ProcessMessage(AlgorithmMessage message)
        {
        }

        /// <summary>
        /// Only rebuilds the tab strip; loading the heatmap is done in the tab selection handler.
        /// </summary>
        public override void populate() 
        {
            RefreshTabPanel();
        }

        public override void Localize()
        {
            base.Localize();
            _heatmap?.Localize();
            UpdateTabsTooltips();
        }

        /// <summary>
        /// Each member is null-checked, so the override still runs if it is called before the
        /// constructor has created the controls and the settings holder.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            heatmapCache?.ThemeChanged();
            _heatmap?.ThemeChanged();
            _toolbarTabStrip?.ThemeChanged();
            _toolbarTabStrip?.ReselectTab();
            if (_toolbarPanel != null)
                _toolbarPanel.BackColor = 
                    AppContext2.Instance.ThemeColors.Colors.HeatmapPanel_ToolbarPanel_BackColor;
        }

        internal override void UpdatePadding()
        {
            base.UpdatePadding();
            // Keeps the base left, top and right padding but fixes the bottom padding at 1.
            SetPanelPadding(new Padding(PanelPadding.Left, PanelPadding.Top, PanelPadding.Right, 1));
        }

        /// <summary>
        /// The getter appends the heatmap settings and, when the selected tab holds a list, that
        /// list's id and name. callBack later reads these back into heatmapRestoringSaver. The
        /// setter only passes the value to base.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList arl = base.Properties;
                arl.AddRange(heatmapCache.Properties);
                if (_toolbarTabStrip
                    .SelectedTabItem
                   ?.Tag is InstrumentList list)
                {
                    CustomListSettings lstatus = 
                        new CustomListSettings(list.GetId(), list.GetName());
                    arl.AddRange(lstatus.Properties);
                }
                return arl;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// The restored list choice is not applied here. It takes effect on the next
        /// RefreshTabPanel, which runs from populate.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            // Restore HeatmapCache
            heatmapCache.callBack(properties);

            // Restore HeatmapState
            heatmapRestoringSaver?.callBack(properties);

            _heatmap.HideHeatmap();
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            // A new total resets the heatmap control.
            _heatmap.ResetHeatmap();
        }

        public override void destroy()
        {
            // отменяем проверку ликвидности показанных опционов
            cancelHeatmapOptionsAbsenceChecking?.Cancel();
            // отвязываем бэкграунд-воркер, вычисляху категорий ликвидности, от HeatmapListId-алгоритма
            if (_toolbarTabStrip?.SelectedTabItem?.Tag is InstrumentList instrumentList)
            {
                // The lookup matches the tab handler's lookup: the first HeatMapListId algorithm
                // whose RouteIds contain the list id, or -1 when there is none. Unsubscribing here
                // undoes the Subscribe made when that tab was selected.
                var algorithmWorker = global::Charting.UserSession.Current?.DCache?.marketDepthCache;
                if (algorithmWorker != null)
                {
                    long commonId = algorithmWorker.GetAlgorithmsByType(AlgorithmType.HeatMapListId)
                                           .FirstOrDefault(a => a.RouteIds.Contains(instrumentList.GetId()))
                                           ?.Id ?? -1;
                    if (commonId != -1)
                        algorithmWorker.Unsubscribe(this, commonId);
                }
            }
            // уничтожаем наш кэш
            heatmapCache.Dispose();
            // обнуляем наш контекст-меню
            if (PopupMenu != null)
                PopupMenu.Opening -= control_menu_Opening;

            base.destroy();
        }

        #region String
        public override string ToString()
        {
            return "NAME_HEATMAP_PANEL";
        }

        public override string PanelHeader 
        {
            get
            {
                return global::Charting.Localization2.Translate("panel.Heatmap");
            }
        }

        public override string GetHeaderTooltip()
        {
            return global::Charting.Localization2.Translate("panel.Heatmap.Tooltip");
        }
        #endregion

        #region Save Settings

        /// <summary>
        /// The flag is true only while the base call runs, and is then restored to its earlier
        /// value. For example, if it was already true because of an outer call, it stays true
        /// afterwards.
        /// </summary>
        public override void SaveDeafaultSettings(bool applySettings = true)
        {
            bool state = isDefaultSettingsSaving;
            isDefaultSettingsSaving = true;
            base.SaveDeafaultSettings(applySettings);
            isDefaultSettingsSaving = state;
        }

        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
            // The heatmap settings are added as a child of the base element, and isCommon is
            // passed through to the holder.
            element.AppendChild(heatmapCache.SerializeSettings(isCommon));
            return element;
        }

        /// <summary>
        /// Restores specific settings into the instance.
        /// </summary>
        /// <param name="element">Settings.</param>
        public override void SetXmlSettings(XmlElement element)
        {
            base.SetXmlSettings(element);
            heatmapCache.LoadSettings(element);
        }
        #endregion

        #region Toolbar tab panel
        /// <summary>
        /// Lists are returned only when the instrument cache is a UserDataLists. Otherwise the
        /// result is an empty list, which RefreshTabPanel treats as nothing to show.
        /// </summary>
        public List<InstrumentList> GetInstrumentLists()
        {
            // When FeatureToggles is null, dc becomes null and an empty list is returned.
            // The session itself is read without a null check.
            TradeHistory.DataCache2 dc = FeatureToggles == null ? null : global::Charting.UserSession.Current.DCache;
            if (dc?.Instruments is UserDataLists udl)
                return udl.StoredData.GetCustomListsOfKind();
            else
                return new List<InstrumentList>();
        }

        private void RefreshTabPanel()
        {
            // Old tabs are cleared first, so when there are no lists the strip stays empty and no
            // tab is selected.
            _toolbarTabStrip.ClearTabItems();

            TradeHistory.DataCache2 dataCache = FeatureToggles == null ? null : global::Charting.UserSession.Current.DCache;
            // Отбор списков
            var listsArray = GetInstrumentLists();
            // The strip is shown only for two or more lists. A single list still gets a tab, which
            // is selected, but the strip is hidden.
            _toolbarPanel.Visible = listsArray.Count > 1;
            if (listsArray.Count == 0)
                return;

            // Sorting uses the cached display name looked up by id. A list unknown to the cache
            // yields the empty string and so sorts before every named list.
            listsArray.Sort((x, y) => InstrumentList.GetNameByIdOrEmpty(dataCache, x.GetId()).CompareTo(InstrumentList.GetNameByIdOrEmpty(dataCache, y.GetId())));

            // Отыскиваем выбранный список
            string name = heatmapRestoringSaver?.CustomListName;
            int? id = heatmapRestoringSaver?.CustomListId;
            int? selectedListIndex = null;
            for (int i = 0; i < listsArray.Count; i++)
            {
                InstrumentList list = listsArray[i];
                string listName = InstrumentList.GetNameByIdOrEmpty(dataCache, list.GetId());
                AdvancedTabItem tabItem = new AdvancedTabItem(listName)
                {
                    Tag = list,
                    AllowClose = false,
                    AllowMoreActionsButton = false,
                    AllowActionButton = false,
                    Tooltip = listName,
                };
                _toolbarTabStrip.AddTabItem(tabItem);
                // A tab matches by id or by name, and a later match overwrites an earlier one. For
                // example, if the id matches index 1 and a list at index 3 has the saved name,
                // index 3 is selected.
                if ((id.HasValue && list.GetId() == id.Value) || (list.GetName() == name))
                    selectedListIndex = i;
            }

            // Выбор списка в зависимости от состояния
            if (selectedListIndex.HasValue)
            {
                // Clearing the saver after a match means later refreshes fall back to tab 0,
                // unless callBack restores a choice again.
                _toolbarTabStrip.SelectedTabIndex = selectedListIndex.Value;
                heatmapRestoringSaver = null;
            }
            else
                _toolbarTabStrip.SelectedTabIndex = 0;
        }

        public void RefreshHeatmap()
        {
            cancelHeatmapOptionsAbsenceChecking?.Cancel();
            cancelHeatmapOptionsAbsenceChecking = new CancellationTokenSource();
            var algorithmWorker = global::Charting.UserSession.Current?.DCache?.marketDepthCache;
            int selectedListId = _toolbarTabStrip.SelectedTabIndex;
            // The comparer treats equal ids as the same item, so a list routed to several
            // algorithms is kept once. The list whose id equals selectedListId comes first, then
            // lists with fewer instruments, and ties are broken by id. For example, take A (id 5,
            // 10 instruments) and B (id 7, 3 instruments): with selectedListId 5 the order is A,
            // B, and with neither selected it is B, A.
            SortedSet<InstrumentList> pieceList = new SortedSet<InstrumentList>(
                Comparer<InstrumentList>.Create((il1, il2) =>
                {
                    if (il1.GetId() == il2.GetId())
                        return 0;
                    else if (il1.GetId() == selectedListId)
                        return -1;
                    else if (il2.GetId() == selectedListId)
                        return 1;
                    int byCount = il1.GetInstruments().Count.CompareTo(il2.GetInstruments().Count);
                    return byCount != 0 ? byCount : il1.GetId().CompareTo(il2.GetId());
                } ));
            List<InstrumentList> targetHeatmapLists = GetInstrumentLists();
            // For each heatmap algorithm, every cached list whose id is in that algorithm's
            // RouteIds is added to the set.
            foreach (Algorithm2 algorithm in algorithmWorker.GetAlgorithmsByType(AlgorithmType.HeatMapListId))
            {
                var neededLists = targetHeatmapLists.Where(hml => algorithm.RouteIds.Contains(hml.GetId()));
                if (neededLists != null)
                    pieceList.UnionWith(neededLists);
            }
            HeatmapData.CleanListAndCacheInformation(pieceList, FeatureToggles, cancelHeatmapOptionsAbsenceChecking.Token);
        }

        private async void toolbarTabStrip_SelectAnotherItemByClosed(AdvancedControls.TabItemPair ev)
        { 
            // LeftTab is read as the list being left and RightTab as the list being selected;
            // either may be missing.
            InstrumentList newInstrumentList = ev?.RightTab?.Tag as InstrumentList;
            InstrumentList oldInstrumentList = ev?.LeftTab?.Tag as InstrumentList;
            // With no session, account data or algorithm cache the handler returns early, so nothing
            // is subscribed or loaded.
            var oecAlgorithnsHandler = global::Charting.UserSession.Current?.DCache?.marketDepthCache;
            if (oecAlgorithnsHandler == null)
                return;
            long oldAlgorithmCommonId = -1,
                 newAlgorithmCommonId = -1;
            if (oldInstrumentList != null)
                oldAlgorithmCommonId = oecAlgorithnsHandler.GetAlgorithmsByType(AlgorithmType.HeatMapListId)
                    .FirstOrDefault(a => a.RouteIds.Contains(oldInstrumentList.GetId()))
                    ?.Id ?? -1;
            if (newInstrumentList != null)
                newAlgorithmCommonId = oecAlgorithnsHandler.GetAlgorithmsByType(AlgorithmType.HeatMapListId)
                    .FirstOrDefault(a => a.RouteIds.Contains(newInstrumentList.GetId()))
                    ?.Id ?? -1;

            // The subscription moves only when the algorithm ids differ. Switching between two
            // lists served by the same algorithm keeps the single subscription and still reloads
            // the heatmap.
            if (oldAlgorithmCommonId != newAlgorithmCommonId)
            {
                if (oldAlgorithmCommonId != -1)
                    oecAlgorithnsHandler.Unsubscribe(this, oldAlgorithmCommonId);
                if (newAlgorithmCommonId != -1)
                    oecAlgorithnsHandler.Subscribe(this, newAlgorithmCommonId);
            }

            // When the new list has no heatmap algorithm, the old one has already been
            // unsubscribed above and nothing is loaded.
            if (newAlgorithmCommonId == -1) return;

            // The cache info pairs the algorithm id with the list id of the newly selected list.
            await _heatmap.LoadHeatmapAsync(newInstrumentList,
                new GradationScale.HeatmapCacheInfo(newAlgorithmCommonId, newInstrumentList.GetId()));
        }

        /// <summary>
        /// Обновление тултипов и текстов табов
        /// </summary>
        private void UpdateTabsTooltips()
        {
            if (_toolbarTabStrip == null) return;

            TradeHistory.DataCache2 dataCache = FeatureToggles == null ? null : global::Charting.UserSession.Current.DCache;
            foreach (var tab in _toolbarTabStrip.TabItems)
            {
                var userInstrumentList = tab.Tag as InstrumentList;
                // Captions are looked up again so a list renamed in the cache shows its new name
                // after Localize.
                // A tab without a list gets the empty text, as an unknown list does.
                tab.Text = userInstrumentList != null ? InstrumentList.GetNameByIdOrEmpty(dataCache, userInstrumentList.GetId()) : string.Empty;
                tab.Tooltip = tab.Text;
            }
            // The strip is localized and repainted after all tab texts have been set.
            _toolbarTabStrip.Localize();
            _toolbarTabStrip.Invalidate();
        }
        #endregion Toolbar tab panel

        #region Ctx Menu
        /// <summary>
        /// Each item's Tag holds its localization key, and the Opening and Click handlers switch on
        /// that key to tell the items apart. The watchlist item gets no Click handler of its own;
        /// its entries are filled in on each opening.
        /// </summary>
        private void InitContexMenu()
        {
            PopupMenu.Opening += control_menu_Opening;

            ToolStripMenuItem item;
            item = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.SymbolInfo"));
            item.Tag = "panel.menu.SymbolInfo";
            item.Click += control_menu_Click;
            PopupMenu.Items.Add(item);

            item = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.neworder"));
            item.Tag = "panel.neworder";
            item.Click += control_menu_Click;
            PopupMenu.Items.Add(item);

            item = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.chart"));
            item.Tag = "panel.chart";
            item.Click += control_menu_Click;
            PopupMenu.Items.Add(item);

            var Separator = new ToolStripSeparator();
            PopupMenu.Items.Add(Separator);

            item = new ToolStripMenuItem(global::Charting.Localization2.Translate("OptionTraderPanel.ContextMenu.AddToWatchlist"));
            item.Tag = "OptionTraderPanel.ContextMenu.AddToWatchlist";

            PopupMenu.Items.Add(item);

            BuildPopupMenu(false);
        }

        /// <summary>
        /// Each tagged item is shown only when a tile is selected and the session allows its
        /// function. Order entry needs either trading or positions admin, and the separator is not
        /// a ToolStripMenuItem, so it stays visible.
        /// </summary>
        private void control_menu_Opening(object sender, CancelEventArgs e)
        {
            var container = _heatmap.GetSelectedArea();
            foreach (ToolStripMenuItem item in PopupMenu.Items.OfType<ToolStripMenuItem>())
            {
                if (item.Tag == null)
                    continue;

                switch (item.Tag.ToString())
                {
                    case "panel.neworder":
                        item.Visible = container != null && (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING", null) || global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null));
                        break;
                    case "panel.chart":
                        item.Visible = container != null && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART", null);
                        break;
                    case "OptionTraderPanel.ContextMenu.AddToWatchlist":
                        item.Visible = container != null && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_WATCHLIST", null);
                        // Runs on every opening, with watchListMenuClick as the handler for the
                        // entries it adds.
                        SymbolBasketOrderList.PopulateFavoritesMenu(item, new EventHandler(watchListMenuClick));
                        break;
                    case "panel.menu.SymbolInfo":
                        item.Visible = container != null && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SYMBOL_INFO", null);
                        break;
                }
            }
        }

        /// <summary>
        /// The clicked entry's Tag is the watchlist name. Nothing changes when there is no selected
        /// tile, no such watchlist, or the instrument is already in it by == comparison. Otherwise
        /// the instrument is appended and the whole list is saved.
        /// </summary>
        private void watchListMenuClick(object sender, EventArgs e)
        {
            var container = _heatmap.GetSelectedArea();
            var instDescr = container?.HeatmapData.Instrument.InstrumentDescription;
            if (instDescr is null) return;
            var item = sender as ToolStripMenuItem;
            if (item == null) return;
            string watchlistName = item.Tag as string;
            if (watchlistName == null) return;
            Favorite favorite = AppContext.Instance.GetSettings().GetFavorites()[watchlistName];
            if (favorite == null) return;
            // проверка есть ли уже
            if (favorite.Instruments.Any(instument => instument.InstrumentDescription == instDescr))
                return;
            // если нет
            var list = favorite.Instruments;
            list.Add(new InstrumentItem(instDescr, null));
            AppContext.Instance.GetSettings().SaveFavorite(watchlistName, list);
        }

        /// <summary>
        /// Order entry and chart create a new panel, which is populated, linked to the selected
        /// instrument and focused. Symbol info opens the details panel and returns before
        /// HideHeatmap. An unknown tag only hides the heatmap.
        /// </summary>
        private void control_menu_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item == null)
                return;

            var cacheInstrument = _heatmap.GetSelectedArea()?.HeatmapData.Instrument;
            InstrumentDescription instDescr = cacheInstrument?.InstrumentDescription;
            ApplicationPanelBase window = null;
            string tag = item.Tag as string;
            if (tag == null)
                return;

            switch (tag)
            {
                case "panel.neworder":
                    // The order entry window on the heatmap's screen, without the symbol dialog (the instrument is
                    // linked below) and without the panel count check (the creator does none).
                    window = PanelManager.Instance.CreateOrderEntryPanel(false, true, false, Screen.FromControl(this), null);
                    break;
                case "panel.chart":
                    // The chart panel is created by its type key, and the selected instrument is
                    // linked into it below.
                    window = PanelManager.Instance.CreatePanel("CHARTPANEL", false, true, true);
                    break;
                case "panel.menu.SymbolInfo":
                    if (instDescr != null)
                        InstrumentDetailsPanel.OpenInstrumentDetailsPanel(instDescr, this, null);
                    return;
                default:
                    break;
            }
            // Reached only for order entry, chart and unknown tags, so the heatmap is hidden even
            // when no window was created.
            _heatmap.HideHeatmap();
            if (window == null)
                return;
            // обновляем новый контрол
            window.populate();
            // передаем новому контролу линкинг (если этот инструмент там есть)
            if (instDescr != null)
                window.SymbolLinking_In(instDescr, null);
            window.Focus();
        }
        #endregion
    }
}
