/*
 * A WinForms control that draws a three-level heatmap of sectors, industries and companies into an
 * off-screen renderer and copies that bitmap to the screen on paint. Applying a filter or
 * reloading the map clears and rebuilds the label lists by walking the map host's sector, industry
 * and company lists, keeping only visible items and using the filter level to choose which levels
 * get labels. The renderer calls back into DrawAll to paint its surface and into Redraw to ask for
 * a screen refresh. Mouse moves record the cursor position and mark the renderer dirty, so hover
 * borders follow the pointer. HitTest and FindCell walk the same hierarchy to resolve a point or a
 * guid to a map item.
 */
using App.Heatmap;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ComponentIds;
using ControlLayout;
using Filtering;
using MapCore;
using MapModel;
using MapStates;
using Rendering;
using SettingsModel;
using Win32Interop;

namespace HeatMap
{
    [ControlAlias("HeatmapAreaControl")]
    class HeatmapAreaControl : Control, AppPaths.IAreaSelector, AppPaths.IAreaLayer, IComponentIdentity
    {
        /// <summary>
        /// Generated once in the constructor and exposed through Guid.
        /// </summary>
        string areaGuid;
        MapHost mapContainer;
        Renderer renderer;
        /// <summary>
        /// The three label lists are always cleared and rebuilt together, and DrawAll draws them in
        /// the order sectors, industries, companies.
        /// </summary>
        List<SectorLabel> SectorViews;
        List<IndustryLabel> IndustryViews;
        List<SymbolLabel> CompanyViews;
        LegendView legend;
        HeatmapAreaInfo infoPanel;
        HeatMapSettings settings;
        /// <summary>
        /// Cached in OnResize. OnPaint uses them as the copy size, so before the first resize they
        /// are zero and nothing is copied.
        /// </summary>
        int ClientWidth;
        int ClientHeight;
        /// <summary>
        /// Point.Empty while the cursor is outside the control. It is passed to every Draw and
        /// DrawHoverBorder call.
        /// </summary>
        Point CursorLocation;
        FilterLevel filterMode;
        IContainer components;

        public string Guid => areaGuid;
        public MapHost MapContainer => mapContainer;
        public FilterLevel FilterMode { get => filterMode; set => filterMode = value; }
        /// <summary>
        /// The renderer's draw and repaint callbacks are set before it is registered with
        /// NativeGdi.AddBackBuffer. Dispose unregisters it again.
        /// </summary>
        public HeatmapAreaControl(MapHost mapContainer, HeatMapSettings settings)
        {
            areaGuid = IdFactory.NewGuid();
            SectorViews = new List<SectorLabel>();
            IndustryViews = new List<IndustryLabel>();
            CompanyViews = new List<SymbolLabel>();
            CursorLocation = Point.Empty;
            Name = "HeatmapAreaControl";
            this.settings = settings;
            this.mapContainer = mapContainer;
            legend = new LegendView(this, this.settings);
            infoPanel = new HeatmapAreaInfo(this);
            DoubleBuffered = true;
            renderer = new Renderer(this);
            renderer.DrawSurfaceCaller = DrawAll;
            renderer.RepaintCaller = Redraw;
            NativeGdi.AddBackBuffer(renderer);
            InitializeComponent();
            Dock = DockStyle.Fill;
        }
        /// <summary>
        /// The renderer is resized only when both sides are positive, so a zero-height layout keeps
        /// the old buffer. LayoutMap sits outside the try, so the map is laid out even if resizing
        /// throws.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                ClientWidth = Width;
                ClientHeight = Height;
                if (ClientWidth > 0 && ClientHeight > 0)
                {
                    renderer.Resize(ClientWidth, ClientHeight);
                    renderer.NeedsRedraw = true;
                }
                base.OnResize(e);
            }
            catch { }
            LayoutMap();
        }
        /// <summary>
        /// Does nothing without a map host. Otherwise it lays the map out over the whole client
        /// rectangle and forces a redraw.
        /// </summary>
        void LayoutMap()
        {
            if (mapContainer == null) return;
            mapContainer.ResizeMap(ClientRectangle);
            renderer.NeedsRedraw = true;
        }
        /// <summary>
        /// Selects the renderer's bitmap into a memory DC compatible with the screen DC, copies
        /// ClientWidth by ClientHeight pixels from it, then deletes the memory DC and releases the
        /// screen DC.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                var g = e.Graphics;
                var hdc = g.GetHdc();
                var hdcMemory = NativeGdi.CreateCompatibleDC(hdc);
                GdiOperations.SelectObject(hdcMemory, renderer.bitmap);
                NativeGdi.BitBlt(hdc, 0, 0, ClientWidth, ClientHeight, hdcMemory, 0, 0, NativeGdi.RasterOperation.SrcCopy);
                NativeGdi.DeleteDC(hdcMemory);
                g.ReleaseHdc(hdc);
            }
            catch { }
        }

        /// <summary>
        /// The host filters first so that IsVisible reflects the new filter. FilterMode is read
        /// before the rebuild because the Build methods branch on it.
        /// </summary>
        public void ApplyFilter(FilterContainer filterContainer)
        {
            mapContainer.FilterData(filterContainer);
            FilterMode = filterContainer.GetFilterLevel();
            ClearCellDrawers();
            BuildSectorCellDrawers();
            LayoutMap();
        }

        /// <summary>
        /// Lays the map out, then pushes the current settings to the legend and to every existing
        /// label.
        /// </summary>
        public void ApplySettingsToAll()
        {
            LayoutMap();
            legend.ApplySettings();
            SectorViews.ForEach(x => x.ApplySettings());
            IndustryViews.ForEach(x => x.ApplySettings());
            CompanyViews.ForEach(x => x.ApplySettings());
        }
        public void Localize()
        {
            legend.Localize();
            infoPanel.Localize();
        }
        public void ThemeChanged()
        {
            infoPanel.ThemeChanged();
            legend?.ApplySettings();
            renderer.ThemeChanged();
            LayoutMap();
            renderer.NeedsRedraw = true;
        }
        /// <summary>
        /// The legend sees the move first. SelectArea also reaches this method with a synthetic
        /// event.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            legend.MouseMove(e);
            CursorLocation = e.Location;
            renderer.NeedsRedraw = true;
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            CursorLocation = Point.Empty;
        }
        void ClearCellDrawers()
        {
            SectorViews.Clear();
            IndustryViews.Clear();
            CompanyViews.Clear();
        }
        /// <summary>
        /// Native resources are released whatever the value of disposing. The component container
        /// is disposed only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                mapContainer.Dispose();
                NativeGdi.RemoveBackBuffer(renderer);
                renderer?.Dispose();
            }
            catch { }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        void InitializeComponent()
        {
            components = new Container();
        }
        /// <summary>
        /// When the info panel is in a mode other than Empty, or the Model level has no visible
        /// sectors, the panel replaces the whole map. Otherwise all cell fills are drawn before any
        /// hover border, so borders are not covered by neighbouring cells, and the legend goes on
        /// top last.
        /// </summary>
        public void DrawAll(Graphics gr)
        {
            try
            {
                gr.Clear(ThemeManager.GetCurrentTheme().ThemeBrushes.Colors.ContentBackGroundColor);
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                if (infoPanel.Mode != InfoState.Empty || (FilterMode == FilterLevel.Model && SectorViews.Count == 0))
                {
                    infoPanel.Draw(gr, CursorLocation);
                    return;
                }
                foreach (var item in SectorViews)
                {
                    item.Draw(gr, CursorLocation);
                }
                foreach (var item in IndustryViews)
                {
                    item.Draw(gr, CursorLocation);
                }
                foreach (var item in CompanyViews)
                {
                    item.Draw(gr, CursorLocation);
                }
                foreach (var item in SectorViews)
                {
                    item.DrawHoverBorder(gr, CursorLocation);
                }
                foreach (var item in IndustryViews)
                {
                    item.DrawHoverBorder(gr, CursorLocation);
                }
                foreach (var item in CompanyViews)
                {
                    item.DrawHoverBorder(gr, CursorLocation);
                }
                legend.Draw(gr, CursorLocation);
            }
            catch { }
        }
        /// <summary>
        /// Returns before the window handle exists. Calls from other threads are queued with
        /// BeginInvoke, so the renderer does not block while the UI thread refreshes.
        /// </summary>
        void Redraw()
        {
            if (!Created) return;
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(Redraw));
            }
            else
            {
                Refresh();
            }
        }
        /// <summary>
        /// Sector labels are made only at the Model level, industry labels at every level except
        /// Sector, and company labels always. For example, at FilterLevel.Sector only SymbolLabels
        /// are created, while at Model all three kinds are. The cast selects the
        /// IMapItem&lt;IndustryMap&gt; view, whose GetList yields the sector's industries.
        /// </summary>
        void BuildSectorCellDrawers()
        {
            foreach (SectorMap cell in mapContainer.GetList())
            {
                if (((IMapItem<IndustryMap>)cell).IsVisible())
                {
                    if (FilterMode == FilterLevel.Model)
                    {
                        SectorViews.Add(new SectorLabel(cell, this.settings.ViewSettings));
                    }
                    BuildIndustryCellDrawers(cell);
                }
            }
        }
        /// <summary>
        /// Descends only into industries that are visible.
        /// </summary>
        void BuildIndustryCellDrawers(SectorMap sectorMap)
        {
            foreach (IndustryMap item1 in ((IMapItem<IndustryMap>)sectorMap).GetList())
            {
                if (((IMapItem<CompanyMap>)item1).IsVisible())
                {
                    if (FilterMode != FilterLevel.Sector)
                    {
                        IndustryViews.Add(new IndustryLabel(item1, this.settings.ViewSettings));
                    }
                    BuildCompanyCellDrawers(item1);
                }
            }
        }
        void BuildCompanyCellDrawers(IndustryMap industryMap)
        {
            foreach (CompanyMap item1 in ((IMapItem<CompanyMap>)industryMap).GetList())
            {
                if (item1.IsVisible())
                {
                    CompanyViews.Add(new SymbolLabel(item1, this.settings.ViewSettings));
                }
            }
        }
        /// <summary>
        /// Returns the deepest visible item whose bounds contain the point. The first match at each
        /// level wins, and null is returned when no sector matches.
        /// </summary>
        internal MapNode HitTest(Point location)
        {
            var findSector = mapContainer.GetList().FirstOrDefault(x => ((IMapItem<IndustryMap>)x).IsVisible() && ((IMapItem<IndustryMap>)x).GetBounds().Contains(location));
            if (findSector == null) return null;
            var findIndustry = ((IMapItem<IndustryMap>)findSector).GetList().FirstOrDefault(x => ((IMapItem<CompanyMap>)x).IsVisible() && ((IMapItem<CompanyMap>)x).GetBounds().Contains(location));
            if (findIndustry == null) return findSector;
            var findCompany = ((IMapItem<CompanyMap>)findIndustry).GetList().FirstOrDefault(x => x.IsVisible() && x.GetBounds().Contains(location));
            // The cast gives both operands of ?? the common type MapNode.
            return (MapNode)findCompany ?? findIndustry;
        }
        /// <summary>
        /// Changing the mode also changes whether DrawAll shows the panel or the map.
        /// </summary>
        public void SetInfoState(InfoState infoState)
        {
            infoPanel.Mode = infoState;
            renderer.NeedsRedraw = true;
        }
        /// <summary>
        /// Returns false and leaves the labels untouched when the host does not reload. On success
        /// the labels are rebuilt with the current FilterMode.
        /// </summary>
        public bool TryRefreshMap()
        {
            if (mapContainer.ReloadMap())
            {
                LayoutMap();
                renderer.ThemeChanged();
                ClearCellDrawers();
                BuildSectorCellDrawers();
                renderer.NeedsRedraw = true;
                return true;
            }
            return false;
        }
        public ValueTuple<int, int> GetMapOffset()
        {
            return mapContainer.GetMapOffset();
        }
        public void ResetMapView()
        {
            mapContainer.ResetView();
        }

        /// <summary>
        /// Returns null for an unknown or hidden company. Otherwise it runs a synchronous fake
        /// mouse move on the main UI control, one pixel inside the company's top-left corner, so
        /// the hover and legend show that cell. For example, a location of (120.6, 40.2) truncates
        /// to (120, 40) and becomes (121, 41).
        /// </summary>
        public LegendView SelectArea(string guid)
        {
            var findCell = FindCell(guid);
            if (findCell == null || findCell.IsVisible() == false) return null;
            var findCellLocation = findCell.GetBounds().Location;
            UiHelper.MainInvokeControl.Invoke(new Action(() => OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, (int)findCellLocation.X + 1, (int)findCellLocation.Y + 1, 0))));
            return this.legend;
        }
        /// <summary>
        /// Searches every company under every sector and industry, visible or not, and returns the
        /// first guid match or null.
        /// </summary>
        CompanyMap FindCell(string guid)
        {
            foreach (SectorMap item1 in mapContainer.GetList())
            {
                foreach (IndustryMap item2 in ((IMapItem<IndustryMap>)item1).GetList())
                {
                    foreach (CompanyMap item3 in ((IMapItem<CompanyMap>)item2).GetList())
                    {
                        if (item3.GetGuid() == guid)
                        {
                            return item3;
                        }
                    }
                }
            }
            return default;
        }

    }
}
