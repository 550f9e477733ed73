using System;

namespace TradeHistory
{
	public partial class DataCache2
	{
		/// <summary>
		/// The tasks a script agent's data cache takes from the terminal (the agent's "DATACACHE_TASK_PREFIX_" commands, by
		/// name in upper case). This terminal hands its agents none: an agent loads its data through a session of its own.
		/// </summary>
		public enum DataCacheTaskType
		{
		}

		/// <summary>Runs a task of the terminal on the cache; the cache knows no task, so none is run.</summary>
		public void ExecuteTask(DataCacheTaskType task, string data)
		{
			throw new ArgumentOutOfRangeException(nameof(task));
		}
	}
}
