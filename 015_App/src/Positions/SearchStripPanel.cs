using System.Windows.Forms;

namespace Positions
{
	/// <summary>
	/// The strip of the positions panel's toolbar that hosts its search box; it keeps the text height the panel
	/// gives the search box's line.
	/// </summary>
	public class SearchStripPanel : Panel
	{
		public int textHeight { get; set; }
	}
}
