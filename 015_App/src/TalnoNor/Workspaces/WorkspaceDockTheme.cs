using WeifenLuo.WinFormsUI.Docking;

namespace TalnoNor.Workspaces
{
    /// <summary>
    /// The theme a workspace's dock panel is painted with: DockPanelSuite's own parts (tab strips, captions,
    /// splitters, dock indicators, auto-hide strips) and a colour palette, which the dock panel asks for
    /// before it shows a panel.
    /// </summary>
    internal class WorkspaceDockTheme : ThemeBase
    {
        public WorkspaceDockTheme(ThemeBase parts)
        {
            Extender.DockPaneFactory = parts.Extender.DockPaneFactory;
            Extender.DockPaneSplitterControlFactory = parts.Extender.DockPaneSplitterControlFactory;
            Extender.WindowSplitterControlFactory = parts.Extender.WindowSplitterControlFactory;
            Extender.FloatWindowFactory = parts.Extender.FloatWindowFactory;
            Extender.DockWindowFactory = parts.Extender.DockWindowFactory;
            Extender.DockPaneCaptionFactory = parts.Extender.DockPaneCaptionFactory;
            Extender.DockPaneStripFactory = parts.Extender.DockPaneStripFactory;
            Extender.AutoHideStripFactory = parts.Extender.AutoHideStripFactory;
            Extender.AutoHideWindowFactory = parts.Extender.AutoHideWindowFactory;
            Extender.PaneIndicatorFactory = parts.Extender.PaneIndicatorFactory;
            Extender.PanelIndicatorFactory = parts.Extender.PanelIndicatorFactory;
            Extender.DockOutlineFactory = parts.Extender.DockOutlineFactory;
            Extender.DockIndicatorFactory = parts.Extender.DockIndicatorFactory;
            Skin = new DockPanelSkin();
            ColorPalette = new DockPanelColorPalette(new PaletteFactory());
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
