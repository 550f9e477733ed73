/*
 * Resolves code at a caret position from a file name plus its full text, giving completion items
 * as a non-generic ArrayList or one expression's resolve result.
 */
using System.Collections;
using ICSharpCode.SharpDevelop.Dom;

namespace CodeModel
{
    public interface IResolverService
    {
        ArrayList GetCompletionItems(int caretLine, int caretColumn, string fileName, string fileContent, ExpressionContextInfo context);
        ResolveResultInfo ResolveExpression(ExpressionResultInfo expressionResult, int caretLineNumber, int caretColumn, string fileName, string fileContent);
    }
}
