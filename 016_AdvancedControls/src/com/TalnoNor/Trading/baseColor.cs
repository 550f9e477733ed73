using System.Reflection;


namespace com.TalnoNor.Trading {
	/// <summary>
	/// The member names of this enum are relied on by name, so renaming a member can break theme
	/// lookups.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum BaseColor {
		/// <summary>
		/// Основной цвет темы (инструментов)
		/// </summary>
		PrimaryColor,
		/// <summary>
		/// Основной цвет темы для темных элементов (заголовок окна)
		/// </summary>
		PrimaryDarkColor,
		/// <summary>
		/// Озновной цвет для шрифта в промежуточных элементах
		/// </summary>
		PrimaryFontColor,
		/// <summary>
		/// Озновной цвет для шрифта в контрастных элементах
		/// </summary>
		PrimaryContrastFontColor,
		/// <summary>
		/// Вспомогательный цвет темы (текстовый редактор, Clock)
		/// </summary>
		SecondaryColor,
		/// <summary>
		/// Дополнительный цвет для текстовых элементов
		/// </summary>
		SecondaryFontColor,
		/// <summary>
		/// Цвет покупок
		/// </summary>
		BuyColor,
		/// <summary>
		/// Цвет продаж
		/// </summary>
		SellColor,
		/// <summary>
		/// Цвет выделения
		/// </summary>
		SelectColor,
		/// <summary>
		/// Цвет границы элементов ввода
		/// </summary>
		InputBorderColor,
		/// <summary>
		/// Цвет фона кнопки покупки по умолчанию
		/// </summary>
		ButtonBuyBackgroundDefaultColor,
		/// <summary>
		/// Цвет фона кнопки покупки в заблокированном состоянии
		/// </summary>
		ButtonBuyBackgroundDisabledColor,
		/// <summary>
		/// Цвет фона кнопки покупки при наведении
		/// </summary>
		ButtonBuyBackgroundHoverColor,
		/// <summary>
		/// Цвет фона кнопки по умолчанию
		/// </summary>
		ButtonDefaultBackColor,
		/// <summary>
		/// Цвет фона кнопки в заблокированном состоянии
		/// </summary>
		ButtonDisableBackColor,
		/// <summary>
		/// Цвет фона кнопки при наведении
		/// </summary>
		ButtonHoverBackColor,
		/// <summary>
		/// Цвет фона кнопки продажи по умолчанию
		/// </summary>
		ButtonSellDefaultBackColor,
		/// <summary>
		/// Цвет фона кнопки продажи в заблокированном состоянии
		/// </summary>
		ButtonSellDisableBackColor,
		/// <summary>
		/// Цвет фона кнопки продажи при наведении
		/// </summary>
		ButtonSellHoverBackColor,
	}
}
