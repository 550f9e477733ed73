/*
 * Visitable element exposing an owner, name, content, children and an ICommentNode comment block.
 */
namespace Trading.Documents.Model
{
	public interface IDocumentElement : Syntax.IVisitor
	{
		agz Owner
		{
			get;
		}

		string Name
		{
			get;
		}

		cx.aho Content
		{
			get;
		}

		agr Children
		{
			get;
		}

		ICommentNode CommentBlock
		{
			get;
		}
											
	}
}
