/*
 * Logs the user out after a configured idle period. CheckInactivity compares the time since
 * LastCheckTime with SessionTimeout and, for a connected session past it, ShowTimeoutDialog opens
 * a countdown confirmation on the UI thread, where OK leads to LogoutDueToInactivity. The timeout,
 * last check time and the dialog and disable flags are static, so every instance shares them. The
 * timeout comes from a branding rule in minutes, while a settings checkbox, built by
 * InactivityProperties and read back by ApplyInactivityProperties, lets the user turn the dialog
 * off and reports each change to the vendor stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using App.ConnectionSetup;
using App.Trading.Ui;
using com.TalnoNor.Trading.commons.messages;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.screen.LoginScreens;
using com.TalnoNor.Trading.util;
using LoginForms;
using TalnoNor.Workspaces;
using TerminalWindow = Screens.MainFormBase;

namespace ControlLayout
{
    /// <summary>
    /// Описывает класс, внутренний алгоритм которого основан на реализации выхода из программы после указанного в нем времени бездействия пользователя. 
    /// Если пользователь вошел в программу, и к нему начал осуществляться процесс загрузки данных, то отсчет времени не начнется до полного окончания загрузки. 
    /// Если же пользователь еще не вошел в программу или вышел из нее, то отсчет времени начнется с момента входа/выхода.
    /// </summary>
    public partial class SessionInactivityMonitor: IDisposable
    {
        /// <summary>
        /// Sent by SetDisabled when isDisabled becomes true.
        /// </summary>
        private const string ActivatedMessage = "Inactivity period setting was activated";

        /// <summary>
        /// Sent by SetDisabled when isDisabled becomes false.
        /// </summary>
        private const string DisabledMessage = "Inactivity period setting was disabled";

        /// <summary>
        /// Представляет закрытое поле для доступа к времени, по истечению которого пользователь будет автоматически отключен 
        /// </summary>
        private static TimeSpan sessionTimeout = new TimeSpan(0);

        /// <summary>
        /// Представляет закрытое поле для доступа к последней активности Utc
        /// </summary>
        private static DateTime lastCheckTime = DateTime.UtcNow;
        
        /// <summary>
        /// Возвращает или задает время, по истечению которого пользователь будет автоматически отключен 
        /// </summary>
        public static TimeSpan SessionTimeout
        {
            get
            {
                return sessionTimeout;
            }
            set
            {
                sessionTimeout = value;
            }
        }

        /// <summary>
        /// Возвращает и устанавливает дату последней активности
        /// </summary>
        public static DateTime LastCheckTime
        {
            get
            {
                return lastCheckTime;
            }
            set
            {
                lastCheckTime = value;
            }
        }

        
        /// <summary>
        /// True from just before the dialog is built until its finally block; CheckInactivity
        /// returns early and OnDialogClosed acts only while it is set.
        /// </summary>
        private static bool isDialogShown = false;
        
        /// <summary>
        /// When true, ShowTimeoutDialog returns at once, so checks still run but never open the
        /// dialog.
        /// </summary>
        private static bool isDisabled = false;

        /// <summary>
        /// Lets OnDisablePropertyChanging skip the first call after the rows are built; each read
        /// of InactivityProperties sets it back to true.
        /// </summary>
        private static bool isFirstChange = true;

        /// <summary>
        /// Read once when the type initializes; when the option is hidden, no settings rows are
        /// built and applied values are ignored.
        /// </summary>
        private static bool isOptionAvailable = !Localization.Localizer.IsHidden("property.general.DisableInactivityPeriod");

        /// <summary>
        /// Свойства, которые необходимо добавить в окно настроек.
        /// </summary>
        public static ICollection InactivityProperties
        {
            // Returns an empty list when the option is unavailable; otherwise a visible checkbox
            // with sort index 53 that lists a hidden companion as dependent, whose
            // IsReadOnlyMethod hook routes edits through OnDisablePropertyChanging.
            get
            {
                var properties = new List<PropertyItem>();

                if (isOptionAvailable)
                {
                    isFirstChange = true;
                    var enabledProperty = new PropertyItem("property.general.DisableInactivityPeriod", isDisabled, 4, "property.Options");
                    enabledProperty.SortIndex = 53;
                    enabledProperty.DefaultValue = isDisabled; // (the property's default, DynProperty.DefaultValue)
                    enabledProperty.DependentNames.Add("property.general.DisableInactivityPeriodValue");
                    properties.Add(enabledProperty);

                    var valueProperty = new PropertyItem("property.general.DisableInactivityPeriodValue", isDisabled, 4, "property.hidden");
                    valueProperty.IsReadOnlyMethod = OnDisablePropertyChanging;
                    properties.Add(valueProperty);
                }

                return properties;
            }
        }

        private void CloseTimeoutDialog()
        {
            timeoutDialog?.Close();
        }

        private void ReopenTimeoutDialog()
        {
            ShowTimeoutDialog();
        }

        /// <summary>
        /// Stores the form that owns the dialog and the logout form, then starts the timer and
        /// loads the timeout.
        /// </summary>
        public SessionInactivityMonitor(TerminalWindow mainForm)
        {
            this.mainForm = mainForm;
            Initialize();
        }

        /// <summary>
        /// Only stops the timer; the static timeout, flags and last check time keep their values.
        /// </summary>
        public void Dispose()
        {
            InactivityTimer.SetEnabled(false);
        }
        
        /// <summary>
        /// Выбрасывает пользователя из программы в случае неактивности до интервала, заданного в настройках. 
        /// Если передача данных или пользователь вышел из программы - ничего не происходит. 
        /// Если установлено бесконечное значение ожидания - ничего не происходит. 
        /// </summary>
        public void CheckInactivity()
        {
            // Skips while a dialog is already open, without a connection, when the connection is
            // not Connected, or while a login screen exists, so idle time spent in those states
            // never triggers the dialog.
            if (isDialogShown || (Charting.AppContext.Instance.GetConnection() == null) || Charting.AppContext.Instance.GetConnection().GetState() != global::Connections.ConnectionState.Connected || LoginScreenWPF.TryFindLoginScreen(out LoginScreenWPF _))
            {
                return;
            }

            // A timeout of zero means no limit, so no dialog opens.
            if (SessionTimeout <= TimeSpan.Zero || DateTime.UtcNow - LastCheckTime < SessionTimeout)
            {
                return;
            }
            // Reached once idle time reaches the timeout: with 15 minutes and LastCheckTime 14
            // minutes ago it returns, at 15 minutes it opens the dialog.
            ShowTimeoutDialog();
        }
        
        /// <summary>
        /// Keeps the current timeout when no branding manager exists, the feature is off, or the
        /// rule is empty, non-numeric or not positive; a rule of "30" gives a 30-minute timeout.
        /// The rule is read through the static FindRuleText, so br only gates the call.
        /// </summary>
        public void LoadTimeoutFromBranding(TradeHistory.BrandingManager br = null)
        {
            br = br ?? TradeHistory.BrandingManager.Instance;
            if (br == null)
            {
                return;
            }

            if (!FeatureToggles.IsSessionTimeoutSupported())
            {
                return;
            }

            var timeout = TradeHistory.BrandingManager.FindRuleText("BRANDING_CLIENT_SESSION_TIMEOUT_IN_MINUTES");
            if (string.IsNullOrEmpty(timeout))
            {
                return;
            }
            int minutes;
            if (!int.TryParse(timeout, out minutes) || minutes <= 0)
            {
                return;
            }
            SessionTimeout = new TimeSpan(0, minutes, 0);
        }
        
        internal void OnDialogClosed(object sender, EventArgs e)
        {
            if (!isDialogShown)
            {
                return;
            }

            // Off the UI thread the close is marshalled and the method returns without clearing
            // timeoutDialog, leaving that to ShowTimeoutDialog's finally block.
            if (UiHelper.MainInvokeControl.InvokeRequired)
            {
                UiHelper.MainInvokeControl.Invoke(new Action(() => timeoutDialog?.Close()));
                return;
            }
            
            timeoutDialog?.Close();
            timeoutDialog = null;
        }

        /// <summary>
        /// Хелпер, который проверяет значение опции отключения пользователя в случаи бездействия
        /// </summary>
        /// <param name="properties"></param>
        internal static void ApplyInactivityProperties(ArrayList properties)
        {
            if (isOptionAvailable)
            {
                var inactivityProperty = PropertyItem.Find(properties, "property.general.DisableInactivityPeriod");
                // Values that are missing or not bool leave the current setting unchanged.
                if (inactivityProperty != null && inactivityProperty.Value is bool)
                {
                    SetDisabled((bool)inactivityProperty.Value);
                }
            }
        }

        public static void SetDisabled(bool value)
        {
            // A repeated value sends no notification; only an actual change is reported.
            if (isDisabled != value)
            {
                isDisabled = value;
                SendVendorNotification(isDisabled ? ActivatedMessage : DisabledMessage);
            }
        }
        
        private void Initialize()
        {
            // The timer starts even when branding is missing, but unless set elsewhere
            // SessionTimeout keeps its zero initial value, which CheckInactivity treats as no
            // limit.
            InactivityTimer.SetEnabled(true);
            var br = TradeHistory.BrandingManager.Instance;
            if (br == null)
            {
                return;
            }
            
            // Branding that is not loaded yet is skipped here; a later call to the public
            // LoadTimeoutFromBranding can still set the timeout.
            if (br.IsLoaded)
            {
                LoadTimeoutFromBranding(br);
            }
        }
        
        /// <summary>
        /// Returns false on every path and works by side effects: a disabled main row resets
        /// isFirstChange, the first call after building is swallowed, and later calls ask for
        /// confirmation only when the box is checked, writing the answer back so No unchecks it;
        /// unchecking needs no confirmation.
        /// </summary>
        private static bool OnDisablePropertyChanging(PropertyItem mainProperty, PropertyItem assignedProperty)
        {
            var isChecked = (bool)mainProperty.Value;

            // First activation
            if (!mainProperty.Enabled)
            {
                isFirstChange = true;
                return false;
            }
            
            // All non-first activations are suppressed because first activation raws the OnValueChange event later
            if (isFirstChange)
            {
                isFirstChange = false;
                return false;
            }

            if (isChecked)
            {
                var message = Charting.Localization2.Translate("property.general.DisableInactivityPeriod.confirmation.message");
                var caption = Charting.Localization2.Translate("property.general.DisableInactivityPeriod.confirmation.caption");

                // True only for a Yes answer; closing the box any other way counts as No.
                var result = OrderEntry2.AdvancedMessageBox.ShowWithFocus(message, caption, MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.Yes; // (the message box's ten-argument form)

                mainProperty.Value = result;
            }
            
            return false;
        }

        /// <summary>
        /// Runs only on the UI thread: from another thread it re-enters itself through a blocking
        /// Invoke, after the disabled check has already passed.
        /// </summary>
        private void ShowTimeoutDialog()
        {
            if (isDisabled)
            {
                return;
            }

            if (UiHelper.MainInvokeControl.InvokeRequired)
            {
                UiHelper.MainInvokeControl.Invoke(new Action(ShowTimeoutDialog));
                return;
            }

            var headerText = Charting.Localization2.Translate("disconnectMessageBox.Header");
            var text = Charting.Localization2.Translate("disconnectMessageBox.Text");
            var logoutButtonDescript = Charting.Localization2.Translate("disconnectMessageBox.logoutButton.descr");
            var cancelButtonDescript = Charting.Localization2.Translate("disconnectMessageBox.cancelButton.descr");
            var logoutButtonText = Charting.Localization2.Translate("disconnectMessageBox.logoutButton");
            var cancelButtonText = Charting.Localization2.Translate("disconnectMessageBox.cancelButton");

            // Set before building the dialog so CheckInactivity calls made while it is open return
            // early.
            isDialogShown = true;
            try
            {
                timeoutDialog = new ConfirmationDialog
                    (
                    text, headerText,
                    MessageBoxButtons.OKCancel,
                    30, OrderEntry2.MessageBoxOptions.Modal
                    )
                {
                    Icon = AdvancedMessageBoxIcon.Warning,

                    ShowCheckbox = true,
                    CheckboxPosition = false
                };

                timeoutDialog.SetButtonTooltips(logoutButtonDescript, cancelButtonDescript, null);
                // The third button gets an empty text while its tooltip is null.
                timeoutDialog.SetButtonTexts(logoutButtonText, cancelButtonText, string.Empty);

                var position = FormStartPosition.CenterParent;
                // A minimized main window, or a minimized mobile shell in mobile mode, makes the
                // dialog center on the screen rather than on its parent.
                if ((FeatureToggles.IsMobile() && MobileShell.Instance.WindowState == FormWindowState.Minimized)
                    || Screens.MainForm.Instance.WindowState == FormWindowState.Minimized)
                {
                    position = FormStartPosition.CenterScreen;
                }

                var owner = mainForm;
                timeoutDialog.TopMost = true;
                timeoutDialog.StartPosition = position;

                // Blocks until the dialog closes; only OK logs out, any other result keeps the
                // session.
                var result = timeoutDialog.ShowCounterDialog(true, owner);

                if (result == DialogResult.OK)
                {
                    LogoutDueToInactivity();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                // Runs after OK, Cancel or a logged exception, so the next idle period is counted
                // from when the dialog closes and a new dialog can open.
                timeoutDialog = null;
                isDialogShown = false;
                LastCheckTime = DateTime.UtcNow;
            }
        }
        

        private void LogoutDueToInactivity()
        {
            // In speed-trader mode an OK answer leaves the user logged in.
            if (WorkspaceSettings.IsSpeedTraderMode)
            {
                return;
            }

            // Stays set while the logout form exists and is cleared in finally even if creating or
            // showing it throws.
            Utils.skipForceFrontViewLogin = true;
            
            try
            {
                using (var logoutForm = LogoutForm.Create())
                {
                    logoutForm.EnableForceHttpLogin();
                    Utils.Log("disconnectDueToInactivityLogMessage");
                    logoutForm.ShowDialog(mainForm);
                    Utils.skipForceFrontViewLogin = false;
                }
            }
            catch
            {
                // Suppress exception because user has already been disconnected.
            }
            finally
            {
                Utils.skipForceFrontViewLogin = false;
            }
        }
        
        /// <summary>
        /// Wraps the text as the code of one notification content in an InformationMessage carried
        /// by a ConfigMessage; it is dropped when the session has no data cache or vendor stream.
        /// </summary>
        private static void SendVendorNotification(string message)
        {
            var handler = new Connections.ConfigMessage();
            var information = new App.Messages.InformationMessage(VendorMessaging.InformationMessageKind.Notification);
            information.Contents = new List<InformationMessageContent>
                {
                    new InformationMessageContent {code = message}
                };
            handler.Config = information;

            global::Charting.UserSession.Current.DCache?.VendorStream?.SendMessageToVendor(handler);
        }
    }
}
