using com.TalnoNor.Trading.util;

namespace Positions
{
	/// <summary>
	/// What a quick SL/TP menu entry asks of its panel: modify the selected orders' or positions' SL and/or TP
	/// (by group, or the product type / quantity), as the quick path with this offset in ticks (0 removes the
	/// leg), coming from this place, with the modify screen's field to focus.
	/// </summary>
	public delegate void OrderActionCallback(bool isSLselected, bool isTPselected, bool isProductTypeQtySelected, bool isByGroup, bool isQuickSLTP, double offset, PlacedFrom inModifyFromScreen, string focusControl);
}
