/*
 * HistoryRange request with an optional long record id, a byte level (0 to 255) and start and end
 * DateTimes, all publicly settable with no range checks.
 */
using System;

namespace Connections
{
	public class HistoryRangeRequest : TerminalMessage
	{
		/// <summary>
		/// Nullable, so an unset record id stays distinct from zero.
		/// </summary>
		private long? recordId;

		private byte level;

		private DateTime startTime;

		private DateTime endTime;

		public override MessageType2 Code => MessageType2.HistoryRange;

		public long? RecordId
		{
			get
			{
				return recordId;
			}
			set
			{
				recordId = value;
			}
		}

		public byte Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}

		public DateTime StartTime
		{
			get
			{
				return startTime;
			}
			set
			{
				startTime = value;
			}
		}

		public DateTime EndTime
		{
			get
			{
				return endTime;
			}
			set
			{
				endTime = value;
			}
		}
	}
}
