/*
 * Holds one trade entry: instrument and symbol, quantities, precision and decimals, note and
 * comment text, start and end times as tick counts, an optional priority, a closed flag and a
 * category. Most setters store their value as given. Only the two time setters filter their input,
 * and the constructor sets the category to Trade.
 */
using Newtonsoft.Json;
using com.TalnoNor.Trading.wpBuilder.security.shared;
using LorbeVik;
using LorbeVik.Cache.User;
using LorbeVik.Cache.Instruments;
using LorbeVik.Common.Constants;
using LorbeVik.Core_API.Services;
using LorbeVik.Core_API.WebSocket;


namespace App.Messaging
{
	internal partial class TradeRecord
	{
		/// <summary>
		/// This is the DateTime tick count of 1970-01-01. The time setters treat any value at or
		/// below it as no time.
		/// </summary>
		private const long UnixEpochTicks = 621355968000000000L;

		private LorbeVik.Cache.Instruments.InstrumentDescription instrument;

		private string symbol;

		private int quantity;

		private int filledQuantity;

		private int precision;

		private int decimals;

		private string note;

		private string comment;

		private long startedAt;

		private long endedAt;

		private int? priority;

		private bool isClosed;

		private HistoryData.HistoryParams.TradeCategory category;

		public LorbeVik.Cache.Instruments.InstrumentDescription Instrument
		{
			get
			{
				return this.instrument;
			}
			set
			{
				this.instrument = value;
			}
		}

		public string Symbol
		{
			get
			{
				return this.symbol;
			}
			set
			{
				this.symbol = value;
			}
		}

		public int Quantity
		{
			get
			{
				return this.quantity;
			}
			set
			{
				this.quantity = value;
			}
		}

		public int FilledQuantity
		{
			get
			{
				return this.filledQuantity;
			}
			set
			{
				this.filledQuantity = value;
			}
		}

		public int Precision
		{
			get
			{
				return this.precision;
			}
			set
			{
				this.precision = value;
			}
		}

		public int Decimals
		{
			get
			{
				return this.decimals;
			}
			set
			{
				this.decimals = value;
			}
		}

		public string Note
		{
			get
			{
				return this.note;
			}
			set
			{
				this.note = value;
			}
		}

		public string Comment
		{
			get
			{
				return this.comment;
			}
			set
			{
				this.comment = value;
			}
		}

		public long StartedAt
		{
			get
			{
				return this.startedAt;
			}
			set
			{
				// The reset comes first so that a rejected value also clears any earlier time.
				// Setting 621355968000000000 or less, such as 0 or a negative value, leaves 0,
				// while 621355968000000001 is kept.
				this.startedAt = 0L;
				if (value > UnixEpochTicks)
				{
					this.startedAt = value;
				}
			}
		}

		public long EndedAt
		{
			get
			{
				return this.endedAt;
			}
			set
			{
				// This follows the same rule as StartedAt, so each time is either 0 or later than
				// the constant.
				this.endedAt = 0L;
				if (value > UnixEpochTicks)
				{
					this.endedAt = value;
				}
			}
		}

		public int? Priority
		{
			get
			{
				return this.priority;
			}
			set
			{
				this.priority = value;
			}
		}

		public bool IsClosed
		{
			get
			{
				return this.isClosed;
			}
			set
			{
				this.isClosed = value;
			}
		}

		public HistoryData.HistoryParams.TradeCategory Category
		{
			get
			{
				return this.category;
			}
			set
			{
				this.category = value;
			}
		}

		/// <summary>
		/// Only the category gets a default here. The other fields start at null, 0 or false.
		/// </summary>
		public TradeRecord()
		{
			this.category = HistoryData.HistoryParams.TradeCategory.Trade;
		}
	}
}
