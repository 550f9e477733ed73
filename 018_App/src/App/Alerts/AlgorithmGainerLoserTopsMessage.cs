/*
 * Algorithm list message that differs from AlgorithmListMessage only in setting its Code to the
 * historical gainer/loser tops code.
 */
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
	public class AlgorithmGainerLoserTopsMessage : AlgorithmListMessage
	{
		public AlgorithmGainerLoserTopsMessage()
		{
			this.Code = CODE_SELVIFEN_ALGORITHM_HISTORICAL_GAINER_LOSER_TOPS_MESSAGE;
		}
	}
}
