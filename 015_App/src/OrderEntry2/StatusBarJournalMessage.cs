using System;

namespace OrderEntry2
{
	/// <summary>
	/// An event the status bar writes to the session's event journal (its log entry): the application as the source,
	/// the ticket's header as the action and its text as the description, and the event kind (its status is the log entry's Status).
	/// </summary>
	public class StatusBarJournalMessage : OrderTypes.LogEntry
	{
		public StatusBarJournalMessage(string source, string header, string text, OrderTypes.QuoteField2 kind, bool hidden)
			: base(DateTime.Now, header, text, kind)
		{
			Source = source;
			IsHidden = hidden;
		}

		public string Source { get; }

		/// <summary>The entry is kept out of the journal's list (not shown to the user).</summary>
		public bool IsHidden { get; }
	}
}
