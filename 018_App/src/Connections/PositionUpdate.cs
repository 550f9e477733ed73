/*
 * PositionUpdate message with five settable properties: an IInstrument exposed as Account, a
 * PatternPredictor exposed as Security, a HistoryRequest exposed as Exchange, and the ints Rank
 * and Depth.
 */
using Charting3;
using OrderTypes;
using PatternPrediction;

namespace Connections
{
	public class PositionUpdate : TerminalMessage
	{
		private IInstrument account;

		private PatternPredictor security;

		private HistoryRequest exchange;

		/// <summary>
		/// Starts at zero, unlike the -1 start of Rank on the placement request.
		/// </summary>
		private int rank;

		private int depth;

		public override MessageType2 Code => MessageType2.PositionUpdate;

		public IInstrument Account
		{
			get
			{
				return account;
			}
			set
			{
				account = value;
			}
		}

		public PatternPredictor Security
		{
			get
			{
				return security;
			}
			set
			{
				security = value;
			}
		}

		public HistoryRequest Exchange
		{
			get
			{
				return exchange;
			}
			set
			{
				exchange = value;
			}
		}

		public int Rank
		{
			get
			{
				return rank;
			}
			set
			{
				rank = value;
			}
		}

		public int Depth
		{
			get
			{
				return depth;
			}
			set
			{
				depth = value;
			}
		}

		public PositionUpdate()
		{
		}
	}
}
