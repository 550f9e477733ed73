namespace Scalper
{
	/// <summary>
	/// Called with an order the scalper's modification task drops without sending it (it moved across the market):
	/// the scalper takes it off its pending modifications (RemovePendingOrder). The pieces that start the task pass
	/// it as PendingOrderCallback (.4) and OrderRemovedCallback (.7); the task casts its argument to this type.
	/// </summary>
	public delegate void RemoveOrderCallback(OrderTypes.PositionBase order);
}
