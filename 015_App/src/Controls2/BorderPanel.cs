namespace Controls2
{
    /// <summary>
    /// A panel of the dialogs with a line along its top and bottom edge: a ColoredPanel whose line
    /// colours are its Border.
    /// </summary>
    public class BorderPanel : ColoredPanel
    {
    }
}
