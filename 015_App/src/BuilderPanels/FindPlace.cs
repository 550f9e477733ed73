namespace BuilderPanels
{
    /// <summary>
    /// Where the script editor's find and replace looks: nowhere yet, the current document, the selection in it,
    /// or every open document (the find panel's "Look in" list). The other names are the same places as
    /// BuilderManager and EditorPanel call them.
    /// </summary>
    public enum FindPlace
    {
        None = 0,
        Document = 1,
        Selection = 2,
        All = 3,
        CurrentDocument = Document,
        SelectionOnly = Selection,
        OpenDocuments = All
    }
}
