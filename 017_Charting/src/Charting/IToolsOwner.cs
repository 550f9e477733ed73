namespace Charting
{
    /// <summary>
    /// A part that places drawings; it follows the chart's snap-to-bar mode.
    /// </summary>
    public interface IToolsOwner
    {
        void ApplyNewSnapMode(bool snapToBars);
    }
}
