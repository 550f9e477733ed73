using System;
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

		public bool IsCashMode => QuantityMode == QuantityEnums.QuantityMode.CashQuantity;

		/// <summary>The amount entered is a correct value for the input (its inner numeric's CorrectValue).</summary>
		public bool IsValid => GetNumeric().CorrectValue;

		/// <summary>
		/// Puts the mode in force again after it was set: the listeners of TypeChanged (the entry,
		/// which lays the box out for the mode) are told even when the mode did not change.
		/// </summary>
		public void ApplyMode()
		{
			TypeChanged?.Invoke();
		}

		/// <summary>
		/// Puts the box on a background of the host's colour (a card that is not the window colour):
		/// the box and its amount part, which ThemeChanged paints in the window colour.
		/// </summary>
		public void SetBackColor(System.Drawing.Color color)
		{
			BackColor = color;
			amountNumeric.BackColor = color;
		}

		/// <summary>Whether an amount is entered (a quantity above zero).</summary>
		public bool HasValue => Quantity > 0;

		/// <summary>Whether the amount can be typed (the amount box is enabled), as the order entry switches it on.</summary>
		public bool IsQuantityEnabled
		{
			get { return amountNumeric.Enabled; }
			set { amountNumeric.Enabled = value; }
		}
	}
	}
