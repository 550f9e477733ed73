using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Panels
{
	internal partial class ViewBinaryDataPanel
	{
		// The request bar the constructor lays out: the symbol, the history type (filled per period),
		// the period (ticks, minutes, days), the time range and the result label.
		private AccountLookup.AdvancedSymbolLookup wvf;

		private AdvancedComboBox wvg;

		private AdvancedComboBox wvh;

		private AdvancedDateTimePicker wvi;

		private AdvancedLabel wvj;
	}
}
