using System;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry2
{
	/// <summary>
	/// The period selector's state: whether it offers the additional periods, the period chosen,
	/// the last custom range, whether the range picker resizes itself, the control it serves and the
	/// actions button's images.
	/// </summary>
	partial class NewTradeSelector
	{
		private bool showAdditionalItems;
		private string selectedPeriodKey;
		private DateTime rangeFrom;
		private DateTime rangeTo;
		private bool autoResizeRange;
		private Control hostControl;
		private static Bitmap actionsBitmap;
		private static Bitmap actionsHoveredBitmap;
	}
}
