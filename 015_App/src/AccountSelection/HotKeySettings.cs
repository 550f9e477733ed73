using System;
using System.Collections.Generic;
using com.TalnoNor.Trading;

namespace AccountSelection
{
	/// <summary>
	/// The hotkey settings the settings form's hotkeys page edits, over the program's hotkeys (KeyGestureParser):
	/// the program's global actions with their keys, and the indicator actions the user added. Edits act on the
	/// actions themselves; CreateBackup / RestoreBackup take and put back the keys and the user's actions (Cancel),
	/// Save hands the user's actions to the program's hotkeys (OK); the keys are saved with the settings on exit.
	/// </summary>
	public class HotKeySettings
	{
		private readonly KeyGestureParser parser;
		private List<IndicatorUserAction> userActions = new List<IndicatorUserAction>();
		private Dictionary<ActionInfo, string> backupKeys;
		private List<IndicatorUserAction> backupUserActions;

		public HotKeySettings(KeyGestureParser parser)
		{
			this.parser = parser;
			foreach (ActionInfo action in parser.Actions)
			{
				if (action is IndicatorUserAction userAction)
					userActions.Add(userAction);
			}
		}

		/// <summary>The program's actions by group (one group, "General": the global actions), each in its settings order.</summary>
		public IndexedHashtable GetActionGroups()
		{
			List<ActionInfo> general = new List<ActionInfo>();
			foreach (ActionInfo action in parser.Actions)
			{
				if (action is IndicatorUserAction)
					continue;
				action.SortIndex = general.Count;
				general.Add(action);
			}
			IndexedHashtable groups = new IndexedHashtable();
			groups.Add("General", general);
			return groups;
		}

		public List<IndicatorUserAction> GetUserActions()
		{
			return userActions;
		}

		public void AddUserAction(IndicatorUserAction action)
		{
			action.SortIndex = userActions.Count;
			userActions.Add(action);
		}

		public void RemoveUserAction(IndicatorUserAction action)
		{
			userActions.Remove(action);
		}

		/// <summary>
		/// Whether the key can be given to the action: false when another action already holds it (the action then
		/// keeps its key). scope: the actions to check against; null checks all the settings' actions.
		/// </summary>
		public bool TryAssignHotKey(ActionInfo action, string key, List<ActionInfo> scope)
		{
			foreach (ActionInfo other in scope ?? GetAllActions())
			{
				if (other != action && string.Equals(other.HotKey, key, StringComparison.OrdinalIgnoreCase))
					return false;
			}
			return true;
		}

		/// <summary>Keeps the current keys and user actions, for RestoreBackup.</summary>
		public void CreateBackup()
		{
			backupKeys = new Dictionary<ActionInfo, string>();
			foreach (ActionInfo action in GetAllActions())
				backupKeys[action] = action.HotKey;
			backupUserActions = new List<IndicatorUserAction>(userActions);
		}

		/// <summary>Puts back the keys and user actions of the last CreateBackup.</summary>
		public void RestoreBackup()
		{
			if (backupKeys == null)
				return;
			userActions = new List<IndicatorUserAction>(backupUserActions);
			foreach (KeyValuePair<ActionInfo, string> entry in backupKeys)
				entry.Key.HotKey = entry.Value;
		}

		/// <summary>The defaults: no key bound to any action and no user actions (new lists).</summary>
		public void ResetToDefault()
		{
			foreach (ActionInfo action in GetAllActions())
				action.HotKey = null;
			userActions = new List<IndicatorUserAction>();
		}

		/// <summary>Hands the user's actions to the program's hotkeys (dropping the removed ones), so their keys run them.</summary>
		public static void Save(HotKeySettings settings)
		{
			List<ActionInfo> actions = settings.parser.Actions;
			actions.RemoveAll(action => action is IndicatorUserAction && !settings.userActions.Contains((IndicatorUserAction)action));
			foreach (IndicatorUserAction action in settings.userActions)
			{
				if (!actions.Contains(action))
					actions.Add(action);
			}
		}

		private List<ActionInfo> GetAllActions()
		{
			List<ActionInfo> all = new List<ActionInfo>();
			foreach (ActionInfo action in parser.Actions)
			{
				if (!(action is IndicatorUserAction))
					all.Add(action);
			}
			all.AddRange(userActions);
			return all;
		}
	}
}
