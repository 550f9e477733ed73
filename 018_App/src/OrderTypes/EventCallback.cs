namespace OrderTypes
{
	/// <summary>
	/// Receives an entry added to the event log (EventLogger.EntryAdded).
	/// </summary>
	public delegate void EventCallback(LogEntry entry);
}
