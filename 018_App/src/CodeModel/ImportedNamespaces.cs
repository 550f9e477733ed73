// Namespaces of the editor library the code model's files import and take no type from.
namespace ICSharpCode.TextEditor { }
namespace ICSharpCode.TextEditor.Document { }
