using System.Reflection;

namespace ClientApi.api.mainForm
{
	/// <summary>
	/// Members take implicit values counting up from zero in declaration order, so Empty is the
	/// default value. If these values are stored or exchanged as numbers, inserting or reordering
	/// members would change the meaning of every entry after the change.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum Menu
	{
		/// <summary>
		/// Меню ничего не раскрывает.
		/// </summary>
		Empty,

		/// <summary>
		/// Меню раскрывается на выбранном финансовом инструменте.
		/// </summary>
		SymbolMenu,

		/// <summary>
		/// Меню раскрывается на выбранном действии инструмента.
		/// </summary>
		ActionMenu,

		/// <summary>
		/// Терминал. Аналогично Alt+T.
		/// </summary>
		Terminal,

		/// <summary>
		/// Сервис - Дополнительные инструменты.
		/// </summary>
		Tools,

		/// <summary>
		/// Панель дополнительных информации о выбранном инструменте.
		/// </summary>
		More,

		/// <summary>
		/// Мои показатели - Текущие показатели.
		/// </summary>
		Today,

		/// <summary>
		/// Мои показатели - Баланс.
		/// </summary>
		Balance,

		/// <summary>
		/// Мои показатели - Счет.
		/// </summary>
		Account,

		/// <summary>
		/// Помощь - Получить техническую поддержку.
		/// </summary>
		Help,

		/// <summary>
		/// Настройки - Пример.
		/// </summary>
		Settings,

		/// <summary>
		/// Торговые идеи.
		/// </summary>
		TradingIdeas
	}
}
