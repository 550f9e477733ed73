namespace com.TalnoNor.Trading.controls.element
{
	/// <summary>
	/// Passes a command of the main window (its action id, e.g. ENVIROMENT_LOCKTRADING) to the program's action
	/// dispatcher, which runs it when it knows it.
	/// </summary>
	public static class EventDispatcher
	{
		public static void ConnectionNotification(string actionId)
		{
			global::AccountLookup.ActionRegistry dispatcher = global::AccountLookup.ActionRegistry.ActionDispatcher;
			if (dispatcher != null)
			{
				dispatcher.Execute(actionId);
			}
		}
	}
}
