using System.Drawing;

namespace OrderEntry2
{
	/// <summary>What the colour picker is opened with: the colour to start from and who is told the colour chosen.</summary>
	public class ColorPickerParam
	{
		public Color Color { get; set; }

		public AdvancedControls.ColorChangedHandler ColorSelected { get; set; }
	}
}
