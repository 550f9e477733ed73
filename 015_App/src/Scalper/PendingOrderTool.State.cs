namespace Scalper
{
	/// <summary>
	/// The state of a pending (SL, TP, stop-limit) order tool, declared nowhere and set in PendingOrderTool.cs and its
	/// subclasses: the order or position it belongs to (the parent its constructor takes), the price it is being
	/// dragged to (NaN while no drag is on), its drag switches and whether its modify request is on its way. The stop
	/// cells name the parent parentPosition and their own order (OrderTool's Order) stopOrder.
	/// </summary>
	internal abstract partial class PendingOrderTool
	{
		protected OrderTypes.PositionBase parentOrder;
		internal double pendingPrice;
		internal bool isBusy;
		// Lets the tool be dragged whatever the modify checks say (off unless set).
		internal bool isDraggableOverride;
		// A drag of it skips the new-price check and always moves with the stop-loss tool (off unless set).
		internal bool alwaysDragWithStopLossTool;
		// The price the tool was last put back at (its valid price, after the order it hangs on has moved).
		internal double OriginalPrice { get; set; }
		// Marks a tool made for an SL/TP level that does not exist yet.
		internal bool IsNew { get; set; }
	}
}
