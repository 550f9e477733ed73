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

		/// <summary>
		/// The first button of a row of colour buttons set side by side (the chart's colour selectors:
		/// the later ones share its inner border). Kept as set, like ShowBorder.
		/// </summary>
		public bool IsFirstInGroup { get; set; } = true;

		/// <summary>
		/// The colour picker offers the transparent colour (the chart's selectors start at
		/// Color.Transparent). Kept as set for the picker.
		/// </summary>
		public bool AllowTransparent { get; set; }

		/// <summary>
		/// The small arrow beside the swatch that says a picker opens (the chart's overlay screen).
		/// Kept as set, like ShowBorder.
		/// </summary>
		public bool ShowDropDownArrow { get; set; }

		/// <summary>
		/// The colour's name written beside the swatch (the chart's overlay screen). Kept as set.
		/// </summary>
		public bool ShowColorName { get; set; }

		/// <summary>
		/// The button's caption (Label) shown beside the swatch (the chart's gradient selector).
		/// Kept as set: the button draws its caption whenever one is given.
		/// </summary>
		public bool ShowLabel { get; set; }
	}
}
