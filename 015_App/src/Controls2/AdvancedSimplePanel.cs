namespace Controls2
{
    /// <summary>
    /// A plain panel of the dialogs (an error block, a row of fields) with a line along its top and bottom edge in the
    /// colours PenStyle holds (none until set).
    /// </summary>
    public class AdvancedSimplePanel : ColoredPanel
    {
    }
}
