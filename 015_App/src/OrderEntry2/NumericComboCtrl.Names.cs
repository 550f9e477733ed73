using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
	/// <summary>
	/// The inner numeric box of the combo (GetNumericControl()) under the names its users read it by.
	/// </summary>
	partial class NumericComboCtrl
	{
		public AdvancedNumeric Numeric => GetNumericControl();
	}
}
