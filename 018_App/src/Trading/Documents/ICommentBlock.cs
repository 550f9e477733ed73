/*
 * Writes comments, directives and blank lines at an indent, each of which can be forced into the
 * previous block, with Clear, Flush, read-only text and an enabled flag.
 */
namespace Trading.Documents
{
	public interface ICommentBlock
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

		bool IsEnabled
		{
			set;
			get;
		}

		void Clear();

		void Flush();

		void WriteComment(Trading.Parser.wf comment, bool forceWriteInPreviousBlock);

		void WriteDirective(Trading.Parser.wk directive, bool forceWriteInPreviousBlock);

		void WriteBlank(bool forceWriteInPreviousBlock);
	}
}
