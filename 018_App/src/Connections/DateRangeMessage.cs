/*
 * DateRange message holding two DateTime bounds fixed by the constructor through private setters;
 * the constructor stores them as given, without checking their order or Kind.
 */
using System;

namespace Connections
{
	public class DateRangeMessage : TerminalMessage
	{
		private DateTime fromUtc;

		private DateTime toUtc;

		public override MessageType2 Code => MessageType2.DateRange;

		public DateTime FromUtc
		{
			get
			{
				return fromUtc;
			}
			private set
			{
				fromUtc = value;
			}
		}

		public DateTime ToUtc
		{
			get
			{
				return toUtc;
			}
			private set
			{
				toUtc = value;
			}
		}

		public DateRangeMessage(DateTime fromUtc, DateTime toUtc)
		{
			FromUtc = fromUtc;
			ToUtc = toUtc;
		}
	}
}
