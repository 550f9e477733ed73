namespace OrderEntry2
{
	/// <summary>One line of a status bar tooltip (a header or text line of a rejected order's ticket).</summary>
	public class TooltipLine
	{
		public TooltipLine(string text)
		{
			Text = text;
		}

		public string Text { get; }

		public override string ToString() => Text;
	}
}
