/*
 * Stacks a breadcrumb navigation bar above the heatmap panel and keeps the two in step.
 * LoadHeatmapAsync builds the levels asynchronously and wraps them in a root filter named "All".
 * Handing that filter to the navigation bar raises ItemSelected, which applies it to the panel.
 * When the panel reports clicked areas, they are appended to the breadcrumb trail, and selecting
 * any breadcrumb applies its filter to the panel again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using AppPaths;
using __n944d55e0c60248ead0057754;
using __n950dde2d2ac8d2616e3e33cc;
using __nab77d8ebc33987a95c06b1b8;
using __nb699248a35e2b45ab7307ca1;
using __ncf88a5bc985c1d716010ee63;
using __nf55bda20514b6f42deb5d35f;


namespace HeatMap
{
    [global::Forms2.ControlAlias("HeatmapMainControl")]
    internal class HeatmapMainControl : Control, IAreaSelector, IAreaLayer, IComponentIdentity
    {
        private readonly string instanceGuid;
        private readonly NavigationControl navigationControl;
        private readonly HeatMapControl mainPanel;
        private readonly ApplicationContext app;

        public string Guid => instanceGuid;

        public HeatmapMainControl(ApplicationContext app, HeatMapSettings settings)
        {
            instanceGuid = IdFactory.NewId();
            Name = "HeatmapMainControl";
            this.app = app;

            navigationControl = new NavigationControl();
            navigationControl.Dock = DockStyle.Top;
            navigationControl.Height = 28;
            navigationControl.ItemSelected += breadcrumbsItemSelected;

            mainPanel = new HeatMapControl(settings);
            // Area clicks deliver the chain of FilterContainer objects, which become new
            // breadcrumb items.
            mainPanel.AreaClicked += scopesChanged;

            Controls.Add(mainPanel);
            Controls.Add(navigationControl);
        }

        private void scopesChanged(List<FilterContainer> areasInfo)
        {
            // SetPathItems appends after the current trail and selects the last item, which raises
            // ItemSelected and so calls back into ApplyFilter.
            navigationControl.SetPathItems(areasInfo.Cast<object>().ToList());
        }

        public async Task LoadHeatmapAsync(HeatmapList heatmapList, HeatmapCacheInfo heatmapCacheInfo)
        {
            // A null list only resets the panel; the navigation bar keeps whatever path it showed
            // before.
            if (heatmapList == null)
            {
                mainPanel.SetInfoState(InfoState.NoData);
                mainPanel.ResetView();
                return;
            }

            mainPanel.SetInfoState(InfoState.Loading);

            // The panel stays in the Loading state while the levels are built.
            var levelsinfo = await MapLevel.GetMapLevelsAsync(heatmapList, app, heatmapCacheInfo);

            var rootFilter = new FilterContainer(FilterLevel.None, levelsinfo.ToList());
            rootFilter.SetCode("All");
            // SetPath raises ItemSelected right away, so the root filter is applied to the panel
            // before the state moves to Ready.
            navigationControl.SetPath(rootFilter);

            // With zero levels the root breadcrumb is still set, but the panel shows NoData and
            // resets its view.
            if (levelsinfo.Count > 0)
                mainPanel.SetInfoState(InfoState.Ready);
            else
            {
                mainPanel.SetInfoState(InfoState.NoData);
                mainPanel.ResetView();
            }
        }

        public void ClearHeatmap()
        {
            mainPanel.RefreshIfChanged();
        }

        public void RefreshHeatmap()
        {
            mainPanel.RefreshColors();
        }

        public void Localize()
        {
            mainPanel.Localize();
        }

        public void ThemeChanged()
        {
            mainPanel.ThemeChanged();
            navigationControl.ThemeChanged();
        }

        private void breadcrumbsItemSelected(object filterContainer)
        {
            // The `as` cast passes null to ApplyFilter for any item that is not a FilterContainer.
            mainPanel.ApplyFilter(filterContainer as FilterContainer);
        }
    }
}
