namespace Resources
{
    /// <summary>A panel that receives the terminal's hot keys; the chart panel takes them under the fuller name AccountPerformance.IHotKeyHandler (CallHotkeyFunction).</summary>
    public interface IHotkeyReceiver
    {
    }
}
