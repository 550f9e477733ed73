/*
 * Computes a futures fair value as index × (1 + rate/100 × days/360) − dividends, rounded to five
 * places, and, when a futures price is entered, that price minus the fair value. ShowScreen keeps
 * a single instance, which OnClosed releases. Dividends can be entered as an amount or as a yield.
 * UpdateDividends, fed by value-change and key-down handlers, claims whichever dividend box is
 * used first (activeDividendInput), then disables and unhooks the other box and fills it from the
 * first. The suppressUpdates flag is set while ResetInputs and DividendKeyDown assign values, so
 * those assignments do not re-enter that logic.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

using Core2;
using Controls2;
using Resources;

namespace Screens
{
    [ScreenName("FuturesFairValueScreen")]
    /// <summary>Screen for calculating the fair value of a futures contract, based on the underlying index's current price, dividends, interest rate and days until expiration</summary>
    public partial class FuturesFairValueScreen : AdvancedForm, ILocalizable, IThemeable
    {
        /// <summary>Dividends can be recalculated once the index price and days till expiration are entered
        /// and one of the dividend inputs is in use</summary>
        private bool CanUpdateDividends
        {
            get
            {
                // Interest rate is not checked here because the amount-to-yield conversion never
                // reads it; only index, days and a claimed dividend box matter.
                if (indexNumeric.InputText != String.Empty && expirationNumeric.InputText != String.Empty
                    && activeDividendInput != null)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>The fair value can be calculated once the index price, interest rate, dividends
        /// and days till expiration are entered</summary>
        private bool CanCalculate
        {
            get
            {
                // Checks only that the text is non-empty, not the parsed values. The futures price
                // is left out because the over/under result is optional.
                if (indexNumeric.InputText != String.Empty && interestRateNumeric.InputText != String.Empty
                        && dividendsNumeric.InputText != String.Empty && expirationNumeric.InputText != String.Empty)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Private so that ShowScreen is the only way to create the form. InitializeComponent must
        /// come first because it creates every control the later calls touch and assigns null to
        /// each ValueChangedHandler, which would wipe any earlier subscription.
        /// </summary>
        private FuturesFairValueScreen()
        {
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.FixedSingle;

            // Replaces the designer's 12-pixel font and gives both result labels the same 17-pixel
            // size in the fair-value label's font family.
            fairValueResultlabel.Font = overUnderResultlabel.Font = new Font(fairValueResultlabel.Font.Name, 17f, GraphicsUnit.Pixel);

            isDrawCaptionSeparator = true;
            Localize();
            ThemeChanged();
            InitializeInputs();
            Select();
        }

        /// <summary>Shows the <see cref="FuturesFairValueScreen"/> form</summary>
        public static void ShowScreen()
        {
            // A second call only focuses the open form. Because OnClosed sets instance back to
            // null, the call after a close builds a new one.
            if(instance == null)
            {
                instance = new FuturesFairValueScreen();
                instance.Show();
                return;
            }

            instance.Focus();
        }

        /// <summary>Sets up the numeric controls and clears all inputs</summary>
        private void InitializeInputs()
        {
            // SetupHandlers must run before ResetInputs, since the reset sets each control to its
            // MinimumLimit and those limits are assigned in SetupHandlers.
            SetupHandlers();
            ResetInputs();
        }

        /// <summary>Sets the limits of the numeric controls and creates screen handlers</summary>
        private void SetupHandlers()
        {
            // Each minimum equals the step size, replacing the designer's 0. ResetInputs therefore
            // starts prices at 0.00001, rates and dividends at 0.0001, and days at 1.
            futuresNumeric.MinimumLimit = futuresNumeric.Increment = 0.00001m;
            indexNumeric.MinimumLimit = indexNumeric.Increment = 0.00001m;
            interestRateNumeric.MinimumLimit = interestRateNumeric.Increment = 0.0001m;
            dividendYieldNumeric.MinimumLimit = dividendYieldNumeric.Increment = 0.0001m;
            dividendsNumeric.MinimumLimit = dividendsNumeric.Increment = 0.0001m;
            expirationNumeric.MinimumLimit = expirationNumeric.Increment = 1m;

            futuresNumeric.DecimalPlaces = indexNumeric.DecimalPlaces = 5;
            interestRateNumeric.DecimalPlaces = dividendYieldNumeric.DecimalPlaces = dividendsNumeric.DecimalPlaces = 4;

            // Lifts the designer's limit of 100 so that index levels and prices above 100 can be
            // entered.
            futuresNumeric.MaximumLimit = indexNumeric.MaximumLimit = interestRateNumeric.MaximumLimit =
            dividendYieldNumeric.MaximumLimit = dividendsNumeric.MaximumLimit = Decimal.MaxValue;
            expirationNumeric.MaximumLimit = Int32.MaxValue;

            // Every box reports value changes to UpdateDividends. Until a dividend box is claimed,
            // changes from the other four boxes return at once; afterwards, any of them triggers a
            // recomputation of the derived dividend field.
            dividendsNumeric.ValueChangedHandler += this.UpdateDividends;
            dividendYieldNumeric.ValueChangedHandler += this.UpdateDividends;
            indexNumeric.ValueChangedHandler += this.UpdateDividends;
            expirationNumeric.ValueChangedHandler += this.UpdateDividends;
            futuresNumeric.ValueChangedHandler += this.UpdateDividends;
            interestRateNumeric.ValueChangedHandler += this.UpdateDividends;

            dividendsNumeric.KeyDownHandler += this.DividendKeyDown;
            dividendYieldNumeric.KeyDownHandler += this.DividendKeyDown;
            indexNumeric.KeyDownHandler += this.NumericKeyDown;
            expirationNumeric.KeyDownHandler += this.NumericKeyDown;
            futuresNumeric.KeyDownHandler += this.NumericKeyDown;
            interestRateNumeric.KeyDownHandler += this.NumericKeyDown;
            // Catches text typed into a dividend box that was never committed as a value when
            // focus leaves.
            dividendsNumeric.LostFocus += this.DividendLostFocus;
            dividendYieldNumeric.LostFocus += this.DividendLostFocus;
        }

        /// <summary>
        /// Only assigns colours from the current theme, so calling it again recolours the form in
        /// place.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;

            foreach(AdvancedControls.NumericControl nm in controlPanel.Controls.OfType<AdvancedControls.NumericControl>())
            {
                nm.ThemeChanged();
            }

            // 255 × 0.3 truncates to an alpha of 76, so labels use the theme label colour at about
            // 30% opacity.
            Color labelColor = Color.FromArgb((int)(255D * 0.3D), AppContext2.Instance.ThemeColors.Colors.LabelForeColor);

            foreach (AdvancedLabel lb in controlPanel.Controls.OfType<AdvancedLabel>())
            {
                lb.CustomForeColor = labelColor;
            }

            fairValueLabel.CustomForeColor = overUnderLabel.CustomForeColor = labelColor;
            // Overrides the designer's yellow back colour with white text on the theme's text-box
            // background.
            fairValueResultlabel.ForeColor = overUnderResultlabel.ForeColor = Color.White;
            fairValueResultlabel.BackColor = overUnderResultlabel.BackColor = AppContext2.Instance.ThemeColors.Colors.TextBox_BackGround_Color;

            resultBorderPanel.TopBorder.Color = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorTopColor;
            resultBorderPanel.BottomBorder.Color = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorBottomColor;
        }

        /// <summary>Sets all new texts for labels and buttons in the screen</summary>
        public void Localize()
        {
            calculateButton.Text = Charting.Localization2.Translate("screen.futuresFairValue.calculate");

            expirationLabel.Text = Charting.Localization2.Translate("screen.futuresFairValue.daysTillExpiration");

            dividendYieldLabel.Text = Charting.Localization2.Translate("screen.futuresFairValue.dividendYeild");

            dividendsLabel.Text = Charting.Localization2.Translate("screen.futuresFairValue.dividends");

            indexLabel.Text = Charting.Localization2.Translate("screen.futuresFairValue.indexPrice");

            interestRateLabel.Text = Charting.Localization2.Translate("screen.futuresFairValue.interestRate");

            fairValueLabel.Text = Charting.Localization2.Translate("screen.futuresFairValue.fairValue");

            futuresLabel.Text = Charting.Localization2.Translate("screen.futuresFairValue.futuresPrice");

            overUnderLabel.Text = Charting.Localization2.Translate("screen.futuresFairValue.overUnderPricing");

            // The reset caption is a fixed "C" and is not looked up through Translate.
            resetButton.Text = "C";

            Text = Charting.Localization2.Translate("screen.futuresFairValue.text");

            TooltipTypes.ToolTipR.Instance().SetToolTip(dividendsNumeric, Charting.Localization2.Translate("screen.futuresFairValue.dividendsNumeric.ToolTip"), false, false);

            TooltipTypes.ToolTipR.Instance().SetToolTip(dividendYieldNumeric, Charting.Localization2.Translate("screen.futuresFairValue.dividendYieldNumeric.ToolTip"), false, false);

            TooltipTypes.ToolTipR.Instance().SetToolTip(futuresNumeric, Charting.Localization2.Translate("screen.futuresFairValue.futuresNumeric.ToolTip"), false, false);

            TooltipTypes.ToolTipR.Instance().SetToolTip(indexNumeric, Charting.Localization2.Translate("screen.futuresFairValue.indexNumeric.ToolTip"), false, false);

            TooltipTypes.ToolTipR.Instance().SetToolTip(interestRateNumeric, Charting.Localization2.Translate("screen.futuresFairValue.interestRateNumeric.ToolTip"), false, false);

            TooltipTypes.ToolTipR.Instance().SetToolTip(expirationNumeric, Charting.Localization2.Translate("screen.futuresFairValue.daysTillExpirationNumeric.ToolTip"), false, false);
        }

        /// <summary>Handles key down on the futures, index, interest rate and expiration numeric controls</summary>
        private void NumericKeyDown(Object sender, KeyEventArgs e)
        {
            // On the index box a key press only repaints. On the other three boxes it also runs
            // UpdateDividends, which returns early unless a dividend box is already claimed.
            if(sender != indexNumeric)
            {
                UpdateDividends(sender, e);
            }

            Refresh();

        }

        
        /// <summary>Handles lost focus on the dividends and dividend yield numeric controls</summary>
        private void DividendLostFocus(Object sender, EventArgs e)
        {
            AdvancedControls.NumericControl nm = sender as AdvancedControls.NumericControl;

            // Assumes the sender is a NumericControl. Recalculation only happens when text is
            // present but the control reports no value.
            if (nm.InputText != String.Empty && !nm.HasValue)
            {
                UpdateDividends(sender, e);
            }
        }

        /// <summary>Handles key down on the dividends and dividend yield numeric controls</summary>
        private void DividendKeyDown(Object sender, KeyEventArgs e)
        {
            AdvancedControls.NumericControl nm = sender as AdvancedControls.NumericControl;

            // Clearing either dividend box releases the pair. The other box is re-enabled,
            // rehooked if it was unhooked, and cleared, and no input stays active. suppressUpdates stops these
            // assignments from re-entering UpdateDividends.
            if (nm.InputText == String.Empty)
            {
                suppressUpdates = true;

                if (nm == dividendsNumeric)
                {
                    // With suppressUpdates set, these Value assignments reach UpdateDividends and
                    // return at once. The partner box ends with its minimum value and empty text.
                    dividendYieldNumeric.Value = dividendYieldNumeric.MinimumLimit;
                    if (activeDividendInput != null)
                        dividendYieldNumeric.ValueChangedHandler += this.UpdateDividends;
                    dividendYieldNumeric.Enabled = true;
                    dividendYieldNumeric.ResetText();
                }
                else
                {
                    dividendsNumeric.Value = dividendsNumeric.MinimumLimit;
                    if (activeDividendInput != null)
                        dividendsNumeric.ValueChangedHandler += this.UpdateDividends;
                    dividendsNumeric.Enabled = true;
                    dividendsNumeric.ResetText();
                }

                activeDividendInput = null;
                suppressUpdates = false;
                return;
            }

            if (activeDividendInput == null && nm.HasValue)
            {
                // Passes InnerNumeric, because UpdateDividends recognises a dividend box by that
                // object when deciding which one to claim. This lets a key press claim the box
                // without waiting for a value-change event.
                UpdateDividends(nm.InnerNumeric, EventArgs.Empty);
            }
        }

        /// <summary>Handles dividends/dividend yield numeric form handling</summary>
        private void UpdateDividends(Object sender, EventArgs e)
        {
            // Set by ResetInputs and DividendKeyDown so that their own assignments to the controls
            // do not claim a box or trigger a recomputation.
            if(suppressUpdates)
            {
                return;
            }

            // The first enabled dividend box to report becomes active. Its partner is unhooked
            // before this method writes computed values into it, so those writes cannot feed back
            // into this method. When nothing is claimed, any other sender returns here.
            if (activeDividendInput == null)
            {
                if (sender == dividendsNumeric.InnerNumeric && dividendsNumeric.Enabled)
                {
                    dividendYieldNumeric.ValueChangedHandler -= this.UpdateDividends;
                    dividendYieldNumeric.Enabled = false;
                    activeDividendInput = sender as AdvancedNumeric;
                }
                else if (sender == dividendYieldNumeric.InnerNumeric && dividendYieldNumeric.Enabled)
                {
                    dividendsNumeric.ValueChangedHandler -= this.UpdateDividends;
                    dividendsNumeric.Enabled = false;
                    activeDividendInput = sender as AdvancedNumeric;
                }
                else
                {
                    return;
                }
            }

            try
            {
                if (CanUpdateDividends)
                {
                    calculatedDividend = 0;

                    if (activeDividendInput == dividendsNumeric.InnerNumeric)
                    {
                        // Converts an amount to an annual yield percentage. For example, with
                        // dividends 20, index 4000 and 90 days: 4000 × 90 / 360 = 1000, and 20 /
                        // 1000 × 100 = 2. A zero index throws DivideByZeroException, which the
                        // catch below swallows.
                        calculatedDividend = dividendsNumeric.Value / (indexNumeric.Value * expirationNumeric.Value
                            / 360) * 100;

                        // A result below the yield box's minimum of 0.0001 clears the text instead
                        // of writing a value under the limit.
                        if (calculatedDividend < dividendYieldNumeric.MinimumLimit)
                        {
                            dividendYieldNumeric.ResetText();
                        }
                        else
                        {
                            dividendYieldNumeric.Value = calculatedDividend;

                            if (dividendYieldNumeric.Value != calculatedDividend)
                            {
                                dividendYieldNumeric.Value = calculatedDividend;
                            }
                        }

                        dividendYieldNumeric.Invalidate();
                    }
                    else
                    {
                        // The inverse conversion. For example, with index 4000, yield 2 and 90
                        // days: 4000 × 2 / 100 = 80, and 80 × (90 / 360) = 20.
                        calculatedDividend = indexNumeric.Value * dividendYieldNumeric.Value / 100 * (expirationNumeric.Value / 360);

                        if (calculatedDividend < dividendsNumeric.MinimumLimit)
                        {
                            dividendsNumeric.ResetText();
                        }
                        else
                        {
                            dividendsNumeric.Value = calculatedDividend;

                            if (dividendsNumeric.Value != calculatedDividend)
                            {
                                dividendsNumeric.Value = calculatedDividend;
                            }
                        }

                        dividendsNumeric.Invalidate();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure ends the update quietly, and the derived box keeps whatever it
                // showed before.
                return;
            }
        }


        /// <summary>Resets all numeric controls and clears the results</summary>
        private void ResetInputs()
        {
            // Without this flag, setting each box to its minimum would fire UpdateDividends, and
            // the dividend box reset first could be claimed again.
            suppressUpdates = true;

            foreach(AdvancedControls.NumericControl nm in controlPanel.Controls.OfType<AdvancedControls.NumericControl>())
            {
                // Covers all six numeric boxes in controlPanel. This includes re-enabling the
                // dividend partner that was disabled when the other box was claimed.
                nm.SuppressEvents = false;
                nm.Value = nm.MinimumLimit;
                nm.Enabled_SetManually = true;
                nm.ResetText();
                nm.Enabled = true;
            }

            // Re-subscribes only the box that was unhooked when its partner was claimed, so each
            // dividend box ends up with one subscription.
            if(activeDividendInput != null)
            {
                if(activeDividendInput == dividendsNumeric.InnerNumeric)
                {
                    dividendYieldNumeric.ValueChangedHandler += this.UpdateDividends;
                }
                else
                {
                    dividendsNumeric.ValueChangedHandler += this.UpdateDividends;
                }

                activeDividendInput = null;
            }

            fairValueResultlabel.Text = overUnderResultlabel.Text = String.Empty;

            suppressUpdates = false;
        }

        /// <summary>Handles reset button press</summary>
        private void ResetButtonClick(Object sender, EventArgs e)
        {
            ResetInputs();
        }

        /// <summary>Handles the calculation button press</summary>
        private void CalculateButtonClick(Object sender, EventArgs e)
        {
            try
            {
                // Results are cleared first, so a failed or incomplete calculation never leaves
                // stale figures on screen.
                fairValueResultlabel.Text = overUnderResultlabel.Text = String.Empty;

                decimal fairValue = 0;
                decimal overUnderPrice = 0;

                if(CanCalculate)
                {
                    // A futures box that holds a value but shows no text gets the same event and
                    // enabled flags that ResetInputs applies.
                    if(futuresNumeric.HasValue && futuresNumeric.InputText == String.Empty)
                    {
                        futuresNumeric.SuppressEvents = false;
                        futuresNumeric.Enabled_SetManually = true;
                    }

                    // For example, with index 4000, rate 5, 90 days and dividends 20: 4000 × (1 +
                    // 0.05 × 0.25) = 4050, and 4050 − 20 = 4030.
                    fairValue = Math.Round(indexNumeric.Value * (1 + interestRateNumeric.Value / 100 * 
                        (expirationNumeric.Value / 360)) - dividendsNumeric.Value, 5);

                    fairValueResultlabel.Text = fairValue.ToString();

                    if(futuresNumeric.InputText != String.Empty)
                    {
                        // Positive when the futures price is above the fair value. For example,
                        // 4040 − 4030 = 10.
                        overUnderPrice = Math.Round(futuresNumeric.Value - fairValue, 5);
                        overUnderResultlabel.Text = overUnderPrice.ToString();
                    }
                }
                else
                {
                    foreach (AdvancedNumeric nm in controlPanel.Controls.OfType<AdvancedNumeric>())
                    {
                        nm.TradingNumeric = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception leaves both result labels blank, because they were cleared at the
                // start.
                return;
            }
        }

        /// <summary>
        /// Clearing instance lets the next ShowScreen call build a fresh form instead of focusing a
        /// closed one.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            instance = null;
            base.OnClosed(e);
        }

        /// <summary>
        /// Releases the designer's component container, when one exists, before the base form
        /// disposes its controls.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout with placeholder limits, decimals, texts and yellow result colours.
        /// SetupHandlers, Localize and ThemeChanged overwrite these later in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.controlPanel = new AdvancedControls.AdvancedPanel();
            this.resetButton = new AdvancedButton();
            this.futuresLabel = new AdvancedLabel();
            this.indexLabel = new AdvancedLabel();
            this.expirationNumeric = new AdvancedControls.NumericControl();
            this.calculateButton = new AdvancedButton();
            this.futuresNumeric = new AdvancedControls.NumericControl();
            this.indexNumeric = new AdvancedControls.NumericControl();
            this.interestRateNumeric = new AdvancedControls.NumericControl();
            this.dividendsNumeric = new AdvancedControls.NumericControl();
            this.expirationLabel = new AdvancedLabel();
            this.dividendYieldNumeric = new AdvancedControls.NumericControl();
            this.interestRateLabel = new AdvancedLabel();
            this.dividendYieldLabel = new AdvancedLabel();
            this.dividendsLabel = new AdvancedLabel();
            this.resultPanel = new AdvancedControls.AdvancedPanel();
            this.resultBorderPanel = new AdvancedControls.AdvancedPanel();
            this.fairValueResultlabel = new Label();
            this.overUnderResultlabel = new Label();
            this.overUnderLabel = new AdvancedLabel();
            this.fairValueLabel = new AdvancedLabel();
            this.controlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resetButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.expirationNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.calculateButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.futuresNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.indexNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.interestRateNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dividendsNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dividendYieldNumeric)).BeginInit();
            this.resultPanel.SuspendLayout();
            this.resultBorderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // controlPanel
            // 
            this.controlPanel.Controls.Add(this.resetButton);
            this.controlPanel.Controls.Add(this.futuresLabel);
            this.controlPanel.Controls.Add(this.indexLabel);
            this.controlPanel.Controls.Add(this.calculateButton);
            this.controlPanel.Controls.Add(this.expirationNumeric);
            this.controlPanel.Controls.Add(this.futuresNumeric);
            this.controlPanel.Controls.Add(this.indexNumeric);
            this.controlPanel.Controls.Add(this.interestRateNumeric);
            this.controlPanel.Controls.Add(this.dividendsNumeric);
            this.controlPanel.Controls.Add(this.expirationLabel);
            this.controlPanel.Controls.Add(this.dividendYieldNumeric);
            this.controlPanel.Controls.Add(this.interestRateLabel);
            this.controlPanel.Controls.Add(this.dividendYieldLabel);
            this.controlPanel.Controls.Add(this.dividendsLabel);
            this.controlPanel.Location = new System.Drawing.Point(0, 0);
            this.controlPanel.Margin = new System.Windows.Forms.Padding(0);
            this.controlPanel.Name = "controlPanel";
            this.controlPanel.Padding = new System.Windows.Forms.Padding(8, 6, 8, 6);
            this.controlPanel.Size = new System.Drawing.Size(346, 136);
            this.controlPanel.TabIndex = 0;
            // 
            // resetButton
            // 
            this.resetButton.Checked = false;
            this.resetButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.resetButton.Group = null;
            this.resetButton.Image = null;
            this.resetButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.resetButton.ImageCheked = null;
            this.resetButton.Location = new System.Drawing.Point(319, 107);
            this.resetButton.Margin = new System.Windows.Forms.Padding(0);
            this.resetButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.resetButton.Name = "resetButton";
            this.resetButton.NotAllowedReasonMainButtons = null;
            this.resetButton.Size = new System.Drawing.Size(25, 26);
            this.resetButton.TabIndex = 1;
            this.resetButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.resetButton.ToolStripItemGroupIndex = -1;
            this.resetButton.ToolStripItemText = "";
            this.resetButton.Tooltip = null;
            this.resetButton.TooltipDirection = AdvancedControls.TooltipPlacement.Right;
            this.resetButton.Click += new System.EventHandler(this.ResetButtonClick);
            // 
            // futuresLabel
            // 
            this.futuresLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.futuresLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.futuresLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.futuresLabel.Location = new System.Drawing.Point(6, 1);
            this.futuresLabel.Margin = new System.Windows.Forms.Padding(0);
            this.futuresLabel.Name = "futuresLabel";
            this.futuresLabel.ShowToolTip = false;
            this.futuresLabel.Size = new System.Drawing.Size(108, 18);
            this.futuresLabel.TabIndex = 0;
            this.futuresLabel.Text = "Futures Price";
            this.futuresLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.futuresLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.futuresLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // indexLabel
            // 
            this.indexLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.indexLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.indexLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.indexLabel.Location = new System.Drawing.Point(122, 1);
            this.indexLabel.Margin = new System.Windows.Forms.Padding(0);
            this.indexLabel.Name = "indexLabel";
            this.indexLabel.ShowToolTip = false;
            this.indexLabel.Size = new System.Drawing.Size(109, 18);
            this.indexLabel.TabIndex = 2;
            this.indexLabel.Text = "Index Price";
            this.indexLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.indexLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.indexLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // expirationNumeric
            // 
            this.expirationNumeric.TradingNumeric = true;
            this.expirationNumeric.ArrowIncrement = 1M;
            this.expirationNumeric.BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
            this.expirationNumeric.CtrlIncrement = 1M;
            this.expirationNumeric.Enabled_SetManually = true;
            this.expirationNumeric.AltIncrement = 1M;
            this.expirationNumeric.CustomBorderColor = System.Drawing.Color.Empty;
            this.expirationNumeric.DecimalPlaces = 0;
            this.expirationNumeric.EvenOddMode = com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None;
            this.expirationNumeric.Increment = 1M;
            this.expirationNumeric.Location = new System.Drawing.Point(238, 69);
            this.expirationNumeric.LocationStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.None;
            this.expirationNumeric.Margin = new System.Windows.Forms.Padding(0);
            this.expirationNumeric.MaximumLimit = 100M;
            this.expirationNumeric.MinimumLimit = 0M;
            this.expirationNumeric.Name = "expirationNumeric";
            this.expirationNumeric.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.expirationNumeric.ResetTextOnValueChanged = false;
            this.expirationNumeric.Size = new System.Drawing.Size(108, 25);
            this.expirationNumeric.TabIndex = 11;
            this.expirationNumeric.SuppressEvents = false;
            this.expirationNumeric.Value = 0M;
            this.expirationNumeric.ValueChangedHandler = null;
            // 
            // calculateButton
            // 
            this.calculateButton.Checked = false;
            this.calculateButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.calculateButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.calculateButton.Group = null;
            this.calculateButton.Image = null;
            this.calculateButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.calculateButton.ImageCheked = null;
            this.calculateButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.calculateButton.Location = new System.Drawing.Point(4, 107);
            this.calculateButton.Margin = new System.Windows.Forms.Padding(0);
            this.calculateButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.calculateButton.Name = "calculateButton";
            this.calculateButton.NotAllowedReasonMainButtons = null;
            this.calculateButton.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.calculateButton.Size = new System.Drawing.Size(307, 26);
            this.calculateButton.TabIndex = 0;
            this.calculateButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.calculateButton.Text = "Calculate";
            this.calculateButton.ToolStripItemGroupIndex = -1;
            this.calculateButton.ToolStripItemText = "Calculate";
            this.calculateButton.Tooltip = null;
            this.calculateButton.TooltipDirection = AdvancedControls.TooltipPlacement.Right;
            this.calculateButton.Click += new System.EventHandler(this.CalculateButtonClick);
            // 
            // futuresNumeric
            // 
            this.futuresNumeric.TradingNumeric = true;
            this.futuresNumeric.ArrowIncrement = 1M;
            this.futuresNumeric.BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
            this.futuresNumeric.CtrlIncrement = 1M;
            this.futuresNumeric.Enabled_SetManually = true;
            this.futuresNumeric.AltIncrement = 1M;
            this.futuresNumeric.CustomBorderColor = System.Drawing.Color.Empty;
            this.futuresNumeric.DecimalPlaces = 0;
            this.futuresNumeric.EvenOddMode = com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None;
            this.futuresNumeric.Increment = 1M;
            this.futuresNumeric.Location = new System.Drawing.Point(6, 19);
            this.futuresNumeric.LocationStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.None;
            this.futuresNumeric.Margin = new System.Windows.Forms.Padding(0);
            this.futuresNumeric.MaximumLimit = 100M;
            this.futuresNumeric.MinimumLimit = 0M;
            this.futuresNumeric.Name = "futuresNumeric";
            this.futuresNumeric.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.futuresNumeric.ResetTextOnValueChanged = false;
            this.futuresNumeric.Size = new System.Drawing.Size(108, 25);
            this.futuresNumeric.TabIndex = 1;
            this.futuresNumeric.SuppressEvents = false;
            this.futuresNumeric.Value = 0M;
            this.futuresNumeric.ValueChangedHandler = null;
            // 
            // indexNumeric
            // 
            this.indexNumeric.TradingNumeric = true;
            this.indexNumeric.ArrowIncrement = 1M;
            this.indexNumeric.BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
            this.indexNumeric.CtrlIncrement = 1M;
            this.indexNumeric.Enabled_SetManually = true;
            this.indexNumeric.AltIncrement = 1M;
            this.indexNumeric.CustomBorderColor = System.Drawing.Color.Empty;
            this.indexNumeric.DecimalPlaces = 0;
            this.indexNumeric.EvenOddMode = com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None;
            this.indexNumeric.Increment = 1M;
            this.indexNumeric.Location = new System.Drawing.Point(122, 19);
            this.indexNumeric.LocationStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.None;
            this.indexNumeric.Margin = new System.Windows.Forms.Padding(0);
            this.indexNumeric.MaximumLimit = 100M;
            this.indexNumeric.MinimumLimit = 0M;
            this.indexNumeric.Name = "indexNumeric";
            this.indexNumeric.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.indexNumeric.ResetTextOnValueChanged = false;
            this.indexNumeric.Size = new System.Drawing.Size(108, 25);
            this.indexNumeric.TabIndex = 3;
            this.indexNumeric.SuppressEvents = false;
            this.indexNumeric.Value = 0M;
            this.indexNumeric.ValueChangedHandler = null;
            // 
            // interestRateNumeric
            // 
            this.interestRateNumeric.TradingNumeric = true;
            this.interestRateNumeric.ArrowIncrement = 1M;
            this.interestRateNumeric.BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
            this.interestRateNumeric.CtrlIncrement = 1M;
            this.interestRateNumeric.Enabled_SetManually = true;
            this.interestRateNumeric.AltIncrement = 1M;
            this.interestRateNumeric.CustomBorderColor = System.Drawing.Color.Empty;
            this.interestRateNumeric.DecimalPlaces = 0;
            this.interestRateNumeric.EvenOddMode = com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None;
            this.interestRateNumeric.Increment = 1M;
            this.interestRateNumeric.Location = new System.Drawing.Point(238, 19);
            this.interestRateNumeric.LocationStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.None;
            this.interestRateNumeric.Margin = new System.Windows.Forms.Padding(0);
            this.interestRateNumeric.MaximumLimit = 100M;
            this.interestRateNumeric.MinimumLimit = 0M;
            this.interestRateNumeric.Name = "interestRateNumeric";
            this.interestRateNumeric.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.interestRateNumeric.ResetTextOnValueChanged = false;
            this.interestRateNumeric.Size = new System.Drawing.Size(108, 25);
            this.interestRateNumeric.TabIndex = 5;
            this.interestRateNumeric.SuppressEvents = false;
            this.interestRateNumeric.Value = 0M;
            this.interestRateNumeric.ValueChangedHandler = null;
            // 
            // dividendsNumeric
            // 
            this.dividendsNumeric.TradingNumeric = true;
            this.dividendsNumeric.ArrowIncrement = 1M;
            this.dividendsNumeric.BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
            this.dividendsNumeric.CtrlIncrement = 1M;
            this.dividendsNumeric.Enabled_SetManually = true;
            this.dividendsNumeric.AltIncrement = 1M;
            this.dividendsNumeric.CustomBorderColor = System.Drawing.Color.Empty;
            this.dividendsNumeric.DecimalPlaces = 0;
            this.dividendsNumeric.EvenOddMode = com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None;
            this.dividendsNumeric.Increment = 1M;
            this.dividendsNumeric.Location = new System.Drawing.Point(122, 69);
            this.dividendsNumeric.LocationStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.None;
            this.dividendsNumeric.Margin = new System.Windows.Forms.Padding(0);
            this.dividendsNumeric.MaximumLimit = 100M;
            this.dividendsNumeric.MinimumLimit = 0M;
            this.dividendsNumeric.Name = "dividendsNumeric";
            this.dividendsNumeric.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.dividendsNumeric.ResetTextOnValueChanged = false;
            this.dividendsNumeric.Size = new System.Drawing.Size(108, 25);
            this.dividendsNumeric.TabIndex = 9;
            this.dividendsNumeric.SuppressEvents = false;
            this.dividendsNumeric.Value = 0M;
            this.dividendsNumeric.ValueChangedHandler = null;
            // 
            // expirationLabel
            // 
            this.expirationLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.expirationLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.expirationLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.expirationLabel.Location = new System.Drawing.Point(235, 51);
            this.expirationLabel.Margin = new System.Windows.Forms.Padding(0);
            this.expirationLabel.Name = "expirationLabel";
            this.expirationLabel.ShowToolTip = false;
            this.expirationLabel.Size = new System.Drawing.Size(115, 18);
            this.expirationLabel.TabIndex = 10;
            this.expirationLabel.Text = "Days till expiration";
            this.expirationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.expirationLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.expirationLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // dividendYieldNumeric
            // 
            this.dividendYieldNumeric.TradingNumeric = true;
            this.dividendYieldNumeric.ArrowIncrement = 1M;
            this.dividendYieldNumeric.BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
            this.dividendYieldNumeric.CtrlIncrement = 1M;
            this.dividendYieldNumeric.Enabled_SetManually = true;
            this.dividendYieldNumeric.AltIncrement = 1M;
            this.dividendYieldNumeric.CustomBorderColor = System.Drawing.Color.Empty;
            this.dividendYieldNumeric.DecimalPlaces = 0;
            this.dividendYieldNumeric.EvenOddMode = com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None;
            this.dividendYieldNumeric.Increment = 1M;
            this.dividendYieldNumeric.Location = new System.Drawing.Point(6, 69);
            this.dividendYieldNumeric.LocationStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.None;
            this.dividendYieldNumeric.Margin = new System.Windows.Forms.Padding(0);
            this.dividendYieldNumeric.MaximumLimit = 100M;
            this.dividendYieldNumeric.MinimumLimit = 0M;
            this.dividendYieldNumeric.Name = "dividendYieldNumeric";
            this.dividendYieldNumeric.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.dividendYieldNumeric.ResetTextOnValueChanged = false;
            this.dividendYieldNumeric.Size = new System.Drawing.Size(108, 25);
            this.dividendYieldNumeric.TabIndex = 7;
            this.dividendYieldNumeric.SuppressEvents = false;
            this.dividendYieldNumeric.Value = 0M;
            this.dividendYieldNumeric.ValueChangedHandler = null;
            // 
            // interestRateLabel
            // 
            this.interestRateLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.interestRateLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.interestRateLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.interestRateLabel.Location = new System.Drawing.Point(238, 1);
            this.interestRateLabel.Margin = new System.Windows.Forms.Padding(0);
            this.interestRateLabel.Name = "interestRateLabel";
            this.interestRateLabel.ShowToolTip = false;
            this.interestRateLabel.Size = new System.Drawing.Size(105, 18);
            this.interestRateLabel.TabIndex = 4;
            this.interestRateLabel.Text = "Interest Rate (%)";
            this.interestRateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.interestRateLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.interestRateLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // dividendYieldLabel
            // 
            this.dividendYieldLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.dividendYieldLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.dividendYieldLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.dividendYieldLabel.Location = new System.Drawing.Point(6, 51);
            this.dividendYieldLabel.Margin = new System.Windows.Forms.Padding(0);
            this.dividendYieldLabel.Name = "dividendYieldLabel";
            this.dividendYieldLabel.ShowToolTip = false;
            this.dividendYieldLabel.Size = new System.Drawing.Size(108, 18);
            this.dividendYieldLabel.TabIndex = 6;
            this.dividendYieldLabel.Text = "Dividend Yield(%)";
            this.dividendYieldLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dividendYieldLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.dividendYieldLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // dividendsLabel
            // 
            this.dividendsLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.dividendsLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.dividendsLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.dividendsLabel.Location = new System.Drawing.Point(122, 51);
            this.dividendsLabel.Margin = new System.Windows.Forms.Padding(0);
            this.dividendsLabel.Name = "dividendsLabel";
            this.dividendsLabel.ShowToolTip = false;
            this.dividendsLabel.Size = new System.Drawing.Size(109, 18);
            this.dividendsLabel.TabIndex = 8;
            this.dividendsLabel.Text = "Dividends";
            this.dividendsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dividendsLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.dividendsLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // resultPanel
            // 
            this.resultPanel.Controls.Add(this.resultBorderPanel);
            this.resultPanel.Controls.Add(this.overUnderLabel);
            this.resultPanel.Controls.Add(this.fairValueLabel);
            this.resultPanel.Location = new System.Drawing.Point(0, 133);
            this.resultPanel.Margin = new System.Windows.Forms.Padding(0);
            this.resultPanel.Name = "resultPanel";
            this.resultPanel.Padding = new System.Windows.Forms.Padding(0, 12, 0, 12);
            this.resultPanel.Size = new System.Drawing.Size(365, 68);
            this.resultPanel.TabIndex = 3;
            // 
            // resultBorderPanel
            // 
            this.resultBorderPanel.Controls.Add(this.fairValueResultlabel);
            this.resultBorderPanel.Controls.Add(this.overUnderResultlabel);
            this.resultBorderPanel.Location = new System.Drawing.Point(0, 27);
            this.resultBorderPanel.Margin = new System.Windows.Forms.Padding(0);
            this.resultBorderPanel.Name = "resultBorderPanel";
            this.resultBorderPanel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.resultBorderPanel.Size = new System.Drawing.Size(365, 32);
            this.resultBorderPanel.TabIndex = 16;
            // 
            // fairValueResultlabel
            // 
            this.fairValueResultlabel.BackColor = System.Drawing.Color.Yellow;
            this.fairValueResultlabel.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.fairValueResultlabel.Location = new System.Drawing.Point(0, 1);
            this.fairValueResultlabel.Margin = new System.Windows.Forms.Padding(0);
            this.fairValueResultlabel.Name = "fairValueResultlabel";
            this.fairValueResultlabel.Size = new System.Drawing.Size(175, 30);
            this.fairValueResultlabel.TabIndex = 14;
            this.fairValueResultlabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // overUnderResultlabel
            // 
            this.overUnderResultlabel.BackColor = System.Drawing.Color.Yellow;
            this.overUnderResultlabel.Location = new System.Drawing.Point(178, 1);
            this.overUnderResultlabel.Margin = new System.Windows.Forms.Padding(0);
            this.overUnderResultlabel.Name = "overUnderResultlabel";
            this.overUnderResultlabel.Size = new System.Drawing.Size(175, 30);
            this.overUnderResultlabel.TabIndex = 15;
            this.overUnderResultlabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // overUnderLabel
            // 
            this.overUnderLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.overUnderLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.overUnderLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.overUnderLabel.Location = new System.Drawing.Point(178, 9);
            this.overUnderLabel.Margin = new System.Windows.Forms.Padding(0, 0, 21, 7);
            this.overUnderLabel.Name = "overUnderLabel";
            this.overUnderLabel.ShowToolTip = false;
            this.overUnderLabel.Size = new System.Drawing.Size(175, 14);
            this.overUnderLabel.TabIndex = 13;
            this.overUnderLabel.Text = "Futures over/under pricing";
            this.overUnderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.overUnderLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            this.overUnderLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fairValueLabel
            // 
            this.fairValueLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.fairValueLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.fairValueLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.fairValueLabel.Location = new System.Drawing.Point(-3, 9);
            this.fairValueLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 7);
            this.fairValueLabel.Name = "fairValueLabel";
            this.fairValueLabel.ShowToolTip = false;
            this.fairValueLabel.Size = new System.Drawing.Size(178, 14);
            this.fairValueLabel.TabIndex = 12;
            this.fairValueLabel.Text = "Fair value";
            this.fairValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.fairValueLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            this.fairValueLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // FuturesFairValueScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(357, 225);
            this.Controls.Add(this.resultPanel);
            this.Controls.Add(this.controlPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.Name = "FuturesFairValueScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FairValueScreen";
            this.controlPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.resetButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.expirationNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.calculateButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.futuresNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.indexNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.interestRateNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dividendsNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dividendYieldNumeric)).EndInit();
            this.resultPanel.ResumeLayout(false);
            this.resultBorderPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
