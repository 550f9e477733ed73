/// <summary>
/// The tables' text highlighting under the name the trees call it by (a piece of its own: it
/// reaches the quick table's painting, so the rest of the class does not depend on the table).
/// </summary>
public partial class AppContext2
{
	/// <summary>A text drawn with the occurrences of the searched text highlighted.</summary>
	public static void DrawHighlightedText(System.Drawing.Graphics gr, System.Drawing.Brush back, System.Drawing.Brush fore, string text, string search, System.Drawing.Font font, System.Drawing.Rectangle rect, System.Drawing.StringFormat format, bool ignoreCase)
	{
		global::QuickTableControls.QuickTable.HighlightMatches(gr, back, fore, text, search, font, rect, format, ignoreCase);
	}
}
