using System.Drawing;

namespace AccountSelection
{
	/// <summary>
	/// A font family as an item of the font selector's list (the combo shows the family's name beside it).
	/// </summary>
	public class FontView
	{
		public FontView(FontFamily family)
		{
			Family = family;
		}

		public FontFamily Family { get; }

		public override string ToString()
		{
			return Family?.Name ?? string.Empty;
		}
	}
}
