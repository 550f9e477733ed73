namespace Docking2
{
    /// <summary>The colours of a tab: normal, selected and under the mouse.</summary>
    public class TabStateTheme
    {
        public ColorPair Normal { get; set; } = new ColorPair();

        public ColorSet Selected { get; set; } = new ColorSet();

        public ColorSet Hot { get; set; } = new ColorSet();
    }
}
