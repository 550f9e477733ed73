/*
 * Algorithm message holding a list of HighLowEvent entries; the list starts empty, and the setter
 * replaces it with the caller's own list instance.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using HighLowEvents;


namespace App.Alerts
{
	public class AlgorithmHighLowMessage : AlgorithmBaseMessage
	{
		private List<HighLowEvent> entries = new List<HighLowEvent>();
		public List<HighLowEvent> Entries
		{
			get => this.entries;
			set => this.entries = value;
		}

		public AlgorithmHighLowMessage()
		{
			this.Code = CODE_SELVIFEN_ALGORITHM_HIGH_LOW_MESSAGE;
		}
	}
}
