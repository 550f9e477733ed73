namespace AccountSelection
{
	/// <summary>
	/// A row of the hotkeys page: the action and the group it is listed under (a group of the settings, or
	/// "#useraction#" for the actions the user added).
	/// </summary>
	public class UserActionPair
	{
		public UserActionPair(string groupKey, ActionInfo action)
		{
			GroupKey = groupKey;
			Action = action;
		}

		public string GroupKey { get; private set; }

		public ActionInfo Action { get; private set; }
	}
}
