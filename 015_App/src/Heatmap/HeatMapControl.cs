/*
 * Hosts a heatmap area control and a bottom control that share one color palette and the view
 * settings from the supplied settings. A click on the area becomes a list of filter containers
 * that is passed to AreaClicked subscribers. Public methods pass filter, color, view, info-state,
 * localization and theme changes on to the child controls. After a filter is applied, or a map
 * refresh reports a change, the area control's start and count are pushed to the bottom control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TradeLogic;
using TradeControlsBase;
using TradeGraphics;

namespace HeatMap {
    [ControlAliasAttribute("HeatMapControl")]
    internal class HeatMapControl :  Control, AppPaths.IAreaSelector, AppPaths.IAreaLayer, IComponentIdentity
    {
        private readonly HeatMapBottomControl bottomControl;
        private readonly HeatmapAreaControl areaControl;
        private readonly HeatMapSettings heatMapSettings;
        /// <summary>
        /// The map host and the bottom control both get this one instance, so a single SetColors
        /// call in RefreshColors reaches both.
        /// </summary>
        private readonly ColorPalette colorPalette;
        public event Action<List<FilterContainer>> AreaClicked;
        public string Guid => guid;
        private readonly string guid;

        public HeatMapControl(HeatMapSettings settings) {
            guid = IdFactory.CreateGuid();

            Name = "HeatMapControl";
            Dock = DockStyle.Fill;

            heatMapSettings = settings;
            colorPalette = new ColorPalette();
            bottomControl = new HeatMapBottomControl(colorPalette, settings.ViewSettings);

            var mapHost = new MapHost(colorPalette, settings.ViewSettings);
            areaControl = new HeatmapAreaControl(mapHost, settings);
            areaControl.Click += OnAreaControlClick;

            Controls.Add(areaControl);
            Controls.Add(bottomControl);
        }

        private void OnAreaControlClick(object sender, EventArgs e) {
            // GetAreasAt returns a pair: the first area must be present for the click to count,
            // and the second may be null.
            var areas = areaControl.MapContainer.GetAreasAt(
                (e as MouseEventArgs).Location);
            if (areas.Item1 == null) {
                return;
            }

            var filters = new List<FilterContainer>();

            // In Sector mode the first area is left out, so the list holds only the second area,
            // or is empty if it is null, and is still raised.
            if (areaControl.FilterMode != FilterLevel.Sector) {
                filters.Add(areas.Item1);
            }
            if (areas.Item2 != null) {
                filters.Add(areas.Item2);
            }

            AreaClicked.Invoke(filters);
        }

        public void ApplyFilter(FilterContainer filterContainer) {
            areaControl.ApplyFilter(filterContainer);
            bottomControl.ResetIntervals();

            UpdateDisplayedCount();
        }

        public void RefreshColors() {
            var decreaseColor = heatMapSettings.ViewSettings.SymbolDecreaseColor;
            var increaseColor = heatMapSettings.ViewSettings.SymbolIncreaseColor;
            // The palette is updated before the children refresh, so they redraw with the new
            // colors.
            colorPalette.SetColors(decreaseColor, increaseColor);

            areaControl.ApplySettingsToAll();
            bottomControl.RefreshDisplay();
        }

        public void SetInfoState(InfoState infoState) {
            areaControl.SetInfoState(infoState);
        }

        public void ResetView() {
            areaControl.ResetMapView();
            bottomControl.ResetIntervals();
        }

        public void RefreshIfChanged() {
            // The displayed count is updated only when TryRefreshMap returns true.
            if (areaControl.TryRefreshMap()) {
                UpdateDisplayedCount();
            }
        }

        private void UpdateDisplayedCount() {
            // Item1 is the first shown index and Item2 is how many are shown.
            var offset = areaControl.GetMapOffset();

            int start = offset.Item1;
            int count = offset.Item2;

            bottomControl.SetDisplayedCount(start, count);
            bottomControl.ResetIntervals();
        }

        public void Localize() {
            areaControl.Localize();
            bottomControl.Localize();
        }

        public void ThemeChanged() {
            areaControl.ThemeChanged();
            bottomControl.ThemeChanged();
        }
    }
}
