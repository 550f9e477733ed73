/*
 * A Windows Forms control that shows a three-level heatmap (sectors, their industries, their stock
 * tiles) by rendering into a surface owned by a ChartPanelHost and copying that surface to the
 * screen on paint. The host calls back into DrawArea to render and into UploadOGL to ask for a
 * repaint, while the control sets NeedsRedraw whenever size, cursor, theme, filter or data
 * changes. Painter lists are cleared and then rebuilt from the controller's visible items when a
 * filter is applied or TryReload sees changes. HitTest walks the same hierarchy to find the
 * deepest visible item under a point, and an overlay replaces all tiles when an empty state
 * applies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GradationScale
{
    [Controls2.ScreenNameAttribute("HeatmapAreaControl")]
    internal class HeatmapAreaControl : Control, ILocalizable, IThemeable, CellBase
    {
        #region Fields
        /// <summary>
        /// Set once in the constructor from GuidFactory and exposed read-only through Guid.
        /// </summary>
        private string identifier;
        private Heatmap3.HeatmapController mapContainer;
        private Core2.ChartPanelHost hostSurface;
        /// <summary>
        /// The three painter lists are always cleared and refilled together, and DrawArea walks
        /// them in sector, industry, stock order.
        /// </summary>
        private List<HeatmapMessages.SectorPainter> sectorAreas;
        private List<HeatmapMessages.IndustryPainter> subsectorAreas;
        private List<HeatmapMessages.StockTilePainter> industryAreas;
        private HeatmapMessages.HeatmapMessageRenderer overlay;
        private Heatmap2.HeatmapSettingsHolder settings;
        /// <summary>
        /// Cached in OnResize for OnPaint's BitBlt; both stay zero until the first resize, so
        /// earlier paints copy an empty rectangle.
        /// </summary>
        private int width;
        private int height;
        /// <summary>
        /// Passed to every painter and to the overlay; Point.Empty once the mouse leaves the
        /// control.
        /// </summary>
        private Point cursorLocation;
        /// <summary>
        /// Decides which painter levels InitializeSources builds and, at the sector level, whether
        /// DrawArea shows the overlay.
        /// </summary>
        private Layout2.LayoutModeC filterMode;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Propertis
        public string Guid { get { return identifier; } }
        public Heatmap3.HeatmapController MapContainer { get { return mapContainer; } }
        public Layout2.LayoutModeC FilterMode { get => filterMode; set => filterMode = value; }
        #endregion
        #region Constructors
        public HeatmapAreaControl(Heatmap3.HeatmapController mapContainer, Heatmap2.HeatmapSettingsHolder settings)
        {
            identifier = GuidFactory.NewGuid();
            sectorAreas = new List<HeatmapMessages.SectorPainter>();
            subsectorAreas = new List<HeatmapMessages.IndustryPainter>();
            industryAreas = new List<HeatmapMessages.StockTilePainter>();
            cursorLocation = Point.Empty;
            Name = "HeatmapAreaControl";
            this.settings = settings;
            this.mapContainer = mapContainer;
            overlay = new HeatmapMessages.HeatmapMessageRenderer(this);
            DoubleBuffered = true;
            hostSurface = new Core2.ChartPanelHost(this);
            // The host renders through DrawArea and pushes finished frames through UploadOGL; both
            // must be set before Register so the host can call them.
            hostSurface.PaintCallback = new Core2.PaintHandler(DrawArea);
            hostSurface.RefreshCallback = new AdvancedControls.RefreshHandler(UploadOGL);
            // Paired with Unregister in Destroy.
            Core2.ChartPanelHost.Register(hostSurface);
            InitializeComponent();
        }
        #endregion

        #region Control events
        protected override void OnResize(EventArgs e)
        {
            try
            {
                width = Width;
                height = Height;
                // A zero-sized control, such as a minimized one, leaves the host surface at its
                // last size.
                if (width > 0 && height > 0)
                {
                    hostSurface.SetSize(width, height);
                    hostSurface.NeedsRedraw = true;
                }
                base.OnResize(e);
            }
            catch
            { }
            // Runs outside the try, so layout is recomputed even when the code above throws or the
            // size is zero.
            UpdateLocations();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                Graphics gr = e.Graphics;
                // Copies the host bitmap onto the window through a temporary memory DC, using the
                // cached width and height as the copied area.
                IntPtr dc = gr.GetHdc();
                IntPtr baseAddr = Core2.ChartHostRegistry.CreateCompatibleDC(dc);
                Assets.NativeGdi.SelectObject(baseAddr, hostSurface.BitmapHandle);
                Core2.ChartHostRegistry.BitBlt(dc, 0, 0, width, height, baseAddr, 0, 0, Core2.ChartHostRegistry.TernaryRasterOperations.SRCCOPY);
                Core2.ChartHostRegistry.DeleteDC(baseAddr);
                gr.ReleaseHdc(dc);
            }
            catch
            { }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            cursorLocation = e.Location;
            // Every move asks for a redraw so painters can react to the hover position.
            hostSurface.NeedsRedraw = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            cursorLocation = Point.Empty;
        }
        #endregion

        private void UpdateLocations()
        {
            if (mapContainer == null)
            {
                return;
            }
            // The Count guard keeps an empty map out of FilteredOut: three sectors all hidden
            // gives FilteredOut, but zero sectors gives None.
            if (mapContainer.Sectors.Count > 0 && mapContainer.Sectors.All(sm => !sm.IsVisible))
            {
                SetInfoState(EmptyStateKind.FilteredOut);
            }
            else
            {
                SetInfoState(EmptyStateKind.None);
            }
            // Painters draw from, and HitTest reads, the Area values this layout assigns.
            mapContainer.LayoutTiles(ClientRectangle);
            hostSurface.NeedsRedraw = true;
        }

        public void ApplyFilter(Heatmap.HeatmapGroup filterContainer)
        {
            mapContainer.LoadFilter(filterContainer);
            // FilterMode must be set before InitializeSources, which reads it; clearing first
            // keeps painters from an earlier filter out of the new lists.
            FilterMode = filterContainer.Kind;
            InitializeVisualElements();
            InitializeSources();
            UpdateLocations();
        }

        public void ApplyAllSettings()
        {
            UpdateLocations();
            // Settings are pushed to painters after layout, so they see the new areas.
            sectorAreas.ForEach(x => x.ApplySettings());
            subsectorAreas.ForEach(x => x.ApplySettings());
            industryAreas.ForEach(x => x.ApplySettings());
        }

        public void Localize()
        {
            overlay.Localize();
        }

        public void ThemeChanged()
        {
            overlay.ThemeChanged();
            hostSurface.ThemeChanged();
            UpdateLocations();
            hostSurface.NeedsRedraw = true;
        }
        private void Destroy()
        {
            try
            {
                // Exceptions are swallowed so that Dispose still reaches components and base
                // disposal.
                mapContainer.Dispose();
                Core2.ChartPanelHost.Unregister(hostSurface);
                hostSurface?.Dispose();
            }
            catch
            { }
        }
        public void DrawArea(Graphics gr)
        {
            try
            {
                // The whole surface is cleared on every render, so nothing from the previous frame
                // remains.
                gr.Clear(AppContext2.Instance.ThemeColors.Colors.ContentBackGroundColor);
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                // && binds tighter than ||, so the overlay is drawn when an empty state is set, or
                // when the level is the sectors' and no sector area was built. Any other mode with empty
                // lists still takes the normal path and draws only the background.
                bool hasInfo = overlay.EmptyState != EmptyStateKind.None || FilterMode == Layout2.LayoutModeC.Sector 
                    && sectorAreas.Count == 0;
                // When the overlay is shown no tile is drawn, only the background and the message.
                if (hasInfo)
                {
                    overlay.Draw(gr, cursorLocation);
                    return;
                }
                for (int i = 0; i < sectorAreas.Count; i++)
                {
                    sectorAreas[i].Draw(gr, cursorLocation);
                }
                for (int i = 0; i < subsectorAreas.Count; i++)
                {
                    subsectorAreas[i].Draw(gr, cursorLocation);
                }
                // Stock tiles are drawn with nearest-neighbour interpolation and default
                // smoothing, and the antialiased settings are restored afterwards for the passes
                // that follow.
                var interpMode = gr.InterpolationMode;
                var sm = gr.SmoothingMode;
                gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                for (int i = 0; i < industryAreas.Count; i++)
                {
                    industryAreas[i].Draw(gr, cursorLocation);
                }
                gr.InterpolationMode = interpMode;
                gr.SmoothingMode = sm;
                // This second pass runs after all stock tiles, so whatever these calls draw sits
                // on top of every tile, again in sector, industry, stock order.
                for (int i = 0; i < sectorAreas.Count; i++)
                {
                    sectorAreas[i].adas(gr, cursorLocation);
                }
                for (int i = 0; i < subsectorAreas.Count; i++)
                {
                    subsectorAreas[i].adae(gr, cursorLocation);
                }
                for (int i = 0; i < industryAreas.Count; i++)
                {
                    industryAreas[i].adba(gr, cursorLocation);
                }
            }
            catch
            { }
        }

        private void UploadOGL()
        {
            // Before the handle exists there is nothing to repaint, and BeginInvoke needs a
            // handle.
            if (!Created)
            {
                return;
            }
            // Calls from other threads are queued onto the UI thread without blocking; Refresh
            // then repaints at once, which runs OnPaint.
            if (InvokeRequired)
            {
                BeginInvoke(new AdvancedControls.RefreshHandler(UploadOGL));
                return;
            }
            Refresh();
        }

        /// <summary>
        /// Children are visited only when their parent passes the check. Sector areas exist only at
        /// the sectors' level, and industry areas at every level but one industry's stocks (where the
        /// map lays out no industry header). Symbol areas are built for every passing item.
        /// </summary>
        private void InitializeSources()
        {
            foreach (var sector in mapContainer.Sectors)
            {
                if (sector.IsVisible)
                {
                    if (FilterMode == Layout2.LayoutModeC.Sector)
                    {
                        sectorAreas.Add(new HeatmapMessages.SectorPainter(sector, settings.ViewSettings));
                    }
                    // Industries are visited under every visible sector whatever the mode; only
                    // the sector painter depends on FilterMode.
                    CreateInsustries(sector);
                }
            }
        }

        private void CreateInsustries(Heatmap2.SectorMap sectorMap)
        {
            foreach (var industry in sectorMap.Items)
            {
                if (industry.IsVisible)
                {
                    // At the instrument level only stock tiles are built.
                    if (FilterMode != Layout2.LayoutModeC.Instrument)
                    {
                        subsectorAreas.Add(new HeatmapMessages.IndustryPainter(industry, settings.ViewSettings));
                    }
                    CreateCompanies(industry);
                }
            }
        }

        /// <summary>
        /// Stocks have no mode check, so every visible stock under a visible industry gets a tile.
        /// </summary>
        private void CreateCompanies(Heatmap2.IndustryMap industryMap)
        {
            foreach (var company in industryMap.Items)
            {
                if (company.IsVisible)
                {
                    industryAreas.Add(new HeatmapMessages.StockTilePainter(company, settings.ViewSettings));
                }
            }
        }

        internal Heatmap2.IMarketState HitTest(Point location)
        {
            // The first visible match wins at each level. Example: a point inside a sector but in
            // no visible industry returns that sector, and a point outside every visible sector
            // returns null.
            var sector = mapContainer.Sectors.FirstOrDefault(x => x.IsVisible && x.Area.Contains(location));
            if (sector == null)
            {
                return null;
            }
            var industry = sector.Items.FirstOrDefault(x => x.IsVisible && x.Area.Contains(location));
            if (industry == null)
            {
                return sector;
            }
            var company = industry.Items.FirstOrDefault(x => x.IsVisible && x.Area.Contains(location));
            if (company == null)
            {
                return industry;
            }
            return company;
        }

        public void SetInfoState(EmptyStateKind infoState)
        {
            overlay.EmptyState = infoState;
            hostSurface.NeedsRedraw = true;
        }

        public bool TryReload()
        {
            // Nothing is rebuilt unless the controller reports changes; here layout runs before
            // the painter lists are rebuilt.
            if (mapContainer.ConsumeChanges())
            {
                UpdateLocations();
                hostSurface.ThemeChanged();
                InitializeVisualElements();
                InitializeSources();
                hostSurface.NeedsRedraw = true;
                return true;
            }
            return false;
        }

        public (int, int) GetDimensions()
        {
            // Passes the controller's pair of counts through unchanged.
            return mapContainer.GetCounts();
        }

        public void ResetData()
        {
            mapContainer.Reset();
        }

        /// <summary>
        /// Clears the lists only; InitializeSources refills them.
        /// </summary>
        private void InitializeVisualElements()
        { 
            sectorAreas.Clear();
            subsectorAreas.Clear();
            industryAreas.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            // Destroy runs for both values of disposing, so host unregistration and controller
            // disposal do not depend on the flag.
            Destroy();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Supplies the container that Dispose releases when disposing is true.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
