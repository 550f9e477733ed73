/*
 * Shows a step-by-step progress strip with Back and Next buttons below it, for a fixed number of
 * points indexed from zero. The constructor builds the buttons, then the strip, then applies the
 * theme and the localized texts. Every change of the current point goes through the CurrentPoint
 * setter, which refreshes Next's text and image so that it reads as Done on the last point.
 * Clicking Next on the last point raises Done instead of advancing, and each real move raises
 * CurrentPointChanged with the new index. Callers can block Next with a localized reason through
 * SetNextError and lift the block with ClearNextError.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Core2;
using OrderEntry2;
using Resources;
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using ITranslatable = Charting.ILocalizable;

namespace App.Panels
{
    public class PointsProgressBarControl : UserControl, IPasswordEntry, ITranslatable
    {
        /// <summary>
        /// Holds the number of points passed to the constructor, not the last index. The last point
        /// is _lastViewPointNumber - 1, so with 3 points the indices are 0, 1 and 2.
        /// </summary>
        private int _lastViewPointNumber;
        private string _nextButtonControlText;
        /// <summary>
        /// Untranslated localization key of the current block on Next, kept so that Localize can
        /// translate it again. Null or empty means this control has not blocked Next.
        /// </summary>
        private string _nextButtonNotAllowedReason;
        private string _doneButtonControlText;
        private System.ComponentModel.IContainer components = null;
        private PointsProgressBar _viewPointProgressBarControl;
        private AdvancedButton _backButtonControl;
        private AdvancedButton _nextButtonControl;

        public event Action Done;
        public event Action<int> CurrentPointChanged;
        /// <summary>
        /// Reads and writes the index directly on the progress strip. Only InitializeButtons and
        /// the button handlers set it, and each set also refreshes the Next button.
        /// </summary>
        public int CurrentPoint
        {
            get
            {
                return _viewPointProgressBarControl.CurrentViewPoint;
            }
            private set
            {
                _viewPointProgressBarControl.CurrentViewPoint = value;
                UpdateNextButtonControl();
            }
        }

        /// <summary>
        /// True while the Next button carries a non-empty not-allowed reason, such as the one
        /// SetNextError sets.
        /// </summary>
        public bool IsNextBlocked => !string.IsNullOrEmpty(_nextButtonControl.NotAllowedReasonMainButtons);

        public PointsProgressBarControl(int pointNumber)
        {
            // With zero points there would be no current point, so at least one is required.
            if (pointNumber < 1)
            {
                throw new ArgumentOutOfRangeException("pointNumber must be more than 0");
            }
            BackColor = Color.AliceBlue;
            InitializeComponent();
            // Creates the progress strip, which exists only from this call on. OnResize checks it
            // for null because a resize can arrive earlier.
            InitializeButtons(pointNumber);
            ThemeChanged();
            Localize();
        }

        private void InitializeButtons(int pointNumber)
        {
            _lastViewPointNumber = pointNumber;
            _backButtonControl.Click += _backButtonControl_Click;
            // Back starts hidden because the control opens on point 0. The click handlers show
            // Back when the index leaves 0 and hide it when the index returns to 0.
            _backButtonControl.Visible = false;

            _viewPointProgressBarControl = new PointsProgressBar(pointNumber);
            _viewPointProgressBarControl.Bounds = new Rectangle(new Point(0, 0), new Size(650, 40));
            _viewPointProgressBarControl.Padding = new Padding(19, 0, 19, 0);
            Controls.Add(_viewPointProgressBarControl);
            // With a single point there is nothing to step through, so the strip is hidden, and
            // Next raises Done on the first click because 0 < 0 fails.
            _viewPointProgressBarControl.Visible = pointNumber > 1;

            _nextButtonControl.Click += _nextButtonControl_Click;
            // Setting point 0 through the property also runs UpdateNextButtonControl. The
            // localized texts are not loaded yet, so Localize later applies the real Next text.
            CurrentPoint = 0;
        }

        private void _backButtonControl_Click(object sender, EventArgs e)
        {
            // Does nothing on point 0. Otherwise it steps back, raises CurrentPointChanged, and
            // hides Back once point 0 is reached again.
            if (CurrentPoint > 0)
            {
                CurrentPoint--;
                CurrentPointChanged?.Invoke(CurrentPoint);
                if (CurrentPoint == 0 && _backButtonControl.Visible)
                {
                    _backButtonControl.Visible = false;
                }
            }
        }

        private void _nextButtonControl_Click(object sender, EventArgs e)
        {
            // With 3 points, clicks on points 0 and 1 advance to 1 and 2. A click on point 2 fails
            // 2 < 2, so it raises Done without changing the index or raising CurrentPointChanged.
            if (CurrentPoint < _lastViewPointNumber - 1)
            {
                CurrentPoint = CurrentPoint + 1;
                if (!_backButtonControl.Visible)
                {
                    _backButtonControl.Visible = true;
                }
                CurrentPointChanged?.Invoke(CurrentPoint);
            } else
            {
                Done?.Invoke();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Setting Size in InitializeComponent can raise a resize before InitializeButtons
            // creates the strip, hence the null check.
            if (_viewPointProgressBarControl != null)
            {
                _viewPointProgressBarControl.Bounds = new Rectangle(new Point(0, 0), new Size(Width, 40));
                // Both buttons sit on the bottom edge, with Next flush right and Back 8 pixels to
                // its left. At 650 by 97 with 100 by 25 buttons, y is 72, Next is at x 550 and
                // Back is at x 442.
                int y = Height - _backButtonControl.Height;
                _nextButtonControl.Location = new Point(Width - _nextButtonControl.Width, y);
                _backButtonControl.Location = new Point(_nextButtonControl.Location.X - 8 - _backButtonControl.Width, y);
            }
        }

        /// <summary>
        /// Back gets its text directly. The Next and Done texts are stored and applied through
        /// UpdateNextButtonControl to match the current point. A stored block reason is translated
        /// again through SetNextError, which ignores an empty one.
        /// </summary>
        public void Localize()
        {
            _backButtonControl.Text = global::Charting.Localization2.Translate("EntitlementProgressBarControl.BackButtonText");
            _nextButtonControlText = global::Charting.Localization2.Translate("EntitlementProgressBarControl.NextButtonText");
            _doneButtonControlText = global::Charting.Localization2.Translate("EntitlementProgressBarControl.DoneButtonText");
            UpdateNextButtonControl();
            SetNextError(_nextButtonNotAllowedReason);
        }

        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.EntitlementProgressBarControl_BackColor;
            if (_viewPointProgressBarControl != null)
            {
                _viewPointProgressBarControl.PointMarkerPen = _viewPointProgressBarControl.AfterPointMarkerPen = AppContext2.Instance.ThemeColors.Brushes.TransparentBrushGreen0;
                _viewPointProgressBarControl.BackColor = AppContext2.Instance.ThemeColors.Colors.EntitlementProgressBarControl_ProgressControl_BackColor;
                _viewPointProgressBarControl.LineFrontPen = _viewPointProgressBarControl.LineAfterPen = AppContext2.Instance.ThemeColors.Brushes.EntitlementProgressBarFilledPen;
                _viewPointProgressBarControl.PointPen = AppContext2.Instance.ThemeColors.Brushes.TextColorGrey4;
                _viewPointProgressBarControl.CurrentPointMarkerPen = _viewPointProgressBarControl.AfterPointPen = AppContext2.Instance.ThemeColors.Brushes.EntitlementProgressBarUnselectedBorderPen;
            }
            Bitmap button_bitmap = AppContext2.Instance.ThemeColors.GetBitmap("entitlementSystem.EntitlementProgressBarControl.back_button_arrow.png", false);
            _backButtonControl.Image = button_bitmap;
            UpdateNextButtonControl();
            // Repeats the last-point test of UpdateNextButtonControl so that after a theme change
            // the Next image matches whether the button reads Done or Next.
            bool lastPoint = CurrentPoint >= _lastViewPointNumber - 1;
            _nextButtonControl.Image = lastPoint ?
                AppContext2.Instance.ThemeColors.GetBitmap("entitlementSystem.EntitlementProgressBarControl.done_button_koma.png", false) :
                AppContext2.Instance.ThemeColors.GetBitmap("entitlementSystem.EntitlementProgressBarControl.next_button_arrow.png", false);
        }

        private void UpdateNextButtonControl()
        {
            // The last point means index >= count - 1, so with one point, point 0 already shows
            // Done.
            bool last = CurrentPoint >= _lastViewPointNumber - 1;
            string new_value = last ? _doneButtonControlText : _nextButtonControlText;
            // This returns early when the text is unchanged, so the image is not reloaded. Because
            // of that, ThemeChanged reloads the Next image itself.
            if (_nextButtonControl.Text == new_value) { return; }

            _nextButtonControl.Text = new_value;
            Bitmap button_bitmap = last ?
                AppContext2.Instance.ThemeColors.GetBitmap("entitlementSystem.EntitlementProgressBarControl.done_button_koma.png", false) :
                AppContext2.Instance.ThemeColors.GetBitmap("entitlementSystem.EntitlementProgressBarControl.next_button_arrow.png", false);
            _nextButtonControl.Image = button_bitmap;
        }

        /// <summary>
        /// A null or empty key is ignored and leaves any current block in place, so unblocking
        /// needs ClearNextError. The key is stored untranslated, and only the reason passed to the
        /// button is translated.
        /// </summary>
        public void SetNextError(string nextButtonErrorLocKey)
        {
            if (!string.IsNullOrEmpty(nextButtonErrorLocKey))
            {
                _nextButtonNotAllowedReason = nextButtonErrorLocKey;
                _nextButtonControl.SetEnabilityByIsAllowed(false, global::Charting.Localization2.Translate(_nextButtonNotAllowedReason));
            }
        }

        public void ClearNextError()
        {
            // Acts only when SetNextError has stored a reason, so calling it while Next is
            // unblocked changes nothing.
            if (!string.IsNullOrEmpty(_nextButtonNotAllowedReason))
            {
                _nextButtonControl.SetEnabilityByIsAllowed(true, string.Empty);
                _nextButtonControl.Tooltip = string.Empty;
                _nextButtonNotAllowedReason = string.Empty;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gives the buttons fixed design-time bounds, which OnResize then moves to the
        /// bottom-right corner of the control's actual size.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            _backButtonControl = new AdvancedButton();
            _backButtonControl.Bounds = new Rectangle(new Point(423, 54), new Size(100, 25));
            _nextButtonControl = new AdvancedButton();
            _nextButtonControl.Bounds = new Rectangle(new Point(531, 54), new Size(100, 25));
            _nextButtonControl.ImageAlign = ContentAlignment.MiddleRight;
            AutoScaleMode = AutoScaleMode.None;
            Name = "PointsProgressBar";
            Size = new Size(650, 97);
            Controls.Add(_backButtonControl);
            Controls.Add(_nextButtonControl);
            ResumeLayout(false);
        }
    }
}
