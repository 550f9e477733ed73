/*
 * Read-only line data: a start offset, a length and the text.
 */
namespace Trading.Text
{
	public interface ITextLine
	{
		int Offset
		{
			get;
		}

		int Length
		{
			get;
		}

		string Text
		{
			get;
		}

	}
}
