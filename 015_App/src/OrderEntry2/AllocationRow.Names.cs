using com.TalnoNor.Trading.controls.element;
using System.Drawing;

namespace OrderEntry2
{
	/// <summary>
	/// The status bar's sizes, brushes and hovered panel under the names its panels read them by.
	/// </summary>
	public partial class StatusBarControl
	{
		// The panels' height and the y of their text (the bar's padding above the text).
		internal static int mineHeight => panelHeight;

		internal static int TextTopPadding => panelPadding;

		// The height left between the top and bottom padding.
		internal static int ContentHeight => panelHeight - 2 * panelPadding;

		// Deal-ticket titles: normal, rejected, trading idea, and entitlement products (the default ticket).
		internal static Brush activeTitleBrush => dealTicketTitleHoverBrush;

		internal static Brush inactiveTitleBrush => dealTicketTitleBrush;

		internal static Brush activeErrorBrush => rejectTitleHoverBrush;

		internal static Brush inactiveErrorBrush => rejectTitleBrush;

		internal static Brush activeTextBrush2 => tradingIdeaTitleHoverBrush;

		internal static Brush inactiveTextBrush2 => tradingIdeaTitleBrush;

		internal static Brush defaultTitleBrush => entitlementProductTitleBrush;

		// A ticket message is drawn on the bar's own background.
		internal static Brush bgErrorColorBrush => backgroundBrush;

		internal NewStatusBarPanelBase CurrentItemHovered => hoveredPanel;

		// Where the deal-ticket and trading-idea panels last drew their message.
		internal Rectangle itemBorders;

		internal Rectangle ideasItemBorders;
	}
}
