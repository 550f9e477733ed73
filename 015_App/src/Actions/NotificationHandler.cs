namespace Actions
{
	/// <summary>
	/// A symbol lookup's change notice (InstrumentSelector: the selection changed, the loading state changed); the
	/// listener reads the new state from the lookup.
	/// </summary>
	public delegate void NotificationHandler();
}
