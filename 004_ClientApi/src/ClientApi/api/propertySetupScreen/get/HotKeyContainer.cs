using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.propertySetupScreen.get
{
	/// <summary>
	/// Класс предназначен для хранения гор кнопок
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal class HotKeyContainer
	{
		/// <summary>
		/// The outer dictionary is keyed by string and holds a string-to-string map for each key.
		/// It starts empty but is a public field, so it can be reassigned.
		/// </summary>
		public Dictionary<string, Dictionary<string, string>> HotKeys = new Dictionary<string, Dictionary<string, string>>();
	}
}
