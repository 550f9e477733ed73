using System.Collections.Generic;

namespace OrderEntry
{
	/// <summary>
	/// An instrument made of several legs (an option strategy): the order entry offers only the product types
	/// every leg allows. No instrument of the session's caches is built of legs.
	/// </summary>
	public abstract class MultiLegInstrument
	{
		public List<Trading.Orders.IInstrument> Legs { get; protected set; }
	}
}
