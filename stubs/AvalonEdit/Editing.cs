// Stand-in for the AvalonEdit text editor library (see Document.cs). This file: the editor control, its text
// area with the caret and the selection, the text view (which draws nothing here), a position in the view, the
// highlighter contract and the foldings.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit
{
    /// <summary>A caret position as the view sees it: the document location.</summary>
    public struct TextViewPosition
    {
        public TextViewPosition(TextLocation location)
        {
            Location = location;
        }

        public TextViewPosition(int line, int column) : this(new TextLocation(line, column))
        {
        }

        public TextLocation Location { get; }
        public int Line => Location.Line;
        public int Column => Location.Column;
    }

    public class TextEditor : Control
    {
        public TextEditor()
        {
            TextArea = new TextArea();
        }

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get { return TextArea.Document; }
            set { TextArea.Document = value; }
        }

        public string Text
        {
            get { return Document.Text; }
            set
            {
                Document.Text = value;
                TextArea.Caret.Offset = 0;
                TextArea.ClearSelection();
            }
        }

        public Encoding Encoding { get; set; } = Encoding.UTF8;

        public bool CanUndo => Document.UndoStack.CanUndo;
        public bool CanRedo => Document.UndoStack.CanRedo;

        public bool Undo()
        {
            if (!CanUndo)
                return false;
            Document.UndoStack.Undo();
            return true;
        }

        public bool Redo()
        {
            if (!CanRedo)
                return false;
            Document.UndoStack.Redo();
            return true;
        }

        /// <summary>Loads the file's text (its byte order mark decides the encoding, else UTF-8).</summary>
        public void Load(string fileName)
        {
            using (var reader = new StreamReader(fileName, Encoding.UTF8, true))
            {
                Text = reader.ReadToEnd();
                Encoding = reader.CurrentEncoding;
            }
            Document.UndoStack.ClearAll();
        }

        public void Save(string fileName)
        {
            File.WriteAllText(fileName, Text, Encoding);
        }

        public void SelectAll()
        {
            TextArea.Selection = Selection.Create(TextArea, 0, Document.TextLength);
            TextArea.Caret.Offset = Document.TextLength;
        }

        public void Copy()
        {
            if (!TextArea.Selection.IsEmpty)
                System.Windows.Clipboard.SetText(TextArea.Selection.GetText());
        }

        public void Cut()
        {
            if (TextArea.Selection.IsEmpty)
                return;
            Copy();
            TextArea.ReplaceSelection("");
        }

        public void Paste()
        {
            if (System.Windows.Clipboard.ContainsText())
                TextArea.ReplaceSelection(System.Windows.Clipboard.GetText());
        }

        /// <summary>The text position under a point of the control; none, as nothing is laid out here.</summary>
        public TextViewPosition? GetPositionFromPoint(System.Windows.Point point)
        {
            return null;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea : Control, IServiceProvider
    {
        private TextDocument document;
        private Selection selection;

        public TextArea()
        {
            Caret = new Caret(this);
            TextView = new TextView();
            Document = new TextDocument();
        }

        public event EventHandler DocumentChanged;

        public TextDocument Document
        {
            get { return document; }
            set
            {
                if (document == value)
                    return;
                if (document != null)
                    document.Changed -= OnDocumentChanged;
                document = value;
                if (document != null)
                    document.Changed += OnDocumentChanged;
                TextView.Document = document;
                selection = null;
                Caret.Offset = 0;
                DocumentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Caret Caret { get; }
        public TextView TextView { get; }

        public Selection Selection
        {
            get { return selection ?? (selection = Selection.Create(this, Caret.Offset, Caret.Offset)); }
            set { selection = value; }
        }

        public void ClearSelection()
        {
            selection = null;
        }

        /// <summary>Puts the text in place of the selection (or at the caret) and moves the caret behind it.</summary>
        public void ReplaceSelection(string newText)
        {
            int start = Selection.IsEmpty ? Caret.Offset : Selection.SurroundingSegment.Offset;
            int length = Selection.IsEmpty ? 0 : Selection.Length;
            ClearSelection();
            Document.Replace(start, length, newText);
            Caret.Offset = start + newText.Length;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType.IsInstanceOfType(TextView))
                return TextView;
            if (serviceType.IsInstanceOfType(Document))
                return Document;
            return null;
        }

        private void OnDocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            selection = null;
            Caret.OnDocumentChanged(e);
        }
    }

    public sealed class Caret
    {
        private readonly TextArea textArea;
        private int offset;

        internal Caret(TextArea textArea)
        {
            this.textArea = textArea;
        }

        public event EventHandler PositionChanged;

        public bool IsVisible { get; private set; }

        public int Offset
        {
            get { return offset; }
            set
            {
                int length = textArea.Document != null ? textArea.Document.TextLength : 0;
                int clamped = Math.Max(0, Math.Min(value, length));
                if (clamped == offset)
                    return;
                offset = clamped;
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public TextLocation Location
        {
            get { return textArea.Document.GetLocation(offset); }
            set { Offset = textArea.Document.GetOffset(value); }
        }

        public TextViewPosition Position
        {
            get { return new TextViewPosition(Location); }
            set { Location = value.Location; }
        }

        public int Line
        {
            get { return Location.Line; }
            set { Location = new TextLocation(value, Column); }
        }

        public int Column
        {
            get { return Location.Column; }
            set { Location = new TextLocation(Line, value); }
        }

        /// <summary>Scrolls the caret into view: nothing to scroll here.</summary>
        public void BringCaretToView()
        {
        }

        public void Show()
        {
            IsVisible = true;
        }

        public void Hide()
        {
            IsVisible = false;
        }

        internal void OnDocumentChanged(DocumentChangeEventArgs e)
        {
            // A caret behind the change moves with the text; one inside the removed part goes to its start.
            int moved = offset;
            if (offset > e.Offset)
                moved = offset >= e.Offset + e.RemovalLength ? offset - e.RemovalLength + e.InsertionLength : e.Offset;
            Offset = moved;
        }
    }

    /// <summary>The selected text range (offsets in the text area's document).</summary>
    public abstract class Selection
    {
        protected Selection(TextArea textArea)
        {
            TextArea = textArea;
        }

        public TextArea TextArea { get; }
        public abstract ISegment SurroundingSegment { get; }
        public abstract TextViewPosition StartPosition { get; }
        public abstract TextViewPosition EndPosition { get; }
        public bool IsEmpty => Length == 0;
        public int Length => SurroundingSegment.Length;

        public static Selection Create(TextArea textArea, int startOffset, int endOffset)
        {
            return new SimpleSelection(textArea, startOffset, endOffset);
        }

        public bool Contains(int offset)
        {
            // An empty selection contains nothing; otherwise both ends count.
            return !IsEmpty && offset >= SurroundingSegment.Offset && offset <= SurroundingSegment.EndOffset;
        }

        public string GetText()
        {
            return IsEmpty ? "" : TextArea.Document.GetText(SurroundingSegment);
        }

        private sealed class Range : ISegment
        {
            public Range(int offset, int length)
            {
                Offset = offset;
                Length = length;
            }

            public int Offset { get; }
            public int Length { get; }
            public int EndOffset => Offset + Length;
        }

        private sealed class SimpleSelection : Selection
        {
            private readonly int start;
            private readonly int end;

            public SimpleSelection(TextArea textArea, int start, int end) : base(textArea)
            {
                int length = textArea.Document != null ? textArea.Document.TextLength : 0;
                this.start = Math.Max(0, Math.Min(start, length));
                this.end = Math.Max(0, Math.Min(end, length));
            }

            public override ISegment SurroundingSegment => new Range(Math.Min(start, end), Math.Abs(end - start));
            public override TextViewPosition StartPosition => new TextViewPosition(TextArea.Document.GetLocation(start));
            public override TextViewPosition EndPosition => new TextViewPosition(TextArea.Document.GetLocation(end));
        }
    }
}

namespace ICSharpCode.AvalonEdit.Rendering
{
    /// <summary>A displayed line; it starts at a document line.</summary>
    public sealed class VisualLine
    {
        internal VisualLine(DocumentLine firstDocumentLine)
        {
            FirstDocumentLine = firstDocumentLine;
        }

        public DocumentLine FirstDocumentLine { get; }
    }

    /// <summary>The view of the text; nothing is laid out or drawn here, so it has no visual lines.</summary>
    public sealed class TextView
    {
        private static readonly ReadOnlyCollection<VisualLine> NoLines = new ReadOnlyCollection<VisualLine>(new VisualLine[0]);

        public TextDocument Document { get; internal set; }
        public ReadOnlyCollection<VisualLine> VisualLines => NoLines;

        public event EventHandler VisualLinesChanged;

        public void Redraw()
        {
            VisualLinesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>The syntax highlighter a text area offers as a service (none here).</summary>
    public interface IHighlighter
    {
    }
}

namespace ICSharpCode.AvalonEdit.Folding
{
    /// <summary>A foldable range of the text.</summary>
    public sealed class FoldingSection
    {
        internal FoldingSection(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; internal set; }
        public int EndOffset { get; internal set; }
        public int Length => EndOffset - StartOffset;
        public bool IsFolded { get; set; }
        public string Title { get; set; }
        /// <summary>A section the user folds by hand only: "collapse all" leaves it open.</summary>
        public bool IsCollapsedManuallyOnly { get; set; }
    }

    /// <summary>The foldings of a document, ordered by start offset.</summary>
    public sealed class FoldingManager
    {
        private readonly List<FoldingSection> foldings = new List<FoldingSection>();

        public FoldingManager(TextDocument document)
        {
            Document = document;
        }

        public TextDocument Document { get; }
        public IEnumerable<FoldingSection> AllFoldings => foldings;

        public FoldingSection CreateFolding(int startOffset, int endOffset)
        {
            var section = new FoldingSection(startOffset, endOffset);
            int index = foldings.FindIndex(f => f.StartOffset > startOffset);
            foldings.Insert(index < 0 ? foldings.Count : index, section);
            return section;
        }

        public void RemoveFolding(FoldingSection section)
        {
            foldings.Remove(section);
        }

        public void Clear()
        {
            foldings.Clear();
        }

        /// <summary>The sections around the offset, outermost first.</summary>
        public ReadOnlyCollection<FoldingSection> GetFoldingsContaining(int offset)
        {
            return foldings.Where(f => f.StartOffset < offset && offset < f.EndOffset)
                .OrderBy(f => f.StartOffset).ThenByDescending(f => f.EndOffset).ToList().AsReadOnly();
        }
    }
}
