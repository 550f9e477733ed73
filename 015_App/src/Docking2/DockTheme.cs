namespace Docking2
{
    /// <summary>The colour scheme of a dock manager: its groups and its tabs.</summary>
    public class DockTheme
    {
        public DockGroupTheme Group { get; set; } = new DockGroupTheme();

        public TabTheme Tabs { get; set; } = new TabTheme();
    }
}
