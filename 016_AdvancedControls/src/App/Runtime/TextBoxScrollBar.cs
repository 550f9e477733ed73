/*
 * Draws a thin vertical scroll bar that keeps its own Minimum, Maximum, LargeChange and Value
 * instead of the native control's, and paints only a background and a thumb. Setting Value clamps
 * it into [Minimum, Maximum - LargeChange], raises ScrollValueChanged and Scrolled, and shows the
 * thumb at full opacity. A shared theme refresh timer then waits, and fades the thumb step by step
 * until it is hidden. OnPaint derives the thumb size and top from the values, while pressing and
 * dragging the thumb turns its pixel position back into a Value. The control hooks two
 * application-wide timers and, optionally, mouse enter and leave events of nearby controls;
 * Dispose detaches them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AdvancedControls;
using App.Shared;

namespace App.Runtime
{
	[ComponentName("AdvancedVerticalScrollbar")]
	public class TextBoxScrollBar : VScrollBar, IDisposable, IIdentifiedItem
	{
		public event EventHandler ScrollValueChanged;

		public event ScrollEventHandler Scrolled;

		public const int MinThumbHeight = 17;

		public const int ScrollbarWidth = 6;

		public const int ExpandedWidth = 6;

		private readonly string _guid;

		/// <summary>
		/// Thumb rectangle as last painted, including the one-pixel margins OnPaint adds.
		/// </summary>
		private Rectangle mptThumbBottomArea;

		private bool _isActive;

		private bool _autoHide;

		/// <summary>
		/// Refresh-timer ticks since the thumb was last shown; fading starts once this reaches
		/// _animationStepDelay.
		/// </summary>
		private int _animationStepIterations;

		private bool _subscribedToParentMouseEvents;

		/// <summary>
		/// Read on every shared-timer tick by AnimationHandler to repeat a small step; mouse up,
		/// mouse leave and a press outside the thumb reset it to Off.
		/// </summary>
		private ScrollbarPainter.PartState _pendingScroll;

		protected Point lastMouseLocation;

		protected int minimum;

		protected int currentValue;

		/// <summary>
		/// Distance from the thumb top to the press point, so a drag keeps the thumb under the
		/// cursor at the same spot instead of snapping its top to it.
		/// </summary>
		protected int thumbGrabOffset;

		protected int thumbTop;

		protected bool thumbDownFlag;

		protected bool thumbDragFlag;

		protected int thumbHeight;

		private bool mfVisibleChanged = true;

		/// <summary>
		/// Alpha of the painted thumb: 255 when shown, lowered by 6 per fade step.
		/// </summary>
		private int mfAnimation = 255;

		/// <summary>
		/// Counted in refresh-timer ticks, not milliseconds, since it is compared with
		/// _animationStepIterations.
		/// </summary>
		private readonly int _animationStepDelay = 80;

		protected List<Control> subscribedControls = new List<Control>();

		private bool animateScrollbar = true;

		protected int largeChange = 10;

		protected int smallChange = 1;

		protected int maximum = 100;

		public string Guid
		{
			get
			{
				return _guid;
			}
		}

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				// Activating also puts the bar straight into its hidden state; deactivating resets
				// the fade, and since the getter needs _isActive the thumb then stays drawn and
				// usable.
				_isActive = (Good_IsScrollBarVisible = value);
			}
		}

		public bool AutoHide
		{
			get
			{
				return _autoHide;
			}
			set
			{
				_autoHide = value;
			}
		}

		/// <summary>
		/// True when the thumb is faded out: OnPaint skips it and presses and drags are ignored.
		/// Setting false restores alpha 255 and restarts the delay count; with AutoHide, true
		/// shrinks the width to 0 and false restores 6.
		/// </summary>
		private bool Good_IsScrollBarVisible
		{
			get
			{
				return _isActive && mfVisibleChanged;
			}
			set
			{
				mfVisibleChanged = value;
				if (!mfVisibleChanged)
				{
					mfAnimation = 255;
					_animationStepIterations = 0;
				}
				if (AutoHide)
				{
					base.Width = (mfVisibleChanged ? 0 : 6);
				}
			}
		}

		public void EnableAutoHide(bool enabled) { AutoHide = enabled; }

		private bool mouseWheelEnabled = true;

		/// <summary>
		/// Whether the wheel over the bar scrolls it (on by default, as a scroll bar does).
		/// </summary>
		public void EnableMouseWheel(bool enabled) { mouseWheelEnabled = enabled; }

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (mouseWheelEnabled)
				base.OnMouseWheel(e);
		}

		/// <summary>
		/// The value that puts the thumb in the middle of the track.
		/// </summary>
		public int GetMiddlePosition() { return (Maximum - LargeChange) / 2; }

		/// <summary>
		/// A page covering the whole range leaves nothing to scroll, e.g. LargeChange 100 with
		/// Maximum 100; OnPaint then draws no thumb.
		/// </summary>
		public bool IsScrollDisabled
		{
			get
			{
				return largeChange >= maximum;
			}
		}

		public TextBoxScrollBar()
		{
            this._guid = SessionIdProvider.CreateSessionGuid();
            // UserPaint, AllPaintingInWmPaint and Opaque leave all drawing to OnPaint with no
            // background erase; double buffering avoids flicker during the fade repaints.
            SetStyle(ControlStyles.UserPaint, value: true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, value: true);
			SetStyle(ControlStyles.Opaque, value: true);
			SetStyle(ControlStyles.ResizeRedraw, value: true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, value: true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, value: false);
			UpdateStyles();
			jbInit();
			PendingScroll = ScrollbarPainter.PartState.Off;
			// Both timers are application-wide, so their Tick events hold this control until
			// Dispose removes the handlers.
			ScrollbarPainter.SharedTimer.Instance.Tick += AnimationHandler;
			ThemeManager.Instance.RefreshTimer.Tick += ScrollbarAnimationTimer_Elapsed;
			lastMouseLocation = Point.Empty;
		}

		/// <summary>
		/// After _animationStepDelay ticks with no value change, each tick repaints and lowers the
		/// alpha by 6, but not while dragging. From 255 this takes 42 steps to reach 3, and the
		/// next tick marks the thumb hidden.
		/// </summary>
		private void ScrollbarAnimationTimer_Elapsed(object sender, EventArgs e)
		{
			if (_isActive)
			{
				_animationStepIterations++;
				if (mfAnimation > 6)
				{
					if (_animationStepIterations >= _animationStepDelay && !thumbDragFlag)
					{
						Refresh();
						mfAnimation -= 6;
					}
				}
				else
				{
					Good_IsScrollBarVisible = true;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			ScrollbarPainter.SharedTimer.Instance.Tick -= AnimationHandler;
			ThemeManager.Instance.RefreshTimer.Tick -= ScrollbarAnimationTimer_Elapsed;
			// Failures while detaching are swallowed so they do not stop base.Dispose.
			if (_subscribedToParentMouseEvents)
			{
				try
				{
					UnsubscribeMouseEvents();
				}
				catch
				{
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Repaints the bar when the mouse enters or leaves the parent, each child it has at this
		/// moment, or an extra control passed in, so the thumb's Active or Inactive look follows
		/// the cursor. Without a Parent nothing happens; after one run the flag blocks repeats
		/// until UnsubscribeMouseEvents clears it. Children added later are not hooked.
		/// </summary>
		public virtual void SubscribeForParentContainerMouseEvents(Control[] additionalSubscribed = null)
		{
			if (Parent != null)
			{
				if (_subscribedToParentMouseEvents)
				{
					return;
				}
				subscribedControls.Add(Parent);
				Parent.MouseEnter += OnParentMouseChanged;
				Parent.MouseLeave += OnParentMouseChanged;
				foreach (Control control in Parent.Controls)
				{
					try
					{
						subscribedControls.Add(control);
						control.MouseEnter += OnParentMouseChanged;
						control.MouseLeave += OnParentMouseChanged;
					}
					catch
					{
					}
				}
				if (additionalSubscribed != null)
				{
					foreach (Control control2 in additionalSubscribed)
					{
						try
						{
							subscribedControls.Add(control2);
							control2.MouseEnter += OnParentMouseChanged;
							control2.MouseLeave += OnParentMouseChanged;
						}
						catch
						{
						}
					}
				}
				_subscribedToParentMouseEvents = true;
			}
		}

		protected void UnsubscribeMouseEvents()
		{
			foreach (Control parentContainerControl in subscribedControls)
			{
				try
				{
					if (parentContainerControl != null)
					{
						parentContainerControl.MouseEnter -= OnParentMouseChanged;
						parentContainerControl.MouseLeave -= OnParentMouseChanged;
					}
				}
				catch
				{
				}
			}
			subscribedControls.Clear();
			_subscribedToParentMouseEvents = false;
		}

		protected void OnParentMouseChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		protected virtual void jbInit()
		{
			base.Name = "AdvancedVerticalScrollbar";
			base.Width = 6;
		}

		/// <summary>
		/// Left empty so the base class raises no Scroll event; changes are reported by the Value
		/// setter instead.
		/// </summary>
		protected override void OnScroll(ScrollEventArgs se)
		{
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				// A null ClassName drops the native scroll-bar window class, so only OnPaint draws
				// the control. Style is assigned rather than combined, discarding the base bits;
				// further bits are added when animated or visible, when disabled, and for
				// right-to-left layout.
				createParams.ClassName = null;
				createParams.Style = 33554432;
				createParams.Style |= 1140850688;
				if (animateScrollbar || Visible)
				{
					createParams.Style |= 268435456;
				}
				if (!Enabled)
				{
					createParams.Style |= 134217728;
				}
				if (base.RightToLeft == RightToLeft.Yes)
				{
					createParams.ExStyle |= 8192;
					createParams.ExStyle |= 4096;
					createParams.ExStyle |= 16384;
				}
				return createParams;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			animateScrollbar = base.Visible;
		}

		public void RecreateScrollHandle()
		{
			// A new handle re-reads CreateParams, picking up changes to Visible, Enabled or
			// RightToLeft.
			base.RecreateHandle();
		}

		public int LargeChange
		{
			get
			{
				return largeChange;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentException("AdvancedVerticalScrollbar value for scroll properties cannot be negative");
				}
				largeChange = value;
				Invalidate();
			}
		}

		public int SmallChange
		{
			get
			{
				return smallChange;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentException("AdvancedVerticalScrollbar value for scroll properties cannot be negative");
				}
				smallChange = value;
				Invalidate();
			}
		}

		public int Minimum
		{
			get
			{
				return minimum;
			}
			set
			{
				minimum = value;
				Invalidate();
			}
		}

		public int Maximum
		{
			get
			{
				return maximum;
			}
			set
			{
				maximum = value;
				Invalidate();
			}
		}

		public override bool AutoSize
		{
			get
			{
				return base.AutoSize;
			}
			set
			{
				base.AutoSize = value;
				if (base.AutoSize)
				{
					base.Width = 6;
				}
			}
		}

		public virtual int Value
		{
			get
			{
				return currentValue;
			}
			set
			{
				// The upper bound is tested first, so it wins when the range is narrower than a
				// page; with Maximum 100 and LargeChange 10, 95 becomes 90 and -5 becomes Minimum
				// 0. Only a real change shows the thumb and raises ScrollValueChanged then
				// Scrolled; the repaint happens either way.
				bool flag = true;
				int num = currentValue;
				checkValues();
				if (value > maximum - LargeChange)
				{
					currentValue = maximum - LargeChange;
				}
				else if (value < minimum)
				{
					currentValue = minimum;
				}
				else
				{
					currentValue = value;
				}
				if (num == currentValue)
				{
					flag = false;
				}
				else
				{
					Good_IsScrollBarVisible = false;
				}
				if (flag && ScrollValueChanged != null)
				{
					ScrollValueChanged(this, new EventArgs());
				}
				if (flag && Scrolled != null)
				{
					Scrolled(this, new ScrollEventArgs(ScrollEventType.ThumbTrack, currentValue));
				}
				Refresh();
			}
		}

		public virtual bool ThumbDown
		{
			get
			{
				return thumbDownFlag;
			}
			set
			{
				thumbDownFlag = value;
			}
		}

		public virtual bool ThumbDragging
		{
			get
			{
				return thumbDragFlag;
			}
			set
			{
				thumbDragFlag = value;
			}
		}

		protected virtual void checkValues()
		{
			if (LargeChange > maximum)
			{
				// E.g. Maximum 40 with LargeChange 50 sets LargeChange to 20 before the clamp uses
				// it.
				LargeChange = maximum / 2;
			}
			if (SmallChange > maximum)
			{
				SmallChange = maximum / 2;
			}
			if (Minimum > maximum)
			{
				throw new ArgumentException("AdvancedVerticalScrollbar value for Minimum > Maximum");
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			RecalculateScrollTop();
			Rectangle rectangle = new Rectangle(0, 0, base.Width, base.Height);
			ScrollbarPainter.DrawBackground(e.Graphics, rectangle, 255);
			// The thumb needs a bar at least MinThumbHeight tall, a shown thumb and something to
			// scroll; it is drawn Active while the cursor is over the bar or a drag runs.
			if (base.Height >= 17 && !Good_IsScrollBarVisible)
			{
				int num = thumbTop - 1;
				bool num2 = RectangleToScreen(base.ClientRectangle).Contains(MousePosition);
				mptThumbBottomArea = new Rectangle(-1, num, 7, thumbHeight + 1);
				if (!IsScrollDisabled)
				{
					if (num2 || thumbDragFlag)
					{
						ScrollbarPainter.DrawThumbWithAlpha(e.Graphics, mptThumbBottomArea, ScrollbarPainter.ThumbState.Active, mfAnimation);
					}
					else
					{
						ScrollbarPainter.DrawThumbWithAlpha(e.Graphics, mptThumbBottomArea, ScrollbarPainter.ThumbState.Inactive, mfAnimation);
					}
				}
			}
		}

		/// <summary>
		/// Public wrappers so another control can pass its mouse events to the protected handlers.
		/// </summary>
		public virtual void CallOnMouseDown(MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		public virtual void CallOnMouseUp(MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		public virtual void CallOnMouseMove(MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && !Good_IsScrollBarVisible)
			{
				Point location = e.Location;
				if (!DetectThumbDown(location) && location.Y > 0 && location.Y < base.Height)
				{
					// The jump is proportional to the height: with Height 200, Maximum 100 and
					// Minimum 0, a press at Y 50 sets Value 25, which the setter then clamps.
					Value = (int)((maximum - minimum) * ((double)location.Y / (double)base.Height));
				}
			}
		}

		private bool DetectThumbDown(Point ptPoint)
		{
			int num = thumbTop;
			// On a hit the grab offset is recorded and the thumb marked down; a miss cancels any
			// pending repeat scroll.
			Rectangle rectangle = new Rectangle(new Point(1, num), new Size(6, GetThumbHeight()));
			if (rectangle.Contains(ptPoint))
			{
				thumbGrabOffset = ptPoint.Y - num;
				thumbDownFlag = true;
			}
			else
			{
				PendingScroll = ScrollbarPainter.PartState.Off;
				return false;
			}
			return true;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			PendingScroll = ScrollbarPainter.PartState.Off;
			thumbDownFlag = false;
			thumbDragFlag = false;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			lastMouseLocation = e.Location;
			// With the left button held, moving onto the thumb also starts a grab. A drag starts
			// only while the thumb is shown, then lasts until mouse up.
			if (!thumbDownFlag && e.Button == MouseButtons.Left)
			{
				DetectThumbDown(e.Location);
			}
			if (thumbDownFlag && !Good_IsScrollBarVisible)
			{
				thumbDragFlag = true;
			}
			if (thumbDragFlag)
			{
				MoveThumb(e.Y);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			Refresh();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			PendingScroll = ScrollbarPainter.PartState.Off;
			Refresh();
			base.OnMouseLeave(e);
		}

		public void ScrollUp()
		{
			// Steps only when the range exceeds one page, stopping at the bound instead of passing
			// it.
			if (Maximum - Minimum - LargeChange > 0)
			{
				if (Value - SmallChange < minimum)
				{
					Value = minimum;
				}
				else
				{
					Value -= SmallChange;
				}
			}
		}

		public void ScrollDown()
		{
			if (Maximum - Minimum - LargeChange > 0)
			{
				if (Value + SmallChange > maximum - LargeChange)
				{
					Value = maximum - LargeChange;
				}
				else
				{
					Value += SmallChange;
				}
			}
		}

		/// <summary>
		/// The thumb top is Y minus the grab offset, clamped to [0, Height - thumb height], then
		/// scaled onto the value range. With Height 200, thumb 20, Maximum 100, LargeChange 10 and
		/// Minimum 0, Y 100 with offset 10 gives top 90 of 180, so Value 45.
		/// </summary>
		protected virtual void MoveThumb(int y)
		{
			int num = maximum - minimum;
			int num2 = base.Height - GetThumbHeight();
			if (thumbDownFlag && num > 0 && num2 > 0)
			{
				int num3 = y - thumbGrabOffset;
				if (num3 < 0)
				{
					num3 = (thumbTop = 0);
				}
				else if (num3 > num2)
				{
					num3 = (thumbTop = num2);
				}
				else
				{
					thumbTop = y - thumbGrabOffset;
				}
				double num4 = (float)thumbTop / (float)num2 * (float)(maximum - minimum - LargeChange);
				Value = minimum + (int)num4;
			}
		}

		/// <summary>
		/// The page's share of the range times the height, capped at the height and then raised to
		/// MinThumbHeight, so a bar under 17 pixels still reports 17; LargeChange 10 of range 100
		/// on 200 pixels gives 20.
		/// </summary>
		protected virtual int GetThumbHeight()
		{
			int height = base.Height;
			double num = height;
			if (maximum - minimum > 0)
			{
				num = (float)LargeChange / (float)(maximum - minimum) * (float)height;
			}
			int num2 = (int)num;
			if (num2 > height)
			{
				num2 = height;
				num = height;
			}
			if (num2 < MinThumbHeight)
			{
				num2 = MinThumbHeight;
				num = MinThumbHeight;
			}
			return num2;
		}

		protected virtual void RecalculateScrollTop()
		{
			if (LargeChange > maximum)
			{
				LargeChange = maximum;
			}
			// An out-of-range Value is re-clamped through the setter, which repaints again; this
			// pass returns with thumbTop unchanged.
			if (Value < minimum || Value > maximum - LargeChange)
			{
				Value = currentValue;
				return;
			}
			thumbHeight = GetThumbHeight();
			int num = base.Height - thumbHeight;
			int num2 = maximum - minimum - LargeChange;
			double num3 = 0.0;
			if (num2 != 0)
			{
				num3 = (float)(Value - minimum) / (float)num2;
			}
			// Inverse of MoveThumb: Value 45 of a free range of 90 on a 180-pixel track gives top
			// 90.
			double num4 = num3 * (float)num;
			thumbTop = (int)num4;
		}

		private void AnimationHandler(object sender, EventArgs e)
		{
			if (PendingScroll != ScrollbarPainter.PartState.Off)
			{
				if (PendingScroll == ScrollbarPainter.PartState.UpSmall)
				{
					ScrollUp();
				}
				if (PendingScroll == ScrollbarPainter.PartState.DownSmall)
				{
					ScrollDown();
				}
			}
		}

		public void Resync()
		{
			// Re-clamps the current value against the present bounds; events fire only if that
			// moves it.
			Value = currentValue;
		}

		public ScrollbarPainter.PartState PendingScroll
		{
			get
			{
                return _pendingScroll;
			}
			set
			{
                _pendingScroll = value;
			}
		}
	}
}
