/*
 * A WinForms user control that stacks radio buttons in 20-pixel rows and reports which one is
 * checked. One constructor builds a pair tagged true and false, another builds one button per
 * array entry tagged with that entry, and both chain to the parameterless constructor first. Every
 * button's CheckedChanged goes to one shared handler, which raises SelectionChanged only once
 * construction has finished. SelectedValue scans the child controls for the checked button and
 * returns its Tag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


using Core2;
using Resources;

using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
    /// <summary>
    /// Панель множественного выбора
    /// </summary>
    [Controls2.ScreenName("MultyChoicePanel")]
    public class MultyChoicePanel : UserControl, CellBase
    {
        private readonly string uid;

        /// <summary>
        /// Remains false while a constructor adds and pre-checks buttons, so setting the starting
        /// value raises no SelectionChanged; the bare parameterless constructor never sets it, so
        /// such a panel never raises the event.
        /// </summary>
        private bool InitializeCompleted;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Идентификатор контрола в системе
        /// </summary>
        public string Guid => uid;

        public MultyChoicePanel()
        {
            uid = GuidFactory.NewGuid();

            InitializeComponent();

            AutoSize = false;
            AutoScaleMode = AutoScaleMode.None;
            // A starting size only, since both other constructors overwrite Height after adding
            // their buttons.
            Height = 5;
        }

        public event EventHandler SelectionChanged;

        public MultyChoicePanel(string trueStr, string falseStr, bool value) : this()
        {
            // Width copies the panel's current width, 153 from InitializeComponent, and the
            // left-right anchor then keeps each button stretched with the panel.
            var trueRadioButton = new AdvancedRadioButton
            {
                Text = trueStr,
                ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor,
                Cursor = Cursors.Hand,
                AutoSize = false,
                Height = 20,
                Width = Width,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Margin = new Padding(30, 3, 3, 0),
                Tag = true,
                Left = 0,
                Top = 0
            };
            trueRadioButton.CheckedChanged += checkedChanged;
            Controls.Add(trueRadioButton);
            // The handler is already attached here, but InitializeCompleted is still false, so
            // this check is not forwarded.
            if (value)
            {
                trueRadioButton.Checked = true;
            }

            var falseRadioButton = new AdvancedRadioButton
            {
                Text = falseStr,
                ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor,
                Cursor = Cursors.Hand,
                AutoSize = false,
                Height = 20,
                Width = Width,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Margin = new Padding(30, 3, 3, 0),
                Tag = false,
                Left = 0,
                Top = 20
            };
            falseRadioButton.CheckedChanged += checkedChanged;
            Controls.Add(falseRadioButton);
            if (!value)
            {
                falseRadioButton.Checked = true;
            }
            // Two rows of 20 pixels each.
            Height = 40;

            InitializeCompleted = true;
        }

        public MultyChoicePanel(object[] variants, object curValue) : this()
        {
            int top = 0;

            // An empty array leaves top at 0, so the panel ends with Height 0 and SelectedValue
            // returns null.
            for (int i = 0; i < variants.Length; i++)
            {
                var radioButton = new AdvancedRadioButton
                {
                    Text = Localizer.HasKey($"property.{variants[i]}") ? Charting.Localization2.Translate($"property.{variants[i]}") : Charting.Localization2.Translate($"{variants[i]}"),
                    ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor,
                    Cursor = Cursors.Hand,
                    AutoSize = false,
                    Width = Width,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    Height = 20,
                    Margin = new Padding(30, 3, 3, 0),
                    Tag = variants[i],
                    Left = 0,
                    Top = top
                };
                // For example, three variants get Top 0, 20 and 40, and the panel Height becomes
                // 60.
                top += 20;
                radioButton.CheckedChanged += checkedChanged;
                Controls.Add(radioButton);
                // Matching compares ToString results, so an int variant 5 matches a curValue of
                // the string "5"; a null curValue checks nothing.
                if (curValue != null && variants[i] != null && curValue.ToString() == variants[i].ToString())
                {
                    radioButton.Checked = true;
                }
            }
            Height = top;

            InitializeCompleted = true;
        }

        /// <summary>
        /// Forwards every CheckedChanged from any child button with this panel, not the button, as
        /// sender.
        /// </summary>
        private void checkedChanged(object sender, EventArgs e)
        {
            if (InitializeCompleted && SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        public object SelectedValue
        {
            get
            {
                // Walks Controls in insertion order and returns the first checked button's Tag,
                // which is a boxed bool for the two-choice constructor.
                for (int i = 0; i < Controls.Count; i++)
                {
                    if (Controls[i] is AdvancedRadioButton button && button.Checked)
                    {
                        return button.Tag;
                    }
                }
                return null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MultyChoicePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "MultyChoicePanel";
            this.Size = new System.Drawing.Size(153, 29);
            this.ResumeLayout(false);

        }
    }
}
