/*
 * Mutable AlgorithmSubscribe message naming an algorithm by its long id and an
 * AlgorithmSubscribeType; both hold their defaults (zero and the enum's zero value) until set.
 */
using com.TalnoNor.Trading.commons.cache.Algorithm;

namespace Connections
{
	public class AlgorithmSubscribeMessage : TerminalMessage
	{
		private long algorithmId;

		private AlgorithmSubscribeType subscribeType;

		public override MessageType2 Code => MessageType2.AlgorithmSubscribe;

		public long AlgorithmId
		{
			get
			{
				return algorithmId;
			}
			set
			{
				algorithmId = value;
			}
		}

		public AlgorithmSubscribeType SubscribeType
		{
			get
			{
				return subscribeType;
			}
			set
			{
				subscribeType = value;
			}
		}

		public AlgorithmSubscribeMessage()
		{
		}
	}
}
