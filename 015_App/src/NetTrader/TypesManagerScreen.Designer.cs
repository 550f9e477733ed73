using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace NetTrader
{
    partial class TypesManagerScreen
    {
        private System.ComponentModel.IContainer components = null;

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
            components = new System.ComponentModel.Container();
            numSLOffset = new AppSettings.NumericInput();
            numTPOffset = new AppSettings.NumericInput();
            numUsrQuantityCoef = new AppSettings.NumericInput();
            numPriceIncr = new AppSettings.NumericInput();
            labSLDefOffset = new AdvancedLabel();
            labTPDefOffset = new AdvancedLabel();
            labUsrQuantityCoef = new AdvancedLabel();
            labPriceIncr = new AdvancedLabel();
            labDefLots = new AdvancedLabel();
            btnCancel = new AdvancedButton();
            btnOk = new AdvancedButton();
            qtableDefLots = new QuickTables.QuickTable2();
            ((System.ComponentModel.ISupportInitialize)numSLOffset).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numTPOffset).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numUsrQuantityCoef).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numPriceIncr).BeginInit();
            ((System.ComponentModel.ISupportInitialize)btnCancel).BeginInit();
            ((System.ComponentModel.ISupportInitialize)btnOk).BeginInit();
            SuspendLayout();
            //
            // numSLOffset
            //
            numSLOffset.ArrowStep = new decimal(new int[] { 1, 0, 0, 0 });
            numSLOffset.AutoSelectText = true;
            numSLOffset.BigStep = new decimal(new int[] { 1, 0, 0, 0 });
            numSLOffset.CustomBackColor = System.Drawing.Color.Empty;
            numSLOffset.Location = new System.Drawing.Point(453, 9);
            numSLOffset.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            numSLOffset.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            numSLOffset.Name = "numSLOffset";
            numSLOffset.Size = new System.Drawing.Size(200, 25);
            numSLOffset.TabIndex = 5;
            numSLOffset.ThousandsSeparator = true;
            numSLOffset.ToolTipText = null;
            //
            // numTPOffset
            //
            numTPOffset.ArrowStep = new decimal(new int[] { 1, 0, 0, 0 });
            numTPOffset.AutoSelectText = true;
            numTPOffset.BigStep = new decimal(new int[] { 1, 0, 0, 0 });
            numTPOffset.CustomBackColor = System.Drawing.Color.Empty;
            numTPOffset.Location = new System.Drawing.Point(453, 36);
            numTPOffset.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            numTPOffset.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            numTPOffset.Name = "numTPOffset";
            numTPOffset.Size = new System.Drawing.Size(200, 25);
            numTPOffset.TabIndex = 6;
            numTPOffset.ThousandsSeparator = true;
            numTPOffset.ToolTipText = null;
            //
            // numUsrQuantityCoef
            //
            numUsrQuantityCoef.ArrowStep = new decimal(new int[] { 1, 0, 0, 0 });
            numUsrQuantityCoef.AutoSelectText = true;
            numUsrQuantityCoef.BigStep = new decimal(new int[] { 1, 0, 0, 0 });
            numUsrQuantityCoef.CustomBackColor = System.Drawing.Color.Empty;
            numUsrQuantityCoef.Location = new System.Drawing.Point(453, 63);
            numUsrQuantityCoef.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            numUsrQuantityCoef.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            numUsrQuantityCoef.Name = "numUsrQuantityCoef";
            numUsrQuantityCoef.Size = new System.Drawing.Size(200, 25);
            numUsrQuantityCoef.TabIndex = 7;
            numUsrQuantityCoef.ThousandsSeparator = true;
            numUsrQuantityCoef.ToolTipText = null;
            //
            // numPriceIncr
            //
            numPriceIncr.ArrowStep = new decimal(new int[] { 1, 0, 0, 0 });
            numPriceIncr.AutoSelectText = true;
            numPriceIncr.BigStep = new decimal(new int[] { 1, 0, 0, 0 });
            numPriceIncr.CustomBackColor = System.Drawing.Color.Empty;
            numPriceIncr.Location = new System.Drawing.Point(453, 90);
            numPriceIncr.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            numPriceIncr.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            numPriceIncr.Name = "numPriceIncr";
            numPriceIncr.Size = new System.Drawing.Size(200, 25);
            numPriceIncr.TabIndex = 8;
            numPriceIncr.ThousandsSeparator = true;
            numPriceIncr.ToolTipText = null;
            //
            // labSLDefOffset
            //
            labSLDefOffset.AutoSize = true;
            labSLDefOffset.CustomBackColor = System.Drawing.Color.Empty;
            labSLDefOffset.CustomForeColor = System.Drawing.Color.Empty;
            labSLDefOffset.CustomShadowColor = System.Drawing.Color.Empty;
            labSLDefOffset.Location = new System.Drawing.Point(222, 12);
            labSLDefOffset.Name = "labSLDefOffset";
            labSLDefOffset.ShowToolTip = false;
            labSLDefOffset.Size = new System.Drawing.Size(82, 14);
            labSLDefOffset.TabIndex = 9;
            labSLDefOffset.Text = "advancedLabel1";
            labSLDefOffset.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            labSLDefOffset.TextAlignment = System.Drawing.StringAlignment.Near;
            labSLDefOffset.TextLineAlignment = System.Drawing.StringAlignment.Center;
            //
            // labTPDefOffset
            //
            labTPDefOffset.AutoSize = true;
            labTPDefOffset.CustomBackColor = System.Drawing.Color.Empty;
            labTPDefOffset.CustomForeColor = System.Drawing.Color.Empty;
            labTPDefOffset.CustomShadowColor = System.Drawing.Color.Empty;
            labTPDefOffset.Location = new System.Drawing.Point(222, 39);
            labTPDefOffset.Name = "labTPDefOffset";
            labTPDefOffset.ShowToolTip = false;
            labTPDefOffset.Size = new System.Drawing.Size(82, 14);
            labTPDefOffset.TabIndex = 10;
            labTPDefOffset.Text = "advancedLabel2";
            labTPDefOffset.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            labTPDefOffset.TextAlignment = System.Drawing.StringAlignment.Near;
            labTPDefOffset.TextLineAlignment = System.Drawing.StringAlignment.Center;
            //
            // labUsrQuantityCoef
            //
            labUsrQuantityCoef.AutoSize = true;
            labUsrQuantityCoef.CustomBackColor = System.Drawing.Color.Empty;
            labUsrQuantityCoef.CustomForeColor = System.Drawing.Color.Empty;
            labUsrQuantityCoef.CustomShadowColor = System.Drawing.Color.Empty;
            labUsrQuantityCoef.Location = new System.Drawing.Point(222, 66);
            labUsrQuantityCoef.Name = "labUsrQuantityCoef";
            labUsrQuantityCoef.ShowToolTip = false;
            labUsrQuantityCoef.Size = new System.Drawing.Size(82, 14);
            labUsrQuantityCoef.TabIndex = 11;
            labUsrQuantityCoef.Text = "advancedLabel3";
            labUsrQuantityCoef.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            labUsrQuantityCoef.TextAlignment = System.Drawing.StringAlignment.Near;
            labUsrQuantityCoef.TextLineAlignment = System.Drawing.StringAlignment.Center;
            //
            // labPriceIncr
            //
            labPriceIncr.AutoSize = true;
            labPriceIncr.CustomBackColor = System.Drawing.Color.Empty;
            labPriceIncr.CustomForeColor = System.Drawing.Color.Empty;
            labPriceIncr.CustomShadowColor = System.Drawing.Color.Empty;
            labPriceIncr.Location = new System.Drawing.Point(222, 93);
            labPriceIncr.Name = "labPriceIncr";
            labPriceIncr.ShowToolTip = false;
            labPriceIncr.Size = new System.Drawing.Size(82, 14);
            labPriceIncr.TabIndex = 12;
            labPriceIncr.Text = "advancedLabel4";
            labPriceIncr.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            labPriceIncr.TextAlignment = System.Drawing.StringAlignment.Near;
            labPriceIncr.TextLineAlignment = System.Drawing.StringAlignment.Center;
            //
            // labDefLots
            //
            labDefLots.AutoSize = true;
            labDefLots.CustomBackColor = System.Drawing.Color.Empty;
            labDefLots.CustomForeColor = System.Drawing.Color.Empty;
            labDefLots.CustomShadowColor = System.Drawing.Color.Empty;
            labDefLots.Location = new System.Drawing.Point(222, 120);
            labDefLots.Name = "labDefLots";
            labDefLots.ShowToolTip = false;
            labDefLots.Size = new System.Drawing.Size(82, 14);
            labDefLots.TabIndex = 12;
            labDefLots.Text = "advancedLabel5";
            labDefLots.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            labDefLots.TextAlignment = System.Drawing.StringAlignment.Near;
            labDefLots.TextLineAlignment = System.Drawing.StringAlignment.Center;
            //
            // btnCancel
            //
            btnCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            btnCancel.Checked = false;
            btnCancel.Cursor = System.Windows.Forms.Cursors.Default;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.None;
            btnCancel.Image = null;
            btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCancel.ImageCheked = null;
            btnCancel.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            btnCancel.Location = new System.Drawing.Point(553, 417);
            btnCancel.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(100, 25);
            btnCancel.TabIndex = 14;
            btnCancel.AdvancedButtonStyle = AdvancedButtonStyle.Gray;
            btnCancel.Text = "Cancel";
            btnCancel.Tooltip = null;
            btnCancel.TooltipSubButton = null;
            //
            // btnOk
            //
            btnOk.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            btnOk.Checked = false;
            btnOk.Cursor = System.Windows.Forms.Cursors.Default;
            btnOk.DialogResult = System.Windows.Forms.DialogResult.None;
            btnOk.Image = null;
            btnOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnOk.ImageCheked = null;
            btnOk.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            btnOk.Location = new System.Drawing.Point(448, 417);
            btnOk.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(100, 25);
            btnOk.TabIndex = 15;
            btnOk.AdvancedButtonStyle = AdvancedButtonStyle.Gray;
            btnOk.Text = "Ok ?";
            btnOk.Tooltip = null;
            btnOk.TooltipSubButton = null;
            //
            // qtableDefLots
            //
            qtableDefLots.AllowDrop = true;
            qtableDefLots.BackColor = System.Drawing.Color.FromArgb(225, 225, 225);
            qtableDefLots.DefaultRowHeight = 18;
            qtableDefLots.FullRowSelect = false;
            qtableDefLots.HoverRowIndex = -1;
            qtableDefLots.Location = new System.Drawing.Point(453, 121);
            qtableDefLots.Name = "qtableDefLots";
            qtableDefLots.RowIndent = 0;
            qtableDefLots.ShowHeader = true;
            qtableDefLots.ShowTotals = false;
            qtableDefLots.Size = new System.Drawing.Size(200, 199);
            qtableDefLots.SortedColumnIndex = -1;
            qtableDefLots.StripedRows = false;
            qtableDefLots.TabIndex = 0;
            qtableDefLots.Text = "quickTable1";
            //
            // TypesManagerScreen
            //
            ClientSize = new System.Drawing.Size(665, 473);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            Controls.Add(definitionsPanel);
            Controls.Add(labPriceIncr);
            Controls.Add(labDefLots);
            Controls.Add(labUsrQuantityCoef);
            Controls.Add(labTPDefOffset);
            Controls.Add(labSLDefOffset);
            Controls.Add(numPriceIncr);
            Controls.Add(numUsrQuantityCoef);
            Controls.Add(numTPOffset);
            Controls.Add(numSLOffset);
            Controls.Add(qtableDefLots);
            Name = "TypesManagerScreen";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)numSLOffset).EndInit();
            ((System.ComponentModel.ISupportInitialize)numTPOffset).EndInit();
            ((System.ComponentModel.ISupportInitialize)numUsrQuantityCoef).EndInit();
            ((System.ComponentModel.ISupportInitialize)numPriceIncr).EndInit();
            ((System.ComponentModel.ISupportInitialize)btnCancel).EndInit();
            ((System.ComponentModel.ISupportInitialize)btnOk).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private AppSettings.NumericInput numSLOffset;
        private AppSettings.NumericInput numTPOffset;
        private AppSettings.NumericInput numUsrQuantityCoef;
        private AppSettings.NumericInput numPriceIncr;
        private AdvancedLabel labSLDefOffset;
        private AdvancedLabel labTPDefOffset;
        private AdvancedLabel labUsrQuantityCoef;
        private AdvancedLabel labPriceIncr;
        private AdvancedLabel labDefLots;
        private AdvancedButton btnCancel;
        private AdvancedButton btnOk;
        private QuickTables.QuickTable2 qtableDefLots;
    }
}
