// Stand-in for the AvalonEdit text editor library (namespaces ICSharpCode.AvalonEdit.*), which no package serves
// for WPF: the script editor (015 BuilderPanels/CodeEditor.cs, EditorPanel.cs, EditorsPanel.cs) is built on its
// TextEditor. Only what the program calls, in plain form: the document holds the text, its lines, an undo stack
// and change events; the caret, selection and foldings are kept as offsets. Nothing is drawn: the text view has
// no visual lines, and WPF itself does not run under Mono.
// This file: the document (text, lines, positions, changes, undo) and the caret movement helpers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows.Documents;
using ICSharpCode.NRefactory.Editor;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A position in the document: line and column, both one-based.</summary>
    public struct TextLocation
    {
        public static readonly TextLocation Empty = new TextLocation(0, 0);

        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
        public bool IsEmpty => Line <= 0;

        public override string ToString() => "(Line " + Line + ", Col " + Column + ")";
    }

    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    /// <summary>A line of the document; Length excludes the line break, TotalLength includes it.</summary>
    public sealed class DocumentLine : ISegment
    {
        internal DocumentLine(int lineNumber, int offset, int length, int delimiterLength)
        {
            LineNumber = lineNumber;
            Offset = offset;
            Length = length;
            DelimiterLength = delimiterLength;
        }

        public int LineNumber { get; }
        public int Offset { get; }
        public int Length { get; }
        public int DelimiterLength { get; }
        public int TotalLength => Length + DelimiterLength;
        public int EndOffset => Offset + Length;
        /// <summary>Set when an edit replaced the document's lines; a fresh line is got from the document.</summary>
        public bool IsDeleted { get; internal set; }
    }

    public class DocumentChangeEventArgs : EventArgs
    {
        public DocumentChangeEventArgs(int offset, string removedText, string insertedText)
        {
            Offset = offset;
            RemovedText = removedText ?? "";
            InsertedText = insertedText ?? "";
        }

        public int Offset { get; }
        public string RemovedText { get; }
        public string InsertedText { get; }
        public int RemovalLength => RemovedText.Length;
        public int InsertionLength => InsertedText.Length;
    }

    /// <summary>The document's undo history: every change, undone and redone in order.</summary>
    public sealed class UndoStack
    {
        private readonly TextDocument document;
        private readonly List<DocumentChangeEventArgs> undo = new List<DocumentChangeEventArgs>();
        private readonly List<DocumentChangeEventArgs> redo = new List<DocumentChangeEventArgs>();
        private bool replaying;

        internal UndoStack(TextDocument document)
        {
            this.document = document;
        }

        public bool CanUndo => undo.Count > 0;
        public bool CanRedo => redo.Count > 0;

        public void Undo()
        {
            if (!CanUndo)
                return;
            var change = undo[undo.Count - 1];
            undo.RemoveAt(undo.Count - 1);
            Replay(change.Offset, change.InsertionLength, change.RemovedText);
            redo.Add(change);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            var change = redo[redo.Count - 1];
            redo.RemoveAt(redo.Count - 1);
            Replay(change.Offset, change.RemovalLength, change.InsertedText);
            undo.Add(change);
        }

        public void ClearAll()
        {
            undo.Clear();
            redo.Clear();
        }

        private void Replay(int offset, int length, string text)
        {
            replaying = true;
            try { document.Replace(offset, length, text); }
            finally { replaying = false; }
        }

        internal void Push(DocumentChangeEventArgs change)
        {
            if (replaying)
                return;
            undo.Add(change);
            redo.Clear();
        }
    }

    public class TextDocument : IDocument
    {
        private readonly StringBuilder text = new StringBuilder();
        private List<DocumentLine> lines;

        public TextDocument()
        {
            UndoStack = new UndoStack(this);
            BuildLines();
        }

        public TextDocument(string initialText) : this()
        {
            text.Append(initialText ?? "");
            BuildLines();
        }

        public event EventHandler<DocumentChangeEventArgs> Changing;
        public event EventHandler<DocumentChangeEventArgs> Changed;
        public event EventHandler TextChanged;

        public string FileName { get; set; }
        public UndoStack UndoStack { get; }

        public string Text
        {
            get { return text.ToString(); }
            set
            {
                Replace(0, text.Length, value ?? "");
                UndoStack.ClearAll();
            }
        }

        public int TextLength => text.Length;
        public int LineCount => lines.Count;
        public IList<DocumentLine> Lines => new ReadOnlyCollection<DocumentLine>(lines);

        public char GetCharAt(int offset)
        {
            if (offset < 0 || offset >= text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));
            return text[offset];
        }

        public string GetText(int offset, int length)
        {
            if (offset < 0 || length < 0 || offset + length > text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));
            return text.ToString(offset, length);
        }

        public string GetText(ISegment segment) => GetText(segment.Offset, segment.Length);

        public DocumentLine GetLineByNumber(int number)
        {
            if (number < 1 || number > lines.Count)
                throw new ArgumentOutOfRangeException(nameof(number));
            return lines[number - 1];
        }

        public DocumentLine GetLineByOffset(int offset)
        {
            if (offset < 0 || offset > text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));
            int low = 0, high = lines.Count - 1;
            while (low < high)
            {
                int mid = (low + high + 1) / 2;
                if (lines[mid].Offset <= offset)
                    low = mid;
                else
                    high = mid - 1;
            }
            return lines[low];
        }

        /// <summary>The offset of a line and column; a column past the line's end gives the line's end.</summary>
        public int GetOffset(int line, int column)
        {
            var documentLine = GetLineByNumber(Math.Max(1, Math.Min(line, lines.Count)));
            if (column <= 0)
                return documentLine.Offset;
            return documentLine.Offset + Math.Min(column - 1, documentLine.Length);
        }

        public int GetOffset(TextLocation location) => GetOffset(location.Line, location.Column);

        public TextLocation GetLocation(int offset)
        {
            var line = GetLineByOffset(offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        public void Insert(int offset, string newText) => Replace(offset, 0, newText);

        public void Remove(int offset, int length) => Replace(offset, length, "");

        public void Replace(int offset, int length, string newText)
        {
            if (offset < 0 || length < 0 || offset + length > text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));
            newText = newText ?? "";
            var change = new DocumentChangeEventArgs(offset, text.ToString(offset, length), newText);
            Changing?.Invoke(this, change);
            text.Remove(offset, length);
            text.Insert(offset, newText);
            BuildLines();
            UndoStack.Push(change);
            Changed?.Invoke(this, change);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void BuildLines()
        {
            if (lines != null)
                foreach (var old in lines)
                    old.IsDeleted = true;
            var list = new List<DocumentLine>();
            int start = 0, i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\r' || c == '\n')
                {
                    int delimiter = (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ? 2 : 1;
                    list.Add(new DocumentLine(list.Count + 1, start, i - start, delimiter));
                    i += delimiter;
                    start = i;
                }
                else
                    i++;
            }
            list.Add(new DocumentLine(list.Count + 1, start, text.Length - start, 0));
            lines = list;
        }
    }

    public enum CaretPositioningMode
    {
        Normal,
        WordBorder,
        WordStart,
        WordStartOrSymbol,
        WordBorderOrSymbol,
        EveryCodepoint
    }

    public static class TextUtilities
    {
        private enum CharClass { Whitespace, LineBreak, Identifier, Other }

        private static CharClass Classify(char c)
        {
            if (c == '\r' || c == '\n')
                return CharClass.LineBreak;
            if (char.IsWhiteSpace(c))
                return CharClass.Whitespace;
            if (char.IsLetterOrDigit(c) || c == '_')
                return CharClass.Identifier;
            return CharClass.Other;
        }

        /// <summary>
        /// The next caret stop from offset in the direction: a character (Normal/EveryCodepoint), or the start
        /// or border of a word, symbols counting as words in the ...OrSymbol modes; the document's edges are
        /// stops too. -1 when the offset is already at the edge it moves towards.
        /// </summary>
        public static int GetNextCaretPosition(ITextSource textSource, int offset, LogicalDirection direction, CaretPositioningMode mode)
        {
            int length = textSource.TextLength;
            int step = direction == LogicalDirection.Forward ? 1 : -1;
            if (mode == CaretPositioningMode.Normal || mode == CaretPositioningMode.EveryCodepoint)
            {
                int next = offset + step;
                return next < 0 || next > length ? -1 : next;
            }
            bool symbolsAreWords = mode == CaretPositioningMode.WordStartOrSymbol || mode == CaretPositioningMode.WordBorderOrSymbol;
            bool bordersStop = mode == CaretPositioningMode.WordBorder || mode == CaretPositioningMode.WordBorderOrSymbol;
            for (int pos = offset + step; pos >= 0 && pos <= length; pos += step)
            {
                CharClass before = pos > 0 ? Classify(textSource.GetCharAt(pos - 1)) : CharClass.LineBreak;
                CharClass after = pos < length ? Classify(textSource.GetCharAt(pos)) : CharClass.LineBreak;
                bool wordAfter = after == CharClass.Identifier || (symbolsAreWords && after == CharClass.Other);
                bool wordBefore = before == CharClass.Identifier || (symbolsAreWords && before == CharClass.Other);
                bool isStart = wordAfter && (before != after || !wordBefore);
                bool isEnd = wordBefore && (before != after || !wordAfter);
                if (isStart || (bordersStop && isEnd))
                    return pos;
                if (pos == 0 || pos == length)
                    return pos;
            }
            return -1;
        }

        /// <summary>The identifier the offset stands in or just after; null when there is none.</summary>
        public static string FindWordByOffset(ITextSource textSource, int offset)
        {
            if (offset < 0 || offset > textSource.TextLength)
                return null;
            int start = offset, end = offset;
            while (start > 0 && Classify(textSource.GetCharAt(start - 1)) == CharClass.Identifier)
                start--;
            while (end < textSource.TextLength && Classify(textSource.GetCharAt(end)) == CharClass.Identifier)
                end++;
            return end > start ? textSource.GetText(start, end - start) : null;
        }
    }
}
