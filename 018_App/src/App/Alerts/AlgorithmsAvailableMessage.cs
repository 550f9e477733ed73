/*
 * Reports the available algorithms: a report id, total count, header and status, plus three
 * separate public lists of data ranges, algorithm ids and periods, each starting empty and not
 * tied to one another here.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.commons.cache.Algorithm;
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
	public class AlgorithmsAvailableMessage : Message
	{		
		public long ReportId;
		public int TotalCount;
		public string Header;
		public int Status;

		public List<AlgorithmDataRange> DataRanges = new List<AlgorithmDataRange>();
		public List<int> AlgorithmIds = new List<int>();
		public List<int> AlgorithmPeriods = new List<int>();

		public AlgorithmsAvailableMessage()
		{
			this.Code = CODE_SELVIFEN_ALGORITHMS_AVAILABLE_MESSAGE;
		}		
	}
}
