using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using DebugMarkers;
using EditorAdapters;
using EditorMarkers;
using EditorNavigation;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;

namespace CodeEditing
{
    /// <summary>
    /// The script editor control the builder's CodeEditor derives from: the text editor with the file it shows,
    /// its line markers (breakpoints, the debugger's line) and text markers, the breakpoint margin, foldings over
    /// the braces, the code actions, and the theme it is shown in. A WPF control: it runs where WPF does.
    /// </summary>
    public class CodeEditorBase : TextEditor, ICodeEditor
    {
        private string fileName;

        public CodeEditorBase()
        {
            LineMarkers = new List<IMarker>();
            TextMarkerService = new TextMarkerService(TextArea);
            BreakPointMargin = new BreakPointMargin();
            FoldingManager = new FoldingManager(Document);
            CodeActions = new CodeActionProvider();
        }

        public string FileName => fileName;
        public CompletionProvider CompletionProvider { get; private set; }
        public IList<IMarker> LineMarkers { get; }
        public TextMarkerService TextMarkerService { get; }
        public BreakPointMargin BreakPointMargin { get; }
        public FoldingManager FoldingManager { get; }
        public CodeActionProvider CodeActions { get; }

        /// <summary>The highlighting the text is coloured by (a language's colour scheme name).</summary>
        public string HighlightingName { get; private set; }

        /// <summary>The scroll bars' colours: background, thumb, thumb under the mouse.</summary>
        public System.Windows.Media.Color[] ScrollBarColors { get; private set; }

        public void SetFileName(string name)
        {
            fileName = name;
            Document.FileName = name;
        }

        public void SetCompletionProvider(CompletionProvider provider)
        {
            CompletionProvider = provider;
        }

        public FoldingManager GetFoldingManager()
        {
            return FoldingManager;
        }

        /// <summary>
        /// Folds every brace pair that spans lines; a section that starts where one started before keeps its folded
        /// state.
        /// </summary>
        public void UpdateFoldings()
        {
            var folded = new HashSet<int>(FoldingManager.AllFoldings.Where(f => f.IsFolded).Select(f => f.StartOffset));
            string text = Document.Text;
            var open = new Stack<int>();
            var sections = new List<Tuple<int, int>>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{')
                    open.Push(i);
                else if (text[i] == '}' && open.Count > 0)
                {
                    int start = open.Pop();
                    if (text.IndexOf('\n', start, i - start) >= 0)
                        sections.Add(Tuple.Create(start, i + 1));
                }
            }
            FoldingManager.Clear();
            foreach (var section in sections.OrderBy(s => s.Item1))
                FoldingManager.CreateFolding(section.Item1, section.Item2).IsFolded = folded.Contains(section.Item1);
        }

        /// <summary>
        /// Moves the caret to the declaration of the name at the caret. Without the code model (the completion's,
        /// which is not rebuilt here) the declaration is taken as the name's first whole-word place in the
        /// document; the caret stays when the name stands nowhere before the word at the caret.
        /// </summary>
        public void GoToDefinition()
        {
            string word = TextUtilities.FindWordByOffset(Document, TextArea.Caret.Offset);
            if (string.IsNullOrEmpty(word))
                return;
            var match = System.Text.RegularExpressions.Regex.Match(Document.Text, @"\b" + System.Text.RegularExpressions.Regex.Escape(word) + @"\b");
            if (match.Success && match.Index + word.Length < TextArea.Caret.Offset)
            {
                TextArea.Caret.Offset = match.Index;
                TextArea.Caret.BringCaretToView();
            }
        }

        /// <summary>Puts the caret at the line and column and brings it into view.</summary>
        public void MoveToEditorPoint(int line, int column)
        {
            if (line < 1 || line > Document.LineCount)
                return;
            TextArea.Caret.Location = new TextLocation(line, Math.Max(1, column));
            TextArea.Caret.BringCaretToView();
            Focus();
        }

        /// <summary>Lets the navigation bar read the document again after a change.</summary>
        public void UpdateNavBar(NavBar navBar)
        {
            if (navBar != null)
                navBar.Document = Document;
        }

        public void ApplyTheme(string highlightingName)
        {
            HighlightingName = highlightingName;
        }

        public void ThemeChange(System.Windows.Media.Color scrollBackground, System.Windows.Media.Color scrollThumb, System.Windows.Media.Color scrollThumbHover)
        {
            ScrollBarColors = new[] { scrollBackground, scrollThumb, scrollThumbHover };
        }

        /// <summary>The text as a document to print: one paragraph a line, in the editor's font.</summary>
        public FlowDocument CreateFlowDocument()
        {
            var document = new FlowDocument();
            document.FontFamily = FontFamily;
            document.FontSize = FontSize;
            for (int number = 1; number <= Document.LineCount; number++)
            {
                var paragraph = new Paragraph(new Run(Document.GetText(Document.GetLineByNumber(number))));
                paragraph.Margin = new System.Windows.Thickness(0);
                document.Blocks.Add(paragraph);
            }
            return document;
        }
    }
}
