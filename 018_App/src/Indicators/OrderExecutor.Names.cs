using Connections;
using OrderDetailsMessage = App.Messages.OrderDetailsMessage;

namespace Indicators
{
	public partial class OrderExecutor
	{
		/// <summary>Sends a position's close request (= ClosePositionOnVendor), as the positions panel names it.</summary>
		public OrderResult PlaceCloseOrder(OrderDetailsMessage closePositionMessage) => ClosePositionOnVendor(closePositionMessage);
	}
}
