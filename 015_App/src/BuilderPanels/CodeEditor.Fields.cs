using System.Collections.Generic;
using System.Windows.Documents;
using ICSharpCode.AvalonEdit.Document;
using BuilderCore;
using CodeEditing;

namespace BuilderPanels
{
    using IBuildModule = App.Scripting.ScriptModule2;
    partial class CodeEditor
    {
        private bool isEnabled;
        private IBuildModule activeDocument;
        private CompletionProvider completionProvider;
    }
}
