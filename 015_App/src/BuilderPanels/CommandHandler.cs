namespace BuilderPanels
{
    /// <summary>A command an editor hands on by name (the Tag of the menu item that was clicked).</summary>
    public delegate void CommandHandler(string command);
}
