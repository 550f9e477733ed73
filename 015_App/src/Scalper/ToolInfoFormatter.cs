using System.Drawing;

namespace Scalper
{
	/// <summary>
	/// What the scalper's visual trading tools show beside a dragged order: the profit or loss of
	/// the order or position at the dragged price, and the background of the popup note drawn over
	/// the ladder (white text on the theme's grey visual-trading label).
	/// </summary>
	public static class ToolInfoFormatter
	{

		/// <summary>
		/// The back of the popup note (for example the invalid-price note under the cursor),
		/// taken from the current theme each time it is read.
		/// </summary>
		public static Brush PopupLabelBackground
		{
			get { return AppContext2.Instance.ThemeColors.Brushes.ChartVisualTradingGrayBackDefaultBrush; }
		}
	}
}
