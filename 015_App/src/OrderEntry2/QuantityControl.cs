using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// Quantity control
	/// </summary>
	[Controls2.ScreenName("QuantityControl")]
	public partial class QuantityControl : UserControl, ILocalizable, IThemeable
	{
		#region Events

		/// <summary>
		/// Fires when quantity type was changed
		/// </summary>
		public event System.Action TypeChanged;

		/// <summary>
		/// Fires when quantity should be recalculated
		/// <see cref="StoredLots"/>
		/// <see cref="StoredQuantity"/>
		/// </summary>
		public event System.Action EstQuantityUpdated;

		/// <summary>
		/// Forwards subscriptions to <see cref="PositionSizeCalculator.PositionSizeModeCheckedChanged"/>
		/// </summary>
		public event EventHandler InputValueChanged
		{
			add
			{
				// If amountNumeric is null, the subscription is dropped without error.
				if (amountNumeric != null) amountNumeric.PositionSizeModeCheckedChanged += value;
			}
			remove
			{
				if (amountNumeric != null) amountNumeric.PositionSizeModeCheckedChanged -= value;
			}
		}

		/// <summary>
		/// Forwards subscriptions to <see cref="NumericComboCtrl.ValueChanged"/>
		/// </summary>
		public event EventHandler InputValidated
		{
			add
			{
				// Handlers attach directly to the inner control, so the sender they receive is
				// that control, not this one.
				if (amountNumeric != null) amountNumeric.ValueChanged += value;
			}
			remove
			{
				if (amountNumeric != null) amountNumeric.ValueChanged -= value;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Builds the box's controls, remembers each amount typed (OnAmountChanged), counts the GUI ticks
		/// for the estimate (Dispose unsubscribes) and sets texts and colours.
		/// </summary>
		public QuantityControl()
		{
			InitializeComponent();
			amountNumeric.ValueChanged += OnAmountChanged;
			Screens.MainForm.Instance.GuiTick1 += OnGuiTick;
			Localize();
			ThemeChanged();
		}

		#endregion


		#region Properties

		/// <summary>
		/// Suggested value for <see cref="NumericComboCtrl.NumericValue"/> used in Estimated Quantity mode
		/// </summary>
		public decimal? StoredLots
		{
			get { return storedLots; }
			set { storedLots = value; }
		}

		/// <summary>
		/// Suggested value for amount used when Estimated Quantity mode is off
		/// </summary>
		public decimal? StoredQuantity
		{
			get { return storedQuantity; }
			set { storedQuantity = value; }
		}

		/// <summary>
		/// Value of quantity as <see cref="double"/>.
		/// Will be null if est quantity mode is not enabled.
		/// </summary>
		public double? AmountInLots
		{
			get
			{
				return IsLotsMode ? (double?)amountNumeric.NumericValue : null;
			}
		}

		/// <summary>
		/// Flag that show if est quantity mode enabled
		/// </summary>
		public bool IsLotsMode
		{
			get { return isLotsMode && (QuantityMode == QuantityEnums.QuantityMode.QuantityControlWithEstimatedQty); }
			private set
			{
				var isSame = isLotsMode == value;
				isLotsMode = value;
				if (isSame)
					return;

				// field caption width depends on the selected mode
				var textSize = TextRenderer.MeasureText(quantityTypeCombo.SelectedItem.ToString(), quantityTypeCombo.Font);
				// The caption width is the measured text plus 15 pixels of padding, capped at 70.
				// Both the minimum and maximum sizes are pinned so the combo does not resize by
				// itself.
				var width = Math.Min(textSize.Width + 15, 70);
				quantityTypeCombo.MinimumSize = quantityTypeCombo.MaximumSize = new Size(width, quantityTypeCombo.Height);
				quantityTypeCombo.Width = width;
				// est qty related
				updateCounter = 0;
				UpdateAmountWatermark();
				amountNumeric.UseCustomLots = IsLotsMode;
				amountNumeric.BuildDropDownItems();
			}
		}

		/// <summary>
		/// Text of <see cref="QuantityControl"/> error
		/// </summary>
		public string ErrorText
		{
			get { return amountNumeric.GetNumericControl().ErrorText; }
		}

		/// <summary>
		/// Control mode
		/// </summary>
		public QuantityEnums.QuantityMode QuantityMode
		{
			get { return quantityMode; }
			set
			{
				var isChanged = !(quantityMode == value);
				quantityMode = value;
				if (isChanged)
					TypeChanged?.Invoke();
			}
		}

		/// <summary>
		/// Is position size calculator turned on
		/// </summary>
		public bool IsCalculatorEnabled
		{
			get { return amountNumeric.PositionSizeButtonChecked; }
			set { amountNumeric.PositionSizeButtonChecked = value; }
		}

		/// <summary>
		/// Value of Quantity
		/// </summary>
		public decimal Quantity
		{
			get
			{
				if (IsLotsMode)
				{
					// NaN marks an estimate that is still being calculated. It is reported as 0 so
					// callers never receive NaN, which cannot be cast to decimal.
					if (double.IsNaN(rawQuantity))
						return 0;
					// In Volume mode the order size comes from the estimated quantity, not from
					// the typed amount, which is money. The estimate is held in lots. When trading
					// settings show units, it is scaled by the lot size: for example, a raw
					// quantity of 2.5 with a lot size of 100000 gives 250000.
					return Charting.AppContext
					.Instance
					.GetSession()
					.IsEnabled
						? (decimal)rawQuantity
						: ((decimal)rawQuantity * (decimal)SelectedInstrument.LotSize);
				}
				return amountNumeric.NumericValue;
			}
			set { amountNumeric.NumericValue = value; }
		}

		/// <summary>
		/// Amount in lots
		/// </summary>
		public decimal DisplayQuantity
		{
			// This undoes the unit scaling done in Quantity, so the value is always in lots: a
			// Quantity of 250000 with a lot size of 100000 shows as 2.5.
			get { return Charting.AppContext.Instance.GetSession().IsEnabled ? Quantity : (Quantity / (decimal)SelectedInstrument.LotSize); }
		}

		/// <summary>
		/// Flag that is true if value in <see cref="Quantity"/> is allowed.
		/// </summary>
		public bool AutoCorrectValue
		{
			get { return amountNumeric.GetNumericControl().CorrectValue; }
			set { amountNumeric.GetNumericControl().CorrectValue = value; }
		}

		/// <summary>
		/// Get properties from control.
		/// </summary>
		public ICollection ExportedProperties
		{
			get
			{
				var accumProps = new ArrayList();
				try
				{
					if (quantityTypeCombo != null)
					{
						PropertyItem item = new PropertyItem("_defaultQuantityType", quantityTypeCombo.SelectedIndex, 0, "property.hidden");
						accumProps.Add(item);
					}
					if (amountNumeric.HiddenAmountProperties != null)
						accumProps.AddRange(amountNumeric.HiddenAmountProperties);
					return accumProps;
				}
				catch (Exception ex)
				{
					Utils.LogException(ex, "QuantityControl::Properties");
					return accumProps;
				}
			}
		}

		/// <summary>
		/// Number of decimal places of Quantity
		/// </summary>
		public int DecimalPlaces
		{
			get { return amountNumeric.DecimalPlaces; }
			set { amountNumeric.DecimalPlaces = value; }
		}

		/// <summary>
		/// Minimal incremental value for Quantity
		/// </summary>
		public decimal Step
		{
			get { return amountNumeric.Increment; }
			set { amountNumeric.Increment = value; }
		}

		/// <summary>
		/// Value that Quantity is rounded to
		/// </summary>
		public decimal LotStep
		{
			get { return amountNumeric.RoundToValue; }
			set { amountNumeric.RoundToValue = value; }
		}

		/// <summary>
		/// Minimum value of Quantity
		/// </summary>
		public decimal MinAllowed
		{
			get { return amountNumeric.Minimum; }
			set { amountNumeric.Minimum = value; }
		}

		/// <summary>
		/// Maximum value of Quantity
		/// </summary>
		public decimal MaxAllowed
		{
			get { return amountNumeric.Maximum; }
			set { amountNumeric.Maximum = value; }
		}

		/// <summary>
		/// Allows numbers only
		/// </summary>
		public bool IsTradingNumeric
		{
			get { return amountNumeric.GetNumericControl().TradingNumeric; }
			set { amountNumeric.GetNumericControl().TradingNumeric = value; }
		}

		/// <summary>
		/// Allow to use minus
		/// </summary>
		public bool AllowNegative
		{
			get { return amountNumeric.GetNumericControl().AllowMinus; }
			set { amountNumeric.GetNumericControl().AllowMinus = value; }
		}

		/// <summary>
		/// Estimated quantity
		/// </summary>
		internal double RawQuantity
		{
			get { return rawQuantity; }
			set
			{
				// Negative estimates are clamped to 0. Math.Max returns NaN when either argument
				// is NaN, so NaN passes through unchanged and keeps the "calculating" state shown
				// in UpdateEstQuantityText.
				rawQuantity = Math.Max(value, 0);
				UpdateEstQuantityText();
			}
		}

		public IInstrument SelectedInstrument
		{
			get { return selectedInstrument; }
			internal set
			{
				selectedInstrument = value;
				ResetStoredAmounts();
			}
		}

		public com.TalnoNor.Trading.cache.ProductType ProductKind
		{
			get { return productKind ?? com.TalnoNor.Trading.util.Utils.DefaultProductType; }
			internal set
			{
				productKind = value;
				ResetStoredAmounts();
			}
		}

		public com.TalnoNor.Trading.cache.Account SelectedAccount
		{
			get { return selectedAccount; }
			internal set
			{
				selectedAccount = value;
				ResetStoredAmounts();
			}
		}

		#endregion


		#region Methods



		/// <summary>
		/// Translate control's captions into desired language.
		/// </summary>
		public void Localize()
		{
			estQtyTextFormat = Charting.Localization2.Translate("QuantityControl.EstQtyText");
			calculatingText = Charting.Localization2.Translate("general.Calculating");
			amountLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.amountLabel");
			amountNumeric.GetNumericControl().SetCustomErrorHeader(Charting.Localization2.Translate("advancedNumeric.ErrorHeaderText"));
			Forms2.ToolTipService.Instance().SetToolTip(amountNumeric.GetNumericControl(), Charting.Localization2.Translate("panel.newOrderEntry.amountPanel.descr"), false, false);
			Forms2.ToolTipService.Instance().SetToolTip(quantityTypeCombo, Charting.Localization2.Translate("QuantityTypeCombobox.Tooltip"), false, false);

			// update quantity types list
			FillQuantityTypes();
		}

		/// <summary>
		/// Theme of user interface was changed
		/// </summary>
		public void ThemeChanged()
		{
			amountNumeric.ThemeChanged();
			amountNumeric.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
		}

		/// <summary>
		/// Updates Est quantity text
		/// </summary>
		public void UpdateEstQuantityText()
		{
			// Invoke runs this same method synchronously on the UI thread, because the label can
			// only be changed there.
			if (InvokeRequired)
			{
				Invoke(new Action(UpdateEstQuantityText));
				return;
			}

			// NaN means the estimate is pending, so a localized "calculating" text goes in place
			// of a number.
			if (double.IsNaN(RawQuantity))
			{
				estQuantityLabel.Text = string.Format(estQtyTextFormat, calculatingText);
				return;
			}

			var accBaseCurrPrice = Trading.Orders.LotLimits.GetConversionPrice(SelectedAccount, SelectedInstrument, ProductKind);
			// This converts the money amount into the instrument's quantity using the conversion
			// price. For example, 1000 with a price of 1.25 gives 800. SafeDivide is used so that
			// a zero price does not throw.
			double accLotSize = (double)Utils.SafeDivide(((decimal)RawQuantity), accBaseCurrPrice);
			if (!Charting.AppContext
						.Instance
						.GetSession()
						.IsEnabled)
			{
				// The estimate is in lots at this point. It is converted to units only when
				// settings show quantities in units, matching the flag passed to FormatQuantity
				// below.
				accLotSize = accLotSize * SelectedInstrument.LotSize;
			}
			string estQuantityMax = Trading.Orders.LotLimits.FormatVolume(selectedInstrument, accLotSize,
				Charting.AppContext
					.Instance
					.GetSession()
					.IsEnabled, ProductKind);

			estQuantityLabel.Text = string.Format(estQtyTextFormat, estQuantityMax);
		}

		/// <summary>
		/// On any condition were changed, resets quantity modes.
		/// </summary>
		/// <param name="isForceTurnOff">If <c>true</c> - forced turn off current mode</param>
		/// <param name="isAllowedPositionSizeCalculator">If true - PositionSizeCalculator allowed</param>
		/// <param name="isAllowSL">Is allowed SL</param>
		public void UpdateCalculatorState(bool isForceTurnOff, bool isAllowedPositionSizeCalculator, bool isAllowSL)
		{
			// The position-size calculator is never offered in Volume mode. Without a stop loss it
			// stays visible but disabled.
			bool isAllowed = PositionSizeCalculator.PositionSizingAllowed && isAllowedPositionSizeCalculator && !IsLotsMode;
			bool isAllowedQtyMode = isAllowed && isAllowSL;

			// A checked calculator is unchecked before the button is disabled, so it cannot stay
			// active while it is not allowed.
			if (isForceTurnOff || amountNumeric.PositionSizeButtonChecked && !isAllowedQtyMode)
			{
				amountNumeric.PositionSizeButtonChecked = false;
			}

			amountNumeric.PositionSizeButtonVisible = isAllowed;
			amountNumeric.PositionSizeButtonEnabled = isAllowedQtyMode;
		}

		/// <summary>
		/// Round quantity value to decimal places from <see cref="NumericComboCtrl.DecimalPlaces"/> and to minimal incremental value of the numeric
		/// </summary>
		/// <param name="calculatedQuantity">The calculated value</param>
		/// <returns>Calculated value</returns>
		internal double RoundQuantity(double calculatedQuantity)
		{
			// Infinity is returned untouched so that ValidateQuantity can report it as a
			// calculation error instead of a bound violation.
			if (double.IsInfinity(calculatedQuantity))
				return calculatedQuantity;

			// Rounding to decimal places comes first, then rounding to the increment. The NaN
			// check guards the decimal cast, which throws an OverflowException for NaN.
			calculatedQuantity = Utils.Round(calculatedQuantity, amountNumeric.DecimalPlaces);
			if (!double.IsNaN(calculatedQuantity))
				calculatedQuantity = (double)Utils.RoundToIncrement(((decimal)calculatedQuantity), amountNumeric.GetNumericControl().Increment);
			return calculatedQuantity;
		}

		/// <summary>
		/// Check if quantity is met expected conditions: more or equal to <see cref="NumericComboCtrl.Minimum"/> but less or equal to <see cref="NumericComboCtrl.Maximum"/>
		/// </summary>
		/// <param name="calculatedQuantity">Calculated quantity</param>
		/// <returns>true - allowed</returns>
		internal TradeHistory.TradeAccessResult ValidateQuantity(double calculatedQuantity)
		{
			// The bounds in error messages are formatted with at most as many decimals as the
			// control has, without trailing zeros: 50 shows as "50" and 100000 as "100000".
			var pattern = "0." + new string('#', amountNumeric.DecimalPlaces);
			if (double.IsInfinity(calculatedQuantity))
				return TradeHistory.TradeAccessResult.Create(Charting.Localization2.Translate("IsAllowedResponceReason.NotAllowedQuantityCalculationError"));
			// The minimum is checked before the maximum, so if both fail only the minimum message
			// is returned.
			if (calculatedQuantity < (double)amountNumeric.Minimum)
				return TradeHistory.TradeAccessResult.Create(Charting.Localization2.Translate("IsAllowedResponceReason.NotAllowedQuantityLessThanMinAllowed") + " (" + MinAllowed.ToString(pattern) + ")");
			if (calculatedQuantity > (double)amountNumeric.Maximum)
				return TradeHistory.TradeAccessResult.Create(Charting.Localization2.Translate("IsAllowedResponceReason.NotAllowedQuantityMoreThanMaxAllowed") + " (" + MaxAllowed.ToString(pattern) + ")");
			return TradeHistory.TradeAccessResult.CreateAllowed();
		}

		/// <summary>
		/// Records the current <see cref="NumericComboCtrl.NumericValue"/> as a traded amount.
		/// </summary>
		internal void ApplyCurrentAmount()
		{
			amountNumeric.RecordTradedAmount(amountNumeric.NumericValue);
		}

		/// <summary>
		/// If new instrument selected, recalculates quantity on it
		/// </summary>
		/// <param name="selectedInstrument">Selected instrument</param>
		/// <param name="startValue"><see cref="NumericComboCtrl.NumericValue"/></param>
		internal void InitializeAmount(IInstrument selectedInstrument, decimal startValue)
		{
			amountNumeric.SetInstrument(selectedInstrument, startValue, amountNumeric.Increment);
		}

		/// <summary>
		/// Gets quantity numeric
		/// </summary>
		/// <returns><see cref="NumericComboCtrl.GetNumericControl"/></returns>
		internal NumericUpDown GetAmountNumeric()
		{
			return amountNumeric.GetNumericControl();
		}

		/// <summary>
		/// Sets a value for <see cref="PositionSizeCalculator" /> input field.
		/// </summary>
		internal void SetAmountValue(double value)
		{
			AdvancedNumeric.SetNumericValue(amountNumeric.GetNumericControl(), value);
		}

		/// <summary>
		/// Sets quantity through <see cref="PositionSizeCalculator.SetNumericValue"/>.
		/// </summary>
		internal void SetAmountQuantity(decimal qty)
		{
			amountNumeric.SetNumericValue(qty);
		}

		/// <summary>
		/// Color of total label by default is not colored. 
		/// When position size calculator is on - colored.
		/// </summary>
		internal void UpdateLabelColor()
		{
			amountLabel.CustomForeColor = IsCalculatorEnabled ? AppContext2.Instance.ThemeColors.Colors.TableTotalForeColor : Color.Empty;
		}

		/// <summary>
		/// Set default value of defaultQuantityType to Quantity
		/// </summary>
		internal static void ResetDefaultQuantityType()
		{
			// defaultQuantityType is static, so this resets the mode for every QuantityControl
			// instance, not just one.
			defaultQuantityType = QuantityEnums.DefaultQuantityType.Quantity;
		}

		/// <summary>
		/// Set focus for <see cref="PositionSizeCalculator"/>
		/// </summary>
		/// <param name="controlName">"Quantity" is identity. Other values are skipped</param>
		internal void FocusControl(string controlName)
		{
			if (controlName == "Quantity") amountNumeric.Focus();
		}

		/// <summary>
		/// Sets control to error state if value is less or more the limit
		/// </summary>
		/// <param name="selectedAmountLots">Selected amount lots</param>
		/// <param name="minMamLots">Lower limit</param>
		/// <param name="maxMamLots">Upper limit</param>
		/// <param name="decimalPlaces">Number of decimal places that should be shown</param>
		public void ValidateMamLots(double selectedAmountLots, double minMamLots, double maxMamLots, int decimalPlaces)
		{
			string fullError = null;

			// Both limits are checked independently. If minMamLots is above maxMamLots and both
			// fail, the upper-limit message replaces the lower-limit one.
			if (selectedAmountLots < minMamLots)
			{
				fullError = Charting.Localization2.Translate("panel.MamAccountMrg.Warning.Not enough volume to allocate at least min lot.");
				fullError += $"{Environment.NewLine}{Charting.Localization2.Translate("panel.MamAccountMrg.Warning.Min quantity")}={minMamLots.ToString("f" + decimalPlaces)}";
			}

			if (selectedAmountLots > maxMamLots)
			{
				fullError = Charting.Localization2.Translate("panel.MamAccountMrg.Warning.Too large volume to allocate.");
				fullError += $"{Environment.NewLine}{Charting.Localization2.Translate("panel.MamAccountMrg.Warning.Max quantity")}={maxMamLots.ToString("f" + decimalPlaces)}";
			}

			if (!string.IsNullOrEmpty(fullError))
			{
				amountNumeric.GetNumericControl().SetCustomError(fullError);
				// CorrectValue is still true while the control shows no error. A refresh is forced
				// so the new custom error appears. The else branch clears a shown error in the
				// same way.
				if (amountNumeric.GetNumericControl().CorrectValue)
					amountNumeric.GetNumericControl().Refresh();
			}
			else
			{
				amountNumeric.GetNumericControl().RemoveCustomError();
				if (!amountNumeric.GetNumericControl().CorrectValue)
					amountNumeric.GetNumericControl().Refresh();
			}
		}

		/// <summary>
		/// Set properties to control.
		/// </summary>
		internal void SetProperties(ArrayList properties)
		{
			try
			{
				var defaultQtyType = PropertyItem.GetValue(properties, "defaultQuantityType");
				if (defaultQtyType is QuantityEnums.DefaultQuantityType)
				{
					var quantityType = (QuantityEnums.DefaultQuantityType)defaultQtyType;
					if (quantityTypeCombo != null)
						defaultQuantityType = quantityType;
				}
				amountNumeric?.ApplyProperties(properties);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "QuantityControl::Properties");
			}
		}

		/// <summary>
		/// Calculates and sets a disposition and a size for all controls.
		/// </summary>
		/// <param name="isAllowAmountNumeric">Defines if amount should be visible</param>
		/// <param name="leftBorder">Offset for controls</param>
		/// <param name="leftControlWidth">Left controls size</param>
		/// <param name="rightControlX">Right controls offset</param>
		/// <param name="rightControlWidth">Right controls size</param>
		/// <param name="controlHeight">Diff between controls one line</param>
		/// <param name="hSeparator">Offset between the lines</param>
		internal void LayoutControls(bool isAllowAmountNumeric, int leftBorder, int leftControlWidth, int rightControlX, int rightControlWidth, int controlHeight, int hSeparator)
		{
			if (!isAllowAmountNumeric)
			{
				Visible = false;
				return;
			}

			// Label amountLabel or combobox quantityTypeCombo
			bool isQtyWithEstimatedQty = (QuantityMode == QuantityEnums.QuantityMode.QuantityControlWithEstimatedQty);


			var accAmountLabel = isQtyWithEstimatedQty ? (Control)quantityTypeCombo : amountLabel;
			int accValY = 0;
			if (isQtyWithEstimatedQty)
			{
				var accCbHeight = 21;
				// This centers the 21-pixel combo vertically in the row: a controlHeight of 25
				// gives an offset of 2.
				var accRecalcY = (controlHeight - accCbHeight) / 2; // Recalculating offset every time to append free space over and below
				accAmountLabel.Bounds = new Rectangle(leftBorder - 2, accRecalcY, leftControlWidth, controlHeight);
			}
			else
				accAmountLabel.Bounds = new Rectangle(leftBorder, accValY, leftControlWidth, 21);

			// "amountNumeric"
			amountNumeric.Bounds = new Rectangle(rightControlX, accValY, rightControlWidth, amountNumeric.Height);
			accValY += controlHeight + hSeparator;

			// Update estQuantityLabel visibility and position
			if (IsLotsMode)
			{
				estQuantityLabel.Bounds = new Rectangle(rightControlX, accValY, rightControlWidth, 21);
				// Each shown row adds its height plus the separator, and the total becomes the
				// control height below.
				accValY += 21 + hSeparator;
			}
			else
				estQuantityLabel.Visible = false;

			// The control height covers only the rows actually laid out, so the estimated-quantity
			// row takes no space outside Volume mode.
			Height = accValY;
		}

		/// <summary>
		/// Unit of quantity value (e.g. 'XAU')
		/// </summary>
		public com.TalnoNor.Trading.cache.AssetBalance AssetBalance
		{
			get { return assetBalance; }
			internal set { assetBalance = value; UpdateAmountWatermark(); }
		}

		/// <summary>
		/// Apply UI changes about quantity control mode.
		/// </summary>
		internal void RefreshControlsVisibility()
		{
			// Possible modes: InstrumentQuantity, QuantityControlWithTotal, QuantityControlWithEstimatedQty
			amountLabel.Visible = QuantityMode == QuantityEnums.QuantityMode.InstrumentQuantity; // Amount
			quantityTypeCombo.Visible = QuantityMode == QuantityEnums.QuantityMode.QuantityControlWithEstimatedQty; // Combobox
			estQuantityLabel.Visible = QuantityMode == QuantityEnums.QuantityMode.QuantityControlWithEstimatedQty; // Est quantity

			amountNumeric.Dock = QuantityMode == QuantityEnums.QuantityMode.QuantityControlWithTotal ? DockStyle.Fill : DockStyle.None; // Quantity ctrl mode 'Total' arrangement

			// The combo index equals the enum value. This relies on FillQuantityTypes adding items
			// in enum order.
			quantityTypeCombo.SelectedIndex = (int)defaultQuantityType;
			IsLotsMode = defaultQuantityType == QuantityEnums.DefaultQuantityType.Volume;

			// Restores the last money amount typed in Volume mode, or 1 lot after
			// ResetStoredAmounts.
			if (IsLotsMode)
				if (StoredLots != null)
					SetAmountValue((double)StoredLots.Value);

			if (QuantityMode != QuantityEnums.QuantityMode.QuantityControlWithEstimatedQty)
			{
				// The stored quantity is in lots and is converted back to units when settings show
				// units, which reverses OnAmountChanged.
				if (StoredQuantity != null)
					SetAmountValue((double)(Charting.AppContext
					.Instance
					.GetSession()
					.IsEnabled
						? StoredQuantity.Value
						: (StoredQuantity.Value * (decimal)SelectedInstrument.LotSize)));
			}
		}

		/// <summary>
		/// Sets estimated quantity mode 
		/// </summary>
		/// <param name="type">Type that will be set</param>
		internal void SetQuantityType(QuantityEnums.DefaultQuantityType type)
		{
			quantityTypeCombo.SelectedIndex = (int)type;
		}

		/// <summary>
		/// Tells to combobox what color should be used
		/// </summary>
		/// <param name="backColor">Background color</param>
		internal void SetComboBackColor(Color backColor)
		{
			quantityTypeCombo.SetBackColor(backColor);
		}

		#endregion

		#region Privates

		/// <summary>
		/// Counts GUI ticks in est quantity mode and requests a recalculation every 100 ticks
		/// </summary>
		private void OnGuiTick()
		{
			if (!IsLotsMode) return;

			// The counter starts at 0 after a mode switch. The first recalculation fires on the
			// 101st tick, and later ones fire every 100 ticks, because the counter is incremented
			// again right after the reset.
			if (updateCounter >= 100)
			{
				updateCounter = 0;
				EstQuantityUpdated?.Invoke();
			}
			updateCounter++;
		}

		/// <summary>
		/// Remember lately entered amount
		/// </summary>
		private void OnAmountChanged(object sender, EventArgs e)
		{
			if (IsLotsMode)
			{
				StoredLots = amountNumeric.NumericValue;
				return;
			}
			var accValue = amountNumeric.NumericValue;
			// Stored quantities are always kept in lots, so they survive a switch between lot and
			// unit display. With no instrument selected, the value is stored as entered because
			// there is no lot size to divide by.
			StoredQuantity = (Charting.AppContext
					.Instance
					.GetSession()
					.IsEnabled
					 || SelectedInstrument == null)
					 ? accValue
					 : (accValue / (decimal)SelectedInstrument.LotSize);
		}

		/// <summary>
		/// Fill quantity types in the combo box
		/// </summary>
		private void FillQuantityTypes()
		{
			if (quantityTypeCombo == null) return;

			quantityTypeCombo.Items.Clear();
			// The items must be added in the numeric order of DefaultQuantityType, because
			// SelectedIndex is set by casting the enum to int.
			quantityTypeCombo.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription<QuantityEnums.DefaultQuantityType>(QuantityEnums.DefaultQuantityType.Quantity)), (int)QuantityEnums.DefaultQuantityType.Quantity));
			quantityTypeCombo.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription<QuantityEnums.DefaultQuantityType>(QuantityEnums.DefaultQuantityType.Volume)), (int)QuantityEnums.DefaultQuantityType.Volume));

			// no change event here, so changing the index of the combo box explicitly
			quantityTypeCombo.SelectedIndex = (int)defaultQuantityType;
		}

		/// <summary>
		/// Combo box changed the index
		/// </summary>
		private void OnQuantityTypeChanged(object sender, EventArgs e)
		{
			if (quantityTypeCombo.SelectedItem == null) return;
			var item = quantityTypeCombo.SelectedItem as Utils.ComboItem;
			// A selected item that is not a ComboItem counts as Quantity mode.
			IsLotsMode = (item != null && (int)item.value == (int)QuantityEnums.DefaultQuantityType.Volume);
			defaultQuantityType = (QuantityEnums.DefaultQuantityType)(quantityTypeCombo.SelectedItem as Utils.ComboItem).value;
			TypeChanged?.Invoke();
		}

		/// <summary>
		/// Update amount control header. 
		/// </summary>
		private void UpdateAmountWatermark()
		{
			// amount header is a currency name when policy is Volume
			if (IsLotsMode == false)
			{
				amountNumeric.GetNumericControl().Watermark = string.Empty;
				return;
			}

			// In Volume mode the input shows the balance asset name as a watermark. It is empty
			// when the asset balance is not known.
			amountNumeric.GetNumericControl().Watermark = assetBalance?.Asset?.Name ?? string.Empty;
		}

		/// <summary>
		/// Resets stored amounts: suggests 1 lot and clears the stored quantity
		/// </summary>
		private void ResetStoredAmounts()
		{
			// Called whenever the instrument, product or account changes, since a stored amount is
			// not meaningful for another instrument or account.
			StoredLots = 1;
			StoredQuantity = null;
		}

		/// <summary>
		/// Release all resources used by the control
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// free
			if (Screens.MainForm.Instance != null)
				Screens.MainForm.Instance.GuiTick1 -= OnGuiTick;

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initialize UI controls
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			amountNumeric = new PositionSizeCalculator();
			amountLabel = new AdvancedLabel();
			estQuantityLabel = new AdvancedLabel();
			quantityTypeCombo = new Controls2.QuantityComboBox();
			//
			// amountNumeric
			//
			amountNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
			amountNumeric.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
			amountNumeric.AccentColor = System.Drawing.Color.Empty;
			amountNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
			amountNumeric.CustomForeColor = System.Drawing.Color.Empty;
			amountNumeric.DecimalPlaces = 0;
			amountNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
			amountNumeric.Location = new System.Drawing.Point(73, 144);
			amountNumeric.Margin = new Padding(0);
			amountNumeric.RecentValueCount = 5;
			amountNumeric.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
			amountNumeric.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
			amountNumeric.ControlName = "ADVANCED_OE_QUANTITY_NAME";
			amountNumeric.RoundToValue = new decimal(new int[] { 1, 0, 0, 0 });
			amountNumeric.Size = new System.Drawing.Size(196, amountNumeric.Height);
			amountNumeric.TabIndex = 7;
			amountNumeric.NumericValue = new decimal(new int[] { 0, 0, 0, 0 });
			amountNumeric.Name = "amountNumeric";
			//
			// amountLabel
			//
			amountLabel.BackColor = System.Drawing.Color.Transparent;
			amountLabel.CustomBackColor = System.Drawing.Color.Empty;
			amountLabel.CustomForeColor = System.Drawing.Color.Empty;
			amountLabel.CustomShadowColor = System.Drawing.Color.Empty;
			amountLabel.Location = new System.Drawing.Point(0, 149);
			amountLabel.Name = "amountLabel";
			amountLabel.ShowToolTip = false;
			amountLabel.Size = new System.Drawing.Size(100, 16);
			amountLabel.TabIndex = 100;
			amountLabel.Text = "Amount:";
			amountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			amountLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			amountLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			//
			// quantityTypeCombobox
			//
			quantityTypeCombo.Name = "quantityTypeCombobox";
			quantityTypeCombo.Text = "Quantity";
			quantityTypeCombo.Visible = false;
			quantityTypeCombo.MaxDropDownWidth = 198;
			quantityTypeCombo.MinDropDownWidth = 198;
			quantityTypeCombo.SelectedIndexChanged += OnQuantityTypeChanged;
			quantityTypeCombo.Height = 20;
			//
			// estQuantityLabel
			//
			estQuantityLabel.Name = "estQuantityLabel";
			estQuantityLabel.Text = "Est. Quantity:";
			estQuantityLabel.Visible = false;
			//
			// QuantityControl
			//
			Controls.Add(amountNumeric);
			Controls.Add(quantityTypeCombo);
			Controls.Add(estQuantityLabel);
			Controls.Add(amountLabel);
		}

		#endregion
	}
}
