using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Instruments2;

namespace OrderEntry2
{
	/// <summary>The fields of SpreadControl that its designer part declared: its controls (the constructor creates them) and its state.</summary>
	partial class SpreadControl
	{
		private Instrument instrument;
		protected AdvancedLabel spreadLabel;
		protected AdvancedLabel spreadValueLabel;
		protected AdvancedComboBox spreadCombo;
		protected AdvancedNumericGroup spreadNumeric;
		// The unit the spread value is given in (ticks until the user picks another from the value's menu).
		protected ManualSpread.SpreadMeasure spreadMeasure = ManualSpread.SpreadMeasure.Ticks;
		// Set while the combo and the value are refilled, so their change handlers do not report the refill.
		protected bool isRefilling;
	}
}
