/*
 * A small user control that pairs a numeric box for a level value with a check box for its
 * visibility, docked side by side. A change to either control raises one ValueChanged event with
 * this control as sender. State reads or writes both values as a two-element array holding a
 * double and a bool. The numeric box's range, precision and step are set through write-only double
 * properties that are converted to decimal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace AccountDetails2
{
    [ScreenName("AdvancedVerticalScrollbar")]
    public class FibLevelControl : UserControl, __n6a1868a0fd57a17d5e7a0a07.IMultiSelector
    {
        private System.String guid;
        public System.String Guid { get { return guid; } }
        public FibLevelControl(String text)
        {
            // The guid is taken once at construction and never changed.
            guid = __n6a1868a0fd57a17d5e7a0a07.__n4331e98518acad4462ee4d3d.__n1810c2251761b34907b7420d();
            InitializeComponent();
            Font = Session.AppStyle.__n1726a305706235c2965a0b20().__n04a6a63d61ceee678eba2e0b().__nf23257b360887c2d5ebdac2b();
            visibilityCheckBox.Text = text;
        }

        public object[] State {
            // Element 0 is the level as a double; element 1 is the check state.
            get { return new object[] {(double) levelNumeric.Value, visibilityCheckBox.Checked}; }
            set {
                // Arrays that are null or not exactly two elements long are ignored. If a cast
                // fails, the exception goes to Utils.__n94d3a0695ca698e35ef1b56d and the rest is
                // skipped, so the level may already be set while the check state stays unchanged.
                if (value != null && value.Length == 2)
                {
                    try
                    {
                        AdvancedNumeric.SetNumericValue(levelNumeric, (decimal)(double)value[0]);
                        visibilityCheckBox.Checked = (bool)value[1];
                    }
                    catch (Exception ex)
                    {
                        Utils.__n94d3a0695ca698e35ef1b56d(ex);
                        return;
                    }
                }
            }
        }

        public override Color ForeColor {
            get {
                return base.ForeColor;
            }
            set {
                base.ForeColor = value;
                // Only the numeric box follows the control's fore color; the check box keeps its
                // own.
                levelNumeric.ForeColor = value;
            }
        }

        public event EventHandler ValueChanged;

        private void NumericOnValueChanged(object sender, EventArgs e)
        {
            // Handles both the numeric ValueChanged and the check box CheckedChanged, so
            // subscribers cannot tell which one changed.
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private System.ComponentModel.IContainer components = null;
        private AdvancedNumeric levelNumeric;
        private PanelNameAttribute.__n2d12368afbe3da6e74622201 visibilityCheckBox;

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
            this.levelNumeric = new AdvancedNumeric();
            this.visibilityCheckBox = new PanelNameAttribute.__n2d12368afbe3da6e74622201();
            ((System.ComponentModel.ISupportInitialize)(this.levelNumeric)).BeginInit();
            this.SuspendLayout();
            // 
            // levelNumeric
            // 
            this.levelNumeric.AltInc = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.levelNumeric.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(120)))), ((int)(((byte)(120)))));
            this.levelNumeric.CtrlInc = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.levelNumeric.Dock = System.Windows.Forms.DockStyle.Right;
            this.levelNumeric.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.levelNumeric.Location = new System.Drawing.Point(162, 0);
            this.levelNumeric.Name = "levelNumeric";
            this.levelNumeric.Size = new System.Drawing.Size(135, 20);
            this.levelNumeric.TabIndex = 0;
            this.levelNumeric.ValueChanged += new System.EventHandler(this.NumericOnValueChanged);
            // 
            // visibilityCheckBox
            // 
            this.visibilityCheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.visibilityCheckBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.visibilityCheckBox.Location = new System.Drawing.Point(0, 0);
            this.visibilityCheckBox.Name = "visibilityCheckBox";
            this.visibilityCheckBox.Size = new System.Drawing.Size(159, 20);
            this.visibilityCheckBox.TabIndex = 1;
            this.visibilityCheckBox.Text = "checkBoxX1";
            this.visibilityCheckBox.CheckedChanged += new System.EventHandler(this.NumericOnValueChanged);
            // 
            // FibLevelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.visibilityCheckBox);
            this.Controls.Add(this.levelNumeric);
            this.Name = "FibLevelControl";
            this.Size = new System.Drawing.Size(297, 22);
            ((System.ComponentModel.ISupportInitialize)(this.levelNumeric)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// A double that is NaN, infinite or outside the decimal range throws OverflowException in
        /// the cast, as in the other double setters below.
        /// </summary>
        public double Minimum { set { levelNumeric.Minimum = (decimal)value; } }

        public double Maximum { set { levelNumeric.Maximum = (decimal)value; } }

        public int DecimalPlaces { set { levelNumeric.DecimalPlaces = value; } }

        public double Increment { set { levelNumeric.Increment = (decimal)value; } }
    }
}
