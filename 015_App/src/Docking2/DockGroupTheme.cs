namespace Docking2
{
    /// <summary>The colours of a dock group's header, focused and not.</summary>
    public class DockGroupTheme
    {
        public ColorPair Focused { get; set; } = new ColorPair();

        public ColorSet Unfocused { get; set; } = new ColorSet();
    }
}
