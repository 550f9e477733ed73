namespace EditorAdapters
{
    /// <summary>Lays out a script editor's whole text.</summary>
    public interface ICodeFormatter
    {
        void FormatDocument(CodeEditing.CodeEditorBase editor);
    }
}
