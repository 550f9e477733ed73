using System;
using System.Collections.Generic;
using System.Text;
using EditorAdapters;
using ICSharpCode.AvalonEdit.Document;

namespace CodeEditing
{
    /// <summary>
    /// The script editor's code actions: commenting the selected lines in or out with "//", and laying the text out
    /// by its braces (one indent of four spaces a level).
    /// </summary>
    public class CodeActionProvider : ICodeFormatter
    {
        private const string CommentMark = "//";
        private const string Indent = "    ";

        /// <summary>Comments (true) or uncomments (false) the lines of the selection, or the caret's line.</summary>
        public void ToggleComment(CodeEditorBase editor, bool comment)
        {
            var document = editor.Document;
            var area = editor.TextArea;
            int start = area.Selection.IsEmpty ? area.Caret.Offset : area.Selection.SurroundingSegment.Offset;
            int end = area.Selection.IsEmpty ? area.Caret.Offset : area.Selection.SurroundingSegment.EndOffset;
            int firstLine = document.GetLineByOffset(start).LineNumber;
            int lastLine = document.GetLineByOffset(end).LineNumber;
            // Bottom up, so the offsets of the lines still to do stay as they are.
            for (int number = lastLine; number >= firstLine; number--)
            {
                var line = document.GetLineByNumber(number);
                string text = document.GetText(line);
                int indent = text.Length - text.TrimStart().Length;
                if (indent == text.Length)
                    continue;
                if (comment)
                    document.Insert(line.Offset + indent, CommentMark);
                else if (text.Substring(indent).StartsWith(CommentMark, StringComparison.Ordinal))
                    document.Remove(line.Offset + indent, CommentMark.Length);
            }
        }

        public void FormatDocument(CodeEditorBase editor)
        {
            var document = editor.Document;
            var result = new StringBuilder();
            int depth = 0;
            for (int number = 1; number <= document.LineCount; number++)
            {
                var line = document.GetLineByNumber(number);
                string text = document.GetText(line).Trim();
                int level = text.StartsWith("}", StringComparison.Ordinal) ? Math.Max(0, depth - 1) : depth;
                if (text.Length > 0)
                    for (int i = 0; i < level; i++)
                        result.Append(Indent);
                result.Append(text);
                if (number < document.LineCount)
                    result.Append(document.GetText(line.EndOffset, line.DelimiterLength));
                foreach (char c in text)
                {
                    if (c == '{')
                        depth++;
                    else if (c == '}')
                        depth = Math.Max(0, depth - 1);
                }
            }
            string formatted = result.ToString();
            if (formatted != document.Text)
            {
                int caret = editor.TextArea.Caret.Offset;
                document.Replace(0, document.TextLength, formatted);
                editor.TextArea.Caret.Offset = Math.Min(caret, document.TextLength);
            }
        }
    }
}
