using ICSharpCode.AvalonEdit.Editing;

namespace Navigation
{
    /// <summary>A caret place of a script editor (file, offset and the caret that was there), as navigation keeps it.</summary>
    public class CaretContext : INavigationPoint
    {
        private readonly Caret caret;

        public CaretContext(string fileName, int offset, Caret caret)
        {
            FileName = fileName;
            Offset = offset;
            this.caret = caret;
            Line = caret != null ? caret.Line : 0;
        }

        public string FileName { get; }
        public int Offset { get; }
        public int Line { get; }

        public void JumpTo()
        {
            if (caret != null)
            {
                caret.Offset = Offset;
                caret.BringCaretToView();
            }
        }
    }
}
