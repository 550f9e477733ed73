namespace Resources
{
    /// <summary>
    /// A notice for the main window's notice popup: its header, its text and its kind.
    /// </summary>
    public interface ITooltip
    {
        string GetHeader();

        string GetText();

        TooltipType TooltipType { get; }
    }
}
