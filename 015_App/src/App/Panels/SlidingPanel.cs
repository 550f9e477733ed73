/*
 * A base for sidebar panels that slide open and shut by animating their width to CaptionWidth, to
 * zero or back to CaptionWidth. ShowPanelAsync stores a close callback and an anchor button, then
 * starts the grow animation. HidePanelAsync starts a shrink: a full hide closes the panel and
 * invokes the callback once, and a partial hide stops at CaptionWidth. The animation method, when
 * reached from a worker task off the UI thread, requeues itself onto the UI thread, where its loop
 * runs. As an application-wide message filter, the panel marks the anchor button's click as
 * suppressed when a left-button press or release lands on it, and losing activation starts a hide.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Core2;
using OrderEntry2;

namespace App.Panels
{
    internal class SlidingPanel : ApplicationPanelBase, IMessageFilter
    {
        /// <summary>
        /// Opacity applied to the placeholder icon bitmap in ThemeChanged.
        /// </summary>
        private const float placeholderOpacity = 0.38f;

        /// <summary>
        /// Shared by all instances and rebuilt from the theme colour each time the theme changes.
        /// </summary>
        private static Pen borderPen;

        /// <summary>
        /// Set by ShowPanelAsync; invoked once and cleared after a full hide.
        /// </summary>
        private Action closeCallback;
        /// <summary>
        /// The button the panel was last shown from; PreFilterMessage tests mouse presses against
        /// its bounds.
        /// </summary>
        private StyledButtonBase anchorButton;

        // The names the derived panels (notifications) use for the close callback and anchor
        // button of the last ShowPanelAsync, and for the no-data block (picture with text).
        protected Action panelCloseCallback => closeCallback;
        protected StyledButtonBase panelButton => anchorButton;
        protected Controls2.AdvancedPictureBoxWithText noDataPicture => noDataPictureBox;
        protected AdvancedControls.AdvancedPanel emptyLabel => noDataPanel;
        // The same no-data block under the names the trading ideas and live streams panels use.
        protected AdvancedControls.AdvancedPanel tradingIdeasNoDataPanel => noDataPanel;
        protected Controls2.AdvancedPictureBoxWithText tradingIdeasNoDataIcon => noDataPictureBox;
        protected Controls2.AdvancedPictureBoxWithText noDataLabel => noDataPictureBox;
        private bool isAnimating;
        protected AdvancedControls.AdvancedPanel noDataPanel;
        private Controls2.AdvancedPictureBoxWithText noDataPictureBox;

        /// <summary>
        /// Registers this instance as an application-wide message filter; Dispose removes it again.
        /// </summary>
        public SlidingPanel(global::Charting.AppContext app)
            : base(app)
        {
            zby = false;
            agkr = false;
            IsDetached = true;
            HasHeader = true;
            zfh = false;
            IsFloating = false;
            zff = false;
            zbx = false;
            zfi = false;
            zcg = false;
            zch = false;
            zdp = false;
            IsHiddenByUser = false;
            zfg = false;
            this.DoubleBuffered = true;
            Application.AddMessageFilter(this);
            InitializeUi();
        }

        /// <summary>
        /// Creates the hidden, fill-docked no-data block with the picture above near-aligned text
        /// and 14 spacing; derived panels reach it through the protected properties.
        /// </summary>
        private void InitializeUi()
        {
            noDataPanel = new AdvancedControls.AdvancedPanel();
            noDataPictureBox = new Controls2.AdvancedPictureBoxWithText();
            noDataPanel.Controls.Add(noDataPictureBox);
            noDataPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            noDataPanel.Name = "_noDataPanel";
            noDataPanel.Visible = false;
            noDataPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            noDataPictureBox.Name = "noDataPictureBoxWithText";
            noDataPictureBox.SetTextImageRelation(System.Windows.Forms.TextImageRelation.ImageAboveText);
            noDataPictureBox.SetStringFormatAlignment(System.Drawing.StringAlignment.Near);
            noDataPictureBox.SetSpacing(14);
        }

        #region Static
        /// <summary>
        /// Runs once for the type: subscribes to theme changes and creates the pen at once, so
        /// OnPaint has a pen before any theme event.
        /// </summary>
        static SlidingPanel()
        {
            ThemeManager.Instance.AddThemeChangedHandler(OnAppThemeChanged);
            OnAppThemeChanged();
        }

        private static void OnAppThemeChanged()
        {
            borderPen = BrushFactory.CreatePen(AppContext2.Instance.ThemeColors.Colors.SidebarControl_Selected_Border);
        }
        #endregion

        #region PopUp
        /// <summary>
        /// When called off the UI thread, this queues itself onto the UI thread with BeginInvoke
        /// and returns at once. Each pass widens the panel when showing or narrows it when hiding
        /// by steeps pixels, starting at 1, while oldDiff tracks the remaining distance.
        /// </summary>
        private void PopUp_ShowHideAnimationForm(bool show, int targetWidth)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action<bool, int>)PopUp_ShowHideAnimationForm, show, targetWidth);
                return;
            }

            isAnimating = true;
            SuspendLayout();

            int steeps = 1;
            int oldDiff = Math.Abs(this.Width - targetWidth);
            var benchmarkTime = com.TalnoNor.Trading.util.Utils.ServerTime;
            int location = this.Location.X;
            int sign = (show == true) ? 1 : (-1);

            while (this.Width != targetWidth)
            {
                var stepTimeStart = com.TalnoNor.Trading.util.Utils.ServerTime;
                var currentLocation = Bounds;
                currentLocation.Width += sign * steeps;

                // Clamp so the last step never overshoots the target; the loop ends when Width
                // equals targetWidth, or when a step leaves it unchanged (a form's least width).
                if (sign > 0 && currentLocation.Width >= targetWidth || sign < 0 && currentLocation.Width <= targetWidth)
                {
                    currentLocation.Width = targetWidth;
                    // On the final hide step, X is put back to the value it had when the animation
                    // started.
                    if (!show)
                    {
                        currentLocation.X = location;
                    }
                }

                int widthBefore = this.Width;
                Invoke(new Action(() =>
                {
                    Bounds = currentLocation;
                    if (show)
                    {
                        Update();
                    }
                }));
                if (this.Width == widthBefore)
                    break;

                oldDiff -= steeps;
                // Picks the next step so the remaining distance spreads over what is left of a 400
                // ms budget: steeps = remaining × last step's time ÷ time left. For example, 300
                // pixels left, a 10 ms step and 200 ms left give 15 pixels. It spins until the
                // step is at least 1 pixel, and once the budget is spent it takes the whole
                // remaining distance in one step.
                while (true)
                {
                    var desireTime = new TimeSpan(0, 0, 0, 0, 400);
                    var curStepTime = com.TalnoNor.Trading.util.Utils.ServerTime - stepTimeStart;
                    var curTime = com.TalnoNor.Trading.util.Utils.ServerTime - benchmarkTime;

                    TimeSpan available = desireTime - curTime;
                    if ((int)available.TotalMilliseconds <= 0)
                        { steeps = oldDiff; break; }

                    steeps = oldDiff * (int)curStepTime.TotalMilliseconds / (int)(available).TotalMilliseconds;

                    if (steeps >= 1) break;
                }
            }

            ResumeLayout();
            isAnimating = false;
        }

        /// <summary>
        /// Draws the top, bottom and right border lines and leaves the left edge open; the
        /// rectangle is shrunk by one so the right and bottom lines fall inside the client area.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            System.Drawing.Graphics dc = e.Graphics;
            var rect = ClientRectangle;
            rect.Width--;
            rect.Height--;

            dc.DrawLine(borderPen, rect.Left, rect.Top, rect.Right, rect.Top);
            dc.DrawLine(borderPen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
            dc.DrawLine(borderPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
        }

        /// <summary>
        /// A close from the base class starts a full hide without awaiting it.
        /// </summary>
        protected override void CloseAction()
        {
            HidePanelAsync();
        }

        #region Show Panel

        /// <summary>
        /// Stores the callback and button for the later hide and click suppression, then grows the
        /// panel to CaptionWidth.
        /// </summary>
        protected virtual async Task ShowPanelAsync(Action closeCallback, StyledButtonBase button)
        {
            this.closeCallback = closeCallback;
            anchorButton = button;

            await Task.Run(() => { PopUp_ShowHideAnimationForm(true, CaptionWidth); });
        }
        #endregion
        #region Hide Panel

        /// <summary>
        /// A partial hide shrinks to CaptionWidth and returns, leaving the panel open and the
        /// callback kept. A full hide shrinks to zero and closes the panel, then invokes and clears
        /// the callback, so the callback runs at most once per show.
        /// </summary>
        protected virtual async Task HidePanelAsync(bool isPartially = false)
        {
            Controls2.LayoutSuspension.Suspend(this);
            await Task.Run(() => { PopUp_ShowHideAnimationForm(false, isPartially ? CaptionWidth : 0); });
            Controls2.LayoutSuspension.Resume(this);
            if (isPartially)
            {
                return;
            }

            this.Close();
            closeCallback?.Invoke();
            closeCallback = null;
        }
        #endregion
        #endregion

        #region Deactivate

        /// <summary>
        /// Losing activation, for example when the user clicks another window, starts a full hide.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            HidePanelAsync();
        }
        #endregion
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // Removing the filter before base disposal stops the application from calling
            // PreFilterMessage on this instance.
            Application.RemoveMessageFilter(this);
            base.Dispose(disposing);
        }
        #endregion

        #region Themes, Localization

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            var activeTheme = AppContext2.Instance.ThemeColors;
            var themeColors = activeTheme.Colors;

            // The null checks cover calls made before InitializeUi has created the no-data
            // controls.
            if (noDataPanel != null)
            {
                noDataPanel.BackColor = themeColors.AlertsManagerPanel_BackColor;
            }

            if (noDataPictureBox != null)
            {
                noDataPictureBox.Image = com.TalnoNor.Trading.util.Utils.SetImageOpacity(activeTheme.GetBitmap("common_icons.video.png"), placeholderOpacity);
                noDataPictureBox.ForeColor = themeColors.SlidingPanel_Placeholder_ForeColor;
            }
        }

        public override void Localize()
        {
            base.Localize();

            // Sets the placeholder's font and text, with the same null guard as ThemeChanged.
            if (noDataPictureBox != null)
            {
                noDataPictureBox.Font = global::AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
                noDataPictureBox.Text = "No data";
            }
        }
        #endregion

        /// <summary>
        /// Sees every left-button press and release in the application before it is dispatched. It
        /// sets SuppressClick when the pointer is over the anchor button and clears it otherwise,
        /// and it always returns false, so the message still reaches its target.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            const Int32
                WM_LBUTTONDOWN = 0x201,
                WM_LBUTTONUP = 0x202;

            if (m.Msg == WM_LBUTTONUP || m.Msg == WM_LBUTTONDOWN)
            {
                if (anchorButton != null)
                {
                    var pt = anchorButton.PointToClient(Control.MousePosition);
                    anchorButton.SuppressClick = anchorButton.ClientRectangle.Contains(pt);
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the show animation directly, without a worker task and without storing a callback
        /// or button.
        /// </summary>
        private void ApplyShowAnimation()
        {
            PopUp_ShowHideAnimationForm(true, CaptionWidth);
        }
    }
}
