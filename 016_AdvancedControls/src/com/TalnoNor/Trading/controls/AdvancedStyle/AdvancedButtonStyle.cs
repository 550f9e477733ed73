using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	/// <summary>
	/// Visual presets for buttons; members are bound by name, so reorder or rename them with care.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedButtonStyle {
		ToolBar,
		Standard,
		Blue,
		Buy,
		Sell,
		RssManager,
		//NUMERIC BUTTON
		NumericButton,
		ToolbarHotButtons,
		//Стили для группировки РМ ММ
		GroupButton,
		//Связанны с видимыми кнопками на панели TalnoNor
		ToolbarTerminalActions,
		//Хитмап
		HeatmapToolbar ,
		//Cancel Button
		CancelButton,
		// A button drawn as a link (the toolbar's flat colours), and one whose owner sets its own colours (the
		// standard colours until it does).
		Link,
		Custom,
		// The panels' names of the plain looks: the default / normal button (the standard colours) and the
		// frameless panel button (the toolbar's colours).
		Default,
		Normal,
		None,
		PanelButtonStyle,
		// The dialogs' main action button (the new model's Create): the blue colours.
		StrongRounded,
		PrimaryFlat
	}
}
