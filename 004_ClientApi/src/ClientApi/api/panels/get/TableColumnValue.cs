/*
 * Pairs a column key with a value string; the constructor sets both, and both stay settable
 * afterwards.
 */
using System.Reflection;

namespace ClientApi.api.panels.@get
{
	/// <summary>
	/// Определяет параметры колонки
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal class TableColumnValue
	{
		public TableColumnValue(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public string Key { get; set; }

		public string Value { get; set; }
	}
}
