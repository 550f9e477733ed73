/*
 * Shows a themed message dialog, either modal or modeless. It has one to three buttons, an
 * optional "show next time" check box, an optional clickable link, extra error and warning lines,
 * and optionally a message whose price placeholders follow live quotes. Static Show* methods build
 * a dialog, set its properties, show it, and copy the check-box state back through ref parameters.
 * The OnUiThread and instrument variants first marshal onto the UI thread through ComboBoxHelper's
 * controls. Setting AdditionalErrors, Warnings or MessageLink calls Resize, which derives the form
 * height from measured label heights. RegisterCallbacks hands these methods to
 * ConfirmationParameters as delegates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Orders;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.requestResponses;
using com.TalnoNor.Trading.requestResponses.element;
using com.TalnoNor.Trading.util;
using TradeLogic.application.commonMessages.eventArgs;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Bindings2;
using Controls2;
using Core2;
using Instruments2;
using Resources;
// The bitmap's calling-thread option of ThemeColors.GetBitmap (None: the UI thread's own bitmap).
using BitmapOption = App.Runtime.ScaleMode;
// The kind of browser window a link opens in (core's Utils.OpenBrowser).
using EventKind = com.TalnoNor.Trading.util.BrowserKind;

namespace OrderEntry2
{
    /// <summary>
    /// Summary description for AdvancedMessageBox.
    /// </summary>
    [ScreenName("AdvancedMessageBox")]
    public partial class AdvancedMessageBox : AdvancedForm, IQuoteListener
    {
        /// <summary>
        /// Extra pixels that a subclass adds to the form height computed in Resize; zero here.
        /// </summary>
        protected virtual int AdditionalHeight => 0;

        bool _play;
        /// <summary>
        /// Icon kind last set through Icon. OnShown reads it to decide whether to play the alert
        /// sound.
        /// </summary>
        AdvancedMessageBoxIcon _type = AdvancedMessageBoxIcon.Information;
        /// <summary>
        /// Button set given to the constructor. OnKeyDown maps Return and Escape to a result
        /// according to it.
        /// </summary>
        MessageBoxButtons _buttons = MessageBoxButtons.OKCancel;
        /// <summary>
        /// Button that OnShown focuses. None keeps the default focus. ShowWithFocus sets it from
        /// its focusedButton argument.
        /// </summary>
        protected MessageBoxOptions _focusedButton;
        /// <summary>
        /// Check-box state that the static methods copy back into their ref parameters once the
        /// dialog has closed.
        /// </summary>
        protected bool ShowNextChecked => _showNextTimeCheckBox.Checked;

        /// <summary>
        /// Hides Form.Icon. It picks the themed picture shown left of the message and records the
        /// kind for OnShown; Information, Default and any unlisted value fall to the info image.
        /// </summary>
        public new AdvancedMessageBoxIcon Icon
        {
            set
            {
                switch (value)
                {
                    case AdvancedMessageBoxIcon.Question:
                        _informationImagePictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_question.png", false);
                        break;
                    case AdvancedMessageBoxIcon.Warning:
                        _informationImagePictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
                        break;
                    case AdvancedMessageBoxIcon.Error:
                        _informationImagePictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_error.png", false);
                        break;
                    case AdvancedMessageBoxIcon.AlertLow:
                        _informationImagePictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.icon_alert_low.png", false);
                        break;
                    case AdvancedMessageBoxIcon.AlertMedium:
                        _informationImagePictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.icon_alert_medium.png", false);
                        break;
                    case AdvancedMessageBoxIcon.AlertHigh:
                        _informationImagePictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.icon_alert_high.png", false);
                        break;
                    default:
                        _informationImagePictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_info.png", BitmapOption.None);
                        break;
                }

                _type = value;
            }
        }

        /// <summary>
        /// Write-only shortcut to the check box's visibility. ShowWithButtonTexts replaces it a few
        /// lines later by setting Visible directly.
        /// </summary>
        private bool showNextTimeCheckBoxVisible
        {
            set { _showNextTimeCheckBox.Visible = value; }
        }

        public string AdditionalErrors
        {
            get { return _additionalErrorStrings; }
            set
            {
                _additionalErrorStrings = value;

                // A null or empty value keeps the label's previous text. Resize then hides that
                // label, and hides the whole extra panel when there are no warnings either.
                if (_additionalErrorStrings != null && !string.IsNullOrEmpty(_additionalErrorStrings))
                {
                    _additionalErrorLabel.Text = _additionalErrorStrings;
                }

                Resize();
            }
        }

        public string Warnings
        {
            get { return _additionalWarnings; }
            set
            {
                _additionalWarnings = value;

                // Same rule as AdditionalErrors: an empty value leaves the old text in place and
                // Resize hides the label.
                if (!string.IsNullOrEmpty(_additionalWarnings))
                {
                    _additionalWarningLabel.Text = _additionalWarnings;
                }

                Resize();
            }
        }

        public MessageLink MessageLink
        {
            get { return _link; }
            set
            {
                _link = value;

                // The link is made clickable only when it has a Title. The label shows
                // AlternativeText when present, else Text, and the link range spans the whole
                // shown text; a 12-character text gives (0, 12).
                if (!string.IsNullOrEmpty(_link?.Title))
                {
                    _linkLabel.Text = !string.IsNullOrEmpty(_link.AlternativeText) ? _link.AlternativeText : _link.Text;
                    _linkLabel.AddLink(_link.Title, (0, _linkLabel.Text.Length));
                }

                Resize();
            }
        }

        /// <summary>
        /// Recomputes the form height from the visible sections. Every setter that changes text
        /// calls it, so the order in which properties are set does not matter. The heights start
        /// from the information panel's designed 99 pixels, not from its current height, so each
        /// call gives the same height for the same texts.
        /// </summary>
        private void Resize()
        {
            var isAdditionalErrorVisible = !string.IsNullOrEmpty(_additionalErrorStrings);
            var isAdditionalWarningsVisible = !string.IsNullOrEmpty(_additionalWarnings);
            var isAdditionalTextVisible = isAdditionalErrorVisible || isAdditionalWarningsVisible;

            _additionalErrorsPanel.Visible = isAdditionalTextVisible;
            _additionalErrorLabel.Visible = isAdditionalErrorVisible;
            _additionalWarningLabel.Visible = isAdditionalWarningsVisible;
            var additionalErrorHeight = isAdditionalErrorVisible ? GetLabelHeight(_additionalErrorLabel) : 0;
            // Example: a 30-pixel error label and a 20-pixel warning label give a warning height
            // of max(20, 99 − 30 − 16 = 53) = 53 and a text height of max(48, 83) = 83. Errors
            // alone at 30 pixels give max(48, 30) = 48, which is the panel's designed minimum.
            var additionalWarningHeight = isAdditionalWarningsVisible ? Math.Max(GetLabelHeight(_additionalWarningLabel), 99 - additionalErrorHeight - 8 * 2) : 0;
            var additionalTextHeight = isAdditionalTextVisible ? Math.Max(_additionalErrorsPanel.MinimumSize.Height, additionalErrorHeight + additionalWarningHeight) : 0;
            // Example: a 30-pixel label in the default 99-pixel panel gives max(30, 99) + 16 =
            // 115, on every call.
            var informationLabelHeightHeight = Math.Max(GetLabelHeight(_textLabel), 99) + 8 * 2;
            _informationPanel.Height = informationLabelHeightHeight;
            // Fixed 30 pixels, plus the information, extra-text and bottom (designed 57) heights,
            // plus AdditionalHeight; for example 30 + 115 + 83 + 57 = 285. The form's designed
            // minimum of 188 and maximum of 1000 bound the result.
            Height = 30 + informationLabelHeightHeight + additionalTextHeight + _bottomPanel.Height + AdditionalHeight;
            // The errors panel is docked below the information panel with the height counted for
            // it (filling, it got no room in the form's auto-sized content panel under Mono and lay
            // over the buttons).
            _additionalErrorsPanel.Height = additionalTextHeight;
            _additionalWarningLabel.Height = additionalWarningHeight;

            // The text and link labels fill the same slot, so exactly one is shown. The link label
            // shows whenever MessageLink is set, even when its Title is empty.
            _textLabel.Visible = MessageLink == null;
            _linkLabel.Visible = MessageLink != null;
        }

        /// <summary>
        /// Wires the buttons for the given set and picks a matching default icon, then applies the
        /// theme and sizes the form. Visible buttons run left to right as third (x 192), OK (286)
        /// and Cancel (378).
        /// </summary>
        public AdvancedMessageBox(string message, string caption, MessageBoxButtons buttons)
        {
            AutoScaleMode = AutoScaleMode.None;
            isDrawCaptionSeparator = true;

            InitializeComponent();
            FormBorderStyle = FormBorderStyle.FixedSingle;
            AutoScaleMode = AutoScaleMode.None;

            _okButton.Cursor = _cancelButton.Cursor = _thirdButton.Cursor = Cursors.Hand;

            Name = "AdvancedMessageBox";

            Text = " " + caption;
            _textLabel.Text = message;
            _buttons = buttons;
            // For OK, the middle button is hidden and the Cancel-position button becomes the
            // single OK button returning DialogResult.OK.
            if (buttons == MessageBoxButtons.OK)
            {
                _okButton.Visible = false;
                _cancelButton.Style = AdvancedButtonStyle.Standard;
                _cancelButton.DialogResult = DialogResult.OK;
                _cancelButton.Text = Charting.Localization2.Translate("general.messageBox.ok");
                Icon = AdvancedMessageBoxIcon.Information;
            }
            else if (buttons == MessageBoxButtons.YesNo)
            {
                _okButton.DialogResult = DialogResult.Yes;
                _cancelButton.DialogResult = DialogResult.No;
                _okButton.Text = Charting.Localization2.Translate("general.messageBox.yes");
                _cancelButton.Text = Charting.Localization2.Translate("general.messageBox.no");
                Icon = AdvancedMessageBoxIcon.Question;
            }
            else if (buttons == MessageBoxButtons.YesNoCancel)
            {
                // For YesNoCancel, the otherwise hidden left button carries Yes, so the buttons
                // read Yes, No, Cancel from left to right.
                _thirdButton.Text = Charting.Localization2.Translate("general.messageBox.yes");
                _thirdButton.DialogResult = DialogResult.Yes;
                _thirdButton.Visible = true;

                _okButton.Text = Charting.Localization2.Translate("general.messageBox.no");
                _okButton.DialogResult = DialogResult.No;
                _cancelButton.Text = Charting.Localization2.Translate("general.messageBox.cancel");
                _cancelButton.DialogResult = DialogResult.Cancel;
                Icon = AdvancedMessageBoxIcon.Question;
            }
            else
            {
                // OKCancel and any other button set keep the designer results OK and Cancel and
                // get the Question icon.
                _okButton.Text = Charting.Localization2.Translate("general.messageBox.ok");
                _cancelButton.Text = Charting.Localization2.Translate("general.messageBox.cancel");
                Icon = AdvancedMessageBoxIcon.Question;
            }

            _showNextTimeCheckBox.Text = Charting.Localization2.Translate("general.messageBox.showNextTime");

            // ThemeChanged must run before Resize because it sets the text label's font, and
            // GetLabelHeight measures with that font.
            ThemeChanged();
            Resize();
        }

        protected virtual void okButton_Click(object sender, EventArgs e)
        {
            // The clicked button's DialogResult is already set, so ShowDialog returns it.
            // Subclasses may override this to act before closing.
            Close();
        }

        protected virtual void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void thirdButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (global::App.Sounds.SoundManager.SoundsEnabled)
            {
                // The alert plays only with sounds enabled and an Error or Warning icon or
                // non-empty extra error text. ShowWithFocus keeps the constructor icon for
                // Default, so that case stays silent unless errors are given.
                if (_type == AdvancedMessageBoxIcon.Error || _type == AdvancedMessageBoxIcon.Warning ||
                    !string.IsNullOrEmpty(AdditionalErrors))
                {
                    global::App.Sounds.SoundManager.QueueSound("sound.alert");
                }
            }

            // Focus is set once the form is shown, when its buttons can take it.
            SetFocusedButton();
        }

        private void SetFocusedButton()
        {
            if (_focusedButton == MessageBoxOptions.None)
            {
                return;
            }
            if (_focusedButton == MessageBoxOptions.OK)
            {
                _okButton.Focus();
            }
            else if (_focusedButton == MessageBoxOptions.Cancel)
            {
                _cancelButton.Focus();
            }
            else if (_focusedButton == MessageBoxOptions.ThirdButton)
            {
                _thirdButton.Focus();
            }
        }

        /// <summary>
        /// KeyPreview is on, so the form sees these keys. The result follows the key: for
        /// YesNoCancel, Return gives Yes through the third button and Escape gives Cancel. With a
        /// single OK button, Escape is not handled here. DialogResult is set before the handler
        /// closes the form, so ShowDialog reports it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (_buttons == MessageBoxButtons.OK)
            {
                if (e.KeyCode == Keys.Return)
                {
                    DialogResult = DialogResult.OK;
                    okButton_Click(null, null);
                }
            }
            else if (_buttons == MessageBoxButtons.YesNo)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    DialogResult = DialogResult.No;
                    cancelButton_Click(null, null);
                }
                else if (e.KeyCode == Keys.Return)
                {
                    DialogResult = DialogResult.Yes;
                    okButton_Click(null, null);
                }
            }
            else if (_buttons == MessageBoxButtons.YesNoCancel)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    DialogResult = DialogResult.Cancel;
                    cancelButton_Click(null, null);
                }
                else if (e.KeyCode == Keys.Return)
                {
                    DialogResult = DialogResult.Yes;
                    thirdButton_Click(null, null);
                }
            }
            else
            {
                if (e.KeyCode == Keys.Escape)
                {
                    DialogResult = DialogResult.Cancel;
                    cancelButton_Click(null, null);
                }
                else if (e.KeyCode == Keys.Return)
                {
                    DialogResult = DialogResult.OK;
                    okButton_Click(null, null);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (Owner != null)
            {
                // Copying the owner's TopMost keeps the dialog from opening behind a topmost
                // owner.
                TopMost = Owner.TopMost;
            }
            base.OnLoad(e);
        }

        public override void ThemeChanged()
        {
            // Reapplies colors, the extra-panel warning bitmap and fonts. A font change alters the
            // heights Resize measures, and the constructor runs this before its first Resize.
            base.ThemeChanged();
            _additionalWarningLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
            _additionalErrorLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
            _additionalErrorsPictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            _textLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            _textLabel.CustomShadowColor = AppContext2.Instance.ThemeColors.Colors.ContentShadowColor;
            _bottomPanel.BackColor = _informationPanel.BackColor = Color.Transparent;
            _textLabel.Font = AppContext2.Instance.GetFonts().GetTextFont();
            _linkLabel.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            _linkLabel.LinkColor = AppContext2.Instance.ThemeColors.Colors.LinkColor;

            _linkLabel.Font = AppContext2.Instance.GetFonts().GetTextFont();
            _linkLabel.ResetActiveLinkColor();
        }

        private void _linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var url = _linkLabel.Text;
            if (!url.StartsWith("http"))
            {
                url = "http://" + url;
            }

            try
            {
                // Hands the address to the shell's default handler. Any exception falls back to
                // Utils.OpenBrowser.
                Process.Start(new ProcessStartInfo(url));
            }
            catch
            {
                Utils.OpenBrowser("External Browser", url, EventKind.Chrome);
            }
        }

        /// <summary>
        /// A null or empty tooltip leaves that button's current tooltip in place.
        /// </summary>
        public void SetButtonTooltips(string okBtnToolTip, string canselBtnToolTip, string thirdBtnToolTip)
        {
            if (!string.IsNullOrEmpty(okBtnToolTip))
            {
                _okButton.Tooltip = okBtnToolTip;
            }

            if (!string.IsNullOrEmpty(canselBtnToolTip))
            {
                _cancelButton.Tooltip = canselBtnToolTip;
            }

            if (!string.IsNullOrEmpty(thirdBtnToolTip))
            {
                _thirdButton.Tooltip = thirdBtnToolTip;
            }
        }

        /// <summary>
        /// Sets all three texts unconditionally, null included, and does not call Resize.
        /// </summary>
        public void SetButtonTexts(string okBtnText, string canselBtnText, string thirdBtnText)
        {
            _okButton.Text = okBtnText;
            _cancelButton.Text = canselBtnText;
            _thirdButton.Text = thirdBtnText;
        }

        /// <summary>
        /// A null or empty message returns OK without showing anything. showNextParam false hides
        /// and unchecks the box, so it comes back false. True leaves the box visible and checked
        /// from the designer, and returns the user's final choice. The icon is applied as given, so
        /// Default shows the info image.
        /// </summary>
        public static DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons,
            ref bool showNextParam, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Default, IWin32Window parentForm = null, bool allowCloseButton = true)
        {
            // Only the exact caption "Confirmation" is swapped for its translation; every static
            // show method repeats this rule.
            if (caption == "Confirmation")
            {
                caption = Charting.Localization2.Translate("general.messageBox.Confirmation");
            }

            if (string.IsNullOrEmpty(message)) return DialogResult.OK;
            DialogResult result;

            using (var dlg = new AdvancedMessageBox(message, caption, buttons))
            {
                if (!showNextParam)
                {
                    dlg._showNextTimeCheckBox.Visible = false;
                    dlg._showNextTimeCheckBox.Checked = false;
                }
                dlg.Icon = icon;
                dlg.AllowCloseButton = allowCloseButton;
                result = dlg.ShowDialog(parentForm);
                showNextParam = dlg.ShowNextChecked;
            }
            return result;
        }

        public static DialogResult ShowLink(MessageLink link, string caption, MessageBoxButtons buttons, ref bool showNextParam, 
            AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Default, IWin32Window parentForm = null, bool allowCloseButton = true)
        {
            if (caption == "Confirmation")
            {
                caption = Charting.Localization2.Translate("general.messageBox.Confirmation");
            }
            DialogResult result;
            // There is no empty-message check here. The message is empty on purpose, and the
            // MessageLink setter switches the dialog to the link label.
            using (var dlg = new AdvancedMessageBox(string.Empty, caption, buttons))
            {
                if (!showNextParam)
                {
                    dlg._showNextTimeCheckBox.Visible = false;
                    dlg._showNextTimeCheckBox.Checked = false;
                }
                dlg.Icon = icon;
                dlg.AllowCloseButton = allowCloseButton;
                dlg.MessageLink = link;
                result = dlg.ShowDialog(parentForm);
                showNextParam = dlg.ShowNextChecked;
            }
            return result;
        }

        public static DialogResult ShowWithButtonTexts(string message, string caption, MessageBoxButtons buttons, List<string> buttonsText, ref bool checkBoxVal, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Default, bool playSound = true, bool checkboxShow = false,
            string checkBoxText = null, List<string> buttonsToolTip = null)
        {
            if (caption == "Confirmation")
            {
                caption = Charting.Localization2.Translate("general.messageBox.Confirmation");
            }

            if (string.IsNullOrEmpty(message)) return DialogResult.OK;

            DialogResult result;
            using (var dlg = new AdvancedMessageBox(message, caption, buttons))
            {
                // The dialog is topmost, shown without an owner, and listed in the taskbar.
                dlg.TopMost = true;
                dlg.showNextTimeCheckBoxVisible = false;
                dlg.Icon = icon;
                dlg.ShowInTaskbar = true;
                dlg._play = playSound;
                // This replaces the visibility just set through showNextTimeCheckBoxVisible. The
                // box starts at checkBoxVal, and its final state returns through the same
                // parameter.
                dlg._showNextTimeCheckBox.Visible = checkboxShow;
                dlg._showNextTimeCheckBox.Checked = checkBoxVal;
                dlg._showNextTimeCheckBox.Text = checkBoxText;
                // Texts map by count: one goes to OK, two to OK and Cancel, and three to third, OK
                // and Cancel in left-to-right order. Any other count keeps the constructor's
                // texts, and the tooltips below follow the same mapping.
                if (buttonsText != null)
                {
                    if (buttonsText.Count == 1)
                    {
                        dlg._okButton.Text = buttonsText[0];
                    }
                    else if (buttonsText.Count == 2)
                    {
                        dlg._okButton.Text = buttonsText[0];
                        dlg._cancelButton.Text = buttonsText[1];
                    }
                    else if (buttonsText.Count == 3)
                    {
                        dlg._thirdButton.Text = buttonsText[0];
                        dlg._okButton.Text = buttonsText[1];
                        dlg._cancelButton.Text = buttonsText[2];
                    }
                }

                if (buttonsToolTip != null)
                {
                    if (buttonsToolTip.Count == 1)
                    {
                        dlg._okButton.Tooltip = buttonsToolTip[0];
                    }
                    else if (buttonsToolTip.Count == 2)
                    {
                        dlg._okButton.Tooltip = buttonsToolTip[0];
                        dlg._cancelButton.Tooltip = buttonsToolTip[1];
                    }
                    else if (buttonsToolTip.Count == 3)
                    {
                        dlg._thirdButton.Tooltip = buttonsToolTip[0];
                        dlg._okButton.Tooltip = buttonsToolTip[1];
                        dlg._cancelButton.Tooltip = buttonsToolTip[2];
                    }
                }

                result = dlg.ShowDialog();
                checkBoxVal = dlg.ShowNextChecked;
            }
            return result;
        }

        /// <summary>
        /// Default icon keeps the constructor's choice: Information for OK, Question for the other
        /// sets. The check box is hidden and its state is not returned. Setting AdditionalErrors
        /// and Warnings each run Resize, so the form fits both sections.
        /// </summary>
        public static DialogResult ShowWithFocus(string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Default, bool playSound = true, IWin32Window parentForm = null,
            string additionalErrorStrings = null, bool allowClosebutton = true, string warnings = "", MessageBoxOptions focusedButton = MessageBoxOptions.None)
        {
            if (caption == "Confirmation")
            {
                caption = Charting.Localization2.Translate("general.messageBox.Confirmation");
            }

            if (string.IsNullOrEmpty(message)) return DialogResult.OK;
            DialogResult result;
            using (var dlg = new AdvancedMessageBox(message, caption, buttons))
            {
                dlg.TopMost = true;
                dlg.AdditionalErrors = additionalErrorStrings;
                dlg.AllowCloseButton = allowClosebutton;
                dlg.showNextTimeCheckBoxVisible = false;
                dlg.Warnings = warnings;
                if (icon != AdvancedMessageBoxIcon.Default)
                {
                    dlg.Icon = icon;
                }
                dlg.ShowInTaskbar = true;
                dlg._play = playSound;
                dlg._focusedButton = focusedButton;
                result = dlg.ShowDialog(parentForm);
            }
            return result;
        }

        public static DialogResult ShowErrorDialog(string message, string caption = null)
        {
            // A null caption uses the translated error title. The Error icon makes OnShown play
            // the alert when sounds are on.
            return ShowWithFocus(message, caption ?? Charting.Localization2.Translate("screen.error.title"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error);
        }

        #region excepiton message boxes

        public static void ShowErrorMessage(string message, string caption = null)
        {
            // Marshals like ShowErrorOnUiThread but discards the dialog result.
            ShowErrorOnUiThread(message, caption);
        }

        public static DialogResult ShowErrorOnUiThread(string message, string caption = null)
        {
            // Invoke blocks the calling thread until the dialog closes and hands back its result.
            // With no UI-thread control, or when already on the UI thread, the dialog is shown
            // directly.
            if (ComboBoxHelper.UiThreadControl != null && ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                return (DialogResult)ComboBoxHelper.UiThreadControl.Invoke(new Func<string, string, DialogResult>(ShowErrorDialog), new object[] { message, caption });
            }
            else
            {
                return ShowErrorDialog(message, caption);
            }
        }

        public static DialogResult ShowOnUiThread(string message, string caption, MessageBoxButtons buttons, AdvancedMessageBoxIcon icon)
        {
            // The active window is preferred as both the marshalling target and the dialog owner.
            Control dlgParent = ComboBoxHelper.ActiveWindow ?? ComboBoxHelper.UiThreadControl;

            if (dlgParent != null && dlgParent.InvokeRequired)
            {
                // Invoking a delegate cannot fill optional parameters, so all ten are passed
                // explicitly with the same values as ShowWithFocus's defaults.
                return
                    (DialogResult)
                        dlgParent.Invoke(new Func<string, string, MessageBoxButtons, AdvancedMessageBoxIcon, bool, IWin32Window, string, bool, string, MessageBoxOptions, DialogResult>(ShowWithFocus),
                            new object[] { message, caption, buttons, icon, true, dlgParent, null, true, string.Empty, MessageBoxOptions.None });
            }
            else
            {
                return ShowWithFocus(message, caption, buttons, icon, true, dlgParent);
            }
        }

        public static DialogResult ShowWithInstrument(string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Trading.Orders.IInstrument ins = null, Account acc = null, IWin32Window parentForm = null, string additionalErrorStrings = null,
            bool defCheckBoxState = true)
        {
            if (ComboBoxHelper.UiThreadControl != null && ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                // A ref parameter cannot be used inside a lambda. Its value is copied in, the
                // UI-thread call returns {DialogResult, bool} as an object array, and both are
                // unpacked back into the return value and showNextParam.
                object showNext = showNextParam;
                var result = (object[])
                        ComboBoxHelper.UiThreadControl.Invoke(new Func<object[]>(() => ShowWithInstrumentResult(message, caption, buttons, showNext, ins, acc, parentForm, additionalErrorStrings,
                            defCheckBoxState)));

                var dlgRes = (System.Windows.Forms.DialogResult)result[0];
                showNextParam = (bool)result[1];
                return dlgRes;
            }
            else
            {
                return ShowWithInstrumentAndWarnings(message, caption, buttons, ref showNextParam, ins, acc, parentForm, additionalErrorStrings, defCheckBoxState, "");
            }
        }

        #endregion

        private static object[] ShowWithInstrumentResult(string message, string caption, MessageBoxButtons buttons, object showNext, Trading.Orders.IInstrument ins, Account acc, IWin32Window parentForm = null, string additionalErrorStrings = null,
            bool defCheckBoxState = true)
        {
            // Unboxes the check-box flag, runs the dialog, and packs the result with the final
            // check-box state for the cross-thread caller.
            bool showNextParam = (bool)showNext;
            var res = ShowWithInstrumentAndWarnings(message, caption, buttons, ref showNextParam, ins, acc, parentForm, additionalErrorStrings, defCheckBoxState, "");
            return new object[] { res, showNextParam };
        }

        public static DialogResult ShowWithButtonTextsOnUiThread(string message, string caption, MessageBoxButtons buttons, List<string> buttonsText,
            ref bool checkBoxVal, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Default, bool playSound = true, bool checkboxShow = false, string checkBoxText = null, List<string> buttonsToolTip = null)
        {
            if (ComboBoxHelper.UiThreadControl != null && ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                // Same copy-in, array-out pattern as ShowWithInstrument, because checkBoxVal is a
                // ref parameter.
                var value = checkBoxVal;
                object[] result =
                    (object[])
                        ComboBoxHelper.UiThreadControl
                            .Invoke(new Func<object[]>(() => ShowWithButtonTextsResult(message, caption, buttons, buttonsText, value, icon, playSound, checkboxShow, checkBoxText, buttonsToolTip)));

                var dlgRes = (System.Windows.Forms.DialogResult)result[0];
                checkBoxVal = (bool)result[1];
                return dlgRes;
            }
            else
            {
                return ShowWithButtonTexts(message, caption, buttons, buttonsText, ref checkBoxVal, icon, playSound, checkboxShow, checkBoxText, buttonsToolTip);
            }
        }

        private static object[] ShowWithButtonTextsResult(string message, string caption, MessageBoxButtons buttons, List<string> buttonsText,
            bool checkBoxVal, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Default, bool playSound = true, bool checkboxShow = false, string checkBoxText = null, List<string> buttonsToolTip = null)
        {
            // Packs the dialog result and the final check-box state into an object array for
            // ShowWithButtonTextsOnUiThread.
            bool check = checkBoxVal;
            DialogResult result = ShowWithButtonTexts(message, caption, buttons, buttonsText, ref check, icon, playSound, checkboxShow, checkBoxText, buttonsToolTip);
            return new object[] { result, check };
        }

        public static DialogResult ShowWithInstrumentAndWarnings(string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Trading.Orders.IInstrument ins, Account acc, IWin32Window parentForm = null, string additionalErrorStrings = null,
            bool defCheckBoxState = true, string warnings = "")
        {
            if (caption == "Confirmation")
            {
                caption = Charting.Localization2.Translate("general.messageBox.Confirmation");
            }

            DialogResult result;
            // Unlike ShowMessage, this shows the Question icon and does not skip an empty message.
            using (var dlg = new AdvancedMessageBox(message, caption, buttons))
            {
                dlg.Icon = AdvancedMessageBoxIcon.Question;
                dlg._msgAcc = acc;
                // defCheckBoxState seeds the box, but showNextParam false below hides and unchecks
                // it, overriding the seed.
                dlg._showNextTimeCheckBox.Checked = defCheckBoxState;
                dlg.AdditionalErrors = additionalErrorStrings;
                dlg.Warnings = warnings;
                // Binding happens after the constructor has set the message, because
                // BindInstrument keeps the label text as the template for live prices.
                if (ins != null)
                {
                    dlg.BindInstrument(ins);
                }
                if (!showNextParam)
                {
                    dlg._showNextTimeCheckBox.Visible = false;
                    dlg._showNextTimeCheckBox.Checked = false;
                }
                dlg.ShowInTaskbar = true;
                result = dlg.ShowDialog(parentForm);
                if (ins != null)
                {
                    // Unsubscribing after the dialog closes, but before the using block disposes
                    // the form, stops later quotes from reaching it.
                    dlg.UnbindInstrument(ins);
                }
                showNextParam = dlg.ShowNextChecked;
            }
            return result;
        }

        public static void ShowNonModal(string message, string caption, MessageBoxButtons buttons, AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Default)
        {
            if (caption == "Confirmation")
            {
                caption = Charting.Localization2.Translate("general.messageBox.Confirmation");
            }

            // There is no using block: Show returns at once, and WinForms disposes a modeless form
            // when it is closed. Callers off the UI thread go through ShowNonModalOnUiThread.
            var mbox = new AdvancedMessageBox(message, caption, buttons);

            mbox.Icon = icon;
            mbox.showNextTimeCheckBoxVisible = false;
            mbox.ShowInTaskbar = true;

            mbox.Show();
            mbox.BringToFront();
        }

        public static void ShowNonModalOnUiThread(string message, string caption, MessageBoxButtons buttons, AdvancedMessageBoxIcon icon)
        {
            if (ComboBoxHelper.UiThreadControl != null && ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                // Re-enters this method on the UI thread and returns. Invoke waits only until Show
                // returns, not until the box closes.
                ComboBoxHelper.UiThreadControl.Invoke(new Action<string, string, MessageBoxButtons, AdvancedMessageBoxIcon>(ShowNonModalOnUiThread),
                    new object[] { message, caption, buttons, icon });
                return;
            }

            if (caption == "Confirmation")
            {
                caption = Charting.Localization2.Translate("general.messageBox.Confirmation");
            }

            var mbox = new AdvancedMessageBox(message, caption, buttons);

            mbox.Icon = icon;
            mbox.showNextTimeCheckBoxVisible = false;
            mbox.ShowInTaskbar = true;

            mbox.Show();
            mbox.BringToFront();
        }

        public void newQuote(QuoteMessage message)
        {
            // Only Quote1Message is handled; other quote types leave the text unchanged.
            var q = message as Quote1Message;
            if (q == null)
            {
                return;
            }
            // The text is rebuilt from the stored template on every quote, so substitutions never
            // stack. $market$buy becomes the ask spread and $market$sell the bid spread, computed
            // for _msgAcc and _msgIns and formatted by the instrument.
            var result = _notifyMessageQuoteFormat;
            if (message == null)
            {
                result = result.Replace("$market$buy", "");
                result = result.Replace("$market$sell", "");
            }
            else
            {
                result = result.Replace("$market$buy", _msgIns.formatPrice(q.AskSpread(_msgAcc, _msgIns, true), true));
                result = result.Replace("$market$sell", _msgIns.formatPrice(q.BidSpread(_msgAcc, _msgIns, true), true));
            }

            // Quotes can arrive off the UI thread, so the update is posted with BeginInvoke. That
            // needs a created handle, so updates arriving before creation are dropped.
            if (_textLabel.InvokeRequired)
            {
                if (_textLabel.Created)
                {
                    _textLabel.BeginInvoke(new System.Action<string>(SetLabelText), result);
                }
                return;
            }

            SetLabelText(result);
        }

        void SetLabelText(string result)
        {
            _textLabel.Text = result;
        }

        /// <summary>
        /// Captures the current label text as the template, so it must run once, after the message
        /// is set. It applies the last quote immediately, then subscribes for quote updates.
        /// </summary>
        public void BindInstrument(Trading.Orders.IInstrument ins)
        {
            _notifyMessageQuoteFormat = _textLabel.Text;
            _msgIns = ins;
            if (ins.LastQuote != null)
            {
                newQuote(ins.LastQuote);
            }
            if (ins != null)
            {
                ins.SubscribeListener(this, TradeHistory.SubscriptionFlags.UpdateQuote, TradeHistory.SubscriptionSource.Default, true);
            }
        }

        public void UnbindInstrument(Trading.Orders.IInstrument ins)
        {
            // Unsubscribes the instrument stored by BindInstrument, if one was stored.
            _msgIns?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.UpdateQuote, TradeHistory.SubscriptionSource.Default);
        }

        /// <summary>
        /// Installs this class's show methods as ConfirmationParameters delegates. parentForm
        /// arrives as object and is cast with as, so a non-window parent becomes no owner. Lambdas
        /// with ref parameters need explicitly typed parameters, which is why those entries spell
        /// out every type. The last entry routes order confirmations to ConfirmationDialog instead
        /// of this form.
        /// </summary>
        public static void RegisterCallbacks()
        {
            ConfirmationParameters.SetAdvancedMessageBoxShow(
                (message, caption) => ShowErrorDialog(message, caption),
                (message, caption, buttons, icon, playSound, parentForm, additionalErrorStrings, allowClosebutton) =>
                    ShowWithFocus(message, caption, buttons, icon, playSound, parentForm as IWin32Window, additionalErrorStrings, allowClosebutton, "", MessageBoxOptions.None),
                (string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Trading.Orders.IInstrument ins, Account acc, object parentForm, string additionalErrorStrings, bool defCheckBoxState, string warnings) =>
                    ShowWithInstrumentAndWarnings(message, caption, buttons, ref showNextParam, ins, acc, parentForm as IWin32Window, additionalErrorStrings, defCheckBoxState, warnings),
                (message, caption) => ShowErrorOnUiThread(message, caption),
                (string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Trading.Orders.IInstrument ins, Account acc, object parentForm, string additionalErrorStrings, bool defCheckBoxState) =>
                    ShowWithInstrument(message, caption, buttons, ref showNextParam, ins, acc, parentForm as IWin32Window, additionalErrorStrings, defCheckBoxState),
                (message, caption, buttons, icon) => ShowOnUiThread(message, caption, buttons, icon),
                (ConfirmationParams<OrderConfirmationParameter> confirmParams, string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, object parentForm, string additionalErrorStrings, bool defCheckBoxState, string warnings, AdvancedMessageBoxIcon icon, string commissionInfo) =>
                    ConfirmationDialog<OrderConfirmationParameter>.ShowConfirmation(confirmParams, message, caption, buttons, ref showNextParam, parentForm as IWin32Window, additionalErrorStrings, defCheckBoxState, warnings, icon, commissionInfo));
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the component container before the base form releases its controls.
            if (disposing && _components != null)
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer _components;
        protected Panel _informationPanel;
        private Panel _informationPictureBoxPanel;
        private Panel _informationLabelPanel;
        private AdvancedPictureBox _informationImagePictureBox;
        protected AdvancedLabel _textLabel;
        private AdvancedControls.BrandingLinkLabel _linkLabel;
        private AdvancedPanel _additionalErrorsPanel;
        private Panel _additionalErrorsLabelsPanel;
        private Panel _additionalErrorsPictureBoxPanel;
        private AdvancedPictureBox _additionalErrorsPictureBox;
        private AdvancedLabel _additionalErrorLabel;
        private AdvancedLabel _additionalWarningLabel;
        protected Panel _bottomPanel;
        protected AdvancedButton _okButton;
        protected AdvancedButton _cancelButton;
        private AdvancedButton _thirdButton;
        protected AdvancedCheckBox _showNextTimeCheckBox;

        /// <summary>
        /// Link set through MessageLink. Its presence makes Resize show the link label instead of
        /// the text label.
        /// </summary>
        private MessageLink _link;

        /// <summary>
        /// Message text containing the price placeholders, captured by BindInstrument and reused by
        /// newQuote.
        /// </summary>
        private string _notifyMessageQuoteFormat;
        private Trading.Orders.IInstrument _msgIns;
        /// <summary>
        /// Account passed to the spread calculations in newQuote; ShowWithInstrumentAndWarnings
        /// sets it.
        /// </summary>
        private Account _msgAcc;
        private string _additionalErrorStrings;

        private string _additionalWarnings;

        /// <summary>
        /// Builds the layout. Later-added controls dock first, so the bottom panel takes the
        /// bottom, the information panel the top, and the extra-errors panel the space below it.
        /// The information panel starts at 99 pixels, the figure Resize uses. Each section has a
        /// 78-pixel picture column on the left. Buttons are 88 pixels wide and 6 pixels apart, and
        /// the form is fixed at 484 pixels wide.
        /// </summary>
        private void InitializeComponent()
		{
            _bottomPanel = new Panel();
            _informationPanel = new Panel();
            _informationPictureBoxPanel = new Panel();
            _informationImagePictureBox = new AdvancedPictureBox();

            _informationLabelPanel = new Panel();
            _textLabel = new AdvancedLabel();
            _linkLabel = new AdvancedControls.BrandingLinkLabel();

            _additionalErrorsPanel = new AdvancedPanel();
            _additionalErrorsLabelsPanel = new Panel();
            _additionalErrorsPictureBoxPanel = new Panel();
            _additionalErrorsPictureBox = new AdvancedPictureBox();
            _additionalErrorLabel = new AdvancedLabel();
            _additionalWarningLabel = new AdvancedLabel();
            _okButton = new AdvancedButton();
            _cancelButton = new AdvancedButton();
            _thirdButton = new AdvancedButton();
            _showNextTimeCheckBox = new AdvancedCheckBox();
            _bottomPanel.SuspendLayout();
            _informationPictureBoxPanel.SuspendLayout();
            _informationLabelPanel.SuspendLayout();
            _informationPanel.SuspendLayout();
            _additionalErrorsPictureBoxPanel.SuspendLayout();
            _additionalErrorsLabelsPanel.SuspendLayout();
            _additionalErrorsPanel.SuspendLayout();

            SuspendLayout();
			// 
			// informationPanel
			// 
			_informationPanel.Controls.Add(_informationLabelPanel);
			_informationPanel.Controls.Add(_informationPictureBoxPanel);
			_informationPanel.Name = "informationPanel";
			_informationPanel.Dock = DockStyle.Top;
			_informationPanel.Height = 99;
			// 
			// informationLabelPanel
			// 
			_informationLabelPanel.Controls.Add(_textLabel);
			_informationLabelPanel.Controls.Add(_linkLabel);
			_informationLabelPanel.Name = "informationLabelPanel";
			_informationLabelPanel.Dock = DockStyle.Fill;
			// 
			// informationPictureBoxPanel
			// 
            _informationPictureBoxPanel.Controls.Add(_informationImagePictureBox);
			_informationPictureBoxPanel.Name = "informationPictureBoxPanel";
			_informationPictureBoxPanel.Dock = DockStyle.Left;
			_informationPictureBoxPanel.Width = 78;
			// 
			// informationImagePictureBox
			// 
			_informationImagePictureBox.Name = "informationPictureBox";
			_informationImagePictureBox.Dock = DockStyle.Fill;
			_informationImagePictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			_informationImagePictureBox.TabStop = false;
			// 
			// textLabel
			// 
			_textLabel.Name = "textLabel";
			_textLabel.Dock = DockStyle.Fill;
			_textLabel.ShowToolTip = false;
			_textLabel.TextAlign = ContentAlignment.MiddleLeft;
			_textLabel.TextAlignment = StringAlignment.Near;
			_textLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // advancedLink
            //
            _linkLabel.Name = "advancedLink";
            _linkLabel.Dock = DockStyle.Fill;
            _linkLabel.AutoEllipsis = true;
			_linkLabel.LinkBehavior = LinkBehavior.AlwaysUnderline;
			_linkLabel.TextAlign = ContentAlignment.MiddleLeft;
			_linkLabel.LinkClicked += _linkLabel_LinkClicked;
            //
            // additionalErrorPanel
            //
            _additionalErrorsPanel.Controls.Add(_additionalErrorsLabelsPanel);
            _additionalErrorsPanel.Controls.Add(_additionalErrorsPictureBoxPanel);
			_additionalErrorsPanel.Name = "additionalErrorPanel";
			_additionalErrorsPanel.Dock = DockStyle.Top;
			_additionalErrorsPanel.Visible = false;
			_additionalErrorsPanel.MinimumSize = new Size(0, 48);
			//
			//additionalErrorLabelsPanel
			//
			_additionalErrorsLabelsPanel.Controls.Add(_additionalErrorLabel);
			_additionalErrorsLabelsPanel.Controls.Add(_additionalWarningLabel);
            _additionalErrorsLabelsPanel.Name = "additionalErrorLabelsPanel";
			_additionalErrorsLabelsPanel.Dock = DockStyle.Fill;
			//
			//additionalErrorsPictureBoxPanel
			//
			_additionalErrorsPictureBoxPanel.Controls.Add(_additionalErrorsPictureBox);
            _additionalErrorsPictureBoxPanel.Name = "additionalErrorPictureBoxPanel";
			_additionalErrorsPictureBoxPanel.Dock = DockStyle.Left;
			_additionalErrorsPictureBoxPanel.Width = 78;
			//
			// additionalErrorLabel
			//
			_additionalErrorLabel.Name = "additionalErrorLabel";
			_additionalErrorLabel.Dock = DockStyle.Fill;
			_additionalErrorLabel.ShowToolTip = false;
			_additionalErrorLabel.TextAlign = ContentAlignment.MiddleLeft;
			_additionalErrorLabel.TextAlignment = StringAlignment.Near;
			_additionalErrorLabel.TextLineAlignment = StringAlignment.Center;
            //
            // additionalWarningLabel
            //
            _additionalWarningLabel.Dock = DockStyle.Bottom;
            _additionalWarningLabel.Name = "additionalWarningLabel";
			_additionalWarningLabel.ShowToolTip = false;
			_additionalWarningLabel.TextAlign = ContentAlignment.MiddleLeft;
			_additionalWarningLabel.TextAlignment = StringAlignment.Near;
			_additionalWarningLabel.TextLineAlignment = StringAlignment.Center;
			//
			// additionalErrorsPictureBox
			//
			_additionalErrorsPictureBox.Name = "additionalErrorsPictureBox";
			_additionalErrorsPictureBox.Dock = DockStyle.Fill;
			_additionalErrorsPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			//
			// bottomPanel
			//
			_bottomPanel.Controls.Add(_showNextTimeCheckBox);
			_bottomPanel.Controls.Add(_thirdButton);
			_bottomPanel.Controls.Add(_cancelButton);
			_bottomPanel.Controls.Add(_okButton);
			_bottomPanel.Name = "bottomPanel";
			_bottomPanel.Dock = DockStyle.Bottom;
			_bottomPanel.Height = 57;
            // 
            // okButton
            // 
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Location = new Point(286, 16);
            _okButton.Name = "okButton";
            _okButton.Size = new Size(88, 25);
            _okButton.TabIndex = 0;
			_okButton.Style = AdvancedButtonStyle.Standard;
			_okButton.Click += okButton_Click;

            _cancelButton.DialogResult = DialogResult.Cancel;
            _cancelButton.Location = new Point(378, 16);
            _cancelButton.Name = "cancelButton";
            _cancelButton.Size = new Size(88, 25);
            _cancelButton.TabIndex = 1;
			_cancelButton.Style = AdvancedButtonStyle.CancelButton;
			_cancelButton.Click += cancelButton_Click;
            
            _thirdButton.DialogResult = DialogResult.OK;
            _thirdButton.Location = new Point(192, 16);
            _thirdButton.Name = "thirdButton";
            _thirdButton.Size = new Size(88, 25);
            _thirdButton.TabIndex = 30;
			_thirdButton.Style = AdvancedButtonStyle.Standard;
            _thirdButton.Visible = false;
			_thirdButton.Click += thirdButton_Click;
            // 
            // showNextTimeCheckBox
            //
            _showNextTimeCheckBox.Checked = true;
            _showNextTimeCheckBox.CheckState = CheckState.Checked;
            _showNextTimeCheckBox.Location = new Point(16, 21);
            _showNextTimeCheckBox.Name = "showNextTimeCheckBox";
			_showNextTimeCheckBox.Size = new Size(140, 17);
            _showNextTimeCheckBox.TabIndex = 3;
            // 
            // AdvancedMessageBox
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoSize = true;
            Controls.Add(_additionalErrorsPanel);
            Controls.Add(_informationPanel);
            Controls.Add(_bottomPanel);
            DoubleBuffered = true;
            KeyPreview = true;
            MaximizeBox = false;
            MaximumSize = new Size(484, 1000);
            MinimizeBox = false;
            MinimumSize = new Size(484, 188);
            Size = new Size(484, 188);
            Name = "AdvancedMessageBox";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;

			_informationPictureBoxPanel.ResumeLayout(true);
			_informationLabelPanel.ResumeLayout(true);
			_informationPanel.ResumeLayout(true);
			_additionalErrorsPictureBoxPanel.ResumeLayout(true);
			_additionalErrorsLabelsPanel.ResumeLayout(true);
			_additionalErrorsPanel.ResumeLayout(true);
			_bottomPanel.ResumeLayout(true);

			ResumeLayout(true);
		}

        private int GetLabelHeight(Label label)
        {
            // Uses the form's own Graphics so the measurement matches the screen it draws on.
            using (var graphics = CreateGraphics())
            {
                // Wrapping at the label's current width gives the height of the wrapped text, so a
                // wider label yields fewer lines.
                var size = graphics.MeasureString(label.Text, label.Font, label.Width);
                // Rounds up and adds 5 pixels of slack; a measured 31.2 gives 32 + 5 = 37.
                return (int)Math.Ceiling(size.Height) + 5;
            }
        }
        #endregion
    }
}
