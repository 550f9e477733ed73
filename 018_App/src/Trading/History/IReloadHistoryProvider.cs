/*
 * Returns a ReloadRequestTracker from GetReloadHistoryIdCache.
 */
namespace Trading.History
{
	public interface IReloadHistoryProvider
	{
		ReloadRequestTracker GetReloadHistoryIdCache();
	}
}
