/*
 * Notification message with a title, a body, a read flag and an optional millisecond timestamp,
 * all settable; IsRead starts false and the timestamp starts null.
 */
namespace Connections
{
	public class NotificationMessage : TerminalMessage
	{
		private string title;

		private bool isRead;

		/// <summary>
		/// Nullable, so a missing timestamp is not mistaken for zero milliseconds.
		/// </summary>
		private long? timestampMs;

		private string body;

		public override MessageType2 Code => MessageType2.Notification;

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}

		public bool IsRead
		{
			get
			{
				return isRead;
			}
			set
			{
				isRead = value;
			}
		}

		public long? TimestampMs
		{
			get
			{
				return timestampMs;
			}
			set
			{
				timestampMs = value;
			}
		}

		public string Body
		{
			get
			{
				return body;
			}
			set
			{
				body = value;
			}
		}

		public NotificationMessage()
		{
		}
	}
}
