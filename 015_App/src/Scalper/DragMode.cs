namespace Scalper
{
	/// <summary>
	/// What a mouse drag on the scalper moves, set when the button goes down: nothing, the context
	/// menu, the ladder itself, the volume profile's width, the information bar, the orders of a
	/// price level, or a position's entry price.
	/// </summary>
	public enum DragMode
	{
		None = 0,
		ContextMenu,
		Drag,
		VolumeProfileDrag,
		InformationBar,
		Orders,
		EntryPrice,
	}
}
