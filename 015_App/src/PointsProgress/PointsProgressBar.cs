/*
 * Drives a multi-step flow with a segmented progress indicator and Back/Next buttons. CurrentPoint
 * is the progress control's selected index, from 0 to the point count minus one. Next advances it,
 * or raises Done on the last point, and Back steps it down; each move raises PointChanged with the
 * new index. The Next button switches to its Done text and image on the last point. DisableNext
 * stores a localization key rather than text, so Localize can reapply the block reason in the
 * current language, and EnableNext clears that key.
 */
namespace PointsProgress
{
	using System;
	using System.ComponentModel;
    using System.Drawing;
	using System.Windows.Forms;

	using AccountDetails2;
	using com.TalnoNor.Trading.controls.AdvancedStyle;
	using Globals;
	using Session;

	public class PointsProgressBar : UserControl, IProgressBarHost, IThemeLocalizable
	{
        /// <summary>
        /// Set once at construction; valid indexes run from 0 to pointCount - 1.
        /// </summary>
        private int pointCount;
        private string nextButtonText;
        /// <summary>
        /// Localization key of the current block reason; null or empty means this control has not
        /// blocked Next.
        /// </summary>
        private string nextButtonErrorKey;
        private string doneButtonText;
        private IContainer components;
        private ProgressSegmentControl progressControl;
        private AdvancedButton backButton;
        private AdvancedButton nextButton;

        public event Action Done;

        public event Action<int> PointChanged;

        public int CurrentPoint
        {
            get { return progressControl.SelectedIndex; }
            // Every index change refreshes the Next button, so moving onto or off the last point
            // swaps between Next and Done.
            private set
            {
                progressControl.SelectedIndex = value;
                SetNextButtonAppearance();
            }
        }

        /// <summary>
        /// True while the Next button carries a non-empty not-allowed reason, such as the one set
        /// by DisableNext.
        /// </summary>
        public bool IsNextBlocked => !string.IsNullOrEmpty(nextButton.NotAllowedReasonMainButtons);

        public PointsProgressBar(int pointNumber)
        {
            // Zero and negative counts are rejected; a count of one is allowed and hides the
            // progress indicator.
            if (pointNumber < 1)
            {
                throw new ArgumentOutOfRangeException("pointNumber must be more than 0");
            }

            this.BackColor = Color.AliceBlue;
            // SetupUI has to run first, because SetupPointNumber hooks the buttons' Click handlers
            // and sets CurrentPoint, which updates nextButton.
            SetupUI();
            SetupPointNumber(pointNumber);
            ThemeChanged();
            Localize();
        }

        private void SetupPointNumber(int pointNumber)
        {
            pointCount = pointNumber;
            backButton.Click += EventBackButtonClicked;
            backButton.Visible = false;
            progressControl = new ProgressSegmentControl(pointNumber);

            progressControl.Bounds = new Rectangle(new Point(0, 0), new Size(650, 40));
            progressControl.Padding = new Padding(19, 0, 19, 0);
            this.Controls.Add(progressControl);
            // With a single point the indicator is hidden, and the first Next click raises Done
            // because index 0 is already the last.
            progressControl.Visible = pointNumber > 1;

            nextButton.Click += EventNextButtonClicked;
            CurrentPoint = 0;
        }

        private void EventBackButtonClicked(object sender, EventArgs e)
        {
            // Does nothing at point 0. Example with 3 points: from 1 it moves to 0, raises
            // PointChanged(0) and then hides Back.
            if (CurrentPoint > 0)
            {
                CurrentPoint--;
                PointChanged?.Invoke(CurrentPoint);
                if (CurrentPoint == 0)
                {
                    if (backButton.Visible)
                    {
                        backButton.Visible = false;
                    }
                }
            }
        }
        
        private void EventNextButtonClicked(object sender, EventArgs e)
        {
            // Example with 3 points: clicks at 0 and 1 move to 1 and 2 and show Back, while a
            // click at 2 raises Done and leaves the index as it is. The index moves before
            // PointChanged, so handlers see the new value.
            if (CurrentPoint < (pointCount - 1))
            {
                CurrentPoint++;

                if (!backButton.Visible)
                {
                    backButton.Visible = true;
                }
                PointChanged?.Invoke(CurrentPoint);
            }
            else
            {
                Done?.Invoke();                
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Setting Size in SetupUI raises a resize before SetupPointNumber creates
            // progressControl, hence the null check.
            if (progressControl != null)
            {
                progressControl.Bounds = new Rectangle(new Point(0, 0), new Size(this.Width, 40));
                // Pins both buttons to the bottom-right corner, with Back 8 px left of Next.
                // Example at 650 by 97 with 100 by 25 buttons: both sit at Y 72, Next at X 550 and
                // Back at X 442.
                int y = this.Height - backButton.Height;
                nextButton.Location = new Point(this.Width - nextButton.Width, y);
                backButton.Location = new Point(nextButton.Location.X - 8 - backButton.Width, y);
            }
        }

        public void Localize()
        {
            backButton.Text = Localization.GetStringForKey("EntitlementProgressBarControl.BackButtonText");
            nextButtonText = Localization.GetStringForKey("EntitlementProgressBarControl.NextButtonText");
            doneButtonText = Localization.GetStringForKey("EntitlementProgressBarControl.DoneButtonText");
            SetNextButtonAppearance();
            // Disabling again with the stored key refreshes the reason in the new language; with
            // no stored key DisableNext does nothing.
            DisableNext(nextButtonErrorKey);
        }

        public void ThemeChanged()
        {
            this.BackColor = AppStyle.GetInstance().GlobalTheme.Colors.EntitlementProgressBarControl_BackColor;
            if (progressControl != null)
            {
                // The theme brushes are applied only once the progress control exists, which is
                // the case after construction.
                progressControl.PendingLineBrush = progressControl.PendingPointBrush = AppStyle.GetInstance().GlobalTheme.Brushes.Gray_242424();
                progressControl.BackColor = AppStyle.GetInstance().GlobalTheme.Colors.EntitlementProgressBarControl_ProgressControl_BackColor;
                progressControl.CompletedLineBrush = progressControl.CompletedPointBrush = AppStyle.GetInstance().GlobalTheme.Brushes.Blue_0363BB();
                progressControl.InactiveTextBrush = AppStyle.GetInstance().GlobalTheme.Brushes.Gray_666666();
                progressControl.CurrentTextBrush = progressControl.CompletedTextBrush = AppStyle.GetInstance().GlobalTheme.Brushes.White_FFFFFF();
            }

            Bitmap btnBack = AppStyle.GetInstance().GlobalTheme.GetBitmap("entitlementSystem.EntitlementProgressBarControl.back_button_arrow.png", false);
            backButton.Image = btnBack;
            // Clears the text so the Next/Done image is reloaded for the new theme.
            nextButton.Text = null;
            SetNextButtonAppearance();
        }

        private void SetNextButtonAppearance()
        {
            bool showDoneButton = CurrentPoint >= (pointCount - 1);
            string nextButtonLocalizedText = showDoneButton ? doneButtonText : nextButtonText;
            // Returns early when the text already matches, so the image is reloaded only when the
            // text changes.
            if (nextButton.Text == nextButtonLocalizedText)
            {
                return;
            }

            nextButton.Text = nextButtonLocalizedText;
            Bitmap btnNextImage = showDoneButton ? AppStyle.GetInstance().GlobalTheme.GetBitmap("entitlementSystem.EntitlementProgressBarControl.done_button_koma.png", false) : AppStyle.GetInstance().GlobalTheme.GetBitmap("entitlementSystem.EntitlementProgressBarControl.next_button_arrow.png", false);
            nextButton.Image = btnNextImage;
        }

        public void DisableNext(string nextButtonErrorLocKey)
        {
            // A null or empty key is ignored rather than enabling the button; EnableNext is the
            // way to enable it.
            if (!string.IsNullOrEmpty(nextButtonErrorLocKey))
            {
                nextButtonErrorKey = nextButtonErrorLocKey;
                nextButton.SetEnabilityByIsAllowed(false, Localization.GetStringForKey(nextButtonErrorKey));
            }
        }

        public void EnableNext()
        {
            // Acts only when a key is stored. Clearing the key stops a later Localize from
            // disabling Next again.
            if (!string.IsNullOrEmpty(nextButtonErrorKey))
            {
                nextButton.SetEnabilityByIsAllowed(true, string.Empty);
                nextButton.Tooltip = string.Empty;
                nextButtonErrorKey = string.Empty;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void SetupUI()
        {
            this.SuspendLayout();
            this.backButton = new AdvancedButton();
            this.backButton.Bounds = new Rectangle(new Point(423, 54), new Size(100, 25));
            this.nextButton = new AdvancedButton();
            this.nextButton.Bounds = new Rectangle(new Point(531, 54), new Size(100, 25));
            this.nextButton.ImageAlign = ContentAlignment.MiddleRight;
            // Scaling is off, so the pixel bounds set here and in OnResize are used exactly as
            // written.
            this.AutoScaleMode = AutoScaleMode.None;
            this.Name = "PointsProgressBar";
            this.Size = new Size(650, 97);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.nextButton);
            this.ResumeLayout(false);
        }
    }
}
