namespace OrderEntry
{
	/// <summary>The order entry's LOA switch: a check box whose state the order's parameters carry (LOAChecked).</summary>
	public class LoaSwitch : AdvancedControls.AdvancedCheckBox
	{
	}
}
