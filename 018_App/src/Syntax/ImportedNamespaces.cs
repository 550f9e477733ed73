// The syntax tree's namespace on its own: 015 BuilderPanels/EditorPanel.cs imports it for the editor's
// syntaxes (SyntaxRegistry.cs, SyntaxInfo.cs) and none of the parser's types, so it stands even while
// Analyzer.cs and IVisitor.cs (the parser contract and its visitor over the Layout nodes) do not compile.
namespace Syntax { }
