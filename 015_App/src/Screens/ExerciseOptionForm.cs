/*
 * Shows a modeless dialog for exercising one option position, and reports exercise results for all
 * positions. A dialog is opened only through OpenFor. The constructor builds the controls, keeps
 * the position and a monitor for it, and subscribes to a main-window timer tick that re-checks
 * whether Exercise is allowed. OnClosed removes that subscription and disposes the monitor. The
 * info panel's paint handler draws the position details and resizes the form to fit them. Exercise
 * hands the position to SubmitExercise on a worker thread. A static handler, hooked once per
 * process, shows a notice whenever a position reaches Exercised.
 */
using Position = OrderTypes.Position2;
using ClosePositionMessage = App.Messages.OrderDetailsMessage;
using IClosePositionFields = App.Messages.OrderDetailsMessage;
using OrderEligibility = Positions.OrderEligibility;
using ActionsPanelData = Positions.ActionsPanelData;

namespace Screens
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.cache.Positions;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.controls.element;
    using com.TalnoNor.Trading.util;
    [Controls2.ScreenNameAttribute("ExerciseOptionScreen")]
    public class ExerciseOptionForm : AdvancedForm, Resources.IThemeable
    {
        /// <summary>
        /// The position this dialog acts on; set once in the constructor and read by the paint
        /// handler and the Exercise click.
        /// </summary>
        private OrderTypes.Position2 m_position;
        /// <summary>
        /// Built for the same position; each timer tick asks it to Validate, and OnClosed disposes
        /// it.
        /// </summary>
        private ExerciseStatusMonitor m_accountChanger;
        private System.ComponentModel.IContainer components;
        private Controls2.AlignPanel m_topPanel;
        private AdvancedButton m_exerciseButton;
        private Controls2.AlignPanel m_positionInfoPanel;
        private AdvancedButton m_cancelButton;

        /// <summary>
        /// Private, so OpenFor is the only way to make a dialog. Controls are created first because
        /// ThemeChanged and ApplyLocalizedTexts write to them.
        /// </summary>
        private ExerciseOptionForm(OrderTypes.Position2 position) :
            base(false)
        {
            this.InitializeComponentThis();
            this.m_position = position;
            this.m_accountChanger = new ExerciseStatusMonitor(position);
            // Without the matching removal in OnClosed, the main form's event would keep calling
            // into this closed dialog and keep it reachable.
            MainForm.Instance.GuiTimerTick6Elapsed += this.OnAccountChanged;
            this.ThemeChanged();
            this.ApplyLocalizedTexts();
        }
        /// <summary>
        /// Runs once, before the first dialog is created or a static member is used. So the
        /// exercise-status notice is hooked for the whole process, whether or not a dialog is open.
        /// The cache is cast to PositionOrderCache; any other type would make the cast throw inside
        /// the type initializer.
        /// </summary>
        static ExerciseOptionForm()
        {
            ((TradeHistory.PositionOrderCache)global::Charting.UserSession.Current.DCache.OpenOrdersCache).OptionExerciseChanged += new TradeHistory.PositionEventHandler(TradeDataExerciseStatusReceived);
        }
        /// <summary>
        /// Show is modeless and returns at once. Each call makes a new dialog, so several can be
        /// open for the same position.
        /// </summary>
        public static void OpenFor(IWin32Window parent, OrderTypes.Position2 position)
        {
            ExerciseOptionForm dialog = new ExerciseOptionForm(position);
            dialog.Show(parent);
        }
        /// <summary>
        /// Colours are read from the current theme on every call, so this can be called again after
        /// a theme switch.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            this.m_topPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            this.m_positionInfoPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.ClosePosition_Info_BackgroundColor;
        }
        public void ApplyLocalizedTexts()
        {
            this.Text = Charting.Localization2.Translate("screen.exerciseOption.Header");
            this.m_exerciseButton.Text = Charting.Localization2.Translate("screen.exerciseOption.Exercise");
            this.m_cancelButton.Text = Charting.Localization2.Translate("screen.closePosition.cancel");
        }
        /// <summary>
        /// ToList takes a snapshot, so forms that open or close during the loop do not disturb the
        /// enumeration. Only texts are refreshed here, not colours.
        /// </summary>
        public static void RefreshOpenForms()
        {
            foreach (ExerciseOptionForm form in Application.OpenForms.OfType<ExerciseOptionForm>().ToList())
            {
                form.ApplyLocalizedTexts();
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            // Both handlers are detached before the monitor is disposed, so no later tick can
            // reach a disposed monitor.
            this.m_positionInfoPanel.Paint -= this.PositionInfoPanelOnPaint;
            MainForm.Instance.GuiTimerTick6Elapsed -= this.OnAccountChanged;

            this.m_accountChanger.Dispose();
            base.OnClosed(e);
        }

        private void ExerciseButton_Click(object sender, EventArgs e)
        {
            // The position is captured before Close, and the request is sent on a thread-pool
            // thread. The window closes without waiting; the outcome arrives later through
            // OrderActions.DispatchClosedPositionNotice and the static status handler.
            Task.Run(() => SubmitExercise(this.m_position, Connections.ExerciseStatus.Pending));
            this.Close();
        }

        /// <summary>
        /// Nothing is sent; the dialog just closes and OnClosed does the cleanup.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Timer-tick handler. The button is updated only when its state differs from the check.
        /// For example, if it is enabled and Validate says not allowed, it is disabled with the
        /// reason and the form repaints. The next tick with the same result does nothing.
        /// </summary>
        private void OnAccountChanged()
        {
            TradeHistory.TradeAccessResult status = this.m_accountChanger.Validate();
            if (this.m_exerciseButton.Enabled != status.IsAllowed)
            {
                this.m_exerciseButton.SetEnabilityByIsAllowed(status.IsAllowed, status.Message);
                this.Invalidate();
            }
        }
        /// <summary>
        /// Draws the position details and returns the height they took. The form height then
        /// becomes that height, plus the button panel, the form's top and bottom padding, and 8.
        /// With 140 drawn, a 35-high panel and zero padding, that gives 183.
        /// </summary>
        private void PositionInfoPanelOnPaint(object sender, PaintEventArgs e)
        {
            int actionsPanelHeight = OrderEligibility.PaintActionsPanel(e.Graphics, this.Font, new ActionsPanelData { Position = this.m_position });

            int topPanelHeight = actionsPanelHeight + this.m_topPanel.Height;

            int resultHeightForm = topPanelHeight + this.Padding.Top + this.Padding.Bottom + 8;
            // Height is set only on a change. Setting it causes a new layout and paint, which
            // would run this handler again; after the first resize the computed height matches, so
            // the loop ends.
            if (this.Height != resultHeightForm)
            {
                this.Height = resultHeightForm;
            }
        }
        /// <summary>
        /// Public and static, so it can be called without a dialog. The message is tagged as placed
        /// from the positions-panel context menu whatever the caller.
        /// </summary>
        public static void SubmitExercise(OrderTypes.Position2 position, Connections.ExerciseStatus requestStatus)
        {
            ClosePositionMessage message = MessageFactories.ClosePositionOrderFactory.Create(position, PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
            // Both aliases name the same type, so this is a second reference to the same message,
            // not a conversion.
            IClosePositionFields fields = message;
            // The result callback travels on the message. The send itself only passes the message
            // and the status.
            fields.Venue = new Connections.ResultCallback(OrderActions.DispatchClosedPositionNotice);
            position.GetAccount().DataCache.ConnectionManager.SendPositionExercise(message, requestStatus);
        }
        /// <summary>
        /// The cache may raise this on any thread. When off the UI thread, it re-posts itself
        /// through BeginInvoke and returns, and the re-posted call runs the rest on the UI thread.
        /// </summary>
        private static void TradeDataExerciseStatusReceived(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new Action<TradeHistory.DataCache2, OrderTypes.Position2>(TradeDataExerciseStatusReceived), sender, position);
                return;
            }

            // Only the Exercised status produces a notice; all other statuses are ignored.
            if (position.ExerciseStatus == OptionExerciseStatus.Exercised)
            {
                // The message format gets the position id as its first argument and the instrument
                // text as its second. A null instrument becomes an empty string, not an exception.
                string header = Charting.Localization2.Translate("screen.exerciseOption.ReceivedStatusHeader");
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(
                    string.Format(
                        Charting.Localization2.Translate("screen.exerciseOption.ReceivedStatusMessage"),
                        position.GetId(),
                        position.GetInstrument() is null ? string.Empty : position.GetInstrument().ToString()
                        ),
                    header,
                    MessageBoxButtons.OK,
                    AdvancedMessageBoxIcon.Information,
                    true,
                    Bindings2.ComboBoxHelper.UiThreadControl,
                    null,
                    false,
                    "",
                    OrderEntry2.MessageBoxOptions.None);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The buttons sit in a 35-pixel panel docked to the bottom. The position details fill the
        /// rest.
        /// </summary>
        private void InitializeComponentThis()
        {
            this.m_topPanel = new Controls2.AlignPanel();
            this.m_cancelButton = new AdvancedButton();
            this.m_exerciseButton = new AdvancedButton();
            this.m_positionInfoPanel = new Controls2.AlignPanel();
            this.m_topPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_cancelButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_exerciseButton)).BeginInit();
            this.SuspendLayout();
            // 
            // m_topPanel
            // 
            this.m_topPanel.Controls.Add(this.m_cancelButton);
            this.m_topPanel.Controls.Add(this.m_exerciseButton);
            // Docking overrides the fixed Location set below; the Size height of 35 is what the
            // paint handler adds to the form height.
            this.m_topPanel.Dock = DockStyle.Bottom;
            this.m_topPanel.Location = new Point(0, 591);
            this.m_topPanel.Name = "bottomPanel";
            this.m_topPanel.Size = new Size(395, 35);
            this.m_topPanel.TabIndex = 0;
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Style = AdvancedButtonStyle.Standard;
            this.m_cancelButton.Checked = false;
            this.m_cancelButton.DialogResult = DialogResult.None;
            this.m_cancelButton.Group = null;
            this.m_cancelButton.Image = null;
            this.m_cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.m_cancelButton.ImageCheked = null;
            this.m_cancelButton.LinkArea = new LinkArea(0, 0);
            this.m_cancelButton.Location = new Point(275, 5);
            this.m_cancelButton.MinimumDropDownSize = new Size(0, 0);
            this.m_cancelButton.Name = "cancelButton";
            this.m_cancelButton.NotAllowedReasonMainButtons = null;
            this.m_cancelButton.Size = new Size(98, 25);
            this.m_cancelButton.TabIndex = 1;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.ToolStripItemGroupIndex = -1;
            this.m_cancelButton.ToolStripItemText = "advancedButton1";
            this.m_cancelButton.Tooltip = null;
            this.m_cancelButton.TooltipDirection = AdvancedControls.TooltipPlacement.None;
            this.m_cancelButton.Click += this.CancelButton_Click;
            // 
            // m_exerciseButton
            // 
            this.m_exerciseButton.Style = AdvancedButtonStyle.Blue;
            this.m_exerciseButton.Checked = false;
            this.m_exerciseButton.DialogResult = DialogResult.None;
            this.m_exerciseButton.Group = null;
            this.m_exerciseButton.Image = null;
            this.m_exerciseButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.m_exerciseButton.ImageCheked = null;
            this.m_exerciseButton.LinkArea = new LinkArea(0, 0);
            this.m_exerciseButton.Location = new Point(173, 5);
            this.m_exerciseButton.MinimumDropDownSize = new Size(0, 0);
            this.m_exerciseButton.Name = "exerciseButton";
            this.m_exerciseButton.NotAllowedReasonMainButtons = null;
            this.m_exerciseButton.Size = new Size(98, 25);
            this.m_exerciseButton.TabIndex = 0;
            this.m_exerciseButton.Text = "Exercise";
            this.m_exerciseButton.ToolStripItemGroupIndex = -1;
            this.m_exerciseButton.ToolStripItemText = "advancedButton1";
            this.m_exerciseButton.Tooltip = null;
            this.m_exerciseButton.TooltipDirection = AdvancedControls.TooltipPlacement.None;
            this.m_exerciseButton.Click += this.ExerciseButton_Click;
            // 
            // m_positionInfoPanel
            //
            this.m_positionInfoPanel.AutoSize = true;
            this.m_positionInfoPanel.Dock = DockStyle.Fill;
            this.m_positionInfoPanel.Location = new Point(0, 0);
            this.m_positionInfoPanel.Name = "positionInfoPanel";
            this.m_positionInfoPanel.Padding=new Padding(0,15,0,15);
            this.m_positionInfoPanel.Size=new Size(395, 596);
            this.m_positionInfoPanel.TabIndex=1;
            // Detached again in OnClosed.
            this.m_positionInfoPanel.Paint+=this.PositionInfoPanelOnPaint;
            // 
            // ExerciseOptionScreen
            // 
            this.ClientSize = new Size(395, 180);
            // Controls dock from the end of the collection backward. So the bottom panel, added
            // second, takes its strip first, and the fill panel gets what remains.
            this.Controls.Add(this.m_positionInfoPanel);
            this.Controls.Add(this.m_topPanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "ExerciseOptionScreen";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ExerciseOptionScreen";
            this.m_topPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_cancelButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_exerciseButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
