/*
 * A dialog for exercising one option position. Show creates it with the position and opens it
 * owned by the parent. While it is open, a GUI timer re-checks whether the position can be
 * exercised and enables or disables the Exercise button to match. The paint handler fits the
 * form's height to the content. The constructor subscribes to the timer and to theme changes, and
 * OnClosed removes those subscriptions. The static members send exercise and cancel-exercise
 * requests on a background task, and show a notice once the data cache reports a position as
 * exercised.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AppSettings;
using Calendar;
using Dispatch;
using Localization;
using OrderEntry;
using Ui2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.element;

namespace NetTrader
{
    public class ExerciseOptionForm : AdvancedForm, ILocalizable
    {
        private IPosition position;
        private IContainer components;
        private AdvancedPanel bottomPanel;
        private AdvancedButton cancelButton;
        private AdvancedButton exerciseButton;
        private AdvancedPanel positionInfoPanel;

        public static void Show(IWin32Window parent, IPosition position)
        {
            var screen = new ExerciseOptionForm(position);
            screen.Show(parent);
        }

        private ExerciseOptionForm(IPosition position) : base(false)
        {
            this.InitializeComponent();
            this.position = position;
            // This subscription is removed in OnClosed, so MainForm does not keep calling into a
            // closed form.
            MainForm.Instance.GuiTimerTick6Elapsed += new ActionCallback(OnGuiTimerTick);
            ThemeManager.Current2().AddThemeChangedHandler(new ThemeChangedHandler(ThemeChanged));
            // Applies the current palette at once, because the handler only fires on later theme
            // changes.
            ThemeChanged();
            this.UpdateTexts();
        }

        /// <summary>
        /// Runs once, before the type is first used, so a single handler is registered on the data
        /// cache of the session that is current at that moment.
        /// </summary>
        static ExerciseOptionForm()
        {
            AppContext2.AppContext.CurrentUser().Session.GetDataCache()
                .AddOptionExercisedHandler(new OptionExercisedHandler(OptionExercisedChanged));
        }

        public void ThemeChanged()
        {
            BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            this.bottomPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            this.positionInfoPanel.BackColor =
                ThemeManager.Current2().ThemePalette.ClosePosition_Info_BackgroundColor;
        }

        public void UpdateTexts()
        {
            Text = Localizer.Translate("screen.exerciseOption.Header");
            exerciseButton.Text = Localizer.Translate("screen.exerciseOption.Exercise");
            cancelButton.Text = Localizer.Translate("screen.closePosition.cancel");
        }

        public static void RefreshOpenForms()
        {
            // ToList takes a snapshot of the open forms before the loop runs.
            foreach (var wnd in Application.OpenForms.OfType<ExerciseOptionForm>().ToList())
                wnd.UpdateTexts();
        }

        protected override void OnClosed(EventArgs e)
        {
            // These lines undo the subscriptions made in the constructor and in
            // InitializeComponent.
            ThemeManager.Current2().RemoveThemeChangedHandler(new ThemeChangedHandler(ThemeChanged));
            this.positionInfoPanel.Paint -= PositionInfoPanelOnPaint;
            MainForm.Instance.GuiTimerTick6Elapsed -= new ActionCallback(OnGuiTimerTick);
            base.OnClosed(e);
        }

        private void ExerciseButtonClick(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the form closes at once while the request is
            // still running on the thread pool.
            ExerciseOption(position, ExerciseRequestStatus.REQ_EXERCISE);
            Close();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnGuiTimerTick()
        {
            // Re-evaluated on every timer tick, so the button follows changes in the position's
            // state while the dialog is open.
            exerciseButton.Enabled = OrderService.CanExerciseOption(position, false, false, true, false).IsValid;
            Invalidate();
        }

        #region PositionInfoPanelInvalidation
        private void PositionInfoPanelOnPaint(object sender, PaintEventArgs e)
        {
            // The target height is the label height plus the bottom panel's height, the form's
            // vertical padding and 8. For example, with a label height of 20 and zero padding: 20
            // + 35 + 0 + 0 + 8 = 63.
            var finalHeight =
                OrderTypeChecker.GetSingleLineLabelHeight(
                    e.Graphics, position, Font, 0, false, "panel.closePosition.QunatityToClose") +
                bottomPanel.Height + Padding.Top + Padding.Bottom + 8;
            // Height is set only when it differs, so each paint does not trigger another resize.
            if (Height != finalHeight)
                Height = finalHeight;
        }
        #endregion

        #region Static Methods
        public static void ConfirmExercise(IPosition position)
        {
            // The cancel request is sent only when the user answers Yes; the prompt text ends with
            // the position's Id.
            if (AdvancedMessageBox.ShowMarshaled(
                    Localizer.Translate("screen.exerciseOption.Confirmation.CancelExercise") + " " + ((DataCacheBusinessObject)position).Id,
                    "",
                    MessageBoxButtons.YesNo,
                    AdvancedMessageBoxIcon.Question) == DialogResult.Yes)
                ExerciseOption(position, ExerciseRequestStatus.REQ_CANCEL_EXERCISE);
        }

        private static async Task ExerciseOption(IPosition position,
            ExerciseRequestStatus requestStatus)
        {
            // Task.Run keeps the send off the UI thread, and the outcome is reported through the
            // OrderTypeChecker.OnExerciseRequestResult callback.
            await Task.Run(() => ((DataCacheBusinessObject)position).DataCache.GetAccountQueries().SendExerciseRequest(position,
                    requestStatus,
                    OrderTypeChecker.OnExerciseRequestResult, PlacedFrom.ClosePositionScreen));
        }

        private static void OptionExercisedChanged(
            DataCache sender,
            IPosition position)
        {
            // If the event arrives off the UI thread, BeginInvoke queues this same method on the
            // main trade form's thread with the same arguments, and that call then takes the else
            // branch. Only the EXERCISED status shows the message, and a null assigned date is
            // shown as an empty string.
            if (ComboHelper.MainTradeForm.InvokeRequired)
            {
                ComboHelper.MainTradeForm.BeginInvoke(new Action<DataCache, IPosition>(OptionExercisedChanged), sender, position);
            }
            else if (position.GetOptionExerciseStatus() is OptionExerciseStatus.EXERCISED)
                AdvancedMessageBox.ShowWithOptions(
                    string.Format(Localizer.Translate("screen.exerciseOption.ReceivedStatusMessage"), ((DataCacheBusinessObject)position).Id, ((Order)position).GetOptionAssignedDate()?.ToString() ?? string.Empty),
                    Localizer.Translate("screen.exerciseOption.ReceivedStatusHeader"),
                    MessageBoxButtons.OK,
                    AdvancedMessageBoxIcon.None, true,
                    ComboHelper.MainTradeForm, null, false);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The starting client size is 395x180, and the paint handler then adjusts the height to
        /// fit the content.
        /// </summary>
        private void InitializeComponent()
        {
            this.bottomPanel = new AdvancedPanel();
            this.cancelButton = new AdvancedButton();
            this.exerciseButton = new AdvancedButton();
            this.positionInfoPanel = new AdvancedPanel();
            this.bottomPanel.SuspendLayout();
            ((ISupportInitialize)this.cancelButton).BeginInit();
            ((ISupportInitialize)this.exerciseButton).BeginInit();
            this.SuspendLayout();
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.cancelButton);
            this.bottomPanel.Controls.Add(this.exerciseButton);
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Location = new Point(0, 591);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new Size(395, 35);
            this.bottomPanel.TabIndex = 0;
            // 
            // cancelButton
            // 
            this.cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Secondary;
            this.cancelButton.Checked = false;
            this.cancelButton.DialogResult = DialogResult.None;
            this.cancelButton.Group = null;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.cancelButton.ImageCheked = null;
            this.cancelButton.LinkArea = new LinkArea(0, 0);
            this.cancelButton.Location = new Point(275, 5);
            this.cancelButton.MinimumDropDownSize = new Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.NotAllowedReasonMainButtons = null;
            this.cancelButton.Size = new Size(98, 25);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.ToolStripItemGroupIndex = -1;
            this.cancelButton.ToolStripItemText = "advancedButton1";
            this.cancelButton.Tooltip = null;
            this.cancelButton.TooltipDirection = TooltipDirection2.Bottom;
            this.cancelButton.Click += new EventHandler(this.CancelButtonClick);
            // 
            // exerciseButton
            // 
            this.exerciseButton.AdvancedButtonStyle = AdvancedButtonStyle.Primary;
            this.exerciseButton.Checked = false;
            this.exerciseButton.DialogResult = DialogResult.None;
            this.exerciseButton.Group = null;
            this.exerciseButton.Image = null;
            this.exerciseButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.exerciseButton.ImageCheked = null;
            this.exerciseButton.LinkArea = new LinkArea(0, 0);
            this.exerciseButton.Location = new Point(173, 5);
            this.exerciseButton.MinimumDropDownSize = new Size(0, 0);
            this.exerciseButton.Name = "exerciseButton";
            this.exerciseButton.NotAllowedReasonMainButtons = null;
            this.exerciseButton.Size = new Size(98, 25);
            this.exerciseButton.TabIndex = 0;
            this.exerciseButton.Text = "Exercise";
            this.exerciseButton.ToolStripItemGroupIndex = -1;
            this.exerciseButton.ToolStripItemText = "advancedButton1";
            this.exerciseButton.Tooltip = null;
            this.exerciseButton.TooltipDirection = TooltipDirection2.Bottom;
            this.exerciseButton.Click += new EventHandler(this.ExerciseButtonClick);
            // 
            // positionInfoPanel
            // 
            this.positionInfoPanel.AutoSize = true;
            this.positionInfoPanel.Dock = DockStyle.Fill;
            this.positionInfoPanel.Location = new Point(0, 0);
            this.positionInfoPanel.Name = "positionInfoPanel";
            this.positionInfoPanel.Padding = new Padding(0, 15, 0, 15);
            this.positionInfoPanel.Size = new Size(395, 596);
            this.positionInfoPanel.TabIndex = 1;
            this.positionInfoPanel.Paint += new PaintEventHandler(this.PositionInfoPanelOnPaint);
            // 
            // ExerciseOptionForm
            // 
            this.ClientSize = new Size(395, 180);
            this.Controls.Add(this.positionInfoPanel);
            this.Controls.Add(this.bottomPanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "ExerciseOptionScreen";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ExerciseOptionScreen";
            this.bottomPanel.ResumeLayout(false);
            ((ISupportInitialize)this.cancelButton).EndInit();
            ((ISupportInitialize)this.exerciseButton).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
