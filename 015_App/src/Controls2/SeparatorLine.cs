namespace Controls2
{
    /// <summary>
    /// A separator line of the dialogs and tool strips: a thin ColoredPanel whose top and bottom colours
    /// (Appearance) make the two-tone line.
    /// </summary>
    public class SeparatorLine : ColoredPanel
    {
    }
}
