using System;
using System.Drawing;

namespace OrderEntry2
{
	/// <summary>
	/// The colour button under the names the chart screens' colour selectors call it by: Color is
	/// the selected colour, SelectedColorChanged its change event, Caption and Label the text
	/// beside the swatch, Hint its tooltip.
	/// </summary>
	public partial class ColorButton
	{
		public Color Color
		{
			get { return SelectedColor; }
			set { SelectedColor = value; }
		}

		public event EventHandler SelectedColorChanged
		{
			add { ColorChanged += value; }
			remove { ColorChanged -= value; }
		}

		public string Caption
		{
			set { ButtonText = value; }
		}

		public string Label
		{
			set { ButtonText = value; }
		}

		public string Hint
		{
			get { return ColorName; }
			set { ColorName = value; }
		}
	}
}
