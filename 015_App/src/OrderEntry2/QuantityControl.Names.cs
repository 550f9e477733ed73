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
		public double Amount => (double)Quantity;
		public void SetQuantity(decimal value) { Quantity = value; }
		public void SetValue(decimal value) { Quantity = value; }

		public Instrument Symbol { get { return SelectedInstrument; } set { SelectedInstrument = value; } }
		public Instrument Instrument { get { return SelectedInstrument; } set { SelectedInstrument = value; } }
		public com.TalnoNor.Trading.cache.Account Account { get { return SelectedAccount; } set { SelectedAccount = value; } }
		public com.TalnoNor.Trading.cache.ProductType ProductType { get { return ProductKind; } set { ProductKind = value; } }
		public bool IsCashMode => QuantityMode == QuantityEnums.QuantityMode.CashQuantity;

		/// <summary>The amount entered is a correct value for the input (its inner numeric's CorrectValue).</summary>
		public bool IsValid => GetNumeric().CorrectValue;
		public bool IsValueValid => GetNumeric().CorrectValue;

		/// <summary>Focuses the named part ("Quantity": the amount input).</summary>
		public void FocusElement(string controlName) { FocusControl(controlName); }

		/// <summary>
		/// Lays the box out on the entry's rows (shown, left margin, caption width, input left,
		/// input width, row height, gap), as LayoutControls does.
		/// </summary>
		public void ArrangeControls(bool isAllowAmountNumeric, int leftBorder, int leftControlWidth, int rightControlX, int rightControlWidth, int controlHeight, int hSeparator)
		{
			LayoutControls(isAllowAmountNumeric, leftBorder, leftControlWidth, rightControlX, rightControlWidth, controlHeight, hSeparator);
		}

		/// <summary>
		/// Puts the mode in force again after it was set: the listeners of TypeChanged (the entry,
		/// which lays the box out for the mode) are told even when the mode did not change.
		/// </summary>
		public void ApplyMode()
		{
			TypeChanged?.Invoke();
		}

		/// <summary>Binds the instrument and starts the amount at the given value.</summary>
		public void SetDefaultValue(Instrument instrument, decimal value) { InitializeAmount(instrument, value); }

		/// <summary>
		/// Puts the box on a background of the host's colour (a card that is not the window colour):
		/// the box and its amount part, which ThemeChanged paints in the window colour.
		/// </summary>
		public void SetBackColor(System.Drawing.Color color)
		{
			BackColor = color;
			amountNumeric.BackColor = color;
		}

		/// <summary>The amount is entered in lots (IsLotsMode), as the idea card's order entry asks before converting it.</summary>
		public bool IsInLots() => IsLotsMode;

		/// <summary>Whether an amount is entered (a quantity above zero).</summary>
		public bool HasValue => Quantity > 0;

		/// <summary>Whether the amount can be typed (the amount box is enabled), as the order entry switches it on.</summary>
		public bool IsQuantityEnabled
		{
			get { return amountNumeric.Enabled; }
			set { amountNumeric.Enabled = value; }
		}

		/// <summary>Lays the control's parts out again after the entry changed its quantity style.</summary>
		public void RefreshLayout()
		{
			PerformLayout();
		}
	}
}
