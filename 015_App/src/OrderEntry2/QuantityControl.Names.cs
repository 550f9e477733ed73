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

		// The order entries' names of the box's value, limits and bindings.
		public AdvancedNumeric GetNumericControl() => GetNumeric();

		public decimal Value => Quantity;
		public decimal CurrentQuantity => Quantity;
		public double Amount => (double)Quantity;
		public void SetQuantity(decimal value) { Quantity = value; }
		public void SetValue(decimal value) { Quantity = value; }

		/// <summary>Told when the amount changes (the inner amount box's ValueChanged).</summary>
		public event EventHandler ValueChanged
		{
			add { InputValidated += value; }
			remove { InputValidated -= value; }
		}

		public decimal MinValue { get { return MinAllowed; } set { MinAllowed = value; } }
		public decimal MinimumValue { get { return MinAllowed; } set { MinAllowed = value; } }
		public decimal MaxValue { get { return MaxAllowed; } set { MaxAllowed = value; } }
		public decimal MaximumValue { get { return MaxAllowed; } set { MaxAllowed = value; } }

		/// <summary>The arrows' step (the amount box's increment).</summary>
		public decimal ChangeValue { get { return Step; } set { Step = value; } }
		public decimal StepAmount { get { return Step; } set { Step = value; } }
		public int Digits { get { return DecimalPlaces; } set { DecimalPlaces = value; } }

		public Instrument Symbol { get { return SelectedInstrument; } set { SelectedInstrument = value; } }
		public Instrument Instrument { get { return SelectedInstrument; } set { SelectedInstrument = value; } }
		public com.TalnoNor.Trading.cache.Account Account { get { return SelectedAccount; } set { SelectedAccount = value; } }
		public com.TalnoNor.Trading.cache.ProductType ProductType { get { return ProductKind; } set { ProductKind = value; } }

		public QuantityEnums.QuantityMode QuantityStyle { get { return QuantityMode; } set { QuantityMode = value; } }
		public QuantityEnums.QuantityMode Mode { get { return QuantityMode; } set { QuantityMode = value; } }
		public decimal Minimum { get { return MinAllowed; } set { MinAllowed = value; } }
		public decimal Maximum { get { return MaxAllowed; } set { MaxAllowed = value; } }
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

		/// <summary>The position size calculator is on (the entry then shows its risk rows).</summary>
		public bool IsCalculatorVisible => IsCalculatorEnabled;

		/// <summary>
		/// The position size calculator is on: the advanced entry then works the quantity out from
		/// the risk on each tick and checks the size it gave before an order goes out.
		/// </summary>
		public bool IsActive => IsCalculatorEnabled;

		/// <summary>
		/// The position-size calculator's section is open (the calculator is on): the entry then
		/// makes room for its risk row and hides the rows it replaces (order type, disclosed
		/// quantity).
		/// </summary>
		public bool IsPositionOpen => IsCalculatorEnabled;

		/// <summary>
		/// Puts the mode in force again after it was set: the listeners of TypeChanged (the entry,
		/// which lays the box out for the mode) are told even when the mode did not change.
		/// </summary>
		public void ApplyMode()
		{
			TypeChanged?.Invoke();
		}

		/// <summary>The box is shown (the entry repaints it after marking an input in error).</summary>
		public bool IsShown => Visible;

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

		/// <summary>
		/// Raised when the quantity type changes (quantity, lots or cash; the type combo or
		/// QuantityMode), = TypeChanged.
		/// </summary>
		public event System.Action QuantityTypeChanged
		{
			add { TypeChanged += value; }
			remove { TypeChanged -= value; }
		}

		/// <summary>The amount is entered in lots (IsLotsMode), as the idea card's order entry asks before converting it.</summary>
		public bool IsInLots() => IsLotsMode;

		/// <summary>The lots switch (IsLotsMode) under the order entry's name for it.</summary>
		public bool IsLotStyle => IsLotsMode;

		/// <summary>The order's quantity (Quantity) as the order entry reads it back after a quantity change.</summary>
		public decimal QuantityValue => Quantity;

		public decimal LotValue => Quantity;

		/// <summary>Whether an amount is entered (a quantity above zero).</summary>
		public bool HasValue => Quantity > 0;

		/// <summary>The amount's values changed (the same notification as ValueChanged: the amount box's change).</summary>
		public event EventHandler DataValuesChanged
		{
			add { InputValidated += value; }
			remove { InputValidated -= value; }
		}

		/// <summary>The quantity type (lots, units, cash) changed (TypeChanged), under the order entry's name for it.</summary>
		public event System.Action OrderTypeChanged
		{
			add { TypeChanged += value; }
			remove { TypeChanged -= value; }
		}

		/// <summary>
		/// The quantity is worked out by the position-size calculator from the risk (IsCalculatorEnabled), as the
		/// order entry asks to tint the figures it came from and switches the risk sizing on or off.
		/// </summary>
		public bool IsCalculatedSize => IsCalculatorEnabled;

		public bool IsRiskEnabled
		{
			get { return IsCalculatorEnabled; }
			set { IsCalculatorEnabled = value; }
		}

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

		/// <summary>The decimal places the amount is shown with, under the MAM order entry's name (it keeps it for the lot-range check).</summary>
		public int InputMode => DecimalPlaces;

		/// <summary>
		/// Checks the amount in lots against the MAM group's lot range and marks the box in error outside it
		/// (ValidateMamLots), under the MAM order entry's name.
		/// </summary>
		public void SetLotRange(double selectedAmountLots, double minMamLots, double maxMamLots, int decimalPlaces)
		{
			ValidateMamLots(selectedAmountLots, minMamLots, maxMamLots, decimalPlaces);
		}
	}
}
