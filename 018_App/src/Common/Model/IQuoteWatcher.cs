/*
 * Token-bearing IsWatching flag plus an observable Watchers value.
 */
namespace Common.Model
{
	public interface IQuoteWatcher : ITokenProvider
	{
		bool IsWatching
		{
			get;
		}

		cv.ObservableValue<oj> Watchers
		{
			get;
		}
	}
}
