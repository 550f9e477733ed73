// The syntax tree's namespace on its own: 015 BuilderPanels/EditorPanel.cs imports it and uses none of
// its types, so it stands even while Analyzer.cs and IVisitor.cs (the parser contract and its visitor
// over the Layout nodes) do not compile.
namespace Syntax { }
