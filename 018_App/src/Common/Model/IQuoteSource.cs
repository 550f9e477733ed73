/*
 * Token-bearing read-only active flag plus observable Updates of type ou.
 */
namespace Common.Model
{
	public interface IQuoteSource : ITokenProvider
	{
		bool IsActive
		{
			get;
		}

		cv.ObservableValue<ou> Updates
		{
			get;
		}
	}
}
