using System.Windows.Forms;

namespace App.Panels
{
	/// <summary>
	/// The strip at the bottom of the report panel that holds its status line (a panel sized to what it holds).
	/// </summary>
	public class TradeSplitContainer : Panel
	{
		public TradeSplitContainer()
		{
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
		}
	}
}
