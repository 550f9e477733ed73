/*
 * Shows a modal dialog that asks for a new name and returns it, or null when the user cancels.
 * Each static ShowRenameDialog overload builds a private instance, fills in the old name, caption
 * and validation rules, and reads the text box once ShowDialog returns OK. The OK button and the
 * Enter key run the same checks. The name may not be blank unless that is allowed, may not contain
 * a forbidden character, and must pass an optional check handler; only then is DialogResult set,
 * which closes the dialog.
 */
using System;

using System.ComponentModel;

using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.ConnectionSetup {
    public class RenameDialog : AdvancedForm {
        private bool allowEmptyName = false;

        private char[] forbiddenSymbols = null;

        private NameCheckHandler checkHandler = null;

        private string oldName = null;

        private System.ComponentModel.IContainer components = null;

        private AdvancedButton okButton;

        private AdvancedButton cancelButton;

        private AdvancedTextBox nameTextBox;

        private RenameDialog() {
            InitializeComponent();
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            okButton.Text = global::Charting.Localization2.Translate("screen.renameScreen.ok");
            cancelButton.Text = global::Charting.Localization2.Translate("screen.renameScreen.cancel");
            // This runs after InitializeComponent, so the 40-character limit replaces the
            // designer's 32767.
            nameTextBox.MaxLength = 40;
            ThemeChanged();
        }

        public static string ShowRenameDialog(string oldName, bool allowEmptyName, string caption, string message, char[] forbiddenSymbol, System.Windows.Forms.IWin32Window owner = null, System.Windows.Forms.Form form = null) {
            string text = null;
            using (RenameDialog dialog = new RenameDialog()) {
                if (form != null) {
                    dialog.Owner = form;
                }

                dialog.nameTextBox.Text = dialog.oldName = oldName;
                dialog.Text = caption;
                dialog.allowEmptyName = allowEmptyName;
                dialog.forbiddenSymbols = forbiddenSymbol;
                if (dialog.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK) {
                    // This overload trims the result at both ends; the other overload returns the
                    // text as typed.
                    text = dialog.nameTextBox.Text.Trim();
                }
            }

            return text;
        }

        public static string ShowRenameDialog(string oldName, bool allowEmptyName, string caption, string message, char[] forbiddenSymbol, NameCheckHandler checkHandler, string NameToolTip = null) {
            string text = null;
            using (RenameDialog dialog = new RenameDialog()) {
                dialog.nameTextBox.Text = dialog.oldName = oldName;
                if (!string.IsNullOrEmpty(NameToolTip)) {
                    Forms2.ToolTipService.Instance().SetToolTip(dialog.nameTextBox, NameToolTip, false, false);
                }

                dialog.Text = caption;
                dialog.allowEmptyName = allowEmptyName;
                dialog.forbiddenSymbols = forbiddenSymbol;
                dialog.checkHandler = checkHandler;
                dialog.TopMost = true;
                dialog.nameTextBox.Focus();
                // Here the owner comes from the active workspace's host form rather than from a
                // parameter, and ShowDialog is called without an owner argument.
                dialog.Owner = TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.HostForm;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    text = dialog.nameTextBox.Text;
                }
            }

            return text;
        }

        private void OkButton_Click(object sender, System.EventArgs e) {
            // Only spaces are trimmed, so a name of three spaces counts as blank, but a tab does
            // not.
            if (string.IsNullOrEmpty(nameTextBox.Text.TrimStart(new char[] { ' ' })) && !allowEmptyName) {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.renameScreen.illegalName"), null);
                return;
            }

            // The warning names the first forbidden character found in the text.
            if (forbiddenSymbols != null && nameTextBox.Text.IndexOfAny(forbiddenSymbols) != -1) {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Localization.Localizer.GetString("screen.renameScreen.illegalSymbol", new string[] {
                    nameTextBox.Text[nameTextBox.Text.IndexOfAny(forbiddenSymbols)].ToString()
                }, null), global::Charting.Localization2.Translate("screen.renameScreen.illegalName"), System.Windows.Forms.MessageBoxButtons.OK, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                return;
            }

            // The handler gets the new and old names; when it returns false the dialog stays open
            // with the text unchanged.
            if (checkHandler != null && !checkHandler(nameTextBox.Text, oldName)) {
                return;
            }

            // The OK button's own DialogResult is None, so the dialog closes only here, after
            // every check passes.
            base.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void NameTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (e.KeyCode == System.Windows.Forms.Keys.Return) {
                // Enter goes through the same validation as clicking OK; the handler does not use
                // its arguments, so it is passed nulls.
                OkButton_Click(null, null);
            } else if (e.KeyCode == System.Windows.Forms.Keys.Escape) {
                base.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        private void RenameDialog_Shown(object sender, System.EventArgs e) {
            // Gives the text box focus once the form is on screen, so typing goes straight into
            // the name.
            nameTextBox.Focus();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            okButton = new AdvancedButton();
            cancelButton = new AdvancedButton();
            nameTextBox = new AdvancedTextBox();
            ((System.ComponentModel.ISupportInitialize)okButton).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cancelButton).BeginInit();
            SuspendLayout();
            okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            okButton.Checked = false;
            okButton.Cursor = System.Windows.Forms.Cursors.Hand;
            okButton.DialogResult = System.Windows.Forms.DialogResult.None;
            okButton.Image = null;
            okButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            okButton.Location = new System.Drawing.Point(14, 58);
            okButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(98, 25);
            okButton.StandartContextMenuBehaviour = true;
            okButton.TabIndex = 13;
            okButton.TabStop = true;
            okButton.Style = AdvancedButtonStyle.Blue;
            okButton.Text = "OK";
            okButton.Click += new System.EventHandler(OkButton_Click);
            cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            cancelButton.Checked = false;
            cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Image = null;
            cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            cancelButton.Location = new System.Drawing.Point(116, 58);
            cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(98, 25);
            cancelButton.StandartContextMenuBehaviour = true;
            cancelButton.TabIndex = 14;
            cancelButton.TabStop = true;
            cancelButton.Style = AdvancedButtonStyle.Standard;
            cancelButton.Text = "Cancel";
            nameTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            nameTextBox.BackColor = System.Drawing.Color.Transparent;
            nameTextBox.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            nameTextBox.Location = new System.Drawing.Point(14, 17);
            nameTextBox.MaxLength = 32767;
            nameTextBox.Multiline = false;
            nameTextBox.Name = "textName";
            nameTextBox.PasswordChar = '\0';
            nameTextBox.ReadOnly = false;
            nameTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            nameTextBox.SelectionLength = 0;
            nameTextBox.SelectionStart = 0;
            nameTextBox.Size = new System.Drawing.Size(200, 25);
            nameTextBox.TabIndex = 1;
            nameTextBox.WordWrap = true;
            nameTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(NameTextBox_KeyDown);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            base.ClientSize = new System.Drawing.Size(232, 129);
            base.Controls.Add(nameTextBox);
            base.Controls.Add(okButton);
            base.Controls.Add(cancelButton);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "RenamePanelScr";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Rename panel";
            Shown += new System.EventHandler(RenameDialog_Shown);
            ((System.ComponentModel.ISupportInitialize)okButton).EndInit();
            ((System.ComponentModel.ISupportInitialize)cancelButton).EndInit();
            ResumeLayout(false);
        }
    }
}
