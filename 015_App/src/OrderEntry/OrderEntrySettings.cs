using System;

namespace OrderEntry
{
	/// <summary>
	/// The order entries' settings as a change source: the entries register to be told when the order entry
	/// settings of the session change (they then rebuild their interface). One instance a session's settings
	/// (OrderEntryExtensions.GetOrderEntrySettings); RaiseChanged tells every registered entry.
	/// </summary>
	public class OrderEntrySettings
	{
		private event Action Changed;

		public void AddChangedHandler(Action handler) { Changed += handler; }

		public void RemoveChangedHandler(Action handler) { Changed -= handler; }

		/// <summary>The object that raises the change (the settings themselves).</summary>
		public OrderEntrySettings GetNotifier() => this;

		public void RaiseChanged()
		{
			Changed?.Invoke();
		}
	}
}
