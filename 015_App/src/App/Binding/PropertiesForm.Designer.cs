using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Binding
{
    /// <summary>
    /// The form's controls: the category list on the left (categoriesPanel), the editors of the chosen category on the
    /// right (contentPanel), the bar of buttons at the bottom (buttonsPanel: the caller's buttons from its left edge, a scheme's reset,
    /// extra and set / load default buttons in bottomPanel, OK / Save / Cancel / Apply on its right) and
    /// the caption's menu strip.
    /// </summary>
    partial class PropertiesForm
    {
        /// <summary>The preview a category shows beside its editors; no category of the program brings one.</summary>
        private Resources.IThemeable previewPanel;

        /// <summary>The handler the form follows the workspace's / main window's applied settings with (= OnCallerChanged).</summary>
        private Action OnWorkspaceSettingsChanged
        {
            get { return OnCallerChanged; }
        }

        private Action OnMainFormSettingsChanged
        {
            get { return OnCallerChanged; }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new MenuStrip();
            this.categoriesPanel = new AdvancedControls.AdvancedPanel();
            this.buttonsPanel = new AdvancedControls.AdvancedPanel();
            this.bottomPanel = new Panel();
            this.contentPanel = new Forms2.ScrollablePanel();
            this.okButton = new AdvancedButton();
            this.saveButton = new AdvancedButton();
            this.cancelButton = new AdvancedButton();
            this.applyButton = new AdvancedButton();
            this.resetButton = new AdvancedButton();
            this.extraButton = new AdvancedButton();
            this.setDefaultButton = new AdvancedButton();
            this.loadDefaultButton = new AdvancedButton();
            this.menuItem1 = new ToolStripMenuItem();
            this.menuItem2 = new ToolStripMenuItem();
            this.buttonsPanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();

            this.menuStrip.Dock = DockStyle.Top;
            this.menuStrip.Visible = false;

            this.categoriesPanel.Dock = DockStyle.Left;
            this.categoriesPanel.Width = 190;

            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.AutoScroll = true;

            this.resetButton.Size = new Size(100, 25);
            this.resetButton.Location = new Point(15, 17);
            this.resetButton.Text = "Reset";
            this.resetButton.Visible = false;
            this.extraButton.Size = new Size(100, 25);
            this.extraButton.Location = new Point(119, 17);
            this.extraButton.Visible = false;
            this.setDefaultButton.Size = new Size(100, 25);
            this.setDefaultButton.Location = new Point(15, 17);
            this.setDefaultButton.Click += this.OnSetDefaultClicked;
            this.loadDefaultButton.Size = new Size(100, 25);
            this.loadDefaultButton.Location = new Point(119, 17);
            this.loadDefaultButton.Click += this.OnResetToMyClicked;
            // The left part takes only the width of the buttons it shows, so that the buttons a caller adds to the bar
            // (AddButtons, from x=15) stay clear of it.
            this.bottomPanel.Dock = DockStyle.Left;
            this.bottomPanel.AutoSize = true;
            this.bottomPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.bottomPanel.Controls.Add(this.resetButton);
            this.bottomPanel.Controls.Add(this.extraButton);
            this.bottomPanel.Controls.Add(this.setDefaultButton);
            this.bottomPanel.Controls.Add(this.loadDefaultButton);

            // OK, Save and Cancel are placed from the right edge by ButtonLayout; Apply sits left of them.
            this.okButton.Size = new Size(80, 25);
            this.okButton.Top = 17;
            this.okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.okButton.Text = "OK";
            this.okButton.Click += this.OnOkApplyClicked;
            this.saveButton.Size = new Size(80, 25);
            this.saveButton.Top = 17;
            this.saveButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.saveButton.Text = "Save";
            this.saveButton.Visible = false;
            this.saveButton.Click += this.OnOkApplyClicked;
            this.cancelButton.Size = new Size(80, 25);
            this.cancelButton.Top = 17;
            this.cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += this.OnCancelClicked;
            this.applyButton.Size = new Size(80, 25);
            this.applyButton.Top = 17;
            this.applyButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.applyButton.Text = "Apply";
            this.applyButton.Enabled = false;
            this.applyButton.Visible = false;
            this.applyButton.Click += this.OnApplyClicked;
            this.menuItem1.Text = "Apply to all";
            this.menuItem1.Click += this.OnApplyClicked;
            this.menuItem2.Text = "Apply";
            this.menuItem2.Click += this.OnApplyClicked;
            this.applyButton.DropDownItems.Add(this.menuItem1);
            this.applyButton.DropDownItems.Add(this.menuItem2);

            this.buttonsPanel.Dock = DockStyle.Bottom;
            this.buttonsPanel.Height = 59;
            this.buttonsPanel.Controls.Add(this.bottomPanel);
            this.buttonsPanel.Controls.Add(this.okButton);
            this.buttonsPanel.Controls.Add(this.saveButton);
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Controls.Add(this.applyButton);

            this.ClientSize = new Size(760, 560);
            this.MinimumSize = new Size(560, 400);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.categoriesPanel);
            this.Controls.Add(this.buttonsPanel);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;

            // Cancel and OK keep their places from the right edge: Cancel 19px in, OK (or Save) 4px left of it,
            // Apply 4px left of that.
            this.cancelButton.Left = this.buttonsPanel.Width - (19 + this.cancelButton.Width);
            this.okButton.Left = this.cancelButton.Left - (4 + this.okButton.Width);
            this.saveButton.Left = this.okButton.Left;
            this.applyButton.Left = this.okButton.Left - (4 + this.applyButton.Width);

            this.bottomPanel.ResumeLayout(false);
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
