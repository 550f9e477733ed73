namespace BuilderPanels
{
    /// <summary>
    /// The options of a find in the script editor, as the find panel shows them: BuilderManager and the editor
    /// read them from the panel, which passes itself.
    /// </summary>
    public interface FindOptions
    {
        bool MatchCase { get; }
        bool WholeWord { get; }
        bool SearchUp { get; }
        bool SelectionOnly { get; }
        FindPlace FindPlace { get; }
        bool Replacing { get; }
        bool FindAll { get; set; }
    }
}
