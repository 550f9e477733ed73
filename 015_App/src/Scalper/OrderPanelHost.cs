using System.Windows.Forms;

namespace Scalper
{
	/// <summary>The strip at the ladder's side that holds the embedded order entry (BuildPanel docks it right).</summary>
	public class OrderPanelHost : Panel
	{
	}
}
