namespace BuilderPanels
{
    /// <summary>The user asked to go to an error: the module's name, and the line and column in it.</summary>
    public delegate void GotoRequestedHandler(string module, int line, int column);
}
