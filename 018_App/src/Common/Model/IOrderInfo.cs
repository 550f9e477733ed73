/*
 * Order view extending IQuoteInfo, with a symbol, a read-only id, filled and cancelled flags, and
 * a price.
 */
namespace Common.Model
{
	public interface IOrderInfo : IQuoteInfo, ITokenProvider
	{
		string Symbol
		{
			set;
			get;
		}

		string Id
		{
			get;
		}

		bool IsFilled
		{
			set;
			get;
		}

		bool IsCancelled
		{
			set;
			get;
		}

		oo Price
		{
			set;
			get;
		}
	}
}
