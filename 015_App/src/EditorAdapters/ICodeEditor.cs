using ICSharpCode.AvalonEdit.Folding;

namespace EditorAdapters
{
    /// <summary>The script editor as the editor panels see it.</summary>
    public interface ICodeEditor
    {
        FoldingManager GetFoldingManager();
        /// <summary>Moves the caret to where the name at the caret is declared.</summary>
        void GoToDefinition();
    }
}
