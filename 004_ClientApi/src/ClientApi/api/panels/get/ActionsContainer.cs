using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.panels.@get
{
	/// <summary>
	/// Определяет хранилище действий
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class ActionsContainer
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="panelName">Имя панели</param>
		/// <param name="guid">GUID панели</param>
		/// <param name="itemName">Имя элемента</param>
		/// <param name="actionNames">Список имен действий</param>
		public ActionsContainer(string panelName, string guid, string itemName, List<string> actionNames)
		{
			PanelName = panelName;
			GUID = guid;
			ItemName = itemName;
			// A null list leaves ActionNames null instead of empty, so readers must check for
			// null. A non-null list is copied, so later changes to the caller's list do not reach
			// this object. The copy itself can still be modified.
			if (actionNames != null)
				ActionNames = new List<string>(actionNames);
		}

		/// <summary>
		/// Имя панели
		/// </summary>
		public string PanelName { get; }

		/// <summary>
		/// GUID панели
		/// </summary>
		public string GUID { get; }

		/// <summary>
		/// Имя элемента
		/// </summary>
		public string ItemName { get; }

		/// <summary>
		/// Список имен действий
		/// </summary>
		public List<string> ActionNames { get; }
	}
}
