/*
 * Hosts a heatmap under a breadcrumb navigation bar and connects the two. Loading a list builds an
 * "All" root group that becomes the bar's root. Clicking an area of the map appends that area's
 * groups to the bar, and picking any breadcrumb filters the map to that group. LoadHeatmapAsync
 * may be called again before an earlier load finishes: each call cancels the one before, and a
 * load whose token was cancelled drops its result after the await. Disposal cancels a load in
 * flight the same way.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Caching;
using HeatmapModel;
using HeatmapCore;
using Resources;
using Common;
using SymbolMapping;
using Charting;
using System.Collections.Generic;
using System.Linq;
using Controls2;
using Instruments2;
using InstrumentLists;
using InstrumentList = Trading.CustomLists.CustomList;

namespace GradationScale
{
    // The heatmap's settings as the panel hands them over: the holder (its ViewSettings are the map's colours and labels).
    using HeatmapSettings = Heatmap2.HeatmapSettingsHolder;
    [ScreenName("HeatmapMainControl")]
    internal class HeatmapMainControl : Control, IThemeable, ILocalizable, CellBase
    {
        private readonly string guid;

        private readonly NavigationControl navigation;

        private readonly HeatMapControl heatMap;

        private readonly Charting.AppContext app;

        /// <summary>
        /// Token source of the most recent load. Replacing it on each call lets an older load see,
        /// after its await, that it was superseded.
        /// </summary>
        private CancellationTokenSource loadCancellation;

        public string Guid => this.guid;
        
        /// <summary>
        /// Handlers are attached directly to the heatmap's SymbolClicked event and receive the
        /// clicked tile.
        /// </summary>
        public event Action<Heatmap2.StockTile> FilterChanged
        {
            add
            {
                this.heatMap.SymbolClicked += value;
            }
            remove
            {
                this.heatMap.SymbolClicked -= value;
            }
        }

        public HeatmapMainControl(Charting.AppContext app, HeatmapSettings settings)
        {
            this.guid = GuidFactory.NewGuid();
            this.Name = "HeatmapMainControl";
            this.app = app;
            this.navigation = new NavigationControl();
            this.navigation.Dock = DockStyle.Top;
            this.navigation.Height = 28;
            // Every breadcrumb selection, including the root set during a load, reaches the map as
            // a filter through OnNodeSelected.
            this.navigation.NodeSelected += new Action<object>(this.OnNodeSelected);
            this.heatMap = new HeatMapControl(settings);
            // An area click extends the breadcrumb, and the bar then selects the last group, which
            // filters the map.
            this.heatMap.AreaClicked += new Action<List<Heatmap.HeatmapGroup>>(this.OnAreaClicked);
            this.Controls.Add(this.heatMap);
            this.Controls.Add(this.navigation);
        }

        private void OnAreaClicked(List<Heatmap.HeatmapGroup> areasInfo)
        {
            this.navigation.SetPath(areasInfo.Cast<object>().ToList<object>());
        }
        
        protected override void Dispose(bool disposing)
        {
            this.loadCancellation?.Cancel();
            base.Dispose(disposing);
        }
        
        public async Task LoadHeatmapAsync(InstrumentList heatmapList, HeatmapCacheInfo heatmapCacheInfo)
        {
            // The earlier load is cancelled before the null check, so even a call with no list
            // stops that load from applying its data.
            this.loadCancellation?.Cancel();
            var cancellation = new CancellationTokenSource();
            this.loadCancellation = cancellation;
            if (heatmapList == null)
            {
                this.heatMap.SetInfoState(EmptyStateKind.NoData);
                this.heatMap.ClearHighlights();
            }
            else
            {
                this.heatMap.SetInfoState(EmptyStateKind.Loading);
                var currentData = await HeatmapData.LoadAsync(heatmapList, this.app, heatmapCacheInfo, cancellation.Token);
                // Checks this call's own token, which a later call or Dispose cancels.
                if (cancellation.IsCancellationRequested)
                {
                    this.heatMap.ClearHighlights();
                    return;
                }
                // Instrument registration runs on a thread-pool thread and is not awaited, so the
                // navigation and state updates below go ahead without it.
                Task.Run(() => UiDispatcher.RegisterInstruments(
                    currentData.Select<HeatmapData, InstrumentInfo>(d => d.getType()).ToList<InstrumentInfo>()
                    ));
                NavigationControl navigationControl = this.navigation;
                // The root group holds every loaded item. Setting it as the bar's root raises
                // NodeSelected, so the map is filtered to all items.
                Heatmap.HeatmapGroup rootFilter = new Heatmap.HeatmapGroup(Layout2.LayoutModeC.Sector, currentData.Select(d => d.Item).ToList());
                rootFilter.Title = "All";
                navigationControl.SetRootItem(rootFilter);
                if (currentData.Count > 0)
                {
                    this.heatMap.SetInfoState(EmptyStateKind.None);
                }
                else
                {
                    this.heatMap.SetInfoState(EmptyStateKind.NoData);
                    this.heatMap.ClearHighlights();
                }
            }
        }
        
        public void ResetHeatmap()
        {
            this.heatMap.UpdateIfNeeded();
        }
        
        public void HideHeatmap()
        {
            this.heatMap.RefreshColors();
        }
        
        public Heatmap2.StockTile GetSelectedArea()
        {
            return this.heatMap.GetSelectedItem();
        }
        
        public void Localize()
        {
            this.heatMap.Localize();
        }
        
        public void ThemeChanged()
        {
            this.heatMap.ThemeChanged();
            this.navigation.ThemeChanged();
        }

        private void OnNodeSelected(object filterContainer)
        {
            this.heatMap.SetFilter(filterContainer as Heatmap.HeatmapGroup);
        }
    }
}
