using System;

namespace OrderEntry2
{
	partial class DataSourceControl
	{
		/// <summary>Told when the data source's state changes (StateChanged), under the order entry's name: it refreshes the entry.</summary>
		public event EventHandler OnRefreshOe
		{
			add { StateChanged += value; }
			remove { StateChanged -= value; }
		}
	}
}
