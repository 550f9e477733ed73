namespace Resources
{
    /// <summary>
    /// A notice that also tells how it is drawn (information, warning or error look).
    /// </summary>
    public interface ITooltipData : ITooltip
    {
        TooltipType TooltipDrawType { get; }
    }
}
