/*
 * Same members as ICommentBlock except IsEnabled, but taking Syntax.aft comments and Syntax.afy
 * directives.
 */
namespace Trading.Documents.Model
{
	public interface ICommentNode
	{
		int Indent
		{
			set;
			get;
		}

		string Text
		{
			get;
		}

		void Clear();

		void Flush();

		void WriteComment(Syntax.aft comment, bool forceWriteInPreviousBlock);

		void WriteDirective(Syntax.afy directive, bool forceWriteInPreviousBlock);

		void WriteBlank(bool forceWriteInPreviousBlock);
	}
}
