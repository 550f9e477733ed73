/*
 * Token-bearing market state: tradable and suspended flags, limits, observable levels and the
 * session's LinkState.
 */
namespace Common.Model
{
	public interface IMarketInfo : ITokenProvider
	{
		bool IsTradable
		{
			get;
		}

		bool IsSuspended
		{
			get;
		}

		DebugModule Limits
		{
			get;
		}

		cv.ObservableValue<li> Levels
		{
			get;
		}

		LinkState Session
		{
			get;
		}
	}
}
