/*
 * Shows a single-instance option calculator window that turns strike price, underlying price,
 * implied volatility or option price, interest rate and days to expiration into Black-Scholes
 * results for a call and a put. The two mode buttons set CalculateImpliedVolatility, which decides
 * which of implied volatility and option price is typed in and which is computed.
 * CalculateButton_Click reads the enabled inputs, calls OptionPricing.BlackScholes once per result
 * and side, and writes into the shared ResultRow objects held in results, which resultsTable
 * displays. The constructor registers ThemeChanged with the theme manager and OnClosed removes it
 * again. The static instance field backs ShowOrFocus and is cleared on close.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using QuickTables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NetTrader {
	[ControlNameAttribute("OptionCalculatorScreen")]
	public partial class OptionCalculatorForm : AdvancedForm, ILocalizable, Localization.IThemeChangeListener {
		/// <summary>
		/// Each minimum below is used by InitializeNumerics as the input's minimum, increment and
		/// starting value, and 0.00001 is the smallest step five decimal places can show.
		/// </summary>
		private const decimal MinStrikePrice = 0.00001m;
		private const decimal MinUnderlyingPrice = 0.00001m;
		private const decimal MinImpliedVolatility = 0.00001m;
		private const decimal MinOptionPrice = 0.00001m;
		private const decimal MinInterestRate = 0.00001m;

		/// <summary>
		/// True if implied volatility is calculated from the option price.
		/// False if the theoretical option price is calculated from implied volatility.
		/// </summary>
		private bool CalculateImpliedVolatility {
			get {
				return calculateImpliedVolatility;
			}
			set {
				// Implied-volatility mode: the volatility box becomes the output, so it is reset
				// to its minimum, its text is cleared and it is locked, while the option price box
				// is unlocked for typing.
				if (value) {
					impliedVolatilityNumeric.SetValue(impliedVolatilityNumeric.GetMinimum());
					impliedVolatilityNumeric.ResetText();
					impliedVolatilityNumeric.Enabled = false;
					optionPriceNumeric.Enabled = true;
					calculationTypeLabel.Text = Localization.Localizer.GetString("screen.OptionCalculator.impliedVolatilitySelector");
				} else {
					// Price mode is the mirror case: the option price box is reset and locked, and
					// volatility becomes the typed input.
					optionPriceNumeric.SetValue(optionPriceNumeric.GetMinimum());
					optionPriceNumeric.ResetText();
					impliedVolatilityNumeric.Enabled = true;
					optionPriceNumeric.Enabled = false;
					calculationTypeLabel.Text = Localization.Localizer.GetString("screen.OptionCalculator.theoreticalOptionPrice");
				}
				// The backing field is written only after the controls are switched, and
				// CalculateButton_Click reads it to choose which formula runs.
				calculateImpliedVolatility = value;
			}
		}
		/// <summary>
		/// Returns true if there are no errors on the enabled numeric textboxes.
		/// </summary>
		private bool InputsValid {
			get {
				// Only enabled inputs count, so a stale error on the locked, computed box never
				// blocks a calculation.
				for(int i=0; i < numerics.Count; i++) {
					if(numerics[i].Enabled && numerics[i].ErrorText != string.Empty)
                        return false;
				}

				return true;
			}
		}

		/// <summary>
		/// The order below matters: controls must exist before InitializeNumerics, numerics must be
		/// filled before ClearInputs walks it, and the mode setter needs the minimums set by
		/// InitializeNumerics.
		/// </summary>
		public OptionCalculatorForm() {
			numerics = new List<AdvancedNumeric>();
			results = new Dictionary<string, ResultRow>();
			// The brush starts with an empty color, and ThemeChanged gives it the real separator
			// color before the first paint.
			separatorBrush = new SolidBrush(Color.Empty);
			InitializeComponent();

			StartPosition = FormStartPosition.CenterScreen;

			InitializeNumerics();
			// Controls holds only direct children, so this collects the numeric inputs placed
			// straight on inputPanel and not controls nested in optionPriceRadioButtonPanel.
			numerics.AddRange(inputPanel
				.Controls
				.OfType<AdvancedNumeric>());
			ClearInputs();
			PrepareResultsTable();
			calculateButton.Click += CalculateButton_Click;
			resetButton.Click += ResetButton_Click;
			// These short captions are fixed here and are not changed by Localize.
			resetButton.Text = "C";
			optionPriceRadioButtonPanel.TabStop = false;
			theoreticalOptionPriceButton.Text = "OP";
			theoreticalOptionPriceButton.AdvancedButtonStyle = AdvancedButtonStyle.RadioButton;
			theoreticalOptionPriceButton.Checked = true;
			theoreticalOptionPriceButton.Click += CalculationTypeButton_Click;
			theoreticalOptionPriceButton.TabStop = true;
			impliedVolatilityButton.Text = "IV";
			impliedVolatilityButton.AdvancedButtonStyle = AdvancedButtonStyle.RadioButton;
			impliedVolatilityButton.Click += CalculationTypeButton_Click;
			impliedVolatilityButton.TabStop = true;
			// Starts in price mode to match the checked OP button: volatility is typed and the
			// option price is computed.
			CalculateImpliedVolatility = false;
			isDrawCaptionSeparator = true;
			// The handler added here is removed in OnClosed, so a closed form no longer receives
			// theme changes.
			AppContext2.
				ThemeManager
				.Current2()
				.AddThemeChangedHandler(ThemeChanged);
			Localize();
			ThemeChanged();
		}

		/// <summary>
		/// Prepares the results table.
		/// </summary>
		private void PrepareResultsTable() {
			// Locks the table down to a fixed, read-only display with no sorting, resizing,
			// selection, copying or scroll bars.
			resultsTable.AllowColumnReorder = false;
			resultsTable.AutoSizeColumns = true;
			resultsTable.AllowTotal = false;
			resultsTable.AllowSorting = false;
			resultsTable.AllowColumnResize = false;
			resultsTable.AllowRowSelection = false;
			resultsTable.ShowContextMenu = false;
			resultsTable.AllowColumnHide = false;
			resultsTable.ShowScrollBars = false;
			resultsTable.AllowCopy = false;
			resultsTable.TabStop = false;
			resultsTable.ShowGridLines = false;
			resultsTable.AllowDragRows = false;
			resultsTable.FixedRowHeights = true;
			resultsTable.Dock = DockStyle.Fill;
			resultsTable.GroupMode = GridGroupMode.NoGrid;
			resultsTable.SelectionMode = SelectionMode.General;
			resultsTable.SizeMode = GridSizeMode.RedYellowGreen;
			resultsTable.ShowRowNumbers = false;
			// The header row carries no label key and NaN values, and -1 as its index argument
			// where the data rows use 0 to 6.
			resultsTable.SetHeaderRow(new ResultRow(null, double.NaN, double.NaN, -1, 0, null), null);
			// Each row starts with NaN for the call and put values, and the same ResultRow objects
			// are later changed in place by CalculateButton_Click and ClearResults, so they are
			// added to the table only once.
			results["Delta"] = new ResultRow("screen.OptionCalculator.delta", double.NaN, double.NaN, 0, 5, null);
			results["Gamma"] = new ResultRow("screen.OptionCalculator.gamma", double.NaN, double.NaN, 1, 5, null);
			results["Vega"] = new ResultRow("screen.OptionCalculator.vega", double.NaN, double.NaN, 2, 5, null);
			results["IV"] = new ResultRow("screen.OptionCalculator.impliedVolatilityTable", double.NaN, double.NaN, 3, 5, null);
			results["Theta"] = new ResultRow("screen.OptionCalculator.theta", double.NaN, double.NaN, 4, 5, null);
			results["Rho"] = new ResultRow("screen.OptionCalculator.rho", double.NaN, double.NaN, 5, 5, null);
			results["TP"] = new ResultRow("screen.OptionCalculator.theoreticalPrice", double.NaN, double.NaN, 6, 5, null);

			foreach(var pair in results)
				resultsTable.AddRow(pair.Value);

			resultsTable.RowHeight = 30;
			// Column 0 holds the row label and columns 1 and 2 the two value columns, which
			// ResultsTable_CellPaint shades.
			resultsTable.tableColumns[0].Alignment = DataGridViewContentAlignment.MiddleLeft;
			resultsTable.tableColumns[1].Alignment = DataGridViewContentAlignment.MiddleCenter;
			resultsTable.tableColumns[2].Alignment = DataGridViewContentAlignment.MiddleCenter;
			resultsTable.IsReadOnly = true;

			// Copies every cell's Value into DisplayValue once, so the table shows the initial NaN
			// state before any refresh.
			for(int r=0; r < resultsTable.Rows.Count; r++)
				for(int c=0; c < resultsTable.tableColumns.Count; c++)
					resultsTable.Rows[r].Cells[c].DisplayValue = resultsTable.Rows[r].Cells[c].Value;

			resultsTable.CellPaint += ResultsTable_CellPaint;
		}
		/// <summary>
		/// Reapplies fonts and colors from the current theme palette, for the constructor's first
		/// call and for every later theme change.
		/// </summary>
		public void ThemeChanged() {
			calculationTypeLabel.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette
				.Font_12px_bold;
			daysTillExpirationLabel.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Font_12px_bold;
			impliedVolatilityLabel.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Font_12px_bold;
			inputHeaderLabel.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Font_12px_bold;
			interestRateLabel.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Font_12px_bold;
			optionPriceLabel.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Font_12px_bold;
			outputHeaderLabel.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Font_12px_bold;
			strikePriceLabel.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Font_12px_bold;
			underlyingPriceLabel.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Font_12px_bold;
			resultsTable.Font = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Font_12px_bold;

			BackColor = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.Window_BackgroundColor;

			resultsTable.ForeColor = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.LabelForeColor;

			// Header, selected, alternate and normal rows all take the window background, so the
			// table blends into the form and only the shaded value columns stand out.
			resultsTable.HeaderBackColor = BackColor;
			resultsTable.SelectedBackColor = BackColor;
			resultsTable.AlternateRowBackColor = BackColor;
			resultsTable.RowBackColor = BackColor;
			resultsTable.HeaderForeColor = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.LabelForeColor;
			resultsTable.tableColumns[0].ForeColor = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.LabelForeColor;
			resultsTable.tableColumns[1].ForeColor = 
				resultsTable.tableColumns[2].ForeColor = AppContext2 
					.ThemeManager
					.Current2()
					.ThemePalette 
					.LabelForeColor;

			inputHeaderLabel.BackColor = outputHeaderLabel.BackColor = Color.Transparent;
			inputHeaderLabel.ForeColor = outputHeaderLabel.ForeColor = AppContext2 
				.ThemeManager
				.Current2()
				.ThemePalette 
				.LabelForeColor;

			// With the theme code tested here, the header panel and the column shading use the
			// palette's text box background. Any other theme uses a fixed, partly transparent grey
			// with alpha 188.
			if(AppContext2 
				.ThemeManager
				.Current2()
				.CurrentThemeCode == ThemeCode.BrarebexDark)

				headerPanel.BackColor = separatorBrush.Color = AppContext2 
					.ThemeManager
					.Current2()
					.ThemePalette 
					.TextBox_BackGround_Color;
			else
				headerPanel.BackColor = separatorBrush.Color = Color.FromArgb(188, 200, 200, 200);

			// The brush color may have changed, so the table is redrawn to repaint the shaded
			// columns.
			resultsTable.RefreshTable(true);
		}
		/// <summary>
		/// Sets the window title, labels and tooltips from the localizer. Both mode buttons share
		/// the same tooltip key.
		/// </summary>
		public void Localize() {
			Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.text");
			inputHeaderLabel.Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.inputHeader");
			outputHeaderLabel.Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.outputHeader");
			strikePriceLabel.Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.strikePrice");
			underlyingPriceLabel.Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.underlyingPrice");
			impliedVolatilityLabel.Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.impliedVolatilityNumeric");
			optionPriceLabel.Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.optionPrice");
			interestRateLabel.Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.interestRate");
			daysTillExpirationLabel.Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.daysTillExpiration");
			calculateButton.Text = Localization 
				.Localizer 
				.GetString("screen.OptionCalculator.calculate");

			AppSettings
				.ToolTipHelper
				.ToolTipService()
				.SetToolTip(strikePriceNumeric, Localization
					.Localizer
					.GetString("screen.OptionCalculator.strikePrice.Tooltip"), false, false);
			AppSettings
				.ToolTipHelper
				.ToolTipService()
				.SetToolTip(underlyingPriceNumeric, Localization
					.Localizer
					.GetString("screen.OptionCalculator.underlyingPrice.Tooltip"), false, false);
			AppSettings
				.ToolTipHelper
				.ToolTipService()
				.SetToolTip(impliedVolatilityNumeric, Localization
					.Localizer
					.GetString("screen.OptionCalculator.impliedVolatilityText.Tooltip"), false, false);
			AppSettings
				.ToolTipHelper
				.ToolTipService()
				.SetToolTip(optionPriceNumeric, Localization
					.Localizer
					.GetString("screen.OptionCalculator.optionPrice.Tooltip"), false, false);
			AppSettings
				.ToolTipHelper
				.ToolTipService()
				.SetToolTip(interestRateNumeric, Localization
					.Localizer
					.GetString("screen.OptionCalculator.interestRate.Tooltip"), false, false);
			AppSettings
				.ToolTipHelper
				.ToolTipService()
				.SetToolTip(daysTillExpirationNumeric, Localization
					.Localizer
					.GetString("screen.OptionCalculator.daysTillExpiration.Tooltip"), false, false);
			AppSettings
				.ToolTipHelper
				.ToolTipService()
				.SetToolTip(resetButton, Localization
					.Localizer
					.GetString("screen.OptionCalculator.resetButton.Tooltip"), false, false);
			AppSettings
				.ToolTipHelper
				.ToolTipService()
				.SetToolTip(theoreticalOptionPriceButton, Localization
					.Localizer
					.GetString("screen.OptionCalculator.calculationType.Tooltip"), false, false);
			AppSettings
				.ToolTipHelper
				.ToolTipService()
				.SetToolTip(impliedVolatilityButton, Localization
					.Localizer
					.GetString("screen.OptionCalculator.calculationType.Tooltip"), false, false);
		}
		/// <summary>
		/// Shows the <see cref="OptionCalculatorForm"/>, or focuses it if it is already open.
		/// </summary>
		public static void ShowOrFocus() {
			// Only one calculator exists at a time. A second call just focuses the open window
			// until OnClosed clears instance.
			if(instance== null) { 
				instance = new OptionCalculatorForm();
				instance.Show();

				// The button group over the two mode buttons is built only after Show and only for
				// a new instance.
				new AdvancedButtonGroup(new List<AdvancedButton> { instance.theoreticalOptionPriceButton, instance.impliedVolatilityButton });
			} else
				instance.Focus();
		}
		/// <summary>
		/// Initialize numeric values.
		/// </summary>
		private void InitializeNumerics() {
			// Replaces the designer's range of 0 to 100 with a positive floor and a very large
			// ceiling, so a zero price, volatility or rate cannot be entered through range
			// checking.
			strikePriceNumeric.SetIncrement(MinStrikePrice);
			strikePriceNumeric.SetMinimum(MinStrikePrice);
			strikePriceNumeric.SetValue(MinStrikePrice);
			underlyingPriceNumeric.SetIncrement(MinUnderlyingPrice);
			underlyingPriceNumeric.SetMinimum(MinUnderlyingPrice);
			underlyingPriceNumeric.SetValue(MinUnderlyingPrice);
			impliedVolatilityNumeric.SetIncrement(MinImpliedVolatility);
			impliedVolatilityNumeric.SetMinimum(MinImpliedVolatility);
			impliedVolatilityNumeric.SetValue(MinImpliedVolatility);
			optionPriceNumeric.SetIncrement(MinOptionPrice);
			optionPriceNumeric.SetMinimum(MinOptionPrice);
			optionPriceNumeric.SetValue(MinOptionPrice);
			interestRateNumeric.SetMinimum(MinInterestRate);
			interestRateNumeric.SetValue(MinInterestRate);
			interestRateNumeric.SetIncrement(MinInterestRate);
			daysTillExpirationNumeric.SetIncrement(decimal.One);
			daysTillExpirationNumeric.SetMinimum(decimal.One);
			daysTillExpirationNumeric.SetValue(decimal.One);
			interestRateNumeric.SetMaximum(decimal.MaxValue);
			optionPriceNumeric.SetMaximum(decimal.MaxValue);
			impliedVolatilityNumeric.SetMaximum(decimal.MaxValue);
			underlyingPriceNumeric.SetMaximum(decimal.MaxValue);
			strikePriceNumeric.SetMaximum(decimal.MaxValue);
			// Days are capped at int.MaxValue because CalculateButton_Click casts them to int, so
			// the cast cannot overflow. A fraction would be cut toward zero by that cast.
			daysTillExpirationNumeric
				.SetMaximum(new decimal(int.MaxValue));

			// Days get no decimal-place setting here, unlike the five inputs below.
			strikePriceNumeric.SetDecimalPlaces(5);
			underlyingPriceNumeric.SetDecimalPlaces(5);
			impliedVolatilityNumeric.SetDecimalPlaces(5);
			optionPriceNumeric.SetDecimalPlaces(5);
			interestRateNumeric.SetDecimalPlaces(5);
		}
		/// <summary>
		/// Clears the parameters.
		/// </summary>
		private void ClearInputs() {
			// Sets every collected input back to its minimum from InitializeNumerics, for example
			// strike price to 0.00001 and days to 1.
			for(var i=0; i < numerics.Count; i++) {
				// TradingNumeric is turned off here and turned back on for enabled inputs by
				// CalculateButton_Click before InputsValid reads their error text.
				numerics[i].TradingNumeric = false;
				numerics[i].Value = numerics[i].Minimum;
				numerics[i].CorrectValue = true;
				numerics[i].ResetText();
				numerics[i].Invalidate();
			}
		}
		/// <summary>
		/// Clears the results table.
		/// </summary>
		private void ClearResults() {
			// Results are set to NaN inside an IsUpdating block and drawn once by the refresh.
			// This also leaves IsUpdating false, which the catch in CalculateButton_Click relies
			// on.
			resultsTable.IsUpdating = true;

			foreach(var pair in results) {
				results[pair.Key].CallValue = double.NaN;
				results[pair.Key].PutValue = double.NaN;
			}

			resultsTable.IsUpdating = false;
			resultsTable.RefreshTable(true);
		}
		private void CalculationTypeButton_Click(object sender, EventArgs e) {
			// Both mode buttons share this handler, and any sender other than the IV button
			// selects price mode.
			CalculateImpliedVolatility = sender == impliedVolatilityButton;
		}
		private void ResultsTable_CellPaint(Graphics gr, CellPaintEventArgs ev) {
			// Only the two value columns are shaded. With a row height of 30 the rectangle starts
			// 3 px below the cell top and is 23 px tall, leaving a 4 px gap at the bottom.
			if(ev.ColumnIndex == 1 || ev.ColumnIndex == 2) {
				gr.FillRectangle(separatorBrush, ev.Cell.Bounds.X, ev.Cell.Bounds.Y + 3, ev.Cell.Bounds.Width,
					ev.Cell.Bounds.Height - 7);
			}
		}
		/// <summary>
		/// Resets inputs and results but leaves the chosen mode unchanged.
		/// </summary>
		private void ResetButton_Click(object sender, EventArgs e) {
			ClearInputs();
			ClearResults();
		}

		private void CalculateButton_Click(object sender, EventArgs e) {
			// Enabled inputs get TradingNumeric before the validity check, so the check sees their
			// current error state.
			for(var i=0; i < numerics.Count; i++)
				if(numerics[i].Enabled)
					numerics[i].TradingNumeric = true;

			// Invalid input does not keep old results on screen. The results are cleared instead.
			if(InputsValid) {
				try {
					double OptionValue = 0.0;
					double OptionValueMax = 0.0;
					double DeltaMin = 0.0;
					double DeltaMax = 0.0;
					double GammaMin = 0.0;
					double GammaMax = 0.0;
					double VegaMin = 0.0;
					double VegaMax = 0.0;
					double ThetaMin = 0.0;
					double ThetaMax = 0.0;
					double RhoMin = 0.0;
					double RhoMax = 0.0;
					double LastVolatility = 0.0;
					double LastVolatilityMax = 0.0;

					// The rate is typed as a percent, so 5 becomes 0.05 before it is passed to the
					// pricing calls.
					var intrr = interestRateNumeric.GetValue() / 100;

					// In IV mode the typed option price becomes the price for both sides and
					// volatility is solved separately for each side. In price mode one volatility
					// feeds both price calls.
					if(CalculateImpliedVolatility) {
						OptionValue = OptionValueMax = (double)optionPriceNumeric.GetValue();
						// The true-flag result goes to the call column and the false-flag result
						// to the put column, and 0 is passed as the second argument in every
						// pricing call.
						LastVolatility = OptionPricing.BlackScholes.ImpliedVolatility(false, (double)0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)optionPriceNumeric.GetValue(), (double)intrr);
						LastVolatilityMax = OptionPricing.BlackScholes.ImpliedVolatility(true, (double)0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)optionPriceNumeric.GetValue(), (double)intrr);
					} else {
						// Volatility is typed as a percent, so 20 becomes 0.2. The results table
						// multiplies it back by 100.
						LastVolatility = LastVolatilityMax = (double)(double)impliedVolatilityNumeric.GetValue()/100;
						OptionValue = OptionPricing.BlackScholes.OptionPrice(false, (double)0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), LastVolatility, (double)intrr);
						OptionValueMax = OptionPricing.BlackScholes.OptionPrice(true, (double)0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), LastVolatilityMax, (double)intrr);
					}

					// Each side's Greeks use that side's volatility, so in price mode both sides
					// share one volatility and in IV mode each uses its own solved value.
					DeltaMin = (double)OptionPricing.BlackScholes.Delta(false, 0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatility, (double)intrr);
					DeltaMax = (double)OptionPricing.BlackScholes.Delta(true, 0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatilityMax, (double)intrr);
					// Gamma and Vega take no side flag, so their two values differ only through
					// volatility. In price mode the call and put rows are therefore identical.
					GammaMin = (double)OptionPricing.BlackScholes.Gamma(0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatility, (double)intrr);
					GammaMax = (double)OptionPricing.BlackScholes.Gamma(0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatilityMax, (double)intrr);
					VegaMin = (double)OptionPricing.BlackScholes.Vega(0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatility, (double)intrr);
					VegaMax = (double)OptionPricing.BlackScholes.Vega(0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatilityMax, (double)intrr);
					ThetaMin = (double)OptionPricing.BlackScholes.Theta(false, 0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatility, (double)intrr);
					ThetaMax = (double)OptionPricing.BlackScholes.Theta(true, 0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatilityMax, (double)intrr);
					RhoMin = (double)OptionPricing.BlackScholes.Rho(false, 0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatility, (double)intrr);
					RhoMax = (double)OptionPricing.BlackScholes.Rho(true, 0, (double)underlyingPriceNumeric.GetValue(), (double)strikePriceNumeric.GetValue(), (int)daysTillExpirationNumeric.GetValue(), (double)LastVolatilityMax, (double)intrr);

					// All fourteen values are written while updates are suspended, so the table
					// redraws once after the refresh below.
					resultsTable.IsUpdating = true;

					// The Max variables fill the call column and the Min variables the put column.
					results["TP"].CallValue =OptionValueMax;
					results["TP"].PutValue = OptionValue;

					results["IV"].CallValue = LastVolatilityMax * 100;
					results["IV"].PutValue = LastVolatility * 100;

					results["Delta"].CallValue = DeltaMax;
					results["Delta"].PutValue = DeltaMin;

					results["Gamma"].CallValue = GammaMax;
					results["Gamma"].PutValue = GammaMin;

					results["Vega"].CallValue = VegaMax;
					results["Vega"].PutValue = VegaMin;

					results["Theta"].CallValue = ThetaMax;
					results["Theta"].PutValue = ThetaMin;

					results["Rho"].CallValue = RhoMax;
					results["Rho"].PutValue = RhoMin;

					// A NaN anywhere blanks the whole table, so results are shown complete or not
					// at all. An unsolvable implied volatility, for example, blanks every row.
					if(results.Any(item => double.IsNaN(item.Value.PutValue) || double.IsNaN(item.Value.CallValue))) { 
						foreach(var pair in results)
							pair.Value.PutValue = pair.Value.CallValue = double.NaN;
					}

					resultsTable.IsUpdating = false;
					resultsTable.RefreshTable(true);
				} catch {
					ClearResults();
					return;
				}
			} else
				ClearResults();
		}

		/// <summary>
		/// Removing the theme handler and clearing instance lets the next ShowOrFocus call build a
		/// new form.
		/// </summary>
		protected override void OnClosed(EventArgs e) {
			AppContext2.ThemeManager.Current2()
				.RemoveThemeChangedHandler(ThemeChanged);
			instance = null;
			base.OnClosed(e);
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null))
				components.Dispose();

			// The separator brush is created in the constructor and released here with the
			// designer components.
			if(disposing && (separatorBrush != null))
				separatorBrush.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and places the controls. The numeric ranges of 0 to 100 and the increments of 1
		/// set here are replaced afterwards by InitializeNumerics, and the placeholder texts are
		/// replaced by Localize and the constructor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			QuickTables.MonitoringColumns monitoringColumns1 = new QuickTables.MonitoringColumns();
			this.inputPanel = new AppSettings.AdvancedPanel();
			this.optionPriceRadioButtonPanel = new System.Windows.Forms.Panel();
			this.impliedVolatilityButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.theoreticalOptionPriceButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.resetButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.calculateButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.daysTillExpirationNumeric = new AppSettings.NumericInput();
			this.interestRateNumeric = new AppSettings.NumericInput();
			this.optionPriceNumeric = new AppSettings.NumericInput();
			this.impliedVolatilityNumeric = new AppSettings.NumericInput();
			this.underlyingPriceNumeric = new AppSettings.NumericInput();
			this.strikePriceNumeric = new AppSettings.NumericInput();
			this.daysTillExpirationLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.interestRateLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.optionPriceLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.impliedVolatilityLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.underlyingPriceLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.strikePriceLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.calculationTypeLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.headerPanel = new AppSettings.AdvancedPanel();
			this.outputHeaderLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.inputHeaderLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.resultsPanel = new AppSettings.AdvancedPanel();
			this.resultsTable = new QuickTables.QuickTable2();
			this.separator = new VerticalSeparator();
			this.inputPanel.SuspendLayout();
			this.optionPriceRadioButtonPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.impliedVolatilityButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.theoreticalOptionPriceButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.resetButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.calculateButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.daysTillExpirationNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.interestRateNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.optionPriceNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.impliedVolatilityNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.underlyingPriceNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strikePriceNumeric)).BeginInit();
			this.headerPanel.SuspendLayout();
			this.resultsPanel.SuspendLayout();
			this.SuspendLayout();
			this.inputPanel.Controls.Add(this.optionPriceRadioButtonPanel);
			this.inputPanel.Controls.Add(this.resetButton);
			this.inputPanel.Controls.Add(this.calculateButton);
			this.inputPanel.Controls.Add(this.daysTillExpirationNumeric);
			this.inputPanel.Controls.Add(this.interestRateNumeric);
			this.inputPanel.Controls.Add(this.optionPriceNumeric);
			this.inputPanel.Controls.Add(this.impliedVolatilityNumeric);
			this.inputPanel.Controls.Add(this.underlyingPriceNumeric);
			this.inputPanel.Controls.Add(this.strikePriceNumeric);
			this.inputPanel.Controls.Add(this.daysTillExpirationLabel);
			this.inputPanel.Controls.Add(this.interestRateLabel);
			this.inputPanel.Controls.Add(this.optionPriceLabel);
			this.inputPanel.Controls.Add(this.impliedVolatilityLabel);
			this.inputPanel.Controls.Add(this.underlyingPriceLabel);
			this.inputPanel.Controls.Add(this.strikePriceLabel);
			this.inputPanel.Controls.Add(this.calculationTypeLabel);
			this.inputPanel.Location = new System.Drawing.Point(0, 23);
			this.inputPanel.Margin = new System.Windows.Forms.Padding(0);
			this.inputPanel.Name = "inputPanel";
			this.inputPanel.Size = new System.Drawing.Size(258, 245);
			this.inputPanel.TabIndex = 1;
			this.separator.Location = new System.Drawing.Point(260, 31);
			this.separator.Margin = new System.Windows.Forms.Padding(0);
			this.separator.Size = new System.Drawing.Size(2, 233);
			this.separator.TabIndex = 5;
			this.Controls.Add(this.separator);
			this.optionPriceRadioButtonPanel.Controls.Add(this.impliedVolatilityButton);
			this.optionPriceRadioButtonPanel.Controls.Add(this.theoreticalOptionPriceButton);
			this.optionPriceRadioButtonPanel.Location = new System.Drawing.Point(8, 5);
			this.optionPriceRadioButtonPanel.Margin = new System.Windows.Forms.Padding(0);
			this.optionPriceRadioButtonPanel.Name = "optionPriceRadioButtonPanel";
			this.optionPriceRadioButtonPanel.Size = new System.Drawing.Size(66, 18);
			this.optionPriceRadioButtonPanel.TabIndex = 17;
			this.impliedVolatilityButton.Checked = false;
			this.impliedVolatilityButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.impliedVolatilityButton.Group = null;
			this.impliedVolatilityButton.Image = null;
			this.impliedVolatilityButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.impliedVolatilityButton.ImageCheked = null;
			this.impliedVolatilityButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.impliedVolatilityButton.Location = new System.Drawing.Point(33, 0);
			this.impliedVolatilityButton.Margin = new System.Windows.Forms.Padding(0);
			this.impliedVolatilityButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			this.impliedVolatilityButton.Name = "impliedVolatilityButton";
			this.impliedVolatilityButton.Size = new System.Drawing.Size(33, 18);
			this.impliedVolatilityButton.TabIndex = 19;
			this.impliedVolatilityButton.AdvancedButtonStyle = AdvancedButtonStyle.RadioButton;
			this.impliedVolatilityButton.Text = "advancedButton2";
			this.impliedVolatilityButton.Tooltip = null;
			this.impliedVolatilityButton.TooltipSubButton = null;
			this.theoreticalOptionPriceButton.Checked = false;
			this.theoreticalOptionPriceButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.theoreticalOptionPriceButton.Group = null;
			this.theoreticalOptionPriceButton.Image = null;
			this.theoreticalOptionPriceButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.theoreticalOptionPriceButton.ImageCheked = null;
			this.theoreticalOptionPriceButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.theoreticalOptionPriceButton.Location = new System.Drawing.Point(0, 0);
			this.theoreticalOptionPriceButton.Margin = new System.Windows.Forms.Padding(0);
			this.theoreticalOptionPriceButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			this.theoreticalOptionPriceButton.Name = "theoreticalOptionPriceButton";
			this.theoreticalOptionPriceButton.Size = new System.Drawing.Size(33, 18);
			this.theoreticalOptionPriceButton.TabIndex = 18;
			this.theoreticalOptionPriceButton.AdvancedButtonStyle = AdvancedButtonStyle.RadioButton;
			this.theoreticalOptionPriceButton.Text = "advancedButton1";
			this.theoreticalOptionPriceButton.Tooltip = null;
			this.theoreticalOptionPriceButton.TooltipSubButton = null;
			this.resetButton.Checked = false;
			this.resetButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.resetButton.Group = null;
			this.resetButton.Image = null;
			this.resetButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.resetButton.ImageCheked = null;
			this.resetButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.resetButton.Location = new System.Drawing.Point(225, 212);
			this.resetButton.Margin = new System.Windows.Forms.Padding(3, 12, 0, 0);
			this.resetButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			this.resetButton.Name = "resetButton";
			this.resetButton.Size = new System.Drawing.Size(25, 25);
			this.resetButton.TabIndex = 16;
			this.resetButton.AdvancedButtonStyle = AdvancedButtonStyle.SmallButton;
			this.resetButton.Text = "advancedButton2";
			this.resetButton.Tooltip = null;
			this.resetButton.TooltipSubButton = null;
			this.calculateButton.Checked = false;
			this.calculateButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.calculateButton.Group = null;
			this.calculateButton.Image = null;
			this.calculateButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.calculateButton.ImageCheked = null;
			this.calculateButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.calculateButton.Location = new System.Drawing.Point(8, 212);
			this.calculateButton.Margin = new System.Windows.Forms.Padding(0, 12, 0, 0);
			this.calculateButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			this.calculateButton.Name = "calculateButton";
			this.calculateButton.Size = new System.Drawing.Size(208, 25);
			this.calculateButton.TabIndex = 15;
			this.calculateButton.AdvancedButtonStyle = AdvancedButtonStyle.Regular;
			this.calculateButton.Text = "advancedButton1";
			this.calculateButton.Tooltip = null;
			this.calculateButton.TooltipSubButton = null;
			this.daysTillExpirationNumeric.SetBaseIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.daysTillExpirationNumeric.SetCtrlIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.daysTillExpirationNumeric.SetCheckRange(true);
			this.daysTillExpirationNumeric.SetDefaultValue(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.daysTillExpirationNumeric.SetErrorColor(System.Drawing.Color.Empty);
			this.daysTillExpirationNumeric.SetEvenOddMode(com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None);
			this.daysTillExpirationNumeric.SetIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.daysTillExpirationNumeric.Location = new System.Drawing.Point(133, 159);
			this.daysTillExpirationNumeric.SetLocationInGroup(AdvancedButtonGroupLocation.None);
			this.daysTillExpirationNumeric.Margin = new System.Windows.Forms.Padding(0);
			this.daysTillExpirationNumeric.SetMaximum(new decimal(new int[] {
            100,
            0,
            0,
            0}));
			this.daysTillExpirationNumeric.SetMinimum(new decimal(new int[] {
            0,
            0,
            0,
            0}));
			this.daysTillExpirationNumeric.Name = "daysTillExpirationNumeric";
			this.daysTillExpirationNumeric.Size = new System.Drawing.Size(117, 25);
			this.daysTillExpirationNumeric.TabIndex = 14;
			this.daysTillExpirationNumeric.SetThousandsSeparator(true);
			this.daysTillExpirationNumeric.SetUseShortFormat(false);
			this.daysTillExpirationNumeric.SetTooltip(null);
			this.interestRateNumeric.SetBaseIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.interestRateNumeric.SetCtrlIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.interestRateNumeric.SetCheckRange(true);
			this.interestRateNumeric.SetDefaultValue(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.interestRateNumeric.SetErrorColor(System.Drawing.Color.Empty);
			this.interestRateNumeric.SetEvenOddMode(com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None);
			this.interestRateNumeric.SetIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.interestRateNumeric.Location = new System.Drawing.Point(8, 159);
			this.interestRateNumeric.SetLocationInGroup(AdvancedButtonGroupLocation.None);
			this.interestRateNumeric.Margin = new System.Windows.Forms.Padding(0);
			this.interestRateNumeric.SetMaximum(new decimal(new int[] {
            100,
            0,
            0,
            0}));
			this.interestRateNumeric.SetMinimum(new decimal(new int[] {
            0,
            0,
            0,
            0}));
			this.interestRateNumeric.Name = "interestRateNumeric";
			this.interestRateNumeric.Size = new System.Drawing.Size(117, 25);
			this.interestRateNumeric.TabIndex = 13;
			this.interestRateNumeric.SetThousandsSeparator(true);
			this.interestRateNumeric.SetUseShortFormat(false);
			this.interestRateNumeric.SetTooltip(null);
			this.optionPriceNumeric.SetBaseIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.optionPriceNumeric.SetCtrlIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.optionPriceNumeric.SetCheckRange(true);
			this.optionPriceNumeric.SetDefaultValue(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.optionPriceNumeric.SetErrorColor(System.Drawing.Color.Empty);
			this.optionPriceNumeric.SetEvenOddMode(com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None);
			this.optionPriceNumeric.SetIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.optionPriceNumeric.Location = new System.Drawing.Point(135, 108);
			this.optionPriceNumeric.SetLocationInGroup(AdvancedButtonGroupLocation.None);
			this.optionPriceNumeric.Margin = new System.Windows.Forms.Padding(0);
			this.optionPriceNumeric.SetMaximum(new decimal(new int[] {
            100,
            0,
            0,
            0}));
			this.optionPriceNumeric.SetMinimum(new decimal(new int[] {
            0,
            0,
            0,
            0}));
			this.optionPriceNumeric.Name = "optionPriceNumeric";
			this.optionPriceNumeric.Size = new System.Drawing.Size(117, 25);
			this.optionPriceNumeric.TabIndex = 12;
			this.optionPriceNumeric.SetThousandsSeparator(true);
			this.optionPriceNumeric.SetUseShortFormat(false);
			this.optionPriceNumeric.SetTooltip(null);
			this.impliedVolatilityNumeric.SetBaseIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.impliedVolatilityNumeric.SetCtrlIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.impliedVolatilityNumeric.SetCheckRange(true);
			this.impliedVolatilityNumeric.SetDefaultValue(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.impliedVolatilityNumeric.SetErrorColor(System.Drawing.Color.Empty);
			this.impliedVolatilityNumeric.SetEvenOddMode(com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None);
			this.impliedVolatilityNumeric.SetIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.impliedVolatilityNumeric.Location = new System.Drawing.Point(8, 108);
			this.impliedVolatilityNumeric.SetLocationInGroup(AdvancedButtonGroupLocation.None);
			this.impliedVolatilityNumeric.Margin = new System.Windows.Forms.Padding(0);
			this.impliedVolatilityNumeric.SetMaximum(new decimal(new int[] {
            100,
            0,
            0,
            0}));
			this.impliedVolatilityNumeric.SetMinimum(new decimal(new int[] {
            0,
            0,
            0,
            0}));
			this.impliedVolatilityNumeric.Name = "impliedVolatilityNumeric";
			this.impliedVolatilityNumeric.Size = new System.Drawing.Size(117, 25);
			this.impliedVolatilityNumeric.TabIndex = 11;
			this.impliedVolatilityNumeric.SetThousandsSeparator(true);
			this.impliedVolatilityNumeric.SetUseShortFormat(false);
			this.impliedVolatilityNumeric.SetTooltip(null);
			this.underlyingPriceNumeric.SetBaseIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.underlyingPriceNumeric.SetCtrlIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.underlyingPriceNumeric.SetCheckRange(true);
			this.underlyingPriceNumeric.SetDefaultValue(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.underlyingPriceNumeric.SetErrorColor(System.Drawing.Color.Empty);
			this.underlyingPriceNumeric.SetEvenOddMode(com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None);
			this.underlyingPriceNumeric.SetIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.underlyingPriceNumeric.Location = new System.Drawing.Point(135, 53);
			this.underlyingPriceNumeric.SetLocationInGroup(AdvancedButtonGroupLocation.None);
			this.underlyingPriceNumeric.Margin = new System.Windows.Forms.Padding(0);
			this.underlyingPriceNumeric.SetMaximum(new decimal(new int[] {
            100,
            0,
            0,
            0}));
			this.underlyingPriceNumeric.SetMinimum(new decimal(new int[] {
            0,
            0,
            0,
            0}));
			this.underlyingPriceNumeric.Name = "underlyingPriceNumeric";
			this.underlyingPriceNumeric.Size = new System.Drawing.Size(117, 25);
			this.underlyingPriceNumeric.TabIndex = 10;
			this.underlyingPriceNumeric.SetThousandsSeparator(true);
			this.underlyingPriceNumeric.SetUseShortFormat(false);
			this.underlyingPriceNumeric.SetTooltip(null);
			this.strikePriceNumeric.SetBaseIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.strikePriceNumeric.SetCtrlIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.strikePriceNumeric.SetCheckRange(true);
			this.strikePriceNumeric.SetDefaultValue(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.strikePriceNumeric.SetErrorColor(System.Drawing.Color.Empty);
			this.strikePriceNumeric.SetEvenOddMode(com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None);
			this.strikePriceNumeric.SetIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
			this.strikePriceNumeric.Location = new System.Drawing.Point(8, 53);
			this.strikePriceNumeric.SetLocationInGroup(AdvancedButtonGroupLocation.None);
			this.strikePriceNumeric.Margin = new System.Windows.Forms.Padding(21, 0, 3, 0);
			this.strikePriceNumeric.SetMaximum(new decimal(new int[] {
            100,
            0,
            0,
            0}));
			this.strikePriceNumeric.SetMinimum(new decimal(new int[] {
            0,
            0,
            0,
            0}));
			this.strikePriceNumeric.Name = "strikePriceNumeric";
			this.strikePriceNumeric.Size = new System.Drawing.Size(117, 25);
			this.strikePriceNumeric.TabIndex = 9;
			this.strikePriceNumeric.SetThousandsSeparator(true);
			this.strikePriceNumeric.SetUseShortFormat(false);
			this.strikePriceNumeric.SetTooltip(null);
			this.daysTillExpirationLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.daysTillExpirationLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.daysTillExpirationLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.daysTillExpirationLabel.Location = new System.Drawing.Point(135, 141);
			this.daysTillExpirationLabel.Name = "daysTillExpirationLabel";
			this.daysTillExpirationLabel.ShowToolTip = false;
			this.daysTillExpirationLabel.Size = new System.Drawing.Size(120, 14);
			this.daysTillExpirationLabel.TabIndex = 8;
			this.daysTillExpirationLabel.Text = "Days Till Expiration";
			this.daysTillExpirationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.daysTillExpirationLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.daysTillExpirationLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.interestRateLabel.AutoSize = true;
			this.interestRateLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.interestRateLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.interestRateLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.interestRateLabel.Location = new System.Drawing.Point(8, 138);
			this.interestRateLabel.Margin = new System.Windows.Forms.Padding(0, 12, 0, 7);
			this.interestRateLabel.Name = "interestRateLabel";
			this.interestRateLabel.ShowToolTip = false;
			this.interestRateLabel.Size = new System.Drawing.Size(81, 14);
			this.interestRateLabel.TabIndex = 7;
			this.interestRateLabel.Text = "Interest Rate";
			this.interestRateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.interestRateLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.interestRateLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.optionPriceLabel.AutoSize = true;
			this.optionPriceLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.optionPriceLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.optionPriceLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.optionPriceLabel.Location = new System.Drawing.Point(135, 85);
			this.optionPriceLabel.Name = "optionPriceLabel";
			this.optionPriceLabel.ShowToolTip = false;
			this.optionPriceLabel.Size = new System.Drawing.Size(75, 14);
			this.optionPriceLabel.TabIndex = 6;
			this.optionPriceLabel.Text = "Option Price";
			this.optionPriceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.optionPriceLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.optionPriceLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.impliedVolatilityLabel.AutoSize = true;
			this.impliedVolatilityLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.impliedVolatilityLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.impliedVolatilityLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.impliedVolatilityLabel.Location = new System.Drawing.Point(8, 85);
			this.impliedVolatilityLabel.Margin = new System.Windows.Forms.Padding(0, 12, 0, 7);
			this.impliedVolatilityLabel.Name = "impliedVolatilityLabel";
			this.impliedVolatilityLabel.ShowToolTip = false;
			this.impliedVolatilityLabel.Size = new System.Drawing.Size(112, 14);
			this.impliedVolatilityLabel.TabIndex = 5;
			this.impliedVolatilityLabel.Text = "Implied Volatility";
			this.impliedVolatilityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.impliedVolatilityLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.impliedVolatilityLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.underlyingPriceLabel.AutoSize = true;
			this.underlyingPriceLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.underlyingPriceLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.underlyingPriceLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.underlyingPriceLabel.Location = new System.Drawing.Point(135, 30);
			this.underlyingPriceLabel.Name = "underlyingPriceLabel";
			this.underlyingPriceLabel.ShowToolTip = false;
			this.underlyingPriceLabel.Size = new System.Drawing.Size(95, 14);
			this.underlyingPriceLabel.TabIndex = 4;
			this.underlyingPriceLabel.Text = "Underlying Price";
			this.underlyingPriceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.underlyingPriceLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.underlyingPriceLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.strikePriceLabel.AutoSize = true;
			this.strikePriceLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.strikePriceLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.strikePriceLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.strikePriceLabel.Location = new System.Drawing.Point(8, 30);
			this.strikePriceLabel.Margin = new System.Windows.Forms.Padding(21, 12, 0, 7);
			this.strikePriceLabel.Name = "strikePriceLabel";
			this.strikePriceLabel.ShowToolTip = false;
			this.strikePriceLabel.Size = new System.Drawing.Size(69, 14);
			this.strikePriceLabel.TabIndex = 3;
			this.strikePriceLabel.Text = "Strike Price";
			this.strikePriceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.strikePriceLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.strikePriceLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.calculationTypeLabel.AutoSize = true;
			this.calculationTypeLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.calculationTypeLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.calculationTypeLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.calculationTypeLabel.Location = new System.Drawing.Point(81, 5);
			this.calculationTypeLabel.Name = "calculationTypeLabel";
			this.calculationTypeLabel.ShowToolTip = false;
			this.calculationTypeLabel.Size = new System.Drawing.Size(138, 14);
			this.calculationTypeLabel.TabIndex = 2;
			this.calculationTypeLabel.Text = "Theoretical option price";
			this.calculationTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.calculationTypeLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.calculationTypeLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.headerPanel.Controls.Add(this.outputHeaderLabel);
			this.headerPanel.Controls.Add(this.inputHeaderLabel);
			this.headerPanel.Location = new System.Drawing.Point(0, 0);
			this.headerPanel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.headerPanel.Name = "headerPanel";
			this.headerPanel.Size = new System.Drawing.Size(573, 23);
			this.headerPanel.TabIndex = 3;
			this.outputHeaderLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.outputHeaderLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.outputHeaderLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.outputHeaderLabel.Location = new System.Drawing.Point(241, 0);
			this.outputHeaderLabel.Margin = new System.Windows.Forms.Padding(0);
			this.outputHeaderLabel.Name = "outputHeaderLabel";
			this.outputHeaderLabel.ShowToolTip = false;
			this.outputHeaderLabel.Size = new System.Drawing.Size(254, 23);
			this.outputHeaderLabel.TabIndex = 1;
			this.outputHeaderLabel.Text = "advancedLabel2";
			this.outputHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.outputHeaderLabel.TextAlignment = System.Drawing.StringAlignment.Center;
			this.outputHeaderLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.inputHeaderLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.inputHeaderLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.inputHeaderLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.inputHeaderLabel.Location = new System.Drawing.Point(24, 0);
			this.inputHeaderLabel.Margin = new System.Windows.Forms.Padding(0);
			this.inputHeaderLabel.Name = "inputHeaderLabel";
			this.inputHeaderLabel.ShowToolTip = false;
			this.inputHeaderLabel.Size = new System.Drawing.Size(209, 23);
			this.inputHeaderLabel.TabIndex = 0;
			this.inputHeaderLabel.Text = "advancedLabel1";
			this.inputHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.inputHeaderLabel.TextAlignment = System.Drawing.StringAlignment.Center;
			this.inputHeaderLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.resultsPanel.Controls.Add(this.resultsTable);
			this.resultsPanel.Location = new System.Drawing.Point(261, 23);
			this.resultsPanel.Size = new System.Drawing.Size(300, 250);
			this.resultsPanel.TabIndex = 4;
			this.resultsTable.AllowDrop = true;
			this.resultsTable.AllowTotal = true;
			this.resultsTable.GridLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(4)))), ((int)(((byte)(34)))));
			this.resultsTable.UseThemeColors = true;
			this.resultsTable.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
			this.resultsTable.RowHeight = 19;
			this.resultsTable.AllowFilter = false;
			this.resultsTable.disableColoringMode_columnProperty = false;
			this.resultsTable.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.resultsTable.SelectedRowIndex = -1;
			this.resultsTable.HeaderVisible = true;
			this.resultsTable.MultiSelect = false;
			this.resultsTable.IsEditing = false;
			this.resultsTable.Location = new System.Drawing.Point(0, 0);
			this.resultsTable.Margin = new System.Windows.Forms.Padding(0);
			this.resultsTable.MonitoringNewColumns = monitoringColumns1;
			this.resultsTable.Name = "resultsTable";
			this.resultsTable.FrozenColumns = 0;
			this.resultsTable.ShowHeaderTooltips = true;
			this.resultsTable.ShowTotals = false;
			this.resultsTable.Size = new System.Drawing.Size(254, 238);
			this.resultsTable.SortedColumnIndex = -1;
			this.resultsTable.IsUpdating = false;
			this.resultsTable.TabIndex = 2;
			this.resultsTable.Text = "quickTable1";

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(573, 301);
			this.Controls.Add(this.resultsPanel);
			this.Controls.Add(this.headerPanel);
			this.Controls.Add(this.inputPanel);
			this.Controls.Add(this.separator);
			this.DrawThemeFooter = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "OptionCalculatorScreen";
			this.Text = "OptionCalculatorScreen";
			this.inputPanel.ResumeLayout(false);
			this.inputPanel.PerformLayout();
			this.optionPriceRadioButtonPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.impliedVolatilityButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.theoreticalOptionPriceButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.resetButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.calculateButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.daysTillExpirationNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.interestRateNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.optionPriceNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.impliedVolatilityNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.underlyingPriceNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strikePriceNumeric)).EndInit();
			this.headerPanel.ResumeLayout(false);
			this.resultsPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
