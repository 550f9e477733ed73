using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.panels.@get
{
	/// <summary>
	/// Определяет набор данных, описывающих колонки таблицы
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal class TableColumnData
	{
		/// <summary>
		/// Имя панели
		/// </summary>
		public string PanelName;

		/// <summary>
		/// GUID панели
		/// </summary>
		public string GUID;

		/// <summary>
		/// Список имен колонок
		/// </summary>
		public List<TableColumnValue> ColumnNames = new List<TableColumnValue>();
	}
}
