using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AdvancedControls;

namespace TableItems
{
	/// <summary>
	/// Layout services for the order panels' parameter areas. RegisterRefresh ties a panel to the callback that
	/// fills it: each time the panel is shown again its content is rebuilt by that callback (one callback a panel;
	/// a later registration replaces the earlier one).
	/// </summary>
	public static partial class AdvancedLayoutHelper
	{
		private static readonly ConditionalWeakTable<Control, RefreshHandler> refreshHandlers = new ConditionalWeakTable<Control, RefreshHandler>();

		public static void RegisterRefresh(Control panel, RefreshHandler handler)
		{
			if (panel == null)
				return;
			RefreshHandler previous;
			if (refreshHandlers.TryGetValue(panel, out previous))
			{
				refreshHandlers.Remove(panel);
			}
			else
			{
				panel.VisibleChanged += (sender, e) =>
				{
					RefreshHandler current;
					if (panel.Visible && refreshHandlers.TryGetValue(panel, out current) && current != null)
						current();
				};
			}
			refreshHandlers.Add(panel, handler);
		}
	}
}
