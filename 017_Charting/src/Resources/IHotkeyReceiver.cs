namespace Resources
{
    /// <summary>A panel that receives the terminal's hot keys (the chart panel); a marker, no member is asked of it.</summary>
    public interface IHotkeyReceiver
    {
    }
}
