/*
 * Line-indexed text store with character offsets: insert, remove, read characters and lines,
 * clear, and bracket edits with BeginUpdate and EndUpdate.
 */
namespace Trading.Text
{
	public interface ITextBuffer
	{
		int LineCount
		{
			get;
		}

		int Length
		{
			get;
		}

		ITextLine GetLine(int lineNumber);

		int GetOffset(int line, int column);

		void Insert(int offset, string text);

		void Remove(int offset, int length);

		char GetCharAt(int offset);

		void BeginUpdate();

		void EndUpdate();

		void Clear();																				
	}
}
