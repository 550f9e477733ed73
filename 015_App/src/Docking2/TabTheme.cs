namespace Docking2
{
    /// <summary>The colours of the tabs (by state) and of the captions.</summary>
    public class TabTheme
    {
        public TabStateTheme States { get; set; } = new TabStateTheme();

        public CaptionTheme Caption { get; set; } = new CaptionTheme();
    }
}
