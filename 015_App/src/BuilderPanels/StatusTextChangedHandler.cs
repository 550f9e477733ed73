namespace BuilderPanels
{
    /// <summary>The errors list's summary line changed (e.g. " compiling failed: 2 error(s), 1 warning(s)").</summary>
    public delegate void StatusTextChangedHandler(string text);
}
