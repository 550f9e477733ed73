/*
 * Finds an expression, or its full extent, in text at a character offset, and reduces an
 * expression string.
 */
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;

namespace CodeModel
{
    public interface IExpressionFinder
    {
        ExpressionResultInfo FindFullExpression(string text, int offset);
        ExpressionResultInfo FindExpression(string text, int offset);
        string ReduceExpression(string expression);
    }
}
