namespace Docking2
{
    /// <summary>The colours of a caption in its states.</summary>
    public class CaptionTheme
    {
        public ColorPair Normal { get; set; } = new ColorPair();

        public ColorSet Active { get; set; } = new ColorSet();

        public ColorSet Selected { get; set; } = new ColorSet();

        public ColorSet Highlighted { get; set; } = new ColorSet();

        public ColorSet Hot { get; set; } = new ColorSet();
    }
}
