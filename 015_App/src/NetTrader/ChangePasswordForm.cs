/*
 * Runs a password change dialog: it collects the current password, a new one and its confirmation,
 * checks them locally, and then sends a change request to the vendor connection on a pool thread.
 * OKButton_Click checks the account level or permission, and changePwd runs the local checks
 * before disabling OK and starting ChangePasswordThreadProc. That thread calls
 * CreatePasswordChangeRequest, which maps the vendor's raw status onto "OK" or "Error" plus a
 * message key. A "needVerification" answer goes through PasswordVerifier and a second send.
 * Results return to the UI thread through ShowResult, and success runs OnPasswordChanged, which
 * stores the new password and closes the form.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using AppSettings;
using Dispatch;
using Localization;

namespace NetTrader
{
  #region ChangePassScr

  [ControlName("ChangePassScr")]
  public partial class ChangePasswordForm : AdvancedForm, ILocalizable, IThemeable
  {
    /// <summary>
    /// Releases the designer container only on an explicit Dispose, not from a finalizer, and then
    /// lets the base form release its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }
    
    /// <summary>
    /// Tab order runs from the old, new and confirm boxes (0 to 2) to OK and Cancel (3 and 4). The
    /// labels take 5 to 7, so they come after the buttons. Enter triggers OK through AcceptButton,
    /// and Esc triggers Cancel through CancelButton.
    /// </summary>
    private void InitializeComponent()
    {
      this.oldPasswordLabel = new AdvancedLabel();
      this.oldPasswordTextBox = new AdvancedTextBox();
      this.newPasswordLabel = new AdvancedLabel();
      this.confirmPasswordLabel = new AdvancedLabel();
      this.newPasswordTextBox = new AdvancedTextBox();
      this.confirmPasswordTextBox = new AdvancedTextBox();
      this.okButton = new AdvancedButton();
      this.cancelButton = new AdvancedButton();
      ((System.ComponentModel.ISupportInitialize)(this.okButton)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
      this.SuspendLayout();
      // 
      // OldPasswordLabel
      // 
      this.oldPasswordLabel.CustomBackColor = System.Drawing.Color.Empty;
      this.oldPasswordLabel.CustomForeColor = System.Drawing.Color.Empty;
      this.oldPasswordLabel.Location = new System.Drawing.Point(22, 13);
      this.oldPasswordLabel.Name = "OldPasswordLabel";
      this.oldPasswordLabel.Size = new System.Drawing.Size(197, 22);
      this.oldPasswordLabel.TabIndex = 5;
      this.oldPasswordLabel.Text = "OldPassword";
      this.oldPasswordLabel.TextAlignment = StringAlignment.Near;
      this.oldPasswordLabel.TextAlign = ContentAlignment.MiddleLeft;
      this.oldPasswordLabel.TextLineAlignment = StringAlignment.Center;
      // 
      // OldPasswordTextBox
      // 
      this.oldPasswordTextBox.AutoCompleteSource = AutoCompleteSource.None;
      this.oldPasswordTextBox.BackColor = Color.Transparent;
      this.oldPasswordTextBox.Location = new System.Drawing.Point(22, 34);
      this.oldPasswordTextBox.MaxLength = 32767;
      this.oldPasswordTextBox.Multiline = false;
      this.oldPasswordTextBox.Name = "OldPasswordTextBox";
      this.oldPasswordTextBox.PasswordChar = '●';
      this.oldPasswordTextBox.ReadOnly = false;
      this.oldPasswordTextBox.ScrollBars = ScrollBars.Vertical;
      this.oldPasswordTextBox.SelectionLength = 0;
      this.oldPasswordTextBox.SelectionStart = 0;
      this.oldPasswordTextBox.Size = new System.Drawing.Size(200, 20);
      this.oldPasswordTextBox.TabIndex = 0;
      this.oldPasswordTextBox.WordWrap = true;
      // 
      // NewPasswordLabel
      // 
      this.newPasswordLabel.CustomBackColor = System.Drawing.Color.Empty;
      this.newPasswordLabel.CustomForeColor = System.Drawing.Color.Empty;
      this.newPasswordLabel.Location = new System.Drawing.Point(22, 57);
      this.newPasswordLabel.Name = "NewPasswordLabel";
      this.newPasswordLabel.Size = new System.Drawing.Size(197, 22);
      this.newPasswordLabel.TabIndex = 6;
      this.newPasswordLabel.Text = "NewPassword";
      this.newPasswordLabel.TextAlignment = StringAlignment.Near;
      this.newPasswordLabel.TextAlign = ContentAlignment.MiddleLeft;
      this.newPasswordLabel.TextLineAlignment = StringAlignment.Center;
      // 
      // ComfirmPasswordLabel
      // 
      this.confirmPasswordLabel.CustomBackColor = System.Drawing.Color.Empty;
      this.confirmPasswordLabel.CustomForeColor = System.Drawing.Color.Empty;
      this.confirmPasswordLabel.Location = new System.Drawing.Point(22, 100);
      this.confirmPasswordLabel.Name = "ComfirmPasswordLabel";
      this.confirmPasswordLabel.Size = new System.Drawing.Size(197, 22);
      this.confirmPasswordLabel.TabIndex = 7;
      this.confirmPasswordLabel.Text = "ConfirmPassword";
      this.confirmPasswordLabel.TextAlignment = StringAlignment.Near;
      this.confirmPasswordLabel.TextAlign = ContentAlignment.MiddleLeft;
      this.confirmPasswordLabel.TextLineAlignment = StringAlignment.Center;
      // 
      // NewPasswordTextBox
      // 
      this.newPasswordTextBox.AutoCompleteSource = AutoCompleteSource.None;
      this.newPasswordTextBox.BackColor = Color.Transparent;
      this.newPasswordTextBox.Location = new System.Drawing.Point(22, 77);
      this.newPasswordTextBox.MaxLength = 32767;
      this.newPasswordTextBox.Multiline = false;
      this.newPasswordTextBox.Name = "NewPasswordTextBox";
      this.newPasswordTextBox.PasswordChar = '●';
      this.newPasswordTextBox.ReadOnly = false;
      this.newPasswordTextBox.ScrollBars = ScrollBars.Vertical;
      this.newPasswordTextBox.SelectionLength = 0;
      this.newPasswordTextBox.SelectionStart = 0;
      this.newPasswordTextBox.Size = new System.Drawing.Size(200, 20);
      this.newPasswordTextBox.TabIndex = 1;
      this.newPasswordTextBox.WordWrap = true;
      // 
      // ConfirmPasswordTextBox
      // 
      this.confirmPasswordTextBox.AutoCompleteSource = AutoCompleteSource.None;
      this.confirmPasswordTextBox.BackColor = Color.Transparent;
      this.confirmPasswordTextBox.Location = new System.Drawing.Point(22, 122);
      this.confirmPasswordTextBox.MaxLength = 32767;
      this.confirmPasswordTextBox.Multiline = false;
      this.confirmPasswordTextBox.Name = "ConfirmPasswordTextBox";
      this.confirmPasswordTextBox.PasswordChar = '●';
      this.confirmPasswordTextBox.ReadOnly = false;
      this.confirmPasswordTextBox.ScrollBars = ScrollBars.Vertical;
      this.confirmPasswordTextBox.SelectionLength = 0;
      this.confirmPasswordTextBox.SelectionStart = 0;
      this.confirmPasswordTextBox.Size = new System.Drawing.Size(200, 20);
      this.confirmPasswordTextBox.TabIndex = 2;
      this.confirmPasswordTextBox.WordWrap = true;
      // 
      // OKButton
      // 
      this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
      this.okButton.AdvancedButtonStyle = AdvancedButtonStyle.OK;
      this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Left;
      this.okButton.Checked = false;
      this.okButton.Cursor = System.Windows.Forms.Cursors.Default;
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
      this.okButton.Image = null;
      this.okButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.okButton.Location = new System.Drawing.Point(22, 180);
      this.okButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
      this.okButton.Name = "OKButton";
      this.okButton.Size = new System.Drawing.Size(98, 25);
      this.okButton.StandartContextMenuBehaviour = true;
      this.okButton.TabIndex = 3;
      this.okButton.TabStop = true;
      this.okButton.Text = "Change";
      this.okButton.Click += new System.EventHandler(this.OKButton_Click);
      // 
      // CancelButton2
      // 
      this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
      this.cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Cancel;
      this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Left;
      this.cancelButton.Checked = false;
      this.cancelButton.Cursor = System.Windows.Forms.Cursors.Default;
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Image = null;
      this.cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.cancelButton.Location = new System.Drawing.Point(124, 180);
      this.cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
      this.cancelButton.Name = "CancelButton2";
      this.cancelButton.Size = new System.Drawing.Size(98, 25);
      this.cancelButton.StandartContextMenuBehaviour = true;
      this.cancelButton.TabIndex = 4;
      this.cancelButton.TabStop = true;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.Click += new System.EventHandler(this.CancelButton2_Click);
      // 
      // ChangePassScr
      // 
      this.AcceptButton = this.okButton;
      this.AutoSize = false;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(246, 227);
      this.Controls.Add(this.newPasswordTextBox);
      this.Controls.Add(this.oldPasswordTextBox);
      this.Controls.Add(this.oldPasswordLabel);
      this.Controls.Add(this.confirmPasswordLabel);
      this.Controls.Add(this.newPasswordLabel);
      this.Controls.Add(this.confirmPasswordTextBox);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.cancelButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ChangePassScr";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

      ((System.ComponentModel.ISupportInitialize)(this.okButton)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
      this.ResumeLayout(false);
    }

    #region Theme

    /// <summary>
    /// Re-reads only the window background from the current palette. It runs once at construction
    /// and again on every theme change event.
    /// </summary>
    public void ThemeChanged()
    {
      BackColor = ThemeManager.Current2().Palette.Window_BackgroundColor;
    }

    #endregion

    #region Constructor

    /// <summary>
    /// InitializeComponent must run before Localize, because Localize writes into the controls it
    /// creates.
    /// </summary>
    protected ChangePasswordForm()
    {
      InitializeComponent();

      FormBorderStyle = FormBorderStyle.FixedSingle;
      ShowIcon = true;

      Localize();

      // The delegate is kept in a field so that OnClosed can unsubscribe the same instance;
      // otherwise the theme manager would keep calling into the closed form.
      ThemeManager.Current2().ThemeChanged += themeChangedHandler = new ThemeChangedHandler(ThemeChanged);
      ThemeChanged();

      BringToFront();

    }

    /// <summary>
    /// Stops a change request thread that is still running and detaches the theme handler before
    /// the base close logic runs.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      if (changePasswordThread != null)
      {
        changePasswordThread.Abort();
        changePasswordThread = null;
      }

      ThemeManager.Current2().ThemeChanged -= themeChangedHandler;

      base.OnClosed(e);
    }

    public ChangePasswordForm(DataCache dataCache) : this()
    {
      this.dataCache = dataCache;
      // The connection name is appended only when connection settings exist and are not empty; for
      // example, title "Change password" and connection "Main" give "Change password(Main)".
      if (this.dataCache.ConnectionSettings != null && !this.dataCache.ConnectionSettings.IsEmpty)
        Text += "(" + this.dataCache.ConnectionName + ")";
    }

    #endregion

    #region Load components

    /// <summary>
    /// Replaces the designer placeholder texts and watermarks with strings looked up by key through
    /// Localizer; subclasses may override it.
    /// </summary>
    public virtual void Localize()
    {
      Text = Localizer.GetMessage("screen.changepass.title");
      oldPasswordLabel.Text = Localizer.GetMessage("screen.changepass.old");
      newPasswordLabel.Text = Localizer.GetMessage("screen.changepass.new");
      confirmPasswordLabel.Text = Localizer.GetMessage("screen.changepass.confirm");
      okButton.Text = Localizer.GetMessage("screen.changepass.ok");
      cancelButton.Text = Localizer.GetMessage("screen.changepass.cancel");
      oldPasswordTextBox.WatermarkText = Localizer.GetMessage("screen.changepass.watermark_old");
      newPasswordTextBox.WatermarkText = Localizer.GetMessage("screen.changepass.watermark_new");
      confirmPasswordTextBox.WatermarkText = Localizer.GetMessage("screen.changepass.watermark_confirm");
    }

    #endregion

    #region Functions

    /// <summary>
    /// Runs checks in a fixed order, and the first failure shows its message and returns. The
    /// checks are: old text equals the cached password, new equals confirm, new is not blank after
    /// Trim, and neither password exceeds 255 characters. Empty new and confirm values pass the
    /// match check and then fail the blank check.
    /// </summary>
    protected virtual void changePwd(object obj)
    {
      try
      {
        if (oldPasswordTextBox.Text != dataCache.Password)
        {
          OrderEntry.AdvancedMessageBox.ShowWithOptions(
            Localizer.GetMessage("screen.changepass.wrong_old"), Text,
            MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);

          oldPasswordTextBox.Text = "";
          newPasswordTextBox.Text = "";
          confirmPasswordTextBox.Text = "";

          oldPasswordTextBox.Focus();

          return;
        }

        if (newPasswordTextBox.Text != confirmPasswordTextBox.Text)
        {
          OrderEntry.AdvancedMessageBox.ShowWithOptions(
            Localizer.GetMessage("screen.changepass.wrong_confirm"), Text,
            MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);

          newPasswordTextBox.Text = "";
          confirmPasswordTextBox.Text = "";

          newPasswordTextBox.Focus();

          return;
        }

        // Only the test trims, so "   " is rejected while " a " is sent untrimmed.
        if (string.IsNullOrEmpty(this.newPasswordTextBox.Text.Trim()))
        {
          OrderEntry.AdvancedMessageBox.ShowWithOptions(
            Localizer.GetMessage("screen.changepass.wrong_confirm0smb"), Text,
            MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);

          oldPasswordTextBox.Text = "";
          newPasswordTextBox.Text = "";
          confirmPasswordTextBox.Text = "";

          oldPasswordTextBox.Focus();

          return;
        }

        // A 256-character new or old password is rejected here, while 255 characters pass.
        if (this.newPasswordTextBox.Text.Length > 255 || this.oldPasswordTextBox.Text.Length > 255)
        {
          OrderEntry.AdvancedMessageBox.ShowWithOptions(
            Localizer.GetMessage("screen.changepass.passwordIdIsTooLong"), Text,
            MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);

          newPasswordTextBox.Text = "";
          confirmPasswordTextBox.Text = "";

          newPasswordTextBox.Focus();

          return;
        }

        // Disabling OK stops a second click from starting a parallel request; ShowResult enables
        // it again.
        this.okButton.Enabled = false;

        // The thread is stored so that OnClosed can stop it.
        this.changePasswordThread = ThreadPoolHelper.RunThread(new WaitCallback(ChangePasswordThreadProc), null);
        this.changePasswordThread.Name = "threadChangePassword";
      }
      catch
      {
      }
    }

    /// <summary>
    /// Runs off the UI thread, and every path ends by passing msg to ShowResult. Without a
    /// connected VendorConnection, the message is the localized "not_changed" text.
    /// </summary>
    private void ChangePasswordThreadProc(object obj)
    {
      string msg = null;
      if (dataCache != null && dataCache.Connection != null && ((VendorConnection)dataCache.Connection).Connected)
      {
        var message = CreatePasswordChangeRequest(dataCache, oldPasswordTextBox.Text, newPasswordTextBox.Text);
        var status = message.Status;
        msg = message.StatusMessage;

        // Message keys are turned into text, while raw server text that is not a known key is
        // shown as it is.
        if (Localizer.IsLocalized(msg)) msg = Localizer.GetMessage(msg);

        // CreatePasswordChangeRequest rewrites "accepted" to "OK", so success is matched on "OK".
        if (status != null && status == "OK")
        {
          OnPasswordChanged();
        }
        else if (status == "Error" && message.StatusMessage == "needVerification")
        {
          // When verification fails, the ERROR_CLOSE marker makes ShowResult cancel and close the
          // dialog.
          if (PasswordVerifier.Verify(message))
          {

            if (dataCache.Connection != null) ((VendorConnection)dataCache.Connection).SendMessageToVendor(message);

            status = message.Status;
            if (status != null)
            {
              // This reply is compared with the raw "accepted" value because the second send
              // bypasses the mapping in CreatePasswordChangeRequest.
              if (status == "accepted")
              {
                OnPasswordChanged();
              }
              else
              {
                string err = Localizer.GetMessage(status);
                // Any status containing "wrongVerification" gets one fixed message instead of a
                // lookup by the status itself.
                if (status.Contains("wrongVerification"))
                  err = Localizer.GetMessage("screen.changepass.wrongVerification");
                msg = err;

                if (string.IsNullOrEmpty(message.VerificationCode))
                  message.VerificationCode = null;
              }
            }
          }
          else
            msg = "ERROR_CLOSE";
        }
      }
      else
      {
        msg = Localizer.GetMessage("screen.changepass.not_changed");
      }

      ShowResult(msg);
    }

    /// <summary>
    /// When called off the UI thread, it re-posts itself with the same argument through
    /// BeginInvoke. On the UI thread, the ERROR_CLOSE marker closes the form, a non-empty message
    /// is shown and the fields are cleared, and a null or empty message shows nothing.
    /// </summary>
    protected void ShowResult(object obj)
    {
      string src = obj != null ? obj.ToString() : null;

      if (InvokeRequired)
      {
        this.BeginInvoke(new WaitCallback(this.ShowResult), new object[] { obj });
      }
      else
      {
        if (src == "ERROR_CLOSE")
        {
          this.DialogResult = DialogResult.Cancel;
          Close();
        }
        else if (!string.IsNullOrEmpty(src))
        {
          OrderEntry.AdvancedMessageBox.ShowWithOptions(src, this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
          oldPasswordTextBox.Text = "";
          newPasswordTextBox.Text = "";
          confirmPasswordTextBox.Text = "";
          oldPasswordTextBox.Focus();
        }

        okButton.Enabled = true;
      }
    }

    /// <summary>
    /// Starts with Error/Error, sends the request, and reads the reply status back from the same
    /// object. "accepted" becomes OK with the "changed" key, and "needVerification" stays Error.
    /// Otherwise it uses AdditionalProperty, then the "AdditionalProperty." key if one is localized
    /// (status "locked" gives "AdditionalProperty.locked"), then the raw status, and "not_changed"
    /// when the status is empty.
    /// </summary>
    public static PasswordChangeRequest CreatePasswordChangeRequest(DataCache dataCache, string oldPassword, string newPassword)
    {
      var request = new PasswordChangeRequest();
      request.NewPassword = newPassword;
      request.OldPassword = oldPassword;
      request.Status = "Error";
      request.StatusMessage = "Error";

      Connection connection = dataCache?.Connection;
      if (connection == null)
      {
        // With no connection, the request is returned unsent with status Error.
        request.StatusMessage = "Connection lost.";
        return request;
      }

      ((VendorConnection)connection).SendMessageToVendor(request);

      var status = request.Status;
      if (status == "accepted")
      {
        request.Status = "OK";
        request.StatusMessage = "screen.changepass.changed";
      }
      else if (status == "needVerification")
      {
        request.Status = "Error";
        request.StatusMessage = "needVerification";
      }
      else if (!string.IsNullOrEmpty(request.AdditionalProperty))
      {
        request.StatusMessage = request.AdditionalProperty;
      }
      else if (!string.IsNullOrEmpty(status))
      {
        if (Localizer.IsLocalized("AdditionalProperty." + status))
          request.StatusMessage = "AdditionalProperty." + status;
        else
          request.StatusMessage = status;
      }
      else
      {
        request.StatusMessage = "screen.changepass.not_changed";
      }

      return request;
    }

    /// <summary>
    /// Updates the cached password and the saved password of the first stored connection that
    /// matches by name and has RememberPass set. It then shows the notice and closes the form on
    /// the UI thread, and each Invoke blocks the worker until it finishes.
    /// </summary>
    private void OnPasswordChanged()
    {
      dataCache.Password = newPasswordTextBox.Text;

      try
      {
        for (int i = 0; i < AppContext2.AppContext.CurrentUser().Configuration.ConnectionsList.Count; i++)
        {
          if (AppContext2.AppContext.CurrentUser().Configuration.ConnectionsList[i].ConnectionName == dataCache.ConnectionName && AppContext2.AppContext.CurrentUser().Configuration.ConnectionsList[i].RememberPass == true)
          {
            AppContext2.AppContext.CurrentUser().Configuration.ConnectionsList[i].Password = newPasswordTextBox.Text;
            break;
          } 
        }
      }
      catch { }

      // DialogResult is set before Close so the form closes with OK.
      DialogResult = DialogResult.OK;
      Invoke(new Action(() =>
      {
        OrderEntry.AdvancedMessageBox.ShowError(
          Localizer.GetMessage("screen.changepass.Password changed successfully. Please log in"),
          Localizer.GetMessage("screen.changepass.title"));
      }));

      Invoke(new Action(() =>
      {
        Close();
      }));
    } 

    #endregion

    #region Static

    /// <summary>
    /// Shows the dialog without blocking and returns at once.
    /// </summary>
    public static void ShowForm(DataCache dataCache)
    {
      var screen = new ChangePasswordForm(dataCache);
      screen.Show();
    }

    #endregion

    #region Events

    private void OKButton_Click(object sender, EventArgs e)
    {
      // Changing is allowed when the first stored connection is not Restricted or when the user
      // holds ALLOW_CHANGE_PASSWORD; other connections in the list are not consulted.
      if (AppContext2.AppContext.CurrentUser().Configuration.ConnectionsList[0].Level != AccountLevel.Restricted || AppContext2.AppContext.CurrentUser().Permissions.IsAllowed("ALLOW_CHANGE_PASSWORD"))
        changePwd(null);
      else
        OrderEntry.AdvancedMessageBox.ShowWithOptions(
          Localizer.GetMessage("screen.changepass.notAvalible"), Text,
          MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
    }

    /// <summary>
    /// Closes with DialogResult Cancel, the same result the Esc key produces.
    /// </summary>
    private void CancelButton2_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    /// <summary>
    /// Only closes the form, leaving DialogResult as it is.
    /// </summary>
    private void CloseForm()
    {
      Close();
    }
    #endregion
  }
  #endregion
}
