using com.TalnoNor.Trading.util;

namespace Positions
{
	/// <summary>
	/// Creates the orders panel's group cancel request. The three leading arguments the panel passes (null) have
	/// no counterpart in it.
	/// </summary>
	public static class CancelRequestFactory
	{
		public static GroupCancelRequest Create(object order, object account, object callback, PlacedFrom placedFrom)
		{
			return new GroupCancelRequest(placedFrom);
		}
	}
}
