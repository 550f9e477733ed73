/*
 * Request carrying market, exchange, depth, filter and scope settings. The constructor sets Filter
 * and Scope to empty strings, while Market and Exchange stay null and Depth stays 0 until
 * assigned.
 */
using com.TalnoNor.Trading.message;
using CommonLib;


namespace App.Alerts
{
	public class DetailRequestMessage : Message
	{
		public DetailRequestMessage()
		{
			this.Code = 110;
			this.filter = "";
			this.scope = "";
		}

		private string market;
		private string exchange;
		private int depth;
		private string filter;
		private string scope;

		public string Market
		{
			get => this.market;
			set => this.market = value;
		}

		public string Exchange
		{
			get => this.exchange;
			set => this.exchange = value;
		}	

		public int Depth
		{
			get => this.depth;
			set => this.depth = value;
		}

		public string Filter
		{
			get => this.filter;
			set => this.filter = value;
		}

		public string Scope
		{
			get => this.scope;
			set => this.scope = value;
		}
	}
}
