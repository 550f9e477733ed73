using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedControls
{
	/// <summary>
	/// The names the order forms and calculators use for the numeric box: its typed text, the key
	/// handler of its text box, the switches of its value events and the steps of its keys.
	/// </summary>
	public partial class NumericControl
	{
		/// <summary>
		/// The owner draws the box in its own style, and an empty box counts as a value (the protective orders'
		/// switches). The box keeps them for its owner; its drawing and validation do not read them.
		/// </summary>
		public bool UseCustomStyle { get; set; }

		public bool AllowEmptyValue { get; set; }

		/// <summary>
		/// The withdrawal form's switches: the box's look follows the theme's control style, and the value the
		/// x-multiplier keys multiply (the asset's smallest change). Kept for the owner; the box's own drawing and
		/// keys do not read them.
		/// </summary>
		public bool ControlStyleChangeable { get; set; }

		public decimal XMultiplierReferenceValue { get; set; }

		private bool useAvailableBalance;
		private decimal availableBalance;
		private bool selectAllOnFocus;
		private bool selectAllHooked;

		/// <summary>
		/// The transfer form's amount box: while the available balance is used, the box's maximum follows the
		/// balance it is given (the most that may be moved).
		/// </summary>
		public void SetUseAvailableBalance(bool use) => useAvailableBalance = use;

		public void SetAvailableBalance(decimal balance)
		{
			availableBalance = balance;
			if (useAvailableBalance && balance >= Minimum)
				Maximum = balance;
		}

		public decimal GetAvailableBalance() => availableBalance;

		/// <summary>The box selects its whole text when it gets the focus.</summary>
		public void SetSelectAllOnFocus(bool select)
		{
			selectAllOnFocus = select;
			if (select && !selectAllHooked && InnerNumeric != null)
			{
				selectAllHooked = true;
				InnerNumeric.Enter += (sender, e) =>
				{
					if (selectAllOnFocus)
						InnerNumeric.Select(0, InnerNumeric.Text.Length);
				};
			}
		}

		/// <summary>The text as typed (empty while nothing is typed).</summary>
		public string InputText => InnerNumeric.TextBoxText;

		/// <summary>Whether the typed text is a number.</summary>
		public bool HasValue => decimal.TryParse(InputText, NumberStyles.Number, CultureInfo.CurrentCulture, out _);

		/// <summary>Called on each key pressed in the box, with this control as sender (as KeyUpHandler).</summary>
		public KeyEventHandler KeyDownHandler { get; set; }

		private void OnInnerKeyDown(object sender, KeyEventArgs e)
		{
			KeyDownHandler?.Invoke(this, e);
		}

		/// <summary>While set, value changes do not reach ValueChangedHandler.</summary>
		public bool SuppressEvents { get; set; }

		/// <summary>Set by forms that enable and disable the box themselves.</summary>
		public bool Enabled_SetManually { get; set; }

		/// <summary>Whether the typed text is rewritten when the value changes.</summary>
		public bool ResetTextOnValueChanged { get; set; }

		/// <summary>Steps taken with Ctrl held move by CtrlIncrement, with Alt or Shift by AltIncrement.</summary>
		public bool CustomIncrements
		{
			get => InnerNumeric.CustomIncrements;
			set => InnerNumeric.CustomIncrements = value;
		}

		/// <summary>The + and - keys step the value by the increment instead of typing a sign.</summary>
		public bool IsPlusMinusIncrementEnabled
		{
			get => InnerNumeric.IsPlusMinusIncrementEnabled;
			set => InnerNumeric.IsPlusMinusIncrementEnabled = value;
		}

		/// <summary>The step of the arrow keys as the forms set it.</summary>
		public decimal ArrowIncrement { get; set; } = 1M;

		/// <summary>The step of the mouse wheel as the forms set it.</summary>
		public decimal WheelIncrement { get; set; } = 1M;

		private bool showControlButtons = true;

		/// <summary>Whether the up/down buttons show; clearing it hides them (HideUpDownButtons).</summary>
		public bool ShowControlButtons
		{
			get => showControlButtons;
			set
			{
				showControlButtons = value;
				if (!value)
					HideUpDownButtons();
			}
		}

		/// <summary>Where the next allowed value is shown.</summary>
		public AdvancedButtonGroupLocation NextConditionalValueLocation { get; set; } = AdvancedButtonGroupLocation.None;

		// The step values are rounded to (the protective panel's risk and quantity inputs: the asset's minimal change).

		// The user is typing in the box (it has the focus), so a repaint would disturb the input.
		public bool IsEditing() => InnerNumeric != null && InnerNumeric.ContainsFocus;

		/// <summary>Whether the mouse wheel steps the value (AdvancedNumeric.AllowWheel).</summary>
		public void SetAllowWheel(bool allow) => InnerNumeric.AllowWheel = allow;

		public Color CustomBackColor
		{
			get => InnerNumeric.CustomBackColor;
			set => InnerNumeric.CustomBackColor = value;
		}

		/// <summary>Whether an invalid value shows the error tip (on unless cleared).</summary>
		public void SetHasErrorTooltip(bool hasErrorTooltip) => InnerNumeric.HasErrorTooltip = hasErrorTooltip;

		/// <summary>Empties the box's text (the value is kept until a new one is typed).</summary>
		public void ClearText() { if (InnerNumeric != null) InnerNumeric.Text = string.Empty; }

		private decimal defaultValue;
		private bool resetOnDoubleClick;

		/// <summary>The value a double-click on the box puts back (when SetResetOnDoubleClick is on).</summary>
		public void SetDefaultValue(decimal value) => defaultValue = value;

		/// <summary>A double-click on the box resets its value to the default one (SetDefaultValue).</summary>
		public void SetResetOnDoubleClick(bool reset)
		{
			if (reset == resetOnDoubleClick || InnerNumeric == null)
				return;
			resetOnDoubleClick = reset;
			if (reset)
				InnerNumeric.DoubleClick += ResetToDefaultValue;
			else
				InnerNumeric.DoubleClick -= ResetToDefaultValue;
		}

		private void ResetToDefaultValue(object sender, EventArgs e)
		{
			Value = Math.Min(Maximum, Math.Max(Minimum, defaultValue));
		}
	}
}
