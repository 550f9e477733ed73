using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using Charting3;

namespace Trading.History
{
	public class ReloadRequestTracker
	{
		/// <summary>
		/// Хранит тикеры последних загрузок.
		/// Чтобы избежать двойных запросов к истории, а именно их наличие крайне нежелательно от сервера, данный кеш хранит актуальные запросы.
		/// При повторном запросе истории, кеш сообщает что запрос уже был, соотвественно некст вызов ренжей в истории не происходит
		/// </summary>
		private readonly List<string> _cache = new List<string>();

		private object _locker = new object();

		public ReloadRequestTracker()
		{
		}

		public bool TryRegister(HistoryRequest hp)
		{
			if(Utils.IsLocked)
            {
				return true;
            }
			int step = HistoryProvider.GetBaseStep(hp, out _);

			string key = string.Join(":", hp.GetKey(), step, hp.Options.HistoryType);

			lock (_locker)
			{
				if (!_cache.Contains(key))
				{
					_cache.Add(key);
					return false;
				}
			}

			return true;
		}
	}
}
