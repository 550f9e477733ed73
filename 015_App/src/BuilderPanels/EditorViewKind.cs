namespace BuilderPanels
{
    /// <summary>
    /// What an editor tab shows: a plain source file (Text) or a script module of the solution that the
    /// builder compiles (Module).
    /// </summary>
    internal enum EditorViewKind
    {
        Text = 0,
        Module = 1
    }
}
