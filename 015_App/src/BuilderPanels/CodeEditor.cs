/*
 * Part of the code editor that tracks the script module being edited, installs a completion
 * provider, and reads or deletes text behind the caret. The word helpers walk backward from the
 * caret offset by word-start caret stops, clamping a negative stop to 0, the document start,
 * before using it as a text offset.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using ICSharpCode.AvalonEdit.Document;
using BuilderCore;
using CodeEditing;

namespace BuilderPanels
{
    using BuildModule = App.Scripting.ProjectModule;
    using IBuildModule = App.Scripting.ScriptModule2;
    partial class CodeEditor : CodeEditorBase
    {
        /// <summary>
        /// Setting a module also pushes its file name to the base editor; setting null only clears
        /// the field and leaves the base file name as it was.
        /// </summary>
        internal IBuildModule ActiveDocument
        {
            get
            {
                return activeDocument;
            }
            set
            {
                activeDocument = value;
                if (activeDocument != null)
                {
                    base.SetFileName(((BuildModule)activeDocument).FileName);
                }
            }
        }
        internal bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
            }
        }
        internal CodeEditor()
        {
            isEnabled = (true);

            // The provider is kept in a field as well as handed to the base editor.
            completionProvider = new CompletionProvider();
            base.SetCompletionProvider(completionProvider);
        }

        internal string GetPrecedingUnit()
        {
            int pos = TextUtilities.GetNextCaretPosition((global::ICSharpCode.NRefactory.Editor.ITextSource)Document, TextArea.Caret.Offset, LogicalDirection.Backward, CaretPositioningMode.WordStart);
            if (pos < 0) pos = 0;
            return Document.GetText(pos, TextArea.Caret.Offset - pos);
        }
        internal string GetPrecedingUnits()
        {
            int wordStart = TextUtilities.GetNextCaretPosition((global::ICSharpCode.NRefactory.Editor.ITextSource)Document, TextArea.Caret.Offset, LogicalDirection.Backward, CaretPositioningMode.WordStart);
            // Two more backward steps give the start of the word before the caret's word and of
            // the one before that, and the text between them is returned, so for "foo bar baz"
            // with the caret at 11 the stops 8, 4 and 0 yield "foo ".
            int sub_wordStart = TextUtilities.GetNextCaretPosition((global::ICSharpCode.NRefactory.Editor.ITextSource)Document, wordStart, LogicalDirection.Backward, CaretPositioningMode.WordStart);
            int lastWordStart = TextUtilities.GetNextCaretPosition((global::ICSharpCode.NRefactory.Editor.ITextSource)Document, sub_wordStart, LogicalDirection.Backward, CaretPositioningMode.WordStart);
            if (sub_wordStart < 0) sub_wordStart = 0;
            if (lastWordStart < 0) lastWordStart = 0;
            return Document.GetText(lastWordStart, sub_wordStart - lastWordStart);
        }
        internal char GetCharBeforeCaret()
        {
            return Document.GetCharAt(TextArea.Caret.Offset - 1);
        }
        /// <summary>
        /// Deletes from the preceding word start up to the caret and returns that start offset.
        /// </summary>
        private int RemovePrecedingUnit()
        {
            int pos = TextUtilities.GetNextCaretPosition((global::ICSharpCode.NRefactory.Editor.ITextSource)Document, TextArea.Caret.Offset, LogicalDirection.Backward, CaretPositioningMode.WordStart);
            if (pos < 0) pos = 0;
            Document.Remove(pos, TextArea.Caret.Offset - pos);
            return pos;
        }

        internal void PeekPrecedingUnit()
        {
            GetPrecedingUnit();
        }
    }
}
