using System.Collections.Generic;

namespace TradingIdeas2
{
	partial class CarouselControl<T>
	{
		/// <summary>The items in their order, for the strips built on the carousel (the template selector's look-up by id).</summary>
		protected List<Items.IListItem<T>> ItemList
		{
			get { return items; }
		}
	}
}
