namespace Controls2
{
    /// <summary>
    /// A panel of the dialogs with a separator line along its top and bottom edge: a ColoredPanel
    /// whose line colours are its Separator.
    /// </summary>
    public class SeparatorPanel : ColoredPanel
    {
    }
}
