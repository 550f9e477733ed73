/*
 * Assembly-internal view of an open flag and its IMarketInfo.
 */
namespace Common.Model
{
	internal interface IInternalMarket
	{
		bool IsOpen
		{
			get;
		}

		IMarketInfo Market
		{
			get;
		}
	}
}
