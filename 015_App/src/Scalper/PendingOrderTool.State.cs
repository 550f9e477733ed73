namespace Scalper
{
	/// <summary>
	/// The state of a pending (SL, TP, stop-limit) order tool, declared nowhere and set in PendingOrderTool.cs and its
	/// subclasses: the order or position it belongs to (the parent its constructor takes), the price it is being
	/// dragged to (NaN while no drag is on), whether it may be dragged past the modify checks and whether its modify request is on its way. The stop cells name the
	/// parent parentPosition and their own order (OrderTool's Order) stopOrder.
	/// </summary>
	internal abstract partial class PendingOrderTool
	{
		protected BaseOrderPosition parentOrder;
		internal double pendingPrice;
		internal bool isBusy;
		// Lets the tool be dragged whatever the modify checks say (off unless set).
		internal bool isDraggableOverride;
		// The price the tool was last put back at (set when a declined drag returns it to its valid price).
		internal double OriginalPrice { get; set; }

		// The mouse-trading renderer sets the drag price as DragPrice.
		internal double DragPrice
		{
			get { return pendingPrice; }
			set { pendingPrice = value; }
		}

		protected BaseOrderPosition parentPosition
		{
			get { return parentOrder; }
			set { parentOrder = value; }
		}
		protected Order stopOrder => Order;
	}
}
