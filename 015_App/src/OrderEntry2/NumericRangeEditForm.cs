/*
 * Shows a borderless popup with two numeric inputs for editing an optional from/to range held in a
 * RangeEditParameters object. The constructor copies the limits, increment and decimal places to
 * both inputs. It seeds each input with its current bound, or clears the input when that bound is
 * null. It also wires the from input so that it raises the to input's minimum. The popup closes
 * when it loses activation, and closing writes both values back through ApplyRange, passing null
 * for an empty input.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

#region Usings

using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using Resources;

#endregion

#nullable enable

namespace OrderEntry2
{
    public partial class NumericRangeEditForm : PopupFormBase
    {
        public NumericRangeEditForm(RangeEditParameters parameters)
        {
            InitializeComponent();
            HasCaption = false;
            DrawThemeFooter = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ShowInTaskbar = false;
            rangeParameters = parameters;
            // A null bound falls back to the overall limit so the input gets a valid value before
            // Clear empties it. For example, with From null and Minimum 0, the from input is set
            // to 0 and then cleared.
            var minimum = rangeParameters.From ?? parameters.Minimum;
            var maximum = rangeParameters.To ?? parameters.Maximum;
            
            fromNumeric.SetMaximum(rangeParameters.Maximum);
            toNumeric.SetMaximum(rangeParameters.Maximum);
            
            fromNumeric.SetMinimum(rangeParameters.Minimum);
            // Keeps the to input from starting below the seeded from value. For example, with
            // Minimum 10 and From 25, the to minimum becomes 25.
            toNumeric.SetMinimum(Math.Max(minimum, rangeParameters.Minimum));
            
            toNumeric.SetIncrement(rangeParameters.Increment);
            fromNumeric.SetIncrement(rangeParameters.Increment);
            
            toNumeric.SetShiftIncrement(rangeParameters.Increment);
            fromNumeric.SetShiftIncrement(rangeParameters.Increment);
            
            toNumeric.SetDecimalPlaces(rangeParameters.DecimalPlaces);
            fromNumeric.SetDecimalPlaces(rangeParameters.DecimalPlaces);
            
            fromNumeric.SetCurrentValue(minimum);
            toNumeric.SetCurrentValue(maximum);

            if (rangeParameters.From == null)
            {
                fromNumeric.Clear();
            }

            if (rangeParameters.To == null)
            {
                toNumeric.Clear();
            }
            
            // The handler is attached after the initial values are set, so seeding the inputs does
            // not run OnFromValueChanged.
            fromNumeric.SetValueChanged(fromNumeric.GetValueChanged() + new EventHandler(OnFromValueChanged));
            
            ThemeChanged();
            Localize();
        }

        #region Public

        /// <summary>
        /// Shows the popup without keeping a reference to it; the result comes back only through
        /// ApplyRange when the form closes.
        /// </summary>
        public static void ShowAt(Point location, RangeEditParameters parameters)
        {
            var form = new NumericRangeEditForm(parameters);
            form.Location = location;
            form.Show();
        }

        #endregion

        #region FormTradeControlAccessor

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            var colors = AppContext2.Current2().ThemeColors.Colors;
            
            BackColor = colors.AdvancedCombobox_PopupMenu_BackgroundColor;
            
            toLabel.CustomForeColor = colors.NumericRangeEdit_Label_ForegroundColor;
            
            fromNumeric.ThemeChanged();
            toNumeric.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            toLabel.Text = Localizer.GetString("AdditionalProperty.to");
        }
        
        #endregion

        #region Events

        /// <summary>
        /// Clicking anywhere outside dismisses the popup, and the close path below commits whatever
        /// the inputs hold.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // An empty input means that bound is open, so it is passed on as null rather than as a
            // number.
            var from = fromNumeric.IsEmpty()
                ? (decimal?) null
                : fromNumeric.GetValue();
            
            var to = toNumeric.IsEmpty()
                ? (decimal?) null
                : toNumeric.GetValue();
            
            // Runs on every close, including one triggered by deactivation.
            rangeParameters.ApplyRange(from, to);
            
            base.OnFormClosing(e);
        }

        private void OnFromValueChanged(object? sender, EventArgs e)
        {
            // The from value only constrains the to input while the to input holds a value.
            if (toNumeric.IsEmpty())
            {
                return;
            }
            
            // If from is set to 40, the to minimum becomes 40. If from then drops to 20, the to
            // minimum drops to 20 as well.
            toNumeric.SetMinimum(fromNumeric.GetValue());
        }
        
        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// The range 0–100, increment 1 and 0 decimal places set here are replaced by the
        /// constructor using the values from the parameters.
        /// </summary>
        private void InitializeComponent()
        {
            var formComponents = new FormComponents();
            dockPanel = new Panel();
            fromNumeric = new NumericInput();
            toNumeric = new NumericInput();
            toLabel = new AdvancedLabel();
            dockPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) fromNumeric).BeginInit();
            ((System.ComponentModel.ISupportInitialize) toNumeric).BeginInit();
            SuspendLayout();
            // 
            // dockPanel
            // 
            dockPanel.Controls.Add(toLabel);
            dockPanel.Controls.Add(toNumeric);
            dockPanel.Controls.Add(fromNumeric);
            dockPanel.Dock = DockStyle.Fill;
            dockPanel.Location = new Point(2, 2);
            dockPanel.Name = "dockPanel";
            dockPanel.Padding = new Padding(15);
            dockPanel.Size = new Size(256, 53);
            dockPanel.TabIndex = 0;
            // 
            // fromNumeric
            // 
            fromNumeric.SetAllowEmpty(true);
            fromNumeric.SetAltIncrement(1M);
            fromNumeric.SetBaseValue(0M);
            fromNumeric.SetCtrlIncrement(1M);
            fromNumeric.SetButtonsVisible(true);
            fromNumeric.SetPageIncrement(1M);
            fromNumeric.SetCustomBorderColor(Color.Empty);
            fromNumeric.SetDecimalPlaces(0);
            fromNumeric.Dock = DockStyle.Left;
            fromNumeric.SetEvenOddMode(EvenOddMode.None);
            fromNumeric.SetIncrement(1M);
            fromNumeric.SetKeyDownHandler(null);
            fromNumeric.Location = new Point(15, 15);
            fromNumeric.SetButtonGroupLocation(AdvancedButtonGroupLocation.None);
            fromNumeric.SetLostFocusAction(LostFocusAction.Commit);
            fromNumeric.SetMaximum(100M);
            fromNumeric.SetMinimum(0M);
            fromNumeric.Name = "fromNumeric";
            fromNumeric.Padding = new Padding(8, 0, 8, 0);
            fromNumeric.SetReadOnly(false);
            fromNumeric.SetShiftIncrement(1M);
            fromNumeric.Size = new Size(100, 23);
            fromNumeric.SetSnapToIncrement(true);
            fromNumeric.TabIndex = 0;
            fromNumeric.SetThousandsSeparator(true);
            fromNumeric.SetValue(0M);
            fromNumeric.SetValueChanged(null);
            // 
            // toNumeric
            // 
            toNumeric.SetAllowEmpty(true);
            toNumeric.SetAltIncrement(1M);
            toNumeric.BackColor = Color.FromArgb(63, 75, 100);
            toNumeric.SetBaseValue(0M);
            toNumeric.SetCtrlIncrement(1M);
            toNumeric.SetButtonsVisible(true);
            toNumeric.SetPageIncrement(1M);
            toNumeric.SetCustomBorderColor(Color.Empty);
            toNumeric.SetDecimalPlaces(0);
            toNumeric.Dock = DockStyle.Right;
            toNumeric.SetEvenOddMode(EvenOddMode.None);
            toNumeric.SetIncrement(1M);
            toNumeric.SetKeyDownHandler(null);
            toNumeric.Location = new Point(141, 15);
            toNumeric.SetButtonGroupLocation(AdvancedButtonGroupLocation.None);
            toNumeric.SetLostFocusAction(LostFocusAction.Commit);
            toNumeric.SetMaximum(100M);
            toNumeric.SetMinimum(0M);
            toNumeric.Name = "toNumeric";
            toNumeric.Padding = new Padding(8, 0, 8, 0);
            toNumeric.SetReadOnly(false);
            toNumeric.SetShiftIncrement(1M);
            toNumeric.Size = new Size(100, 23);
            toNumeric.SetSnapToIncrement(true);
            toNumeric.TabIndex = 1;
            toNumeric.SetThousandsSeparator(true);
            toNumeric.SetValue(0M);
            toNumeric.SetValueChanged(null);
            // 
            // toLabel
            // 
            toLabel.CorrectAutoSizeInfo = formComponents;
            toLabel.CustomBackColor = Color.Empty;
            toLabel.CustomForeColor = Color.Empty;
            toLabel.CustomShadowColor = Color.Empty;
            toLabel.Dock = DockStyle.Fill;
            toLabel.EnableMouseTransparency = false;
            toLabel.Location = new Point(115, 15);
            toLabel.Name = "toLabel";
            toLabel.ShowToolTip = false;
            toLabel.Size = new Size(26, 23);
            toLabel.TabIndex = 2;
            toLabel.Text = "advancedLabel1";
            toLabel.TextAlign = ContentAlignment.MiddleCenter;
            toLabel.TextAlignment = StringAlignment.Center;
            toLabel.TextLineAlignment = StringAlignment.Center;
            toLabel.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            // 
            // NumericRangeEditForm
            // 
            StartPosition = FormStartPosition.Manual;
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(260, 57);
            Controls.Add(dockPanel);
            Name = "NumericRangeEditForm";
            Text = "NumericRangeEditForm";
            dockPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) fromNumeric).EndInit();
            ((System.ComponentModel.ISupportInitialize) toNumeric).EndInit();
            ResumeLayout(false);
        }
        
        #endregion
    }
}
