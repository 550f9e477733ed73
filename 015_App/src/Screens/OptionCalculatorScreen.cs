/*
 * Builds a fixed-size option calculator window that, in one of two modes, either prices a put and
 * a call from an entered volatility or solves each side's implied volatility from an entered
 * option price, then fills a results table with price, volatility and Greeks. The constructor
 * creates the controls, overrides the designer limits, gathers the input numerics into a list and
 * builds one table row per result. The calculate button validates the enabled inputs, calls the
 * BlackScholes routines per side and writes call and put values into the keyed rows inside an
 * IsLiveUpdating bracket. A static field keeps one open window, and a shared brush and pen,
 * recoloured by ThemeChanged, paint the value cells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using PricingLibrary;
using QuickTableControls;
using Resources;

namespace Screens
{
    [ScreenName("OptionCalculatorScreen")]
    public class OptionCalculatorScreen : AdvancedForm, ILocalizable, IThemeable
    {
        /// <summary>
        /// These minima also serve as increments, and 0.00001 is one unit in the fifth decimal
        /// place, matching the five DecimalPlaces set in SetupNumerics.
        /// </summary>
        private const decimal MinStrikePrice = 0.00001m;
        private const decimal MinUnderlyingPrice = 0.00001m;
        private const decimal MinImpliedVolatility = 0.00001m;
        private const decimal MinOptionPrice = 0.00001m;
        private const decimal MinInterestRate = 0.00001m;
        private const decimal InterestRateIncrement = 0.00001m;

        /// <summary>
        /// The single open window: ShowOrActivate sets it and OnClosed clears it.
        /// </summary>
        private static OptionCalculatorScreen instance;

        /// <summary>
        /// Filled in the constructor with the inputPanel children of type AdvancedNumeric;
        /// ResetNumerics, InputsValid and OnCalculateClick all iterate it.
        /// </summary>
        private readonly List<AdvancedNumeric> numerics;
        /// <summary>
        /// Result rows keyed by the names that OnCalculateClick writes to, so the keys in
        /// SetupResultsTable and OnCalculateClick must stay identical.
        /// </summary>
        private readonly Dictionary<string, CalculatorRow> rows;
        /// <summary>
        /// Brush and pen are created once, recoloured in ThemeChanged, used on every OnDrawCell
        /// call and disposed in Dispose.
        /// </summary>
        private readonly SolidBrush cellBrush;
        private readonly Pen cellPen;
        private bool isImpliedVolatilityMode;

        /// <summary>
        /// Switching mode resets the input that becomes the output to its minimum and disables it,
        /// enables the other input, and retitles the mode label; the flag is stored only after the
        /// controls change.
        /// </summary>
        private bool CalculateImpliedVolatility
        {
            get
            {
                return isImpliedVolatilityMode;
            }
            set
            {
                // True means implied volatility is solved from the entered option price.
                if (value)
                {
                    impliedVolatilityNumeric.Value = impliedVolatilityNumeric.Minimum;
                    impliedVolatilityNumeric.ResetText();
                    impliedVolatilityNumeric.Enabled = false;
                    optionPriceNumeric.Enabled = true;
                    calculationTypeLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.impliedVolatilitySelector");
                }
                else
                {
                    optionPriceNumeric.Value = optionPriceNumeric.Minimum;
                    optionPriceNumeric.ResetText();
                    impliedVolatilityNumeric.Enabled = true;
                    optionPriceNumeric.Enabled = false;
                    calculationTypeLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.theoreticalOptionPrice");
                }
                isImpliedVolatilityMode = value;
            }
        }

        /// <summary>
        /// Only enabled numerics are checked, so the disabled output field never blocks a
        /// calculation; any non-empty ErrorText fails, and an empty list counts as valid.
        /// </summary>
        private bool InputsValid
        {
            get
            {
                for (int i = 0; i < numerics.Count; i++)
                {
                    if (numerics[i].Enabled && numerics[i].ErrorText != string.Empty)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Order matters: controls must exist before SetupNumerics, the list must be filled before
        /// ResetNumerics, and the table columns must exist before ThemeChanged indexes them.
        /// </summary>
        public OptionCalculatorScreen()
        {
            numerics = new List<AdvancedNumeric>();
            rows = new Dictionary<string, CalculatorRow>();
            cellBrush = new SolidBrush(Color.Empty);
            cellPen = new Pen(Color.Empty);
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;
            SetupNumerics();
            numerics.AddRange(inputPanel.Controls.OfType<AdvancedNumeric>());
            // Sets each value to the Minimum that SetupNumerics has just assigned.
            ResetNumerics();
            SetupResultsTable();
            calculateButton.Click += new EventHandler(OnCalculateClick);
            resetButton.Click += new EventHandler(OnResetClick);
            resetButton.Text = "C";
            optionPriceRadioButtonPanel.TabStop = false;
            theoreticalOptionPriceButton.Text = "OP";
            theoreticalOptionPriceButton.Checked = true;
            theoreticalOptionPriceButton.Click += new EventHandler(OnCalculationTypeClick);
            theoreticalOptionPriceButton.TabStop = true;
            impliedVolatilityButton.Text = "IV";
            impliedVolatilityButton.Click += new EventHandler(OnCalculationTypeClick);
            impliedVolatilityButton.TabStop = true;
            // Sets the starting mode to price calculation, matching the pre-checked OP button; the
            // setter disables the option price input.
            CalculateImpliedVolatility = false;
            isDrawCaptionSeparator = true;
            Localize();
            // Runs last because it indexes tableColumns 0 to 2, which SetupResultsTable creates.
            ThemeChanged();
        }

        /// <summary>
        /// Turns off every interactive table feature, binds the table to CalculatorRow, adds the
        /// seven result rows and hooks custom cell painting.
        /// </summary>
        private void SetupResultsTable()
        {
            resultsTable.AllowColumnResize = false;
            resultsTable.AutoSizeColumns = true;
            resultsTable.AllowTotal = false;
            resultsTable.AllowSorting = false;
            resultsTable.AllowColumnReorder = false;
            resultsTable.ColoringRowsEnabled = false;
            resultsTable.ShowColumnMenu = false;
            resultsTable.ShowContextMenu = false;
            resultsTable.ShowScrollBar = false;
            resultsTable.AllowRowDrag = false;
            resultsTable.TabStop = false;
            resultsTable.ShowToolTips = false;
            resultsTable.HighlightHoveredRow = false;
            resultsTable.HideSelection = true;
            resultsTable.Dock = DockStyle.Fill;
            resultsTable.AllowColumnSelection = false;
            resultsTable.DisplayMode = TableSelectionMode.None;
            resultsTable.CellBorder = CellBorderStyle2.Horizontal;
            resultsTable.ShowFilterRow = false;
            // The bound prototype row carries no key and NaN values; binding happens before any
            // row is added.
            resultsTable.BindTable(new CalculatorRow(null, double.NaN, double.NaN, -1, 0, null), null);
            rows["Delta"] = new CalculatorRow("screen.OptionCalculator.delta", double.NaN, double.NaN, 0, 5, null);
            rows["Gamma"] = new CalculatorRow("screen.OptionCalculator.gamma", double.NaN, double.NaN, 1, 5, null);
            rows["Vega"] = new CalculatorRow("screen.OptionCalculator.vega", double.NaN, double.NaN, 2, 5, null);
            rows["IV"] = new CalculatorRow("screen.OptionCalculator.impliedVolatilityTable", double.NaN, double.NaN, 3, 5, null);
            rows["Theta"] = new CalculatorRow("screen.OptionCalculator.theta", double.NaN, double.NaN, 4, 5, null);
            rows["Rho"] = new CalculatorRow("screen.OptionCalculator.rho", double.NaN, double.NaN, 5, 5, null);
            rows["TP"] = new CalculatorRow("screen.OptionCalculator.theoreticalPrice", double.NaN, double.NaN, 6, 5, null);
            // Each of the seven keyed rows is added to the table, all starting with NaN values.
            foreach (KeyValuePair<string, CalculatorRow> entry in rows)
            {
                resultsTable.GetOrCreateRow(entry.Value);
            }
            resultsTable.RowHeight = 30;
            resultsTable.tableColumns[0].HeaderAlignment = DataGridViewContentAlignment.MiddleLeft;
            // Columns 1 and 2 are the call and put value columns that OnDrawCell boxes.
            resultsTable.tableColumns[1].HeaderAlignment = DataGridViewContentAlignment.MiddleCenter;
            resultsTable.tableColumns[2].HeaderAlignment = DataGridViewContentAlignment.MiddleCenter;
            resultsTable.FixedLayout = true;
            // Runs after all rows exist so that every cell in every column gets its default
            // alignment.
            for (int rowIndex = 0; rowIndex < resultsTable.Rows.Count; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex < resultsTable.tableColumns.Count; columnIndex++)
                {
                    resultsTable.Rows[rowIndex].Cells[columnIndex, true].Alignment = resultsTable.Rows[rowIndex].Cells[columnIndex, true].DefaultAlignment;
                }
            }
            resultsTable.DrawCell += new QuickTableControls.DrawCellHandler(OnDrawCell); // (the table's delegate is namespace-level)
        }

        /// <summary>
        /// The base theme is applied first; then fonts, form and table colours follow, and the cell
        /// brush and pen are recoloured so the next repaint, forced by UpdateAllItems(true), draws
        /// value cells in the new theme.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            com.TalnoNor.Trading.ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
            calculationTypeLabel.CustomForeColor = colors.OptionCalculator_CalculationTypeForeColor;
            calculationTypeLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            daysTillExpirationLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            impliedVolatilityLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            inputHeaderLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            interestRateLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            optionPriceLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            outputHeaderLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            strikePriceLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            underlyingPriceLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            resultsTable.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            daysTillExpirationNumeric.ThemeChanged();
            impliedVolatilityNumeric.ThemeChanged();
            interestRateNumeric.ThemeChanged();
            optionPriceNumeric.ThemeChanged();
            strikePriceNumeric.ThemeChanged();
            underlyingPriceNumeric.ThemeChanged();
            BackColor = colors.Window_BackgroundColor;
            resultsTable.ForeColor = colors.LabelForeColor;
            resultsTable.HeaderBackColor = BackColor;
            resultsTable.BorderColor = BackColor;
            resultsTable.SelectedRowBackColor = BackColor;
            resultsTable.AlternateRowBackColor = BackColor;
            resultsTable.ColorLabelColor = colors.LabelForeColor;
            resultsTable.tableColumns[0].BackColor = colors.LabelForeColor;
            // Both value columns get the same colour in one chained assignment.
            resultsTable.tableColumns[1].BackColor = resultsTable.tableColumns[2].BackColor = colors.LabelForeColor;
            QuickTableColumn firstValueColumn = resultsTable.tableColumns[1];
            QuickTableColumn secondValueColumn = resultsTable.tableColumns[2];
            inputHeaderLabel.BackColor = outputHeaderLabel.BackColor = Color.Transparent;
            firstValueColumn.ForeColor = secondValueColumn.ForeColor = Color.Transparent;
            inputHeaderLabel.ForeColor = outputHeaderLabel.ForeColor = colors.LabelForeColor;
            // The header panel and the value-cell fill share the text box background colour.
            headerPanel.BackColor = cellBrush.Color = colors.TextBox_BackGround_Color;
            cellPen.Color = colors.OptionCalculator_TableBackColor;
            resultsTable.UpdateAllItems(true);
            resultsTable.ThemeChanged();
        }

        /// <summary>
        /// Translates the window title, labels, button text and tooltips; the mode label text is
        /// set by the CalculateImpliedVolatility setter instead, and both mode buttons share one
        /// tooltip key.
        /// </summary>
        public void Localize()
        {
            Text = Charting.Localization2.Translate("screen.OptionCalculator.text");
            inputHeaderLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.inputHeader");
            outputHeaderLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.outputHeader");
            strikePriceLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.strikePrice");
            underlyingPriceLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.underlyingPrice");
            impliedVolatilityLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.impliedVolatilityNumeric");
            optionPriceLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.optionPrice");
            interestRateLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.interestRate");
            daysTillExpirationLabel.Text = Charting.Localization2.Translate("screen.OptionCalculator.daysTillExpiration");
            calculateButton.Text = Charting.Localization2.Translate("screen.OptionCalculator.calculate");
            TooltipTypes.ToolTipR.Instance().SetToolTip(strikePriceNumeric, Charting.Localization2.Translate("screen.OptionCalculator.strikePrice.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(underlyingPriceNumeric, Charting.Localization2.Translate("screen.OptionCalculator.underlyingPrice.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(impliedVolatilityNumeric, Charting.Localization2.Translate("screen.OptionCalculator.impliedVolatilityText.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(optionPriceNumeric, Charting.Localization2.Translate("screen.OptionCalculator.optionPrice.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(interestRateNumeric, Charting.Localization2.Translate("screen.OptionCalculator.interestRate.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(daysTillExpirationNumeric, Charting.Localization2.Translate("screen.OptionCalculator.daysTillExpiration.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(resetButton, Charting.Localization2.Translate("screen.OptionCalculator.resetButton.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(theoreticalOptionPriceButton, Charting.Localization2.Translate("screen.OptionCalculator.calculationType.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(impliedVolatilityButton, Charting.Localization2.Translate("screen.OptionCalculator.calculationType.Tooltip"), false, false);
        }

        /// <summary>
        /// Creates the window only when none is open; a later call focuses the existing one.
        /// </summary>
        public static void ShowOrActivate()
        {
            if (instance == null)
            {
                instance = new OptionCalculatorScreen();
                instance.Show();
                // Groups the two mode buttons after the window is shown; the group object is not
                // kept in a field.
                new AdvancedButtonGroup(new List<AdvancedButton> { instance.theoreticalOptionPriceButton, instance.impliedVolatilityButton });
            }
            else
            {
                instance.Focus();
            }
        }

        /// <summary>
        /// Replaces the designer limits of 0 to 100 with a minimum of 0.00001 and an upper bound of
        /// decimal.MaxValue, at five decimal places, for every price, rate and volatility input.
        /// </summary>
        private void SetupNumerics()
        {
            strikePriceNumeric.Increment = MinStrikePrice;
            strikePriceNumeric.Minimum = MinStrikePrice;
            strikePriceNumeric.Value = MinStrikePrice;
            underlyingPriceNumeric.Increment = MinUnderlyingPrice;
            underlyingPriceNumeric.Minimum = MinUnderlyingPrice;
            underlyingPriceNumeric.Value = MinUnderlyingPrice;
            impliedVolatilityNumeric.Increment = MinImpliedVolatility;
            impliedVolatilityNumeric.Minimum = MinImpliedVolatility;
            impliedVolatilityNumeric.Value = MinImpliedVolatility;
            optionPriceNumeric.Increment = MinOptionPrice;
            optionPriceNumeric.Minimum = MinOptionPrice;
            optionPriceNumeric.Value = MinOptionPrice;
            interestRateNumeric.Minimum = MinInterestRate;
            interestRateNumeric.Value = MinInterestRate;
            interestRateNumeric.Increment = InterestRateIncrement;
            // Days are whole steps from 1, and the int.MaxValue maximum keeps the later (int) cast
            // in OnCalculateClick within range.
            daysTillExpirationNumeric.Increment = decimal.One;
            daysTillExpirationNumeric.Minimum = decimal.One;
            daysTillExpirationNumeric.Value = decimal.One;
            interestRateNumeric.Maximum = decimal.MaxValue;
            optionPriceNumeric.Maximum = decimal.MaxValue;
            impliedVolatilityNumeric.Maximum = decimal.MaxValue;
            underlyingPriceNumeric.Maximum = decimal.MaxValue;
            strikePriceNumeric.Maximum = decimal.MaxValue;
            daysTillExpirationNumeric.Maximum = int.MaxValue;
            strikePriceNumeric.DecimalPlaces = 5;
            underlyingPriceNumeric.DecimalPlaces = 5;
            impliedVolatilityNumeric.DecimalPlaces = 5;
            optionPriceNumeric.DecimalPlaces = 5;
            interestRateNumeric.DecimalPlaces = 5;
        }

        /// <summary>
        /// Returns every input to its minimum, clears its TradingNumeric flag and correctness
        /// state, and repaints it.
        /// </summary>
        private void ResetNumerics()
        {
            for (int i = 0; i < numerics.Count; i++)
            {
                numerics[i].TradingNumeric = false;
                numerics[i].Value = numerics[i].Minimum;
                numerics[i].CorrectValue = true;
                numerics[i].ResetText();
                numerics[i].Invalidate();
            }
        }

        /// <summary>
        /// Sets every call and put value to NaN inside the IsLiveUpdating bracket, then forces one
        /// full table refresh.
        /// </summary>
        private void ClearResults()
        {
            resultsTable.IsLiveUpdating = true;
            foreach (KeyValuePair<string, CalculatorRow> entry in rows)
            {
                // rows[entry.Key] is the same object as entry.Value.
                rows[entry.Key].CallValue = double.NaN;
                rows[entry.Key].PutValue = double.NaN;
            }
            resultsTable.IsLiveUpdating = false;
            resultsTable.UpdateAllItems(true);
        }

        /// <summary>
        /// Only the IV button selects implied volatility mode; any other sender selects price mode.
        /// </summary>
        private void OnCalculationTypeClick(object sender, EventArgs e)
        {
            CalculateImpliedVolatility = sender == impliedVolatilityButton;
        }

        /// <summary>
        /// Only the two value columns get a box; label cells in column 0 are left to the table.
        /// </summary>
        private void OnDrawCell(Graphics gr, CellPaintEventArgs e)
        {
            if (e.ColumnIndex == 1 || e.ColumnIndex == 2)
            {
                // The box is inset 3 pixels from the top and 4 from the bottom: at RowHeight 30 it
                // is 23 pixels tall.
                Rectangle bounds = new Rectangle(e.Cell.Bounds.X, e.Cell.Bounds.Y + 3, e.Cell.Bounds.Width, e.Cell.Bounds.Height - 7);
                gr.FillRectangle(cellBrush, bounds);
                // The outline is narrowed by one pixel on each side so it sits inside the filled
                // area.
                bounds.Inflate(-1, 0);
                gr.DrawRectangle(cellPen, bounds);
            }
        }

        /// <summary>
        /// Reset returns the inputs to their minima and blanks all results.
        /// </summary>
        private void OnResetClick(object sender, EventArgs e)
        {
            ResetNumerics();
            ClearResults();
        }

        /// <summary>
        /// Reads the inputs, computes both sides with BlackScholes, and publishes all results or
        /// none.
        /// </summary>
        private void OnCalculateClick(object sender, EventArgs e)
        {
            // Enabled inputs are flagged before InputsValid reads their ErrorText.
            for (int i = 0; i < numerics.Count; i++)
            {
                if (numerics[i].Enabled)
                {
                    numerics[i].TradingNumeric = true;
                }
            }
            if (InputsValid)
            {
                try
                {
                    double putPrice = 0d;
                    double callPrice = 0d;
                    double putVolatility = 0d;
                    double callVolatility = 0d;
                    double underlying = (double)underlyingPriceNumeric.Value;
                    double strike = (double)strikePriceNumeric.Value;
                    // The cast truncates toward zero.
                    int days = (int)daysTillExpirationNumeric.Value;
                    // The rate is entered as a percentage: 5 becomes 0.05.
                    double rate = (double)(interestRateNumeric.Value / new decimal(100));
                    if (CalculateImpliedVolatility)
                    {
                        // One entered price serves both sides, while the put (false) and the call
                        // (true) volatilities are solved separately.
                        putPrice = callPrice = (double)optionPriceNumeric.Value;
                        putVolatility = BlackScholes.ImpliedVolatility(false, 0d, underlying, strike, days, (double)optionPriceNumeric.Value, rate);
                        callVolatility = BlackScholes.ImpliedVolatility(true, 0d, underlying, strike, days, (double)optionPriceNumeric.Value, rate);
                    }
                    else
                    {
                        // Volatility is entered as a percentage: 20 becomes 0.2 for both sides.
                        putVolatility = callVolatility = (double)impliedVolatilityNumeric.Value / 100d;
                        putPrice = BlackScholes.OptionPrice(false, 0d, underlying, strike, days, putVolatility, rate);
                        callPrice = BlackScholes.OptionPrice(true, 0d, underlying, strike, days, callVolatility, rate);
                    }
                    // Every Greek uses its own side's volatility, which differs between put and
                    // call only in implied volatility mode; Gamma and Vega take no put or call
                    // flag.
                    double putDelta = BlackScholes.Delta(false, 0d, underlying, strike, days, putVolatility, rate);
                    double callDelta = BlackScholes.Delta(true, 0d, underlying, strike, days, callVolatility, rate);
                    double putGamma = BlackScholes.Gamma(0d, underlying, strike, days, putVolatility, rate);
                    double callGamma = BlackScholes.Gamma(0d, underlying, strike, days, callVolatility, rate);
                    double putVega = BlackScholes.Vega(0d, underlying, strike, days, putVolatility, rate);
                    double callVega = BlackScholes.Vega(0d, underlying, strike, days, callVolatility, rate);
                    double putTheta = BlackScholes.Theta(false, 0d, underlying, strike, days, putVolatility, rate);
                    double callTheta = BlackScholes.Theta(true, 0d, underlying, strike, days, callVolatility, rate);
                    double putRho = BlackScholes.Rho(false, 0d, underlying, strike, (double)days, putVolatility, rate);
                    double callRho = BlackScholes.Rho(true, 0d, underlying, strike, (double)days, callVolatility, rate);
                    // Values are written inside this bracket so that a single UpdateAllItems
                    // refreshes them together.
                    resultsTable.IsLiveUpdating = true;
                    rows["TP"].CallValue = callPrice;
                    rows["TP"].PutValue = putPrice;
                    // Volatility is shown back as a percentage: 0.2 is displayed as 20.
                    rows["IV"].CallValue = callVolatility * 100d;
                    rows["IV"].PutValue = putVolatility * 100d;
                    rows["Delta"].CallValue = callDelta;
                    rows["Delta"].PutValue = putDelta;
                    rows["Gamma"].CallValue = callGamma;
                    rows["Gamma"].PutValue = putGamma;
                    rows["Vega"].CallValue = callVega;
                    rows["Vega"].PutValue = putVega;
                    rows["Theta"].CallValue = callTheta;
                    rows["Theta"].PutValue = putTheta;
                    rows["Rho"].CallValue = callRho;
                    rows["Rho"].PutValue = putRho;
                    // Results are all or nothing: a single NaN, such as an unsolvable put
                    // volatility, sets every call and put value in every row to NaN.
                    if (rows.Any(item => double.IsNaN(item.Value.PutValue) || double.IsNaN(item.Value.CallValue)))
                    {
                        foreach (KeyValuePair<string, CalculatorRow> entry in rows)
                        {
                            entry.Value.PutValue = entry.Value.CallValue = double.NaN;
                        }
                    }
                    resultsTable.IsLiveUpdating = false;
                    resultsTable.UpdateAllItems(true);
                }
                catch
                {
                    // Any exception blanks the results; ClearResults also closes an IsLiveUpdating
                    // bracket left open by a throw.
                    ClearResults();
                }
            }
            else
            {
                // Invalid inputs clear earlier results so old values are not left beside the new
                // inputs.
                ClearResults();
            }
        }

        /// <summary>
        /// Clearing the static field lets the next ShowOrActivate build a new window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            instance = null;
            base.OnClosed(e);
        }

        /// <summary>
        /// The brush and pen belong to this form and are released only on an explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                cellBrush.Dispose();
                cellPen.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Several designer values here are overridden later: SetupNumerics replaces the numeric
        /// limits, SetupResultsTable sets AllowTotal to false and RowHeight to 30, and the
        /// constructor and Localize replace the placeholder texts.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ColumnMonitor columnMonitor1 = new ColumnMonitor();
            inputPanel = new ThemedPanel();
            optionPriceRadioButtonPanel = new Panel();
            impliedVolatilityButton = new AdvancedButton();
            theoreticalOptionPriceButton = new AdvancedButton();
            resetButton = new AdvancedButton();
            calculateButton = new AdvancedButton();
            daysTillExpirationNumeric = new AdvancedControls.NumericControl();
            interestRateNumeric = new AdvancedControls.NumericControl();
            optionPriceNumeric = new AdvancedControls.NumericControl();
            impliedVolatilityNumeric = new AdvancedControls.NumericControl();
            underlyingPriceNumeric = new AdvancedControls.NumericControl();
            strikePriceNumeric = new AdvancedControls.NumericControl();
            daysTillExpirationLabel = new AdvancedLabel();
            interestRateLabel = new AdvancedLabel();
            optionPriceLabel = new AdvancedLabel();
            impliedVolatilityLabel = new AdvancedLabel();
            underlyingPriceLabel = new AdvancedLabel();
            strikePriceLabel = new AdvancedLabel();
            calculationTypeLabel = new AdvancedLabel();
            headerPanel = new ThemedPanel();
            outputHeaderLabel = new AdvancedLabel();
            inputHeaderLabel = new AdvancedLabel();
            resultsPanel = new ThemedPanel();
            resultsTable = new QuickTable();
            separator = new VerticalGroupSeparator();
            inputPanel.SuspendLayout();
            optionPriceRadioButtonPanel.SuspendLayout();
            ((ISupportInitialize)impliedVolatilityButton).BeginInit();
            ((ISupportInitialize)theoreticalOptionPriceButton).BeginInit();
            ((ISupportInitialize)resetButton).BeginInit();
            ((ISupportInitialize)calculateButton).BeginInit();
            ((ISupportInitialize)daysTillExpirationNumeric).BeginInit();
            ((ISupportInitialize)interestRateNumeric).BeginInit();
            ((ISupportInitialize)optionPriceNumeric).BeginInit();
            ((ISupportInitialize)impliedVolatilityNumeric).BeginInit();
            ((ISupportInitialize)underlyingPriceNumeric).BeginInit();
            ((ISupportInitialize)strikePriceNumeric).BeginInit();
            headerPanel.SuspendLayout();
            resultsPanel.SuspendLayout();
            SuspendLayout();
            // 
            // inputPanel
            // 
            inputPanel.Controls.Add(optionPriceRadioButtonPanel);
            inputPanel.Controls.Add(resetButton);
            inputPanel.Controls.Add(calculateButton);
            inputPanel.Controls.Add(daysTillExpirationNumeric);
            inputPanel.Controls.Add(interestRateNumeric);
            inputPanel.Controls.Add(optionPriceNumeric);
            inputPanel.Controls.Add(impliedVolatilityNumeric);
            inputPanel.Controls.Add(underlyingPriceNumeric);
            inputPanel.Controls.Add(strikePriceNumeric);
            inputPanel.Controls.Add(daysTillExpirationLabel);
            inputPanel.Controls.Add(interestRateLabel);
            inputPanel.Controls.Add(optionPriceLabel);
            inputPanel.Controls.Add(impliedVolatilityLabel);
            inputPanel.Controls.Add(underlyingPriceLabel);
            inputPanel.Controls.Add(strikePriceLabel);
            inputPanel.Controls.Add(calculationTypeLabel);
            inputPanel.Location = new Point(0, 23);
            inputPanel.Margin = new Padding(0);
            inputPanel.Name = "inputPanel";
            inputPanel.Size = new Size(258, 245);
            inputPanel.TabIndex = 1;
            // 
            // separator
            // 
            separator.Location = new Point(260, 31);
            separator.Margin = new Padding(0);
            separator.Size = new Size(2, 233);
            separator.TabIndex = 5;
            Controls.Add(separator);
            // 
            // optionPriceRadioButtonPanel
            // 
            optionPriceRadioButtonPanel.Controls.Add(impliedVolatilityButton);
            optionPriceRadioButtonPanel.Controls.Add(theoreticalOptionPriceButton);
            optionPriceRadioButtonPanel.Location = new Point(8, 5);
            optionPriceRadioButtonPanel.Margin = new Padding(0);
            optionPriceRadioButtonPanel.Name = "optionPriceRadioButtonPanel";
            optionPriceRadioButtonPanel.Size = new Size(66, 18);
            optionPriceRadioButtonPanel.TabIndex = 17;
            // 
            // impliedVolatilityButton
            // 
            impliedVolatilityButton.Checked = false;
            impliedVolatilityButton.DialogResult = DialogResult.None;
            impliedVolatilityButton.Group = null;
            impliedVolatilityButton.Image = null;
            impliedVolatilityButton.ImageAlign = ContentAlignment.MiddleLeft;
            impliedVolatilityButton.ImageCheked = null;
            impliedVolatilityButton.LinkArea = new LinkArea(0, 0);
            impliedVolatilityButton.Location = new Point(33, 0);
            impliedVolatilityButton.Margin = new Padding(0);
            impliedVolatilityButton.MinimumDropDownSize = new Size(0, 0);
            impliedVolatilityButton.Name = "impliedVolatilityButton";
            impliedVolatilityButton.Size = new Size(33, 18);
            impliedVolatilityButton.TabIndex = 19;
            impliedVolatilityButton.Style = AdvancedButtonStyle.GroupButton;
            impliedVolatilityButton.Text = "advancedButton2";
            impliedVolatilityButton.Tooltip = null;
            impliedVolatilityButton.TooltipSubButton = null;
            // 
            // theoreticalOptionPriceButton
            // 
            theoreticalOptionPriceButton.Checked = false;
            theoreticalOptionPriceButton.DialogResult = DialogResult.None;
            theoreticalOptionPriceButton.Group = null;
            theoreticalOptionPriceButton.Image = null;
            theoreticalOptionPriceButton.ImageAlign = ContentAlignment.MiddleLeft;
            theoreticalOptionPriceButton.ImageCheked = null;
            theoreticalOptionPriceButton.LinkArea = new LinkArea(0, 0);
            theoreticalOptionPriceButton.Location = new Point(0, 0);
            theoreticalOptionPriceButton.Margin = new Padding(0);
            theoreticalOptionPriceButton.MinimumDropDownSize = new Size(0, 0);
            theoreticalOptionPriceButton.Name = "theoreticalOptionPriceButton";
            theoreticalOptionPriceButton.Size = new Size(33, 18);
            theoreticalOptionPriceButton.TabIndex = 18;
            theoreticalOptionPriceButton.Style = AdvancedButtonStyle.GroupButton;
            theoreticalOptionPriceButton.Text = "advancedButton1";
            theoreticalOptionPriceButton.Tooltip = null;
            theoreticalOptionPriceButton.TooltipSubButton = null;
            // 
            // resetButton
            // 
            resetButton.Checked = false;
            resetButton.DialogResult = DialogResult.None;
            resetButton.Group = null;
            resetButton.Image = null;
            resetButton.ImageAlign = ContentAlignment.MiddleLeft;
            resetButton.ImageCheked = null;
            resetButton.LinkArea = new LinkArea(0, 0);
            resetButton.Location = new Point(225, 212);
            resetButton.Margin = new Padding(3, 12, 0, 0);
            resetButton.MinimumDropDownSize = new Size(0, 0);
            resetButton.Name = "resetButton";
            resetButton.Size = new Size(25, 25);
            resetButton.TabIndex = 16;
            resetButton.Style = AdvancedButtonStyle.Standard;
            resetButton.Text = "advancedButton2";
            resetButton.Tooltip = null;
            resetButton.TooltipSubButton = null;
            // 
            // calculateButton
            // 
            calculateButton.Checked = false;
            calculateButton.DialogResult = DialogResult.None;
            calculateButton.Group = null;
            calculateButton.Image = null;
            calculateButton.ImageAlign = ContentAlignment.MiddleLeft;
            calculateButton.ImageCheked = null;
            calculateButton.LinkArea = new LinkArea(0, 0);
            calculateButton.Location = new Point(8, 212);
            calculateButton.Margin = new Padding(0, 12, 0, 0);
            calculateButton.MinimumDropDownSize = new Size(0, 0);
            calculateButton.Name = "calculateButton";
            calculateButton.Size = new Size(208, 25);
            calculateButton.TabIndex = 15;
            calculateButton.Style = AdvancedButtonStyle.Blue;
            calculateButton.Text = "advancedButton1";
            calculateButton.Tooltip = null;
            calculateButton.TooltipSubButton = null;
            // 
            // daysTillExpirationNumeric
            // 
            daysTillExpirationNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            daysTillExpirationNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            daysTillExpirationNumeric.CustomIncrements = true;
            daysTillExpirationNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            daysTillExpirationNumeric.CustomBorderColor = Color.Empty;
            daysTillExpirationNumeric.EvenOddMode = EvenOddMode.None;
            daysTillExpirationNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            daysTillExpirationNumeric.Location = new Point(133, 159);
            daysTillExpirationNumeric.LocationStyle = AdvancedButtonGroupLocation.Right;
            daysTillExpirationNumeric.Margin = new Padding(0);
            daysTillExpirationNumeric.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            daysTillExpirationNumeric.Minimum = new decimal(new int[4]);
            daysTillExpirationNumeric.Name = "daysTillExpirationNumeric";
            daysTillExpirationNumeric.Size = new Size(117, 25);
            daysTillExpirationNumeric.TabIndex = 14;
            daysTillExpirationNumeric.ThousandsSeparator = false;
            // 
            // interestRateNumeric
            // 
            interestRateNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            interestRateNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            interestRateNumeric.CustomIncrements = true;
            interestRateNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            interestRateNumeric.CustomBorderColor = Color.Empty;
            interestRateNumeric.EvenOddMode = EvenOddMode.None;
            interestRateNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            interestRateNumeric.Location = new Point(8, 159);
            interestRateNumeric.LocationStyle = AdvancedButtonGroupLocation.Right;
            interestRateNumeric.Margin = new Padding(0);
            interestRateNumeric.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            interestRateNumeric.Minimum = new decimal(new int[4]);
            interestRateNumeric.Name = "interestRateNumeric";
            interestRateNumeric.Size = new Size(117, 25);
            interestRateNumeric.TabIndex = 13;
            interestRateNumeric.ThousandsSeparator = false;
            // 
            // optionPriceNumeric
            // 
            optionPriceNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            optionPriceNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            optionPriceNumeric.CustomIncrements = true;
            optionPriceNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            optionPriceNumeric.CustomBorderColor = Color.Empty;
            optionPriceNumeric.EvenOddMode = EvenOddMode.None;
            optionPriceNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            optionPriceNumeric.Location = new Point(135, 108);
            optionPriceNumeric.LocationStyle = AdvancedButtonGroupLocation.Right;
            optionPriceNumeric.Margin = new Padding(0);
            optionPriceNumeric.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            optionPriceNumeric.Minimum = new decimal(new int[4]);
            optionPriceNumeric.Name = "optionPriceNumeric";
            optionPriceNumeric.Size = new Size(117, 25);
            optionPriceNumeric.TabIndex = 12;
            optionPriceNumeric.ThousandsSeparator = false;
            // 
            // impliedVolatilityNumeric
            // 
            impliedVolatilityNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            impliedVolatilityNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            impliedVolatilityNumeric.CustomIncrements = true;
            impliedVolatilityNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            impliedVolatilityNumeric.CustomBorderColor = Color.Empty;
            impliedVolatilityNumeric.EvenOddMode = EvenOddMode.None;
            impliedVolatilityNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            impliedVolatilityNumeric.Location = new Point(8, 108);
            impliedVolatilityNumeric.LocationStyle = AdvancedButtonGroupLocation.Right;
            impliedVolatilityNumeric.Margin = new Padding(0);
            impliedVolatilityNumeric.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            impliedVolatilityNumeric.Minimum = new decimal(new int[4]);
            impliedVolatilityNumeric.Name = "impliedVolatilityNumeric";
            impliedVolatilityNumeric.Size = new Size(117, 25);
            impliedVolatilityNumeric.TabIndex = 11;
            impliedVolatilityNumeric.ThousandsSeparator = false;
            // 
            // underlyingPriceNumeric
            // 
            underlyingPriceNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            underlyingPriceNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            underlyingPriceNumeric.CustomIncrements = true;
            underlyingPriceNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            underlyingPriceNumeric.CustomBorderColor = Color.Empty;
            underlyingPriceNumeric.EvenOddMode = EvenOddMode.None;
            underlyingPriceNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            underlyingPriceNumeric.Location = new Point(135, 53);
            underlyingPriceNumeric.LocationStyle = AdvancedButtonGroupLocation.Right;
            underlyingPriceNumeric.Margin = new Padding(0);
            underlyingPriceNumeric.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            underlyingPriceNumeric.Minimum = new decimal(new int[4]);
            underlyingPriceNumeric.Name = "underlyingPriceNumeric";
            underlyingPriceNumeric.Size = new Size(117, 25);
            underlyingPriceNumeric.TabIndex = 10;
            underlyingPriceNumeric.ThousandsSeparator = false;
            // 
            // strikePriceNumeric
            // 
            strikePriceNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            strikePriceNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            strikePriceNumeric.CustomIncrements = true;
            strikePriceNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            strikePriceNumeric.CustomBorderColor = Color.Empty;
            strikePriceNumeric.EvenOddMode = EvenOddMode.None;
            strikePriceNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            strikePriceNumeric.Location = new Point(8, 53);
            strikePriceNumeric.LocationStyle = AdvancedButtonGroupLocation.Right;
            strikePriceNumeric.Margin = new Padding(21, 0, 3, 0);
            strikePriceNumeric.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            strikePriceNumeric.Minimum = new decimal(new int[4]);
            strikePriceNumeric.Name = "strikePriceNumeric";
            strikePriceNumeric.Size = new Size(117, 25);
            strikePriceNumeric.TabIndex = 9;
            strikePriceNumeric.ThousandsSeparator = false;
            // 
            // daysTillExpirationLabel
            // 
            daysTillExpirationLabel.CustomBackColor = Color.Empty;
            daysTillExpirationLabel.CustomForeColor = Color.Empty;
            daysTillExpirationLabel.CustomShadowColor = Color.Empty;
            daysTillExpirationLabel.Location = new Point(135, 135);
            daysTillExpirationLabel.Name = "daysTillExpirationLabel";
            daysTillExpirationLabel.ShowToolTip = false;
            daysTillExpirationLabel.MinimumSize = new Size(120, 15);
            daysTillExpirationLabel.TabIndex = 8;
            daysTillExpirationLabel.Text = "Days Till Expiration";
            daysTillExpirationLabel.TextAlign = ContentAlignment.MiddleLeft;
            daysTillExpirationLabel.TextAlignment = StringAlignment.Near;
            daysTillExpirationLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // interestRateLabel
            // 
            interestRateLabel.AutoSize = true;
            interestRateLabel.CustomBackColor = Color.Empty;
            interestRateLabel.CustomForeColor = Color.Empty;
            interestRateLabel.CustomShadowColor = Color.Empty;
            interestRateLabel.Location = new Point(8, 138);
            interestRateLabel.Margin = new Padding(0, 12, 0, 7);
            interestRateLabel.Name = "interestRateLabel";
            interestRateLabel.ShowToolTip = false;
            interestRateLabel.MinimumSize = new Size(81, 15);
            interestRateLabel.TabIndex = 7;
            interestRateLabel.Text = "Interest Rate";
            interestRateLabel.TextAlign = ContentAlignment.MiddleLeft;
            interestRateLabel.TextAlignment = StringAlignment.Near;
            interestRateLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // optionPriceLabel
            // 
            optionPriceLabel.AutoSize = true;
            optionPriceLabel.CustomBackColor = Color.Empty;
            optionPriceLabel.CustomForeColor = Color.Empty;
            optionPriceLabel.CustomShadowColor = Color.Empty;
            optionPriceLabel.Location = new Point(135, 85);
            optionPriceLabel.Name = "optionPriceLabel";
            optionPriceLabel.ShowToolTip = false;
            optionPriceLabel.MinimumSize = new Size(75, 15);
            optionPriceLabel.TabIndex = 6;
            optionPriceLabel.Text = "Option Price";
            optionPriceLabel.TextAlign = ContentAlignment.MiddleLeft;
            optionPriceLabel.TextAlignment = StringAlignment.Near;
            optionPriceLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // impliedVolatilityLabel
            // 
            impliedVolatilityLabel.AutoSize = true;
            impliedVolatilityLabel.CustomBackColor = Color.Empty;
            impliedVolatilityLabel.CustomForeColor = Color.Empty;
            impliedVolatilityLabel.CustomShadowColor = Color.Empty;
            impliedVolatilityLabel.Location = new Point(8, 85);
            impliedVolatilityLabel.Margin = new Padding(0, 12, 0, 7);
            impliedVolatilityLabel.Name = "impliedVolatilityLabel";
            impliedVolatilityLabel.ShowToolTip = false;
            impliedVolatilityLabel.MinimumSize = new Size(112, 15);
            impliedVolatilityLabel.TabIndex = 5;
            impliedVolatilityLabel.Text = "Implied Volatility";
            impliedVolatilityLabel.TextAlign = ContentAlignment.MiddleLeft;
            impliedVolatilityLabel.TextAlignment = StringAlignment.Near;
            impliedVolatilityLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // underlyingPriceLabel
            // 
            underlyingPriceLabel.AutoSize = true;
            underlyingPriceLabel.CustomBackColor = Color.Empty;
            underlyingPriceLabel.CustomForeColor = Color.Empty;
            underlyingPriceLabel.CustomShadowColor = Color.Empty;
            underlyingPriceLabel.Location = new Point(135, 30);
            underlyingPriceLabel.Name = "underlyingPriceLabel";
            underlyingPriceLabel.ShowToolTip = false;
            underlyingPriceLabel.MinimumSize = new Size(95, 15);
            underlyingPriceLabel.TabIndex = 4;
            underlyingPriceLabel.Text = "Underlying Price";
            underlyingPriceLabel.TextAlign = ContentAlignment.MiddleLeft;
            underlyingPriceLabel.TextAlignment = StringAlignment.Near;
            underlyingPriceLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // strikePriceLabel
            // 
            strikePriceLabel.AutoSize = true;
            strikePriceLabel.CustomBackColor = Color.Empty;
            strikePriceLabel.CustomForeColor = Color.Empty;
            strikePriceLabel.CustomShadowColor = Color.Empty;
            strikePriceLabel.Location = new Point(8, 30);
            strikePriceLabel.Margin = new Padding(21, 12, 0, 7);
            strikePriceLabel.Name = "strikePriceLabel";
            strikePriceLabel.ShowToolTip = false;
            strikePriceLabel.MinimumSize = new Size(69, 15);
            strikePriceLabel.TabIndex = 3;
            strikePriceLabel.Text = "Strike Price";
            strikePriceLabel.TextAlign = ContentAlignment.MiddleLeft;
            strikePriceLabel.TextAlignment = StringAlignment.Near;
            strikePriceLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // calculationTypeLabel
            // 
            calculationTypeLabel.AutoSize = true;
            calculationTypeLabel.CustomBackColor = Color.Empty;
            calculationTypeLabel.CustomForeColor = Color.Empty;
            calculationTypeLabel.CustomShadowColor = Color.Empty;
            calculationTypeLabel.Location = new Point(81, 5);
            calculationTypeLabel.Name = "calculationTypeLabel";
            calculationTypeLabel.ShowToolTip = false;
            calculationTypeLabel.MinimumSize = new Size(138, 15);
            calculationTypeLabel.TabIndex = 2;
            calculationTypeLabel.Text = "Theoretical option price";
            calculationTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
            calculationTypeLabel.TextAlignment = StringAlignment.Near;
            calculationTypeLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // headerPanel
            // 
            headerPanel.Controls.Add(outputHeaderLabel);
            headerPanel.Controls.Add(inputHeaderLabel);
            headerPanel.Location = new Point(0, 0);
            headerPanel.Margin = new Padding(0, 0, 0, 0);
            headerPanel.Name = "headerPanel";
            headerPanel.Size = new Size(573, 23);
            headerPanel.TabIndex = 3;
            // 
            // outputHeaderLabel
            // 
            outputHeaderLabel.CustomBackColor = Color.Empty;
            outputHeaderLabel.CustomForeColor = Color.Empty;
            outputHeaderLabel.CustomShadowColor = Color.Empty;
            outputHeaderLabel.Location = new Point(241, 0);
            outputHeaderLabel.Margin = new Padding(0);
            outputHeaderLabel.Name = "outputHeaderLabel";
            outputHeaderLabel.ShowToolTip = false;
            outputHeaderLabel.Size = new Size(254, 23);
            outputHeaderLabel.TabIndex = 1;
            outputHeaderLabel.Text = "advancedLabel2";
            outputHeaderLabel.TextAlign = ContentAlignment.MiddleCenter;
            outputHeaderLabel.TextAlignment = StringAlignment.Center;
            outputHeaderLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // inputHeaderLabel
            // 
            inputHeaderLabel.CustomBackColor = Color.Empty;
            inputHeaderLabel.CustomForeColor = Color.Empty;
            inputHeaderLabel.CustomShadowColor = Color.Empty;
            inputHeaderLabel.Location = new Point(24, 0);
            inputHeaderLabel.Margin = new Padding(0);
            inputHeaderLabel.Name = "inputHeaderLabel";
            inputHeaderLabel.ShowToolTip = false;
            inputHeaderLabel.Size = new Size(209, 23);
            inputHeaderLabel.TabIndex = 0;
            inputHeaderLabel.Text = "advancedLabel1";
            inputHeaderLabel.TextAlign = ContentAlignment.MiddleCenter;
            inputHeaderLabel.TextAlignment = StringAlignment.Center;
            inputHeaderLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // resultsPanel
            // 
            resultsPanel.Controls.Add(resultsTable);
            resultsPanel.Location = new Point(261, 23);
            resultsPanel.Size = new Size(300, 250);
            resultsPanel.TabIndex = 4;
            // 
            // resultsTable
            // 
            resultsTable.AllowDrop = true;
            resultsTable.AllowTotal = true;
            resultsTable.TotalRowBackColor = Color.FromArgb(34, 4, 34);
            resultsTable.IsInteractive = true;
            resultsTable.BackColor = Color.FromArgb(225, 225, 225);
            resultsTable.RowHeight = 19;
            resultsTable.ShowGridLines = false;
            resultsTable.disableColoringMode_columnProperty = false;
            resultsTable.Font = new Font("Tahoma", 11f, FontStyle.Regular, GraphicsUnit.Pixel);
            resultsTable.SortColumnIndex2 = -1;
            resultsTable.HeaderVisible = true;
            resultsTable.ShowTotals = false;
            resultsTable.IsEditing = false;
            resultsTable.Location = new Point(0, 0);
            resultsTable.Margin = new Padding(0);
            resultsTable.MonitoringNewColumns = columnMonitor1;
            resultsTable.Name = "resultsTable";
            resultsTable.MaxRowCount = 0;
            resultsTable.IsSelectable = true;
            resultsTable.AllowReorder = false;
            resultsTable.Size = new Size(254, 238);
            resultsTable.SortColumnIndex = -1;
            resultsTable.IsLiveUpdating = false;
            resultsTable.TabIndex = 2;
            resultsTable.Text = "quickTable1";
            // 
            // OptionCalculatorScreen
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(573, 301);
            Controls.Add(resultsPanel);
            Controls.Add(headerPanel);
            Controls.Add(inputPanel);
            Controls.Add(separator);
            DrawThemeFooter = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "OptionCalculatorScreen";
            Text = "OptionCalculatorScreen";
            inputPanel.ResumeLayout(false);
            inputPanel.PerformLayout();
            optionPriceRadioButtonPanel.ResumeLayout(false);
            ((ISupportInitialize)impliedVolatilityButton).EndInit();
            ((ISupportInitialize)theoreticalOptionPriceButton).EndInit();
            ((ISupportInitialize)resetButton).EndInit();
            ((ISupportInitialize)calculateButton).EndInit();
            ((ISupportInitialize)daysTillExpirationNumeric).EndInit();
            ((ISupportInitialize)interestRateNumeric).EndInit();
            ((ISupportInitialize)optionPriceNumeric).EndInit();
            ((ISupportInitialize)impliedVolatilityNumeric).EndInit();
            ((ISupportInitialize)underlyingPriceNumeric).EndInit();
            ((ISupportInitialize)strikePriceNumeric).EndInit();
            headerPanel.ResumeLayout(false);
            resultsPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Holds designer components and is disposed in Dispose when present.
        /// </summary>
        private IContainer components;
        private ThemedPanel inputPanel;
        private AdvancedLabel calculationTypeLabel;
        private AdvancedButton resetButton;
        private AdvancedButton calculateButton;
        private AdvancedControls.NumericControl daysTillExpirationNumeric;
        private AdvancedControls.NumericControl interestRateNumeric;
        private AdvancedControls.NumericControl optionPriceNumeric;
        private AdvancedControls.NumericControl impliedVolatilityNumeric;
        private AdvancedControls.NumericControl underlyingPriceNumeric;
        private AdvancedControls.NumericControl strikePriceNumeric;
        private AdvancedLabel daysTillExpirationLabel;
        private AdvancedLabel interestRateLabel;
        private AdvancedLabel optionPriceLabel;
        private AdvancedLabel impliedVolatilityLabel;
        private AdvancedLabel underlyingPriceLabel;
        private AdvancedLabel strikePriceLabel;
        /// <summary>
        /// Holds the two mode buttons; the constructor turns off its TabStop so that Tab moves to
        /// the buttons instead.
        /// </summary>
        private Panel optionPriceRadioButtonPanel;
        private AdvancedButton theoreticalOptionPriceButton;
        private AdvancedButton impliedVolatilityButton;
        /// <summary>
        /// Shows one row per result, with call and put value columns painted by OnDrawCell.
        /// </summary>
        private QuickTable resultsTable;
        private ThemedPanel headerPanel;
        private ThemedPanel resultsPanel;
        private AdvancedLabel inputHeaderLabel;
        private AdvancedLabel outputHeaderLabel;
        private VerticalGroupSeparator separator;
    }
}
