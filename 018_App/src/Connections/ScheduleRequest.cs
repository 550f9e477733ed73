/*
 * Schedule request with start and end dates, an optional count, a priority and a list of NewsItem
 * slots, all publicly settable.
 */
using System;
using System.Collections.Generic;
using OrderTypes;

namespace Connections
{
	public class ScheduleRequest : TerminalMessage
	{
		private DateTime startDate;

		private DateTime endDate;

		/// <summary>
		/// Nullable, so an absent count differs from zero.
		/// </summary>
		private int? count;

		/// <summary>
		/// Starts as an empty list, so Slots is non-null unless a caller assigns null.
		/// </summary>
		private List<NewsItem> slots = new List<NewsItem>();

		private int priority;

		public override MessageType2 Code => MessageType2.Schedule;

		public DateTime StartDate
		{
			get
			{
				return startDate;
			}
			set
			{
				startDate = value;
			}
		}

		public DateTime EndDate
		{
			get
			{
				return endDate;
			}
			set
			{
				endDate = value;
			}
		}

		public int? Count
		{
			get
			{
				return count;
			}
			set
			{
				count = value;
			}
		}

		public List<NewsItem> Slots
		{
			get
			{
				return slots;
			}
			set
			{
				slots = value;
			}
		}

		public int Priority
		{
			get
			{
				return priority;
			}
			set
			{
				priority = value;
			}
		}
	}
}
