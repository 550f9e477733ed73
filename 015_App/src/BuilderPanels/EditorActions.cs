namespace BuilderPanels
{
    /// <summary>The editing commands an editor tab answers (EditorsPanel.CanExecuteAction and the ribbon's edit group).</summary>
    internal enum EditorActions
    {
        Undo = 0,
        Redo = 1,
        Cut = 2,
        Copy = 3,
        Paste = 4,
        Delete = 5,
        SelectAll = 6,
        Find = 7,
        Replace = 8,
        GoToLine = 9,
        Print = 10
    }
}
