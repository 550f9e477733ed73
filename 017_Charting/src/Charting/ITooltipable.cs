namespace Charting
{
    /// <summary>
    /// A renderer that shows tooltips.
    /// </summary>
    public interface ITooltipable
    {

    }
}
