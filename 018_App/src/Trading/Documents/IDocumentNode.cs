/*
 * Visitable document node with a name, owner, content and comment block, raising Opened and Closed
 * with an IVisualNode.
 */
using System;

namespace Trading.Documents
{
	public interface IDocumentNode : Trading.Parser.IAstVisitor
	{
		event Action<Visuals.IVisualNode> Opened;

		event Action<Visuals.IVisualNode> Closed;

		string Name
		{
			get;
		}

		Trading.Editor.yi Owner
		{
			get;
		}

		xk Content
		{
			get;
		}

		ICommentBlock CommentBlock
		{
			get;
		}									
	}
}
