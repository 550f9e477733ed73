using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	/// <summary>
	/// Tells which small button on a tab is under the mouse; None means no button is.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedTabItemActiveButton {
		None,
		/// <summary>
		/// Активная кнопка закрытия вкладки
		/// </summary>
		Close,
		/// <summary>
		/// Активная кнопка заметка
		/// </summary>
		Action,
		/// <summary>
		/// Ативная кнопка
		/// </summary>
		More
	}
}
