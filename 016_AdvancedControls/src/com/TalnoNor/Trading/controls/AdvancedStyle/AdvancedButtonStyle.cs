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
		CancelButton
	}
}
