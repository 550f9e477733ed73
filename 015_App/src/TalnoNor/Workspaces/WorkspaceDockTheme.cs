using WeifenLuo.WinFormsUI.Docking;

namespace TalnoNor.Workspaces
{
    /// <summary>
    /// The theme a workspace's dock panel is painted with: DockPanelSuite's own parts (captions, dock
    /// indicators, auto-hide strips), the program's tab strip (Docking2.DockPaneStrip: the panels' headers
    /// as the pane's tabs), splitters that resize the dock columns, and a colour palette, which the dock
    /// panel asks for before it shows a panel.
    /// </summary>
    internal class WorkspaceDockTheme : ThemeBase
    {
        public WorkspaceDockTheme(ThemeBase parts)
        {
            Extender.DockPaneFactory = parts.Extender.DockPaneFactory;
            Extender.DockPaneSplitterControlFactory = parts.Extender.DockPaneSplitterControlFactory;
            Extender.WindowSplitterControlFactory = new WindowSplitterFactory();
            Extender.FloatWindowFactory = parts.Extender.FloatWindowFactory;
            Extender.DockWindowFactory = parts.Extender.DockWindowFactory;
            Extender.DockPaneCaptionFactory = parts.Extender.DockPaneCaptionFactory;
            Extender.DockPaneStripFactory = new PaneStripFactory();
            Extender.AutoHideStripFactory = parts.Extender.AutoHideStripFactory;
            Extender.AutoHideWindowFactory = parts.Extender.AutoHideWindowFactory;
            Extender.PaneIndicatorFactory = parts.Extender.PaneIndicatorFactory;
            Extender.PanelIndicatorFactory = parts.Extender.PanelIndicatorFactory;
            Extender.DockOutlineFactory = parts.Extender.DockOutlineFactory;
            Extender.DockIndicatorFactory = parts.Extender.DockIndicatorFactory;
            Skin = new DockPanelSkin();
            ColorPalette = new DockPanelColorPalette(new PaletteFactory());
        }

        private class PaneStripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
            {
                return new Docking2.DockPaneStrip(pane);
            }
        }

        private class WindowSplitterFactory : DockPanelExtender.IWindowSplitterControlFactory
        {
            public SplitterBase CreateSplitterControl(ISplitterHost host)
            {
                return new WindowSplitter(host);
            }
        }

        /// <summary>
        /// The edge of a dock column (or of an auto-hidden panel's window) that a drag moves: the dock panel
        /// resizes the column as the edge is dragged.
        /// </summary>
        private class WindowSplitter : SplitterBase
        {
            private readonly ISplitterHost host;

            public WindowSplitter(ISplitterHost host)
            {
                this.host = host;
            }

            protected override int SplitterSize
            {
                get { return host.IsDockWindow ? host.DockPanel.Theme.Measures.SplitterSize : host.DockPanel.Theme.Measures.AutoHideSplitterSize; }
            }

            protected override void StartDrag()
            {
                host.DockPanel.BeginDrag(host, Parent.RectangleToScreen(Bounds));
            }
        }

        /// <summary>The palette keeps its defaults: the panels paint their own headers and frames.</summary>
        private class PaletteFactory : IPaletteFactory
        {
            public void Initialize(DockPanelColorPalette palette)
            {
            }
        }
    }
}
