namespace Scalper
{
	/// <summary>
	/// Which order of a price level a click cancels or a drag moves when the level holds several
	/// (the settings' "comboCancelPopType" / "comboReplacePopType": 0 LIFO, 1 FIFO). None, the default,
	/// takes the newest order (LIFO); FIFO takes the oldest.
	/// </summary>
	public enum CancelPopType
	{
		None = 0,
		FIFO = 1,
	}
}
