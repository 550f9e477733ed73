using System;

namespace OrderEntry
{
	/// <summary>The values of an order form shown elsewhere (a form bound to the modify panel): the quantity, and a refresh of the view bound to them.</summary>
	public class OrderFormFieldManager
	{
		public decimal Quantity { get; set; }

		/// <summary>Told to show the values again.</summary>
		public event Action ViewUpdated;

		public void UpdateView()
		{
			ViewUpdated?.Invoke();
		}
	}
}
