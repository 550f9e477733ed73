using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
	/// <summary>
	/// The quantity box's inner numeric (that of its amount input), as the modify-order panel reads it.
	/// </summary>
	public partial class QuantityControl
	{
		public AdvancedNumeric GetNumeric()
		{
			return amountNumeric.GetNumericControl();
		}
	}
}
