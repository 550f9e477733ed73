/*
 * Lets the user choose periods from a grid of check boxes, three per row, under an "all" check
 * box. SetVariants rebuilds the grid, but a variant whose text equals the localized all text gets
 * no box of its own and only renames allCheckBox. SelectedVariants reads and writes a
 * semicolon-separated list of box texts, and the all text stands for every period. Ticking all
 * disables the grid and ticks every box, and any change raises VariantsChanged. SetVariants must
 * run before SelectedVariants is set, or no names can match.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Controls2;
using Infrastructure;
using Resources;

namespace ChartControls
{
    [ScreenName("PeriodSelector")]
    public partial class PeriodSelector : UserControl, CellBase
    {
        #region == .ctor ==
        /// <summary>
        /// Constructor
        /// </summary>
        public PeriodSelector()
        {
            guid = GuidFactory.NewGuid();
            InitializeComponent();
        }
        #endregion

        public void SetVariants(object[] variants)
        {
            // With the panel's initial width of 226, each box is 226 / 3 - 5 = 70 pixels wide and
            // boxes are placed 75 pixels apart, at x 0, 75 and 150.
            int width = (variantsPanel.Width / 3) - 5;
            int column = 0;
            int row = 0;
            // Old boxes are disposed and removed first so repeated calls do not stack duplicates.
            for (int i = variantsPanel.Controls.Count - 1; i >= 0; i--)
                variantsPanel.Controls[i].Dispose();
            variantsPanel.Controls.Clear();
            for (int i = 0; i < variants.Length; i++)
            {
                // The match is on localized text, so it only works when the variants were built
                // with the same translation.
                if (variants[i].ToString() == Charting.Localization2.Translate("property.chart.stickToPeriod.all"))
                {
                    allCheckBox.Text = Charting.Localization2.Translate("property.chart.stickToPeriod.all");
                    // column is not advanced, so the all entry leaves no gap in the grid.
                    continue;
                }
                var check = new AdvancedCheckBox()
                {
                    Checked = false,
                    Text = (variants[i].ToString()),
                    Size = new Size(width, 20),
                    Location = new Point(((width + 5) * column), 20 * row)
                };
                check.CheckedChanged += new EventHandler(check_CheckedChanged);
                variantsPanel.Controls.Add(check);
                column++;
                // After every third box the column goes back to 0 and the next row starts 20
                // pixels lower.
                if (column % 3 == 0)
                {
                    column = 0;
                    row++;
                }
            }
        }

        private void check_CheckedChanged(object sender, EventArgs e)
        {
            VariantsChanged?.Invoke(this, EventArgs.Empty);
        }

        #region CellBase Members
        public event EventHandler VariantsChanged;
        public string Guid
        {
            get { return guid; }
        }

        public string SelectedVariants
        {
            get
            {
                // When all is ticked, the individual box states are ignored and the all text is
                // returned.
                if (allCheckBox.Checked)
                    return Charting.Localization2.Translate("property.chart.stickToPeriod.all");
                string res = string.Empty;
                for (int i = 0; i < variantsPanel.Controls.Count; i++)
                {
                    if (variantsPanel.Controls[i] is AdvancedCheckBox check)
                        if (check.Checked)
                            res += check.Text + ";";
                }
                // The trailing separator is removed, so ticking M1 and H1 gives "M1;H1". With
                // nothing ticked the result is an empty string.
                if (res.EndsWith(";"))
                {
                    res = res.Substring(0, res.Length - 1);
                }
                return res;
            }
            // Null, an empty list or the all text selects all. Other names only tick matching boxes and never
            // untick others; unknown names are ignored.
            set
            {
                if (value is null)
                {
                    allCheckBox.Checked = true;
                    return;
                }
                // Empty entries are dropped, so ";;" leaves no names and selects all, the same as
                // an empty string.
                var selectedVariants = new List<string>(value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                if (selectedVariants.Count == 0 || selectedVariants.Contains(Charting.Localization2.Translate("property.chart.stickToPeriod.all")))
                {
                    allCheckBox.Checked = true;
                    return;
                }
                // Names must match a box's text exactly, including case.
                for (int i = 0; i < variantsPanel.Controls.Count; i++)
                {
                    if (variantsPanel.Controls[i] is AdvancedCheckBox check)
                        if (selectedVariants.Contains(check.Text))
                            check.Checked = true;
                }
            }
        }
        #endregion

        void allCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The grid is disabled only while all is ticked, so single boxes cannot be changed
            // then.
            variantsPanel.Enabled = !allCheckBox.Checked;
            if (allCheckBox.Checked)
            {
                // Unticking all leaves the boxes ticked. Boxes ticked here also go through
                // check_CheckedChanged, so listeners may get several VariantsChanged events for
                // one click.
                foreach (Control varinat in variantsPanel.Controls)
                {
                    if (varinat is AdvancedCheckBox check)
                        check.Checked = true;
                }
            }
            VariantsChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            allCheckBox = new AdvancedCheckBox();
            variantsPanel = new Panel();
            SuspendLayout();
            // 
            // allCheckBox
            // 
            allCheckBox.Dock = DockStyle.Top;
            allCheckBox.Location = new Point(0, 0);
            allCheckBox.Name = "allCheckBox";
            allCheckBox.Size = new Size(226, 20);
            allCheckBox.TabIndex = 0;
            allCheckBox.Text = "All";
            allCheckBox.CheckedChanged += new EventHandler(allCheckBox_CheckedChanged);
            // 
            // variantsPanel
            // 
            variantsPanel.Dock = DockStyle.Fill;
            variantsPanel.Location = new Point(0, 23);
            variantsPanel.Name = "variantsPanel";
            variantsPanel.Size = new Size(226, 117);
            variantsPanel.TabIndex = 1;
            // 
            // PeriodSelector
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(variantsPanel);
            Controls.Add(allCheckBox);
            Name = "PeriodSelector";
            Size = new Size(226, 116);
            ResumeLayout(false);
        }
    }
}
