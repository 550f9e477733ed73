/*
 * QuoteRoute message pairing a tradable id string with an int quote route id; the constructor sets
 * both, and private setters keep code outside the class from changing them.
 */
namespace Connections
{
	public class QuoteRouteMessage : TerminalMessage
	{
		private string tradableId;

		private int quoteRouteId;

		public override MessageType2 Code => MessageType2.QuoteRoute;

		public string TradableId
		{
			get
			{
				return tradableId;
			}
			private set
			{
				tradableId = value;
			}
		}

		public int QuoteRouteId
		{
			get
			{
				return quoteRouteId;
			}
			private set
			{
				quoteRouteId = value;
			}
		}

		public QuoteRouteMessage(string tradableId, int quoteRouteId)
		{
			TradableId = tradableId;
			QuoteRouteId = quoteRouteId;
		}
	}
}
