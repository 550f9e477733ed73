/*
 * A user control that pairs a check box with a numeric box to edit one CheckedValue property. The
 * constructor copies the range, decimal places, increment, initial flag and amount from a
 * PropertyItem, and clamps the amount into that range. It then wires both controls' change events
 * to one handler. That handler enables the numeric box only while the box is checked and raises
 * ValueEdited. Callers read the current pair through GetPropertyValue or ToString.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace ChartControls
{
    [Controls2.ScreenName("BoolNumericControl")]
    public class BoolNumericControl : UserControl, CellBase
    {
        private string _Guid;
        private AdvancedControls.NumericControl ControlBase;
        private System.ComponentModel.IContainer components = null;
        private AdvancedNumeric advancedNumeric1;
        private AdvancedCheckBox advancedCheckBox1;

        public event EventHandler ValueEdited;

        public string Guid
        {
            get
            {
                return _Guid;
            }
        }

        #region Methods

        /// <summary>
        /// Reads the current state as a new CheckedValue each time; the source property is not
        /// updated here.
        /// </summary>
        public Charting.CheckedValue GetPropertyValue()
        {
            return new Charting.CheckedValue(advancedCheckBox1.Checked, (double)advancedNumeric1.Value);
        }

        /// <summary>
        /// Both controls' change events share this handler. Only a check-box change toggles whether
        /// the numeric box is enabled, but any change from either control raises ValueEdited.
        /// </summary>
        private void handlerValueChanged(object sender, EventArgs e)
        {
            if (sender is AdvancedCheckBox)
            {
                advancedNumeric1.Enabled = advancedCheckBox1.Checked;
            }
            if (ValueEdited != null)
                ValueEdited(this, EventArgs.Empty);
        }

        /// <summary>
        /// Multi-line captions resize both the control and the check box to font height times line
        /// count. For example, a caption with one "\n" splits into 2 lines, so the height becomes 2
        /// × Font.Height. A single-line caption keeps the height set in the constructor.
        /// </summary>
        private void SetText(string value)
        {
            advancedCheckBox1.Text = value;

            if (value.Contains("\n"))
            {
                int nLines = advancedCheckBox1.Text.Split(new string[] { "\n" }, StringSplitOptions.None).Count();
                int height = advancedCheckBox1.Font.Height * nLines;
                this.Height = height;
                this.advancedCheckBox1.Height = height;
            }
        }
        #endregion

        public BoolNumericControl(PropertyItem property)
        {
            _Guid = GuidFactory.NewGuid();
            InitializeComponent();
            ControlBase = new AdvancedControls.NumericControl(advancedNumeric1);
            this.Controls.Add(ControlBase);
            // The control's starting height comes from the NumericControl wrapper that holds the
            // numeric box.
            this.Height = ControlBase.Height;

            // Minimum and Maximum are set before the amount is read, so the clamp below compares
            // against the property's own range.
            advancedNumeric1.Minimum = (decimal)property.MinValue;
            advancedNumeric1.Maximum = (decimal)property.MaxValue;
            advancedNumeric1.DecimalPlaces = property.DecimalPlaces;
            advancedNumeric1.Increment = (decimal)property.Increment;
            // The property value must be a CheckedValue, or the cast throws
            // InvalidCastException.
            Charting.CheckedValue boolNumeric = (Charting.CheckedValue)property.Value;
            advancedCheckBox1.Checked = boolNumeric.IsChecked;
            // The amount is clamped into range. For example, 150 with Maximum 100 becomes 100, and
            // -5 with Minimum 0 becomes 0.
            decimal value = (decimal)boolNumeric.Amount;
            if (value > advancedNumeric1.Maximum)
                value = advancedNumeric1.Maximum;
            if (value < advancedNumeric1.Minimum)
                value = advancedNumeric1.Minimum;
            advancedNumeric1.Value = value;
            advancedNumeric1.Enabled = advancedCheckBox1.Checked;

            // Handlers are attached only after the initial values are set, so building the control
            // raises no ValueEdited.
            advancedNumeric1.ValueChanged += new EventHandler(handlerValueChanged);
            advancedCheckBox1.CheckedChanged += new EventHandler(handlerValueChanged);

            ControlName = property.Name;
            // A non-empty Caption wins; otherwise the translated property name is shown.
            SetText(!string.IsNullOrEmpty(property.Caption) ? property.Caption : Charting.Localization2.Translate(property.Name));
            this.Enabled = property.Enabled;
        }

        public string ControlName
        {
            get
            {
                return this.Name;
            }
            set
            {
                // One name is applied to the control and both child controls.
                advancedNumeric1.Name = advancedCheckBox1.Name = this.Name = value;
            }
        }

        public override string ToString()
        {
            // Produces text such as "True;12.5", with the flag first and the amount after the
            // semicolon.
            return advancedCheckBox1.Checked.ToString() + ";" + advancedNumeric1.Value.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.advancedNumeric1 = new AdvancedNumeric();
            this.advancedCheckBox1 = new AdvancedCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.advancedNumeric1)).BeginInit();
            this.SuspendLayout();
            this.advancedNumeric1.AltInc = new decimal(new int[] { 1, 0, 0, 0 });
            this.advancedNumeric1.CtrlInc = new decimal(new int[] { 1, 0, 0, 0 });
            this.advancedNumeric1.Location = new System.Drawing.Point(219, 0);
            this.advancedNumeric1.Name = "advancedNumeric1";
            this.advancedNumeric1.Size = new System.Drawing.Size(200, 21);
            this.advancedNumeric1.TabIndex = 0;
            this.advancedCheckBox1.Location = new System.Drawing.Point(-1, 0);
            this.advancedCheckBox1.Name = "advancedCheckBox1";
            this.advancedCheckBox1.Size = new System.Drawing.Size(200, 21);
            this.advancedCheckBox1.TabIndex = 1;
            this.advancedCheckBox1.Text = "advancedCheckBox1";
            this.advancedCheckBox1.UseVisualStyleBackColor = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.advancedCheckBox1);
            this.Controls.Add(this.advancedNumeric1);
            this.Name = "BoolNumericControl";
            this.Margin = System.Windows.Forms.Padding.Empty;
            this.Size = new System.Drawing.Size(405, 21);
            ((System.ComponentModel.ISupportInitialize)(this.advancedNumeric1)).EndInit();
            this.ResumeLayout(false);
        }
    }


}
