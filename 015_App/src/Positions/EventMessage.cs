namespace Positions
{
	/// <summary>
	/// An event of the event log as it is sent to the message window: its title (the translated action), its
	/// lines (one text, or name/value pairs built from the event's description items) and the instrument
	/// the event names, if the instrument cache knows it.
	/// </summary>
	public class EventMessage
	{
		public string Title { get; set; }

		public string[][] Lines { get; set; }

		public IInstrument Instrument { get; set; }
	}
}
