using System.Windows.Forms;

namespace Positions
{
	/// <summary>
	/// The strip that holds the positions panel's command buttons and scrolls them when they do not fit; the
	/// panel hides its scroller in the static button mode.
	/// </summary>
	public class ButtonScrollPanel : Panel
	{
	}
}
