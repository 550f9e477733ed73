namespace Charting
{
    /// <summary>
    /// A renderer that reacts to the mouse (crosshair, interactive marks); IsVisual tells that it
    /// currently shows something.
    /// </summary>
    public interface CrosshairRenderer
    {
        bool IsVisual { get; }
    }
}
