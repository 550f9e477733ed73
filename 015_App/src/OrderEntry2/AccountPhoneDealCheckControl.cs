/*
 * Hosts a small account-and-password check strip: a UserSelector for picking one account, a masked
 * password box, a Check button and a result label. Clicking Check, or pressing Enter in the
 * password box, passes the selected account's UserLogin and the typed text to
 * DateSelector.PasswordVerifier.grz, then shows a localized, coloured verdict in labResCheck.
 * Editing the account text or the password clears that verdict, and changing the user also empties
 * the password. OnResize shrinks the two input widths on narrow hosts and lines up the following
 * controls after them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AccountSelection;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
    public partial class AccountPhoneDealCheckControl : UserControl, ILocalizable
    {
        #region --- [Properties] -----------------------------------------------------------------------------------------

          /// <summary>
          /// The getter returns a fresh empty list when no selector exists. The setter ignores
          /// null, so the current selection is kept.
          /// </summary>
          public List<Account> Accounts
          {
              get
              {
                  if (userSelector != null)
                      return userSelector.SelectedAccounts;

                  return new List<Account>();
              }

              set
              {
                  if (value == null) return;
                  if (userSelector != null) userSelector.SelectedAccounts = value;
              }
          }

          /// <summary>
          /// Write-only toggle for the length of a check. True hides the result label and disables
          /// the password box and the button; false reverses both.
          /// </summary>
          bool IsChecking {   set 
            {
                labResCheck.Visible = !value;
                textPassword.Enabled = butCheck.Enabled = !value;
            }

          }
         /// <summary>
         /// Showing or hiding the control always hides the result label too, so an earlier verdict
         /// is not visible when the strip reappears.
         /// </summary>
         public bool CheckVisible
          {
              get
              {
                  return Visible;
              }
              set  {
                  Visible = value;
                  labResCheck.Visible = false;
              }
          }


      #endregion

        #region --- [Methods] --------------------------------------------------------------------------------------------

        /// <summary>
        /// The settings after InitializeComponent override the designer's IsActive = true and limit
        /// the lookup to a single account with no "all" entry.
        /// </summary>
        public AccountPhoneDealCheckControl()
        {
            InitializeComponent();
            userSelector.AccountLookup.UseAllItem = false;
            userSelector.IsActive = false;
            userSelector.AccountLookup.AllowMultySelect = false;

            userSelector.RefreshTooltip();
            userSelector.UserChanged += UsrSel_AccountChanged;


            // Both inputs share one handler that blanks the verdict, so a result never stays next
            // to changed input.
            userSelector.AccountLookup.TextChanged += TextChanged;
            textPassword.TextChanged += TextChanged;
        }

        /// <summary>
        /// Removes the three handlers added in the constructor. The selector-side ones are skipped
        /// when userSelector is null.
        /// </summary>
        public void DetachEvents()
        {
            if (userSelector != null)
            {
                userSelector.UserChanged -= UsrSel_AccountChanged;
                userSelector.AccountLookup.TextChanged -= TextChanged;
            }
            textPassword.TextChanged -= TextChanged;
        }

        /// <summary>
        /// Re-themes the child controls and repaints the panel with the current window background
        /// colour.
        /// </summary>
        public void ThemeChanged()
        {
          if (userSelector != null)
            {
              userSelector.ThemeChanged();
            }
            textPassword.ThemeChanged();
        //panel colors
            panelCheck.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
        }

        public void ApplyLocalizedTexts()
        {
            labPhonePass.Text = Charting.Localization2.Translate("UserControl.AccountPhoneDealCheckCtrl.labPhonePass");
            butCheck.Text = Charting.Localization2.Translate("UserControl.AccountPhoneDealCheckCtrl.butCheck");
            if(userSelector != null)userSelector.RefreshTooltip();
        }

        /// <summary>
        /// Refills the selector's user list through PopulateUsers with an empty string and true.
        /// </summary>
        public void ReloadUsers()
        {
            if (userSelector != null)
            {
                userSelector.PopulateUsers("",true);
            }
        }
        #endregion

        #region --- [Events] ---------------------------------------------------------------------------------------------

        private void TextChanged(object sender, EventArgs e)
        {
            labResCheck.Text = "";
        }

        private void UsrSel_AccountChanged(object sender, EventArgs e)
        {
           textPassword.Text = "";
           labResCheck.Text = "";
        }

        /// <summary>
        /// Enter runs the same path as the button. The null arguments are fine because
        /// butCheck_Click never reads them.
        /// </summary>
        private void textPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                butCheck_Click(null,null);
            }
        }
        #endregion

        /// <summary>
        /// IsChecking brackets the whole check, and the finally block restores the inputs and
        /// focuses the button even when an exception is logged. Both failure cases share the same
        /// fixed colour, and a success uses the theme's up-value colour.
        /// </summary>
        private void butCheck_Click(object sender, EventArgs e)
        {
            try
            {
                IsChecking = true; 
                // A null result means there is no account to verify, so grz is not called.
                var account = Account.GetFirstAccount(userSelector.SelectedAccounts);
                if (account == null)
                {
                    labResCheck.Text = Charting.Localization2.Translate("UserControl.AccountPhoneDealCheckCtrl.AccountIncorrect");
                    labResCheck.CustomForeColor = Color.FromArgb(232, 101, 102);
                }
                else 
                {
                    if (DateSelector.PasswordVerifier.grz(account.UserLogin, textPassword.Text))
                    {
                        labResCheck.Text = Charting.Localization2.Translate("UserControl.AccountPhoneDealCheckCtrl.PasswordCorrect");
                        labResCheck.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueUpForeColor;
                    }
                    else
                    {
                        labResCheck.Text = Charting.Localization2.Translate("UserControl.AccountPhoneDealCheckCtrl.PasswordWrong");
                        labResCheck.CustomForeColor = Color.FromArgb(232, 101, 102);
                    }
                }
               

            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                IsChecking = false; 
                butCheck.Focus();
            }
        }

        #region --- [OnResize] -----------------------------------------------------------------------------------------
        /// <summary>
        /// Inputs are 200 px wide at 720 px or more. Below that, each 2 px of shortfall removes 1
        /// px, with a floor of 100. For example, a width of 600 gives 200 - 60 = 140 for the
        /// selector and 99 for the password box. A width of 400 gives 40, which is raised to 100,
        /// and 59. Each later control is then placed a few pixels to the right of the one before
        /// it.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            var w = 200;
            if (this.Width < 720)
            {
                var width = Math.Max(100, w - (720 - this.Width) / 2);
                userSelector.Width = width;
                textPassword.Width = width - 41;
            }
            else
            {
                userSelector.Width = w;
                textPassword.Width = w;
            }
            
            panelCheckInfo.Left = userSelector.Right + 3;
            butCheck.Left = this.textPassword.Right + 6;
            labResCheck.Left = this.butCheck.Right + 6;
            
        }
        #endregion

        #region --- [Dispose] --------------------------------------------------------------------------------------------

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region --- [Component Designer generated code] ------------------------------------------------------------------

        /// <summary>
        /// Builds the layout. The selector sits in panelCheck beside panelCheckInfo, which holds
        /// the label, password box, button and result label. The password box's KeyDown and the
        /// button's Click are wired here rather than in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelCheck = new System.Windows.Forms.Panel();
            this.userSelector = new AccountSelection.UserSelector(global::Charting.UserSession.Current);
            this.panelCheckInfo = new System.Windows.Forms.Panel();
            this.labResCheck = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.labPhonePass = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.textPassword = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
            this.butCheck = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.panelCheck.SuspendLayout();
            this.panelCheckInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelCheck
            // 
            this.panelCheck.Controls.Add(this.userSelector);
            this.panelCheck.Controls.Add(this.panelCheckInfo);
            this.panelCheck.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCheck.Location = new System.Drawing.Point(0, 0);
            this.panelCheck.Name = "panelCheck";
            this.panelCheck.Size = new System.Drawing.Size(712, 32);
            this.panelCheck.TabIndex = 0;
            // 
            // userSelector
            // 
            this.userSelector.IsActive = true;
            this.userSelector.Location = new System.Drawing.Point(0, 5);
            this.userSelector.Name = "userSelector";
            this.userSelector.Size = new System.Drawing.Size(200, 26);
            this.userSelector.TabIndex = 2;
            this.userSelector.Text = "userSelector1";
            // 
            // panelCheckInfo
            // 
            this.panelCheckInfo.BackColor = System.Drawing.Color.Transparent;
            this.panelCheckInfo.Controls.Add(this.labResCheck);
            this.panelCheckInfo.Controls.Add(this.textPassword);
            this.panelCheckInfo.Controls.Add(this.labPhonePass);
            this.panelCheckInfo.Controls.Add(this.butCheck);
            this.panelCheckInfo.Location = new System.Drawing.Point(206, 5);
            this.panelCheckInfo.Name = "panelCheckInfo";
            this.panelCheckInfo.Size = new System.Drawing.Size(558, 28);
            this.panelCheckInfo.TabIndex = 1;
            // 
            // labResCheck
            // 
            this.labResCheck.CustomBackColor = System.Drawing.Color.Empty;
            this.labResCheck.CustomForeColor = System.Drawing.Color.Empty;
            this.labResCheck.Location = new System.Drawing.Point(405, 0);
            this.labResCheck.Name = "labResCheck";
            this.labResCheck.Size = new System.Drawing.Size(200, 23);
            this.labResCheck.TabIndex = 4;
            this.labResCheck.Text = "Result";
            this.labResCheck.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labResCheck.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labResCheck.TextLineAlignment = System.Drawing.StringAlignment.Center;
            this.labResCheck.Visible = false;
            // 
            // labPhonePass
            // 
            this.labPhonePass.CustomBackColor = System.Drawing.Color.Empty;
            this.labPhonePass.CustomForeColor = System.Drawing.Color.Empty;
            this.labPhonePass.Location = new System.Drawing.Point(0, 0);
            this.labPhonePass.Name = "labPhonePass";
            this.labPhonePass.Size = new System.Drawing.Size(70, 23);
            this.labPhonePass.TabIndex = 2;
            this.labPhonePass.Text = "Phone password:";
            this.labPhonePass.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labPhonePass.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labPhonePass.TextLineAlignment = System.Drawing.StringAlignment.Center;
            this.labPhonePass.ShowToolTip = true;
            // 
            // textPassword
            // 
            this.textPassword.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            this.textPassword.BackColor = System.Drawing.Color.Transparent;
            this.textPassword.Location = new System.Drawing.Point(70, 0);
            this.textPassword.MaxLength = 32767;
            this.textPassword.Multiline = false;
            this.textPassword.Name = "textPassword";
            this.textPassword.PasswordChar = '●';
            this.textPassword.ReadOnly = false;
            this.textPassword.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textPassword.SelectionLength = 0;
            this.textPassword.SelectionStart = 0;
            this.textPassword.Size = new System.Drawing.Size(55, 23);
            this.textPassword.TabIndex = 3;
            this.textPassword.WordWrap = true;
            this.textPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textPassword_KeyDown);
            // 
            // butCheck
            // 
            this.butCheck.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.butCheck.Checked = false;
            this.butCheck.DialogResult = System.Windows.Forms.DialogResult.None;
            this.butCheck.Image = null;
            this.butCheck.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCheck.Location = new System.Drawing.Point(302, 0);
            this.butCheck.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.butCheck.Name = "butCheck";
            this.butCheck.Size = new System.Drawing.Size(90, 23);
            this.butCheck.StandartContextMenuBehaviour = true;
            this.butCheck.TabIndex = 1;
            this.butCheck.TabStop = true;
            this.butCheck.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.butCheck.Text = "Check";
            this.butCheck.Click += new System.EventHandler(this.butCheck_Click);
            // 
            // AccountPhoneDealCheckControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.panelCheck);
            this.Name = "AccountPhoneDealCheckCtrl";
            this.Size = new System.Drawing.Size(712, 32);
            this.panelCheck.ResumeLayout(false);
            this.panelCheckInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.butCheck)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Stays null unless designer components are added. Dispose checks for that before
        /// disposing it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelCheck;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labPhonePass;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton butCheck;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labResCheck;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox textPassword;
        private System.Windows.Forms.Panel panelCheckInfo;
        private AccountSelection.UserSelector userSelector;
    }
}
