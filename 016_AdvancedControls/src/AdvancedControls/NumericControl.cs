/*
 * Wraps an AdvancedNumeric input in a padded user control that draws a border reflecting the
 * input's state. Nearly all properties and methods forward to InnerNumeric, which holds the real
 * value, range and formatting. When the inner state changes, focus, hover and back colour are
 * copied into this control, which repaints and re-raises StateChanged. Inner value changes reach
 * the single ValueChangedHandler delegate unless SuppressEvents is set, and the border pens are
 * static and reloaded on every theme change through a handler that the static constructor
 * registers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Drawing;
using App.Runtime;
using App.Shared;
using Drawing;

namespace AdvancedControls
{
	[ComponentName("NumericControl")]
	public partial class NumericControl : UserControl, ILabeledButton, IStateImageProvider, IThemeListener, ISupportInitialize, IIdentifiedItem
	{
		/// <summary>
		/// Supplied by the caller, or created when null. The constructor subscribes to its events
		/// and adds it as a child.
		/// </summary>
		public AdvancedNumeric InnerNumeric;

		const int DefaultHeight = 0x19;

		bool isFocused;
		bool isHovered;

		/// <summary>
		/// Static, so a theme change updates the border of every NumericControl at once. The pens
		/// are read from the theme and are not disposed here.
		/// </summary>
		private static Pen borderPen;
		private static Pen hoverBorderPen;
		private static Pen focusBorderPen;
		private static Pen disabledBorderPen;
		private static Pen errorBorderPen;
		private readonly string guid;
		private EventHandler valueChangedHandler;
		private KeyEventHandler keyUpHandler;
		public event EventHandler StateChanged;

		public NumericControl()
			: this(null)
		{ }

		public NumericControl(AdvancedNumeric numeric)
		{
			guid = SessionIdProvider.CreateSessionGuid();
			InnerNumeric = (numeric == null) ? new AdvancedNumeric() : numeric;

			DoubleBuffered = true;

			// The wrapper takes the inner control's location and width but a fixed height, and the
			// inner control is then laid out inside it.
			Location = InnerNumeric.Location;
			Size = new Size(InnerNumeric.Width, DefaultHeight);

			InnerNumeric.StateChanged += OnInnerStateChanged;
			InnerNumeric.BackColorChanged += OnInnerBackColorChanged;
			InnerNumeric.ValueChanged += OnInnerValueChanged;
			InnerNumeric.Name = "innerAdvancedNumeric";
			InnerNumeric.KeyUp += OnInnerKeyUp;
			InnerNumeric.KeyDown += OnInnerKeyDown;

			// Setting Padding runs OnPaddingChanged, which lays out the inner control even before
			// it is added.
			Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
			Controls.Add(InnerNumeric);
		}

		private void OnInnerKeyUp(object sender, KeyEventArgs e)
		{
			// Re-raised with this control as sender, so handlers see the wrapper and not the inner
			// input.
			KeyUpHandler?.Invoke(this, e);
		}

		static NumericControl()
		{
			LoadBrushes();

			// Runs once per type. The handler keeps the static pens in step with the active theme.
			ThemeManager.Instance.AddThemeHandler(LoadBrushes);
		}

		public static void LoadBrushes()
		{
			borderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderPen;
			hoverBorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderHoverPen;
			focusBorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderActivePen;
			disabledBorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderDisabledPen;
			errorBorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderErrorPen;
		}

		void OnInnerStateChanged(object sender, EventArgs e)
		{
			// OnPaint uses these copies to pick the border. StateChanged is re-raised with the
			// inner control's sender and arguments.
			isFocused = InnerNumeric.IsFocused;
			isHovered = InnerNumeric.IsHovered;
			BackColor = InnerNumeric.NumericBackColor;

			Refresh();

			if (StateChanged != null)
				StateChanged(sender, e);
		}

		void OnInnerBackColorChanged(object sender, EventArgs e)
		{
			BackColor = InnerNumeric.BackColor;
			Refresh();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			UpdateInnerLayout();
		}

		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged(e);

			UpdateInnerLayout();
		}

		void UpdateInnerLayout()
		{
			// Centres the inner control vertically and shifts it by AdvancedTextBox.TopOffset:
			// Height 25 and an inner height of 19 give 3 plus that offset. The width subtracts
			// only the right padding and one pixel, so with Width 100 and padding 8 the inner
			// control spans x 8 to 99.
			InnerNumeric.Top = ((Height - InnerNumeric.Height) / 2) + AdvancedTextBox.TopOffset;
			InnerNumeric.Left = Padding.Left;
			InnerNumeric.Width = Width - Padding.Right - 1;
		}

		void OnInnerValueChanged( object sender, EventArgs e )
		{
			// Only the one delegate is called, with the inner control as sender, and nothing is
			// called while SuppressEvents is set.
			if ( ValueChangedHandler != null && !SuppressEvents )
				ValueChangedHandler( sender, e );
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			// A click on the padding or border moves focus into the inner input.
			InnerNumeric.Focus();

			Refresh();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Pen pen = customBorderPen ?? borderPen;

			// The order is disabled, error text, read-only (drawn with the disabled pen), focus,
			// hover, and then the custom or theme border. The custom colour shows only when none
			// of the others applies.
			if (!InnerNumeric.Enabled)
				pen = disabledBorderPen;
			else if (!string.IsNullOrEmpty(InnerNumeric.ErrorText))
				pen = errorBorderPen;
			else if (InnerNumeric.ReadOnly)
				pen = disabledBorderPen;
			else if (isFocused)
				pen = focusBorderPen;
			else if (isHovered)
				pen = hoverBorderPen;

			// The rectangle is shrunk by the pen width so its right and bottom edges stay inside
			// the client area: a 1-pixel pen on a 100 by 25 control gives a 99 by 24 rectangle.
			int penSize = (int)pen.Width;

			e.Graphics.DrawRectangle(pen, new Rectangle(ClientRectangle.X, ClientRectangle.Y,
				ClientRectangle.Width - penSize,
				ClientRectangle.Height - penSize));
		}

		public string Guid => guid;

		public override Font Font
		{
			set
			{
				base.Font = value;
				// The inner input gets the same font, so its text matches the wrapper.
				InnerNumeric.Font = value;
			}
			get
			{
				return base.Font;
			}
		}

		public int TopTextOffset
		{
			get
			{
				// Vertical margin for text in this control's font: Height 25 with FontHeight 15
				// gives 5.
				return (Height - FontHeight) / 2;
			}
		}

		public decimal AltIncrement
		{
			get
			{
				return InnerNumeric.AltInc;
			}
			set
			{
				InnerNumeric.AltInc = value;
			}
		}

		public decimal Minimum
		{
			get
			{
				return InnerNumeric.Minimum;
			}
			set
			{
				InnerNumeric.Minimum = value;
			}
		}

		public decimal Value
		{
			get
			{
				return InnerNumeric.Value;
			}
			set
			{
				InnerNumeric.Value = value;
			}
		}

		public bool CorrectValue
		{
			get
			{
				return InnerNumeric.CorrectValue;
			}
			set
			{
				InnerNumeric.CorrectValue = value;
			}
		}

		public decimal CtrlIncrement
		{
			get
			{
				return InnerNumeric.CtrlInc;
			}
			set
			{
				InnerNumeric.CtrlInc = value;
			}
		}

		public decimal Maximum
		{
			get
			{
				return InnerNumeric.Maximum;
			}
			set
			{
				InnerNumeric.Maximum = value;
			}
		}

		public decimal Increment
		{
			get
			{
				return InnerNumeric.Increment;
			}
			set
			{
				InnerNumeric.Increment = value;
			}
		}

		public EvenOddMode EvenOddMode
		{
			get
			{
				return InnerNumeric.EvenOddMode;
			}
			set
			{
				InnerNumeric.EvenOddMode = value;
			}
		}

		public Color CustomForeColor
		{
			get
			{
				return InnerNumeric.CustomForeColor;
			}

			set
			{
				InnerNumeric.CustomForeColor = value;
			}
		}

		public AdvancedButtonGroupLocation LocationStyle
		{
			get
			{
				return InnerNumeric.LocationStyle;
			}

			set
			{
				InnerNumeric.LocationStyle = value;
			}
		}

		public bool TradingNumeric
		{
			get
			{
				return InnerNumeric.TradingNumeric;
			}

			set
			{
				InnerNumeric.TradingNumeric = value;
			}
		}

		/// <summary>
		/// A single replaceable delegate. Assigning it drops every handler added through the
		/// ValueChanged event, which combines into this same delegate.
		/// </summary>
		public EventHandler ValueChangedHandler
		{
			get
			{
				return valueChangedHandler;
			}

			set
			{
				valueChangedHandler = value;
			}
		}

		public KeyEventHandler KeyUpHandler
		{
			get
			{
				return keyUpHandler;
			}

			set
			{
				keyUpHandler = value;
			}
		}

		public int DecimalPlaces
		{
			get
			{
				return InnerNumeric.DecimalPlaces;
			}
			set
			{
				InnerNumeric.DecimalPlaces = value;
			}
		}

		public bool AllowMinus
		{
			get
			{
				return InnerNumeric.AllowMinus;
			}
			set
			{
				InnerNumeric.AllowMinus = value;
			}
		}

		public decimal RoundToValue
		{
			get
			{
				return InnerNumeric.RoundToValue;
			}
			set
			{
				InnerNumeric.RoundToValue = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return InnerNumeric.ReadOnly;
			}
			set
			{
				InnerNumeric.ReadOnly = value;
			}
		}

		public decimal Coefficient
		{
			get
			{
				return InnerNumeric.Coefficient;
			}

			set
			{
				InnerNumeric.Coefficient = value;
			}
		}

		public void BeginInit()
		{
			InnerNumeric.BeginInit();
		}

		public void EndInit()
		{
			InnerNumeric.EndInit();
		}

		public void HideUpDownButtons()
		{
			InnerNumeric.HideUpDownButtons();
		}

		public void RoundToIncrement()
		{
			InnerNumeric.RoundToIncrement();
		}

		public string TextBoxText
		{
			get
			{
				return InnerNumeric.TextBoxText;
			}
		}

		public decimal BeforeRoundValue
		{
			get
			{
				return InnerNumeric.BeforeRoundValue;
			}

			set
			{
				InnerNumeric.BeforeRoundValue = value;
			}
		}

		public event EventHandler CorrectValueStateChanged
		{
			add
			{
				InnerNumeric.CorrectValueStateChanged += value;
			}
			remove
			{
				InnerNumeric.CorrectValueStateChanged -= value;
			}
		}

		public HitArea LostFocusAction
		{
			get
			{
				return InnerNumeric.LostFocusAction;
			}

			set
			{
				InnerNumeric.LostFocusAction = value;
			}
		}

		public void ThemeChanged()
		{
			// The inner control is refreshed first, so the back colour copied next is the new
			// theme's.
			InnerNumeric.ThemeChanged();

			BackColor = InnerNumeric.BackColor;
		}

		public void OnLabelClick()
		{
			InnerNumeric.OnLabelClick();
		}

		public Image GetCurrentImage()
		{
			return InnerNumeric.GetCurrentImage();
		}

		public void ForceSetValue(decimal minimum)
		{
			InnerNumeric.ForceSetValue(minimum);
		}

		public void SetCustomError(string errorText)
		{
			InnerNumeric.SetCustomError(errorText);
		}

		// The names the forms use for the members above.

		private Pen customBorderPen;

		// Border colour of the normal state; Color.Empty draws the theme's border.
		public Color CustomBorderColor
		{
			get { return customBorderPen?.Color ?? Color.Empty; }
			set
			{
				// Invalidate repaints with the new colour. The getter reports Color.Empty while no
				// custom pen is set.
				customBorderPen = value.IsEmpty ? null : new Pen(value);
				Invalidate();
			}
		}

		public event EventHandler ValueChanged
		{
			add { ValueChangedHandler += value; }
			remove { ValueChangedHandler -= value; }
		}

		public decimal GetValue() => Value;

		/// <summary>The value within the bounds (a figure worked out elsewhere, such as the risk calculator's quantity, may
		/// fall outside them: no figure is 0, below the least lot).</summary>
		public void SetValue(decimal value) => Value = Math.Min(Maximum, Math.Max(Minimum, value));

		public decimal GetMinimum() => Minimum;

		public void SetMinimum(decimal minimum) => Minimum = minimum;

		public void SetMaximum(decimal maximum) => Maximum = maximum;

		public void SetIncrement(decimal increment) => Increment = increment;

		public void SetDecimalPlaces(int decimalPlaces) => DecimalPlaces = decimalPlaces;

		public decimal MinimumLimit
		{
			get { return Minimum; }
			set { Minimum = value; }
		}

		public decimal MaximumLimit
		{
			get { return Maximum; }
			set { Maximum = value; }
		}

		public bool ThousandsSeparator
		{
			get { return InnerNumeric.ThousandsSeparator; }
			set { InnerNumeric.ThousandsSeparator = value; }
		}

		public void SetThousandsSeparator(bool thousandsSeparator) => ThousandsSeparator = thousandsSeparator;

		/// <summary>
		/// Both getter pairs and both setter pairs read or replace the same ValueChangedHandler. A
		/// Set call replaces every handler rather than adding one.
		/// </summary>
		public EventHandler GetValueChangedHandler() => ValueChangedHandler;

		public void SetValueChangedHandler(EventHandler handler) => ValueChangedHandler = handler;

		public EventHandler GetValueChanged() => ValueChangedHandler;

		public void SetValueChanged(EventHandler handler) => ValueChangedHandler = handler;

		/// <summary>
		/// Writes straight to the inner control; no repaint of the wrapper is requested here.
		/// </summary>
		public void SetCustomBackColor(Color color) => InnerNumeric.CustomBackColor = color;

	}
}
