// Stand-in for the syntax tree library's text contracts (see TextLocation.cs) that the script editor uses
// (015 BuilderPanels/CodeEditor.cs, EditorPanel.cs): a read-only text source and an editable document over it.
// The editor's document (stubs/AvalonEdit TextDocument) implements both.
namespace ICSharpCode.NRefactory.Editor
{
    public interface ITextSource
    {
        string Text { get; }
        int TextLength { get; }
        char GetCharAt(int offset);
        string GetText(int offset, int length);
    }

    public interface IDocument : ITextSource
    {
        string FileName { get; }
        int LineCount { get; }
        void Insert(int offset, string text);
        void Remove(int offset, int length);
        void Replace(int offset, int length, string newText);
    }
}
