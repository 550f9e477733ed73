namespace OrderEntry2
{
	/// <summary>The state an event of the event journal is recorded with.</summary>
	public enum EventStatus
	{
		Normal,
		Error
	}
}
