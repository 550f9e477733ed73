/*
 * Token-bearing source of observable Quotes with a read-only IsLive flag.
 */
namespace Common.Model
{
	public interface IQuoteInfo : ITokenProvider
	{
		cv.ObservableValue<kt> Quotes
		{
			get;
		}

		bool IsLive
		{
			get;
		}
	}
}
