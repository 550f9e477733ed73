using System.Windows.Forms;

namespace Scalper
{
	public partial class ScalperControl
	{
		/// <summary>
		/// The cursor over a working-order row the click cancels (the depth grid shows it there while trading
		/// from the grid is on): the ladder's close cursor, the hand until the cursors are loaded.
		/// </summary>
		public static Cursor ButtonsCursor
		{
			get { return closeCursor ?? Cursors.Hand; }
		}
	}
}
