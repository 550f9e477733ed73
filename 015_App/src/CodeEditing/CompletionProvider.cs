namespace CodeEditing
{
    /// <summary>
    /// The code completion a script editor is given (CodeEditorBase.SetCompletionProvider). The completion window is
    /// part of the WPF editor, which is not rebuilt here, so it offers nothing.
    /// </summary>
    public class CompletionProvider
    {
    }
}
