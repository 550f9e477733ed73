/*
 * A themed replacement for the standard message box. One form's constructor picks button captions,
 * dialog results and a default icon from a MessageBoxButtons value. The form can also show an
 * extra error and warning panel, a clickable link and a check box whose state flows back to
 * callers through ref parameters. The static Show methods build the form, apply their options,
 * show it modally or modelessly, and dispose modal forms when they close; the Marshaled variants
 * first re-run the same call on the main form's UI thread when the caller is on another thread. An
 * instrument dialog can subscribe to quotes and rewrite price placeholders in its text as each
 * quote arrives, and CacheDelegates hands the main entry points to MessageBoxService.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AppSettings;
using Calendar;
using IOrderEntryView;
using Localization;
using MessageDialogs;
using Ui2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.attribute;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.enums;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Timer = System.Windows.Forms.Timer;

namespace OrderEntry
{
	/// <summary>
	/// Summary description for AdvancedMessageBox.
	/// </summary>
	[ControlName("AdvancedMessageBox")]
	public class AdvancedMessageBox : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm, IQuoteListener
	{
		/// <summary>
		/// Chosen icon; OnShown reads it to decide whether to play the alert sound.
		/// </summary>
		private AdvancedMessageBoxIcon m_icon;
		private MessageBoxButtons m_buttons;
		/// <summary>
		/// Message text captured when an instrument is subscribed; newQuote rebuilds the label from
		/// this template each time, so the placeholders can be replaced again on every quote.
		/// </summary>
		private string m_spreadText;
		private bool m_playSound;
		/// <summary>
		/// Instrument whose quotes fill the placeholders and whose formatPrice formats them; it is
		/// also the one unregistered by UnsubscribeInstrument.
		/// </summary>
		private Instrument2 m_ins;
		/// <summary>
		/// Account passed to the ask and bid spread calculation in newQuote.
		/// </summary>
		private Account m_quoteAcc;

		/// <summary>
		/// Read after ShowDialog returns, while the form is not yet disposed, to report the check
		/// box state back through a ref parameter.
		/// </summary>
		private bool ShowNextTimeChecked
		{
			get { return _showNextTimeCheckBox.Checked; }
		}

		/// <summary>
		/// Write-only: maps the icon to a theme bitmap for the caption picture and stores it.
		/// Values with no case of their own, such as None or Asterisk, fall to the default branch
		/// and show the info image.
		/// </summary>
		public AdvancedMessageBoxIcon MessageIcon
		{
			set
			{
				switch (value)
				{
					case AdvancedMessageBoxIcon.Question:
						_captionImageNegative.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_question.png", false);
						break;
					case AdvancedMessageBoxIcon.Exclamation:
						_captionImageNegative.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
						break;
					case AdvancedMessageBoxIcon.Hand:
						_captionImageNegative.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_error.png", false);
						break;

					case AdvancedMessageBoxIcon.AlertLow:
						_captionImageNegative.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.icon_alert_low.png", false);
						break;

					case AdvancedMessageBoxIcon.AlertMedium:
						_captionImageNegative.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.icon_alert_medium.png", false);
						break;

					case AdvancedMessageBoxIcon.AlertHigh:
						_captionImageNegative.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.icon_alert_high.png", false);
						break;

					default:
						_captionImageNegative.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_info.png", false);
						break;
				}
				m_icon = value;
			}
		}

        /// <summary>
        /// Only hides the check box; a helper that sets its Visible property directly afterwards
        /// overrides this.
        /// </summary>
        private bool ShowNextTimeVisible
		{
			set
			{
				_showNextTimeCheckBox.Visible = value;
			}
        }

        private string m_additionalErrors = null;
        /// <summary>
        /// Setting non-empty text fills and themes the shared error and warning panel. Null or
        /// empty only clears the stored value; the UpdateLayout call then hides the label and, if
        /// no warning is set either, the panel, so the form shrinks back.
        /// </summary>
        public string AdditionalErrors
        {
            get { return m_additionalErrors; }
            set
            {
                m_additionalErrors = value;

                if (m_additionalErrors != null && !string.IsNullOrEmpty(m_additionalErrors))
                {
					_additionalErrorLabel.Text = m_additionalErrors;
					_additionalErrorPanel.Style.SetBackColor(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
                    _additionalErrorPanel.Style.BorderColor = ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;
                    _additionalErrorLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
                    _additionalErrorsPictureBox.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
                }

                UpdateLayout();
            }
        }

		private string m_additionalWarning = null;
		/// <summary>
		/// Same pattern as AdditionalErrors but for the second label in the same panel; both set
		/// the same panel colors and the same warning picture.
		/// </summary>
		public string AdditionalWarning
		{
			get { return m_additionalWarning; }
			set
			{
				m_additionalWarning = value;

				if (!string.IsNullOrEmpty(m_additionalWarning))
				{
					_additionalWarningLabel.Text = m_additionalWarning;
					_additionalWarningLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
					_additionalErrorPanel.Style.SetBackColor(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
					_additionalErrorPanel.Style.BorderColor = ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;
					_additionalErrorsPictureBox.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
				}

				UpdateLayout();
			}
		}

		private string m_linkUrl = null;
		/// <summary>
		/// The link text is also the address opened on click. A null or empty value leaves the old
		/// link text in place, but UpdateLayout then hides the link panel.
		/// </summary>
		public string LinkUrl
		{
			get { return m_linkUrl; }
			set
			{
				m_linkUrl = value;

				if (!string.IsNullOrEmpty(m_linkUrl))
				{
					_advancedLink.Text = m_linkUrl;
				}

				UpdateLayout();
			}
		}

		/// <summary>
		/// Recomputes the vertical layout from scratch whenever any of the three optional texts
		/// changes, so the setters can run in any order. pos stacks the visible labels inside the
		/// error panel from y 6 with 5 px gaps. Example with designer sizes and only an error: the
		/// label is placed at 6, pos = 6 + 28 + 5 = 39, form Height = 47 + 107 + 17 + 39 + 10 =
		/// 220, and the picture's Top = (39 - 22) / 2 = 8.
		/// </summary>
		private void UpdateLayout()
		{
			int pos = 6;
			int space = 5;

            if (!string.IsNullOrEmpty(m_additionalErrors))
            {
                _additionalErrorLabel.Location = new Point(_additionalErrorLabel.Location.X, pos);
                pos += _additionalErrorLabel.Height + space;
                _additionalErrorLabel.Visible = true;
            }
            else
            {
                _additionalErrorLabel.Visible = false;
            }

            if (!string.IsNullOrEmpty(m_additionalWarning))
			{				
                // When an error label sits above, an extra 5 px is added, so the warning starts 10
                // px below the error label instead of 5.
                pos += (!string.IsNullOrEmpty(m_additionalErrors) ? space : 0);
				_additionalWarningLabel.Location = new Point(_additionalWarningLabel.Location.X, pos);
				pos += _additionalWarningLabel.Height + space;
                _additionalWarningLabel.Visible = true;
			}
			else
			{
                _additionalWarningLabel.Visible = false;
			}

			// Height is reset here rather than added to, so repeated calls do not keep growing the
			// form.
			Height = bevelCaption2.Height + backgroundPanel1.Height + 17;

			if (!string.IsNullOrEmpty(m_additionalErrors) || !string.IsNullOrEmpty(m_additionalWarning))
			{
				_additionalErrorPanel.Visible = true;
				_additionalErrorPanel.Height = pos;
				Height += _additionalErrorPanel.Height + 10;
			}
			else
			{
				_additionalErrorPanel.Visible = false;
			}

			// Integer division centres the picture vertically in the panel; this also runs when
			// the panel is hidden, using the panel's last height.
			_additionalErrorsPictureBox.Top = (_additionalErrorPanel.Height  - 22) / 2;

			// The link panel's height follows the auto-sized link label and is added below
			// everything else.
			if (!string.IsNullOrEmpty(m_linkUrl))
			{
				_advancedLink.LinkColor = ThemeManager.Current2().ThemePalette.LinkColor;
				_linkPanel.Visible = true;
				_linkPanel.Height = _advancedLink.Height;
				Height += _linkPanel.Height;
			}
			else
			{
				_linkPanel.Visible = false;
			}
		}

		/// <summary>
		/// Only the message, caption and button set are taken here; the icon, extra texts, link and
		/// check box are applied afterwards by the static helpers, before the form is shown.
		/// </summary>
		public AdvancedMessageBox(string message, string caption, MessageBoxButtons buttons)
		{
			m_icon = AdvancedMessageBoxIcon.Asterisk;
            m_buttons = MessageBoxButtons.OKCancel;


			AutoScaleMode = AutoScaleMode.None;

            // The control fields are null until InitializeComponent runs, so every theming step
            // below must stay after this call.
            InitializeComponent();

			FormBorderStyle = FormBorderStyle.FixedSingle;

			BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;

            bevelCaption2.BackColor = backgroundPanel1.BackColor = Color.Transparent;
		
			_textLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;

			this._textLabel.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;
		  			
			AutoScaleMode = AutoScaleMode.None;
											  
            okButton.Cursor = Cursors.Hand;
            cancelButton.Cursor = Cursors.Hand;
            thirdButton.Cursor = Cursors.Hand;

			base.Name = "AdvancedMessageBox";

            _textLabel.Font = ThemeManager.Current2().ThemePalette.Font_13px_regular;

			this.Text = " " + caption;
			this._textLabel.Text = message;

			m_buttons = buttons;

			// OK hides okButton and makes cancelButton the single OK button. YesNo turns ok and
			// cancel into Yes and No. YesNoCancel shows thirdButton as Yes, ok as No and cancel as
			// Cancel. Any other value gets OK and Cancel captions with the designer's results.
			// Each branch also sets a default icon that the helpers may replace.
			if (buttons == MessageBoxButtons.OK)
			{
				okButton.Visible = false;
				this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.OK;
                cancelButton.Text = Localizer.GetString("general.messageBox.ok");
                MessageIcon = AdvancedMessageBoxIcon.Asterisk;
			}
			else if (buttons == MessageBoxButtons.YesNo)
			{
				this.okButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
				this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.No;
				okButton.Text = Localizer.GetString("general.messageBox.yes");
                cancelButton.Text = Localizer.GetString("general.messageBox.no");
                MessageIcon = AdvancedMessageBoxIcon.Question;
			}
			else if (buttons == MessageBoxButtons.YesNoCancel)
			{
                thirdButton.Text = Localizer.GetString("general.messageBox.yes");
                this.thirdButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
                thirdButton.Visible = true;

                okButton.Text = Localizer.GetString("general.messageBox.no");
                this.okButton.DialogResult = System.Windows.Forms.DialogResult.No;
                cancelButton.Text = Localizer.GetString("general.messageBox.cancel");
                this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;

                MessageIcon = AdvancedMessageBoxIcon.Question;
            }
			else
			{
				okButton.Text = Localizer.GetString("general.messageBox.ok");
                cancelButton.Text = Localizer.GetString("general.messageBox.cancel");
                MessageIcon = AdvancedMessageBoxIcon.Question;
			}
            _showNextTimeCheckBox.Text = Localizer.GetString("general.messageBox.showNextTime");
        }

        /// <summary>
        /// Each click handler only closes the form; the result the caller sees comes from the
        /// button's DialogResult, set in the constructor or the designer.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void thirdButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The alert plays after the form is visible, only when sound is enabled globally and the
        /// icon is Hand or Exclamation or extra error text is present. Warnings alone, or any other
        /// icon, stay silent.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

			if (WorkspaceSettings.Sound.Enabled)// вкл/выкл звука
			{
				if (m_icon == AdvancedMessageBoxIcon.Hand || m_icon == AdvancedMessageBoxIcon.Exclamation || m_icon == AdvancedMessageBoxIcon.Exclamation
					|| !string.IsNullOrEmpty(AdditionalErrors)) //плэйяться звук, если иконка - восклицание, или присутствуют доп. строки с ошибками
				{
				    WorkspaceSettings.Sound.Play("sound.alert");
				}
			}
		}

        /// <summary>
        /// KeyPreview is on, so the form sees Enter and Escape before the focused button does. Each
        /// button set has its own mapping: for example, YesNoCancel maps Enter to Yes and Escape to
        /// Cancel, while with OK alone Escape is not handled here. DialogResult is set first so the
        /// modal caller receives that result.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (m_buttons == MessageBoxButtons.OK)
            {
                if (e.KeyCode == Keys.Return)
                {
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    okButton_Click(null, null);
                }
            }
            else if (m_buttons == MessageBoxButtons.YesNo)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    DialogResult = System.Windows.Forms.DialogResult.No;
                    cancelButton_Click(null, null);
                }
                else if (e.KeyCode == Keys.Return)
                {
                    DialogResult = System.Windows.Forms.DialogResult.Yes;
                    okButton_Click(null, null);
                }
            }
            else if (m_buttons == MessageBoxButtons.YesNoCancel)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    cancelButton_Click(null, null);
                }
                else if (e.KeyCode == Keys.Return)
                {
                    DialogResult = System.Windows.Forms.DialogResult.Yes;
                    thirdButton_Click(null, null);
                }
            }
            else
            {
                if (e.KeyCode == Keys.Escape)
                {
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    cancelButton_Click(null, null);
                }
                else if (e.KeyCode == Keys.Return)
                {
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    okButton_Click(null, null);
                }
            }
        }

        private void advancedLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string text = _advancedLink.Text;

            if (!text.StartsWith("http"))
                text = "http://" + text;

            try
            {
                Process.Start(new ProcessStartInfo(text));
            }
            catch
            {
                Utils.ShowStatement("External Browser", text, StatementType.ST_INFORM);
            }
        }

        /// <summary>
        /// Null or empty arguments leave that button's tooltip unchanged, unlike SetButtonTexts,
        /// which assigns all three texts unconditionally.
        /// </summary>
        public void SetButtonTooltips(string okBtnToolTip, string canselBtnToolTip, string thirdBtnToolTip)
        {
            if (!string.IsNullOrEmpty(okBtnToolTip))
            {
                okButton.Tooltip = okBtnToolTip;
            }

            if (!string.IsNullOrEmpty(canselBtnToolTip))
            {
                cancelButton.Tooltip = canselBtnToolTip;
            }

            if (!string.IsNullOrEmpty(thirdBtnToolTip))
            {
                thirdButton.Tooltip = thirdBtnToolTip;
            }
        }

        public void SetButtonTexts(string okBtnText, string canselBtnText, string thirdBtnText)
        {
            okButton.Text = okBtnText;
            cancelButton.Text = canselBtnText;
            thirdButton.Text = thirdBtnText;
        }

        /// <summary>
        /// showNextParam is both input and output. False on entry hides and unchecks the check box,
        /// so false comes back; true leaves it visible with the designer's checked state and
        /// returns what the user left. A null or empty message shows nothing and returns OK. The
        /// icon is always assigned, so the None default shows the info image rather than the
        /// constructor's choice.
        /// </summary>
        public static DialogResult ShowWithNextCheck(string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.None, IWin32Window parentForm = null, bool allowCloseButton = true, string link = null)
        {
            if (caption == "Confirmation")
            {
                caption = Localizer.GetString("general.messageBox.Confirmation");
            }
            if (string.IsNullOrEmpty(message))
            {
                return DialogResult.OK;
            }
            DialogResult dialogResult;
            using (AdvancedMessageBox advancedMessageBox = new AdvancedMessageBox(message, caption, buttons))
            {
                if (!showNextParam)
                {
                    advancedMessageBox._showNextTimeCheckBox.Visible = false;
                    advancedMessageBox._showNextTimeCheckBox.Checked = false;
                }

                advancedMessageBox.MessageIcon = icon;

                advancedMessageBox.AllowCloseButton = allowCloseButton;

                advancedMessageBox.LinkUrl = link;

                dialogResult = advancedMessageBox.ShowDialog(parentForm);

                // Read inside the using block because the form is disposed at the block's end.
                showNextParam = advancedMessageBox.ShowNextTimeChecked;
            }
            return dialogResult;
        }

        /// <summary>
        /// checkBoxVal seeds the check box and receives its final state. Button texts and tooltips
        /// follow the left-to-right order of the buttons: one entry goes to ok, two go to ok and
        /// cancel, three go to third, ok and cancel. Lists of any other length are ignored. The
        /// dialog is shown without an owner window.
        /// </summary>
        public static DialogResult ShowWithButtonTexts(string message, string caption, MessageBoxButtons buttons, List<string> buttonsText, ref bool checkBoxVal, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.None, bool playSound = true, bool checkboxShow = false, string checkBoxText = null, List<string> buttonsToolTip = null)
        {
            if (caption == "Confirmation")
            {
                caption = Localizer.GetString("general.messageBox.Confirmation");
            }
            if (string.IsNullOrEmpty(message))
            {
                return DialogResult.OK;
            }
            DialogResult dialogResult;
            using (AdvancedMessageBox advancedMessageBox = new AdvancedMessageBox(message, caption, buttons))
            {
                advancedMessageBox.ShowNextTimeVisible = false;

                advancedMessageBox.MessageIcon = icon;

                advancedMessageBox.ShowInTaskbar = true;

                advancedMessageBox.m_playSound = playSound;

                advancedMessageBox._showNextTimeCheckBox.Visible = checkboxShow;

                advancedMessageBox._showNextTimeCheckBox.Checked = checkBoxVal;

                advancedMessageBox._showNextTimeCheckBox.Text = checkBoxText;

                if (buttonsText != null)
                {
                    if (buttonsText.Count == 1)
                    {
                        advancedMessageBox.okButton.Text = buttonsText[0];
                    }
                    else if (buttonsText.Count == 2)
                    {
                        advancedMessageBox.okButton.Text = buttonsText[0];
                        advancedMessageBox.cancelButton.Text = buttonsText[1];
                    }
                    else if (buttonsText.Count == 3)
                    {
                        advancedMessageBox.thirdButton.Text = buttonsText[0];
                        advancedMessageBox.okButton.Text = buttonsText[1];
                        advancedMessageBox.cancelButton.Text = buttonsText[2];
                    }
                }

                if (buttonsToolTip != null)
                {
                    if (buttonsToolTip.Count == 1)
                    {
                        advancedMessageBox.okButton.Tooltip = buttonsToolTip[0];
                    }
                    else if (buttonsToolTip.Count == 2)
                    {
                        advancedMessageBox.okButton.Tooltip = buttonsToolTip[0];
                        advancedMessageBox.cancelButton.Tooltip = buttonsToolTip[1];
                    }
                    else if (buttonsToolTip.Count == 3)
                    {
                        advancedMessageBox.thirdButton.Tooltip = buttonsToolTip[0];
                        advancedMessageBox.okButton.Tooltip = buttonsToolTip[1];
                        advancedMessageBox.cancelButton.Tooltip = buttonsToolTip[2];
                    }
                }

                dialogResult = advancedMessageBox.ShowDialog();

                checkBoxVal = advancedMessageBox.ShowNextTimeChecked;
            }
            return dialogResult;
        }

        /// <summary>
        /// The dialog is always top-most and shown in the taskbar. An icon of None keeps the
        /// constructor's default for the button set, for example Asterisk for OK and Question for
        /// YesNo. additionalErrorStrings fills the error panel and, when sound is enabled, triggers
        /// the alert sound in OnShown.
        /// </summary>
        public static DialogResult ShowWithOptions(string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK,
                                        AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.None, bool playSound = true, IWin32Window parentForm = null, string additionalErrorStrings = null, bool allowClosebutton = true)
        {
            if (caption == "Confirmation")
                caption = Localizer.GetString("general.messageBox.Confirmation");

            if (string.IsNullOrEmpty(message))
                return DialogResult.OK;

            DialogResult dialogResult;
            using (AdvancedMessageBox advancedMessageBox = new AdvancedMessageBox(message, caption, buttons))
            {
                advancedMessageBox.TopMost = true;
                advancedMessageBox.AdditionalErrors = additionalErrorStrings;
                advancedMessageBox.AllowCloseButton = allowClosebutton;
                advancedMessageBox.ShowNextTimeVisible = false;

                if (icon != AdvancedMessageBoxIcon.None)
                {
                    advancedMessageBox.MessageIcon = icon;
                }

                advancedMessageBox.ShowInTaskbar = true;
                advancedMessageBox.m_playSound = playSound;
                dialogResult = advancedMessageBox.ShowDialog(parentForm);
            }
            return dialogResult;
        }

		/// <summary>
		/// A null caption is replaced with the localized error title.
		/// </summary>
		public static DialogResult ShowError(string message, string caption = null)
		{
            // The icon passed is Hand, so the error box shows the error icon and triggers the
            // alert sound in OnShown.
            return ShowWithOptions(message, caption == null ? Localizer.GetString("screen.error.title") : caption, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Hand, true);
        }
        /// <summary>
        /// Wrapper that discards the result of the marshaled call.
        /// </summary>
        public static void ShowErrorMessage(string message, string caption = null)
        {
            ShowErrorMarshaled(message, caption);
        }

        /// <summary>
        /// Invoke blocks the calling thread until the dialog closes on the UI thread, then returns
        /// its result. With no main form, or when already on its thread, the dialog is shown
        /// directly.
        /// </summary>
        public static DialogResult ShowErrorMarshaled(string message, string caption = null)
        {
            if (ComboHelper.MainForm != null && ComboHelper.MainForm.InvokeRequired)
            {
                return (DialogResult)ComboHelper.MainForm.Invoke(new Func<string, string, DialogResult>(ShowError), message, caption);
            }
            else
            {
                return ShowError(message, caption);
            }
        }

        public static DialogResult ShowMarshaled(string message, string caption, MessageBoxButtons buttons, AdvancedMessageBoxIcon icon)
        {
			if (ComboHelper.MainForm != null && ComboHelper.MainForm.InvokeRequired)
			{
				// Invoke through this delegate needs every parameter of ShowWithOptions, so the
				// optional ones are passed with the same values the direct branch gets by default.
				return (DialogResult)ComboHelper.MainForm.Invoke(new Func<string, string, MessageBoxButtons, AdvancedMessageBoxIcon, bool, IWin32Window, string, bool, DialogResult>(ShowWithOptions), message, caption, buttons, icon, true, null, null, true);
            }
            else
            {
                return ShowWithOptions(message, caption, buttons, icon, true);
            }
        }

        /// <summary>
        /// A ref parameter cannot be used inside a lambda, so its value is copied into a local. The
        /// boxed helper then runs on the UI thread and returns the result and the new check state
        /// in an object array, which is unpacked back into the ref parameter. This path passes no
        /// warnings, so ShowInstrumentDialog uses its empty default.
        /// </summary>
        public static DialogResult ShowInstrumentDialogMarshaled(
            string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Instrument2 ins = null, Account acc = null, IWin32Window parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true)
        {
            if (ComboHelper.MainForm != null && ComboHelper.MainForm.InvokeRequired)
            {
                var showNext = (object)showNextParam;
                object[] mr = (object[])ComboHelper.MainForm.Invoke(new Func<object[]>(() => { return ShowInstrumentDialogBoxed(message, caption, buttons, showNext, ins, acc, parentForm, additionalErrorStrings, defCheckBoxState); }));
                var dialod = (DialogResult)mr[0];
                showNextParam = (bool)mr[1];

                return dialod;
            }
            else
            {
                return ShowInstrumentDialog(message, caption, buttons, ref showNextParam, ins, acc, parentForm, additionalErrorStrings, defCheckBoxState);
            }
        }

        /// <summary>
        /// Unboxes the flag, runs ShowInstrumentDialog with a local ref, and packs [result, flag];
        /// the indexes must match the unpacking in ShowInstrumentDialogMarshaled.
        /// </summary>
        private static object[] ShowInstrumentDialogBoxed(string message, string caption, MessageBoxButtons buttons, object showNext,
            Instrument2 ins, Account acc, IWin32Window parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true)
        {
            bool val = (bool)showNext;
            var dialogResult = ShowInstrumentDialog(message, caption, buttons, ref val, ins, acc, parentForm, additionalErrorStrings, defCheckBoxState);
            return new object[] { dialogResult, val };
        }

        /// <summary>
        /// Same copy, invoke and unpack pattern as ShowInstrumentDialogMarshaled, applied to
        /// ShowWithButtonTexts.
        /// </summary>
        public static DialogResult ShowWithButtonTextsMarshaled(string message, string caption, MessageBoxButtons buttons, List<string> buttonsText, ref bool checkBoxVal, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.None, bool playSound = true, bool checkboxShow = false, string checkBoxText = null, List<string> buttonsToolTip = null)
        {
            if (ComboHelper.MainForm != null && ComboHelper.MainForm.InvokeRequired)
            {
                var value = checkBoxVal;
                object[] mr = (object[])ComboHelper.MainForm.Invoke(new Func<object[]>(() => { return ShowWithButtonTextsBoxed(message, caption, buttons, buttonsText, value, icon, playSound, checkboxShow, checkBoxText, buttonsToolTip); }));
                var dialod = (DialogResult)mr[0];
                checkBoxVal = (bool)mr[1];

                return dialod;
            }
            else
            {
                return ShowWithButtonTexts(message, caption, buttons, buttonsText, ref checkBoxVal, icon, playSound, checkboxShow, checkBoxText, buttonsToolTip);
            }
        }

        /// <summary>
        /// Returns [result, check state]; ShowWithButtonTextsMarshaled reads indexes 0 and 1 back
        /// in that order.
        /// </summary>
        private static object[] ShowWithButtonTextsBoxed(string message, string caption, MessageBoxButtons buttons, List<string> buttonsText, bool checkBoxVal, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.None, bool playSound = true, bool checkboxShow = false, string checkBoxText = null, List<string> buttonsToolTip = null)
        {
            bool val = checkBoxVal;
            var dialogResult = ShowWithButtonTexts(message, caption, buttons, buttonsText, ref val, icon, playSound, checkboxShow, checkBoxText, buttonsToolTip);
            return new object[] { dialogResult, val };
        }

        /// <summary>
        /// Unlike the other helpers, this one shows even an empty message and always uses the
        /// Question icon. The check box starts at defCheckBoxState unless showNextParam is false,
        /// which hides and unchecks it. When an instrument is given, the dialog listens for its
        /// quotes only while ShowDialog runs.
        /// </summary>
        public static DialogResult ShowInstrumentDialog(string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Instrument2 ins, Account acc,
            IWin32Window parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true, string warnings = "")
        {
            if (caption == "Confirmation")
				caption = Localizer.GetString("general.messageBox.Confirmation");

            DialogResult result;
            using (AdvancedMessageBox advancedMessageBox = new AdvancedMessageBox(message, caption, buttons))
            {
                advancedMessageBox.MessageIcon = AdvancedMessageBoxIcon.Question;
                advancedMessageBox.m_quoteAcc = acc;
                advancedMessageBox._showNextTimeCheckBox.Checked = defCheckBoxState;
                advancedMessageBox.AdditionalErrors = additionalErrorStrings;
                advancedMessageBox.AdditionalWarning = warnings;

                if (ins != null)
                {
                    // Must come after the constructor has set the message text, because
                    // subscribing captures that text as the placeholder template.
                    advancedMessageBox.SubscribeInstrument(ins);
                }

                if (!showNextParam)
                {
                    advancedMessageBox._showNextTimeCheckBox.Visible = false;
                    advancedMessageBox._showNextTimeCheckBox.Checked = false;
                }

                advancedMessageBox.ShowInTaskbar = true;
                result = advancedMessageBox.ShowDialog(parentForm);

                if (ins!= null)
                {
                    // Unsubscribed after ShowDialog returns and before the using block disposes
                    // the form, so quote callbacks stop reaching it.
                    advancedMessageBox.UnsubscribeInstrument(ins);
                }

                showNextParam = advancedMessageBox.ShowNextTimeChecked;
            }
            return result;
        }

        /// <summary>
        /// Returns at once without a result; the form is not wrapped in using and stays open until
        /// the user closes it.
        /// </summary>
        public static void ShowModeless(string message, string caption, MessageBoxButtons buttons, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.None)
        {
            if (caption == "Confirmation")
                caption = Localizer.GetString("general.messageBox.Confirmation");

            AdvancedMessageBox advancedMessageBox = new AdvancedMessageBox(message, caption, buttons); // Nonmodal
            advancedMessageBox.MessageIcon = icon;
            advancedMessageBox.ShowNextTimeVisible = false;
            advancedMessageBox.ShowInTaskbar = true;
            advancedMessageBox.Show();
            advancedMessageBox.BringToFront();
        }

        /// <summary>
        /// When off the UI thread it calls itself through Invoke, so the second pass takes the else
        /// branch and creates the form on the UI thread. Invoke waits only until Show returns, not
        /// until the form closes.
        /// </summary>
        public static void ShowModelessMarshaled(string message, string caption, MessageBoxButtons buttons, AdvancedMessageBoxIcon icon)
        {
            if (ComboHelper.MainForm != null && ComboHelper.MainForm.InvokeRequired)
            {
                ComboHelper.MainForm.Invoke(new Action<string, string, MessageBoxButtons, AdvancedMessageBoxIcon>(ShowModelessMarshaled), message, caption, buttons, icon);
            }
            else
            {
                if (caption == "Confirmation")
                    caption = Localizer.GetString("general.messageBox.Confirmation");

                AdvancedMessageBox advancedMessageBox = new AdvancedMessageBox(message, caption, buttons); // Nonmodal
                advancedMessageBox.MessageIcon = icon;
                advancedMessageBox.ShowNextTimeVisible = false;
                advancedMessageBox.ShowInTaskbar = true;
                advancedMessageBox.Show();
                advancedMessageBox.BringToFront();
            }
        }

        /// <summary>
        /// Quotes that are not Quote1Message are ignored. The placeholders $market$buy and
        /// $market$sell in the saved template are replaced with the ask and bid spread for the
        /// stored account, formatted by the instrument. When called off the UI thread, the update
        /// is posted with BeginInvoke only if the label's handle exists; otherwise that quote's
        /// text is dropped.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            Quote1Message m = message as Quote1Message;

            if (m == null)
                return;

            string s = m_spreadText;

            if (message == null)
            {
                s = s.Replace("$market$buy", "");
                s = s.Replace("$market$sell", "");
            }
            else
            {
                s = s.Replace("$market$buy", m_ins.formatPrice(m.AskSpread(m_quoteAcc, m_ins), true));
                s = s.Replace("$market$sell", m_ins.formatPrice(m.BidSpread(m_quoteAcc, m_ins), true));
            }

            if (_textLabel.InvokeRequired)
            {
                if (_textLabel.Created)
                {
                    _textLabel.BeginInvoke(new Action<string>(UpdateText), s);
                }
            }
            else
            {
                UpdateText(s);
            }
        }
        private void UpdateText(string result)
        {
            _textLabel.Text = result;
        }

        /// <summary>
        /// Saves the current label text as the template and stores the instrument. It then applies
        /// the last known quote at once, so prices appear before the first new quote, and registers
        /// for new-quote events.
        /// </summary>
        public void SubscribeInstrument(Instrument2 ins)
        {
            m_spreadText = _textLabel.Text;
            m_ins = ins;

            if (ins.LastQuote != null)
            {
                newQuote(ins.LastQuote);
            }

            ins?.SubscribeListener(this, QuoteEvent.RT_NEW_QUOTE);
        }
        /// <summary>
        /// Unregisters the instrument stored by SubscribeInstrument; the argument itself is not
        /// used.
        /// </summary>
        public void UnsubscribeInstrument(Instrument2 ins)
        {
            m_ins?.UnsubscribeListener(this, QuoteEvent.RT_NEW_QUOTE);
        }

        /// <summary>
        /// Registers six delegates with MessageBoxService: ShowError, ShowWithOptions,
        /// ShowInstrumentDialog and the three marshaled variants. The service passes parentForm as
        /// an object, so it is converted with as; any value that is not an IWin32Window becomes
        /// null, meaning the dialog has no owner.
        /// </summary>
        public static void CacheDelegates()
        {
            MessageBoxService.Register(
                (message, caption) => ShowError(message, caption),
                (message, caption, buttons, icon, playSound, parentForm, additionalErrorStrings, allowClosebutton) =>
                    ShowWithOptions(message, caption, buttons, icon, playSound, parentForm as IWin32Window, additionalErrorStrings, allowClosebutton),
                (string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Instrument2 ins, Account acc, object parentForm, string additionalErrorStrings, bool defCheckBoxState, string warnings) =>
                    ShowInstrumentDialog(message, caption, buttons, ref showNextParam, ins, acc, parentForm as IWin32Window, additionalErrorStrings, defCheckBoxState, warnings),
                (message, caption) => ShowErrorMarshaled(message, caption),
                (string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Instrument2 ins, Account acc, object parentForm, string additionalErrorStrings, bool defCheckBoxState) =>
                    ShowInstrumentDialogMarshaled(message, caption, buttons, ref showNextParam, ins, acc, parentForm as IWin32Window, additionalErrorStrings, defCheckBoxState),
                (message, caption, buttons, icon) => ShowMarshaled(message, caption, buttons, icon));
        }

        #region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes only the designer component container here; the base form handles its child
			// controls.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
        }

		#endregion

		#region Initalize

		private IContainer components = null;
		private AdvancedButton okButton;
		private AdvancedButton cancelButton;
		private AdvancedButton thirdButton;
		private AdvancedLabel _textLabel;
		private AdvancedLink _advancedLink;
		private PictureBox _captionImageNegative;
		/// <summary>
		/// Bottom-docked bar holding the check box and the three buttons; its height is part of the
		/// UpdateLayout height formula.
		/// </summary>
		private Panel bevelCaption2;
		/// <summary>
		/// Top-docked panel fixed at 107 px that holds the icon and the message text; its height is
		/// also part of the UpdateLayout formula.
		/// </summary>
		private Panel backgroundPanel1;
		private Panel _linkPanel;
		/// <summary>
		/// Starts checked in the designer, so helpers that leave it alone report true unless the
		/// user unchecks it.
		/// </summary>
		private AdvancedCheckBox _showNextTimeCheckBox;
		/// <summary>
		/// One shared panel for both the extra error text and the warning text, with a single
		/// picture.
		/// </summary>
		private AdvancedPanel _additionalErrorPanel;
		private AdvancedLabel _additionalWarningLabel;
		private PictureBox _additionalErrorsPictureBox;
		private AdvancedLabel _additionalErrorLabel;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.okButton = new AdvancedButton();
			this.cancelButton = new AdvancedButton();
			this._captionImageNegative = new PictureBox();
			this.bevelCaption2 = new Panel();
		    this._showNextTimeCheckBox = new AdvancedCheckBox();
		    this.thirdButton = new AdvancedButton();
			this.backgroundPanel1 = new Panel();
			this._linkPanel = new Panel();
			this._textLabel = new AdvancedLabel();
			this._advancedLink = new AdvancedLink();
			this._additionalErrorPanel = new AdvancedPanel();
			this._additionalWarningLabel = new AdvancedLabel();
			this._additionalErrorsPictureBox = new PictureBox();
			this._additionalErrorLabel = new AdvancedLabel();
			((System.ComponentModel.ISupportInitialize)(this.okButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._captionImageNegative)).BeginInit();
			this.bevelCaption2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.thirdButton)).BeginInit();
			this.backgroundPanel1.SuspendLayout();
			this._linkPanel.SuspendLayout();
			this._additionalErrorPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._additionalErrorsPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Checked = false;
			this.okButton.Cursor = Cursors.Default;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Group = null;
			this.okButton.Image = null;
			this.okButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.okButton.ImageCheked = null;
			this.okButton.LinkArea = new LinkArea(0, 0);
			this.okButton.Location = new Point(293, 15);
			this.okButton.MinimumDropDownSize = new Size(0, 0);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(88, 25);
			this.okButton.TabIndex = 0;
			this.okButton.AdvancedButtonStyle = AdvancedButtonStyle.Regular;
			this.okButton.Text = "OK";
			this.okButton.Tooltip = null;
			this.okButton.TooltipSubButton = null;
			this.okButton.Click += new EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Checked = false;
			this.cancelButton.Cursor = Cursors.Default;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Group = null;
			this.cancelButton.Image = null;
			this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.cancelButton.ImageCheked = null;
			this.cancelButton.LinkArea = new LinkArea(0, 0);
			this.cancelButton.Location = new Point(387, 15);
			this.cancelButton.MinimumDropDownSize = new Size(0, 0);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(88, 25);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Regular;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Tooltip = null;
			this.cancelButton.TooltipSubButton = null;
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			// 
			// captionImageNegative
			// 
			this._captionImageNegative.Location = new Point(32, 35);
			this._captionImageNegative.Name = "captionImageNegative";
			this._captionImageNegative.Size = new Size(32, 32);
			this._captionImageNegative.SizeMode = PictureBoxSizeMode.StretchImage;
			this._captionImageNegative.TabIndex = 26;
			this._captionImageNegative.TabStop = false;
			// 
			// bevelCaption2
			// 
			this.bevelCaption2.Controls.Add(this._showNextTimeCheckBox);
			this.bevelCaption2.Controls.Add(this.thirdButton);
			this.bevelCaption2.Controls.Add(this.cancelButton);
			this.bevelCaption2.Controls.Add(this.okButton);
			this.bevelCaption2.Dock = DockStyle.Bottom;
			this.bevelCaption2.Location = new Point(0, 134);
			this.bevelCaption2.Name = "panel2";
			this.bevelCaption2.Size = new Size(468, 47);
			this.bevelCaption2.TabIndex = 30;
			// 
			// showNextTimeCheckBox
			// 
			this._showNextTimeCheckBox.Checked = true;
			this._showNextTimeCheckBox.CheckState = CheckState.Checked;
			this._showNextTimeCheckBox.Location = new Point(10, 18);
			this._showNextTimeCheckBox.Name = "showNextTimeCheckBox";
			this._showNextTimeCheckBox.Size = new Size(140, 17);
			this._showNextTimeCheckBox.TabIndex = 3;
			this._showNextTimeCheckBox.Text = "Show next time";
			// 
			// thirdButton
			// 
			this.thirdButton.Checked = false;
			this.thirdButton.Cursor = Cursors.Default;
			this.thirdButton.DialogResult = DialogResult.OK;
			this.thirdButton.Group = null;
			this.thirdButton.Image = null;
			this.thirdButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.thirdButton.ImageCheked = null;
			this.thirdButton.LinkArea = new LinkArea(0, 0);
			this.thirdButton.Location = new Point(199, 15);
			this.thirdButton.MinimumDropDownSize = new Size(0, 0);
			this.thirdButton.Name = "thirdButton";
			this.thirdButton.Size = new Size(88, 25);
			this.thirdButton.TabIndex = 30;
			this.thirdButton.AdvancedButtonStyle = AdvancedButtonStyle.Regular;
			this.thirdButton.Text = "Third";
			this.thirdButton.Tooltip = null;
			this.thirdButton.TooltipSubButton = null;
			this.thirdButton.Visible = false;
			this.thirdButton.Click += new EventHandler(this.thirdButton_Click);
			// 
			// backgroundPanel1
			// 
			this.backgroundPanel1.Controls.Add(this._captionImageNegative);
			this.backgroundPanel1.Controls.Add(this._textLabel);
			this.backgroundPanel1.Dock = DockStyle.Top;
			this.backgroundPanel1.Location = new Point(0, 0);
			this.backgroundPanel1.MaximumSize = new Size(484, 107);
			this.backgroundPanel1.MinimumSize = new Size(484, 107);
			this.backgroundPanel1.Name = "backgroundPanel1";
			this.backgroundPanel1.Size = new Size(484, 107);
			this.backgroundPanel1.TabIndex = 32;
			// 
			// _linkPanel
			// 
			this._linkPanel.Controls.Add(this._advancedLink);
			this._linkPanel.Location = new Point(0, 107);
			this._linkPanel.Name = "linkPanel";
			this._linkPanel.Size = new Size(484, 16);
			this._linkPanel.Visible = false;
			// 
			// textLabel
			// 
			this._textLabel.AutoSize = true;
			this._textLabel.BackColor = Color.Transparent;
			this._textLabel.CustomBackColor = Color.Empty;
			this._textLabel.CustomForeColor = Color.Empty;
			this._textLabel.CustomShadowColor = Color.Empty;
			this._textLabel.Location = new Point(90, 0);
			this._textLabel.MaximumSize = new Size(364, 107);
			this._textLabel.MinimumSize = new Size(364, 107);
			this._textLabel.Name = "textLabel";
			this._textLabel.ShowToolTip = false;
			this._textLabel.Size = new Size(364, 107);
			this._textLabel.TabIndex = 2;
			this._textLabel.Text = "У вас имеются незакрытые позиции.\r\nВы точн хотите выйти?";
			this._textLabel.TextAlign = ContentAlignment.MiddleLeft;
			this._textLabel.TextAlignment = StringAlignment.Near;
			this._textLabel.TextLineAlignment = StringAlignment.Center;
			// 
			// advancedLink
			// 
			this._advancedLink.AutoSize = true;
			this._advancedLink.Name = "advancedLink";
			this._advancedLink.Location = new Point(90, 0);
			this._advancedLink.Size = new Size(364, 0);
			this._advancedLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.advancedLink_LinkClicked);
			// 
			// _additionalErrorPanel
			// 
			this._additionalErrorPanel.Controls.Add(this._additionalWarningLabel);
			this._additionalErrorPanel.Controls.Add(this._additionalErrorsPictureBox);
			this._additionalErrorPanel.Controls.Add(this._additionalErrorLabel);
			this._additionalErrorPanel.Location = new Point(0, 107);
			this._additionalErrorPanel.Name = "additionalErrorPanel";
			this._additionalErrorPanel.Size = new Size((500), 88);
			this._additionalErrorPanel.TabIndex = 33;
			this._additionalErrorPanel.Visible = false;
			// 
			// _additionalWarningLabel
			// 
			this._additionalWarningLabel.AutoSize = true;
			this._additionalWarningLabel.BackColor = Color.Transparent;
			this._additionalWarningLabel.CustomBackColor = Color.Empty;
			this._additionalWarningLabel.CustomForeColor = Color.DarkRed;
			this._additionalWarningLabel.CustomShadowColor = Color.Empty;
			this._additionalWarningLabel.Location = new Point(100, 62);
			this._additionalWarningLabel.MaximumSize = new Size(364, 0);
			this._additionalWarningLabel.MinimumSize = new Size(364, 0);
			this._additionalWarningLabel.Name = "additionalWarningLabel";
			this._additionalWarningLabel.ShowToolTip = false;
			this._additionalWarningLabel.Size = new Size(364, 28);
			this._additionalWarningLabel.TabIndex = 29;
			this._additionalWarningLabel.Text = "У вас имеются незакрытые позиции.\r\nВы точн хотите выйти?";
			this._additionalWarningLabel.TextAlign = ContentAlignment.MiddleLeft;
			this._additionalWarningLabel.TextAlignment = StringAlignment.Near;
			this._additionalWarningLabel.TextLineAlignment = StringAlignment.Center;
			// 
			// additionalErrorsPictureBox
			// 
			this._additionalErrorsPictureBox.Location = new Point(32, 27);
			this._additionalErrorsPictureBox.Name = "additionalErrorsPictureBox";
			this._additionalErrorsPictureBox.Size = new Size(32, 32);
			this._additionalErrorsPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			this._additionalErrorsPictureBox.TabIndex = 26;
			this._additionalErrorsPictureBox.TabStop = false;
			// 
			// _additionalErrorLabel
			// 
			this._additionalErrorLabel.AutoSize = true;
			this._additionalErrorLabel.BackColor = Color.Transparent;
			this._additionalErrorLabel.CustomBackColor = Color.Empty;
			this._additionalErrorLabel.CustomForeColor = Color.DarkRed;
			this._additionalErrorLabel.CustomShadowColor = Color.Empty;
			this._additionalErrorLabel.Location = new Point(100, 20);
			this._additionalErrorLabel.MaximumSize = new Size(364, 0);
			this._additionalErrorLabel.MinimumSize = new Size(364, 0);
			this._additionalErrorLabel.Name = "additionalErrorLabel";
			this._additionalErrorLabel.ShowToolTip = false;
			this._additionalErrorLabel.Size = new Size(364, 28);
			this._additionalErrorLabel.TabIndex = 27;
			this._additionalErrorLabel.Text = "У вас имеются незакрытые позиции.\r\nВы точн хотите выйти?";
			this._additionalErrorLabel.TextAlign = ContentAlignment.MiddleLeft;
			this._additionalErrorLabel.TextAlignment = StringAlignment.Near;
			this._additionalErrorLabel.TextLineAlignment = StringAlignment.Center;
			// 
			// AdvancedMessageBox
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(468, 171);
			this.Controls.Add(this._linkPanel);
			this.Controls.Add(this._additionalErrorPanel);
			this.Controls.Add(this.backgroundPanel1);
			this.Controls.Add(this.bevelCaption2);
			this.DoubleBuffered = true;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MaximumSize = new Size(484, 1000);
			this.MinimizeBox = false;
			this.MinimumSize = new Size(484, 0);
			this.Name = "AdvancedMessageBox";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			((System.ComponentModel.ISupportInitialize)(this.okButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._captionImageNegative)).EndInit();
			this.bevelCaption2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.thirdButton)).EndInit();
			this.backgroundPanel1.ResumeLayout(false);
			this.backgroundPanel1.PerformLayout();
			this._additionalErrorPanel.ResumeLayout(false);
			this._additionalErrorPanel.PerformLayout();
			this._linkPanel.ResumeLayout(false);
			this._linkPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._additionalErrorsPictureBox)).EndInit();
			this.ResumeLayout(false);
		}
        #endregion
    }
}
