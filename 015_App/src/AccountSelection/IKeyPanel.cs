namespace AccountSelection
{
    /// <summary>A panel that takes the hotkeys before the main window does (KeyGestureParser.KeyPanels).</summary>
    public interface IKeyPanel
    {
    }
}
