/*
 * Scrolls content inside an inner docked panel and shows this control's own themed scroll bars in
 * place of the native ones. The inner ScrollContentPanel does the real scrolling. UpdateScrollBars
 * reads its native scroll state and copies the range, page and position onto a vertical bar docked
 * right and a horizontal bar docked bottom. Moving a themed bar goes back through
 * HandleVerticalScroll or HandleHorizontalScroll, which set the inner panel's position. Mouse,
 * drag, paint and resize events from the inner panel are re-raised as this panel's own, so
 * subscribers attach to the outer control.
 */
using System;
using Interop;
using System.Windows.Forms;
using App.Runtime;

namespace AdvancedControls
{
	[ComponentName("AdvancedScrollablePanel")]
	public partial class AdvancedScrollablePanel : AdvancedPanel
	{
		private TextBoxScrollBar verticalBar;
		private AdvancedHorisontalScrollbar horizontalBar;
		/// <summary>
		/// Static, and read only when bars are created. While it is true, panels constructed
		/// afterwards never add their bars to Controls.
		/// </summary>
		public static Boolean HideScrollBars = false;
		private ScrollContentPanel contentPanel;
		/// <summary>
		/// Set while UpdateScrollBars writes bar values, so that the scroll handlers ignore events
		/// arriving in the meantime.
		/// </summary>
		private Boolean updatingBars;
		public Boolean HideHorizontalBar = false;
		public Boolean HideVerticalBar = false;
		/// <summary>
		/// Set during HandleVerticalScroll so that OnResize does not rewrite the bars while the
		/// content is moving.
		/// </summary>
		private Boolean scrolling;
		private Boolean resizeLocked = false;
		public TextBoxScrollBar VerticalBar { get { return verticalBar; } }
		public AdvancedHorisontalScrollbar HorizontalBar { get { return horizontalBar; } }
		public Panel ContentPanel { get { return contentPanel; } }
		/// <summary>
		/// Scrolls the inner panel and raises this panel's Scroll event. It does nothing once
		/// ReleaseControls has cleared the inner panel.
		/// </summary>
		public void RaiseScroll(System.Windows.Forms.ScrollEventArgs e) { if (contentPanel != null) HandleScroll(this, e); }

		public Int32 VerticalValue { get { return ((verticalBar == null) ? 0 : verticalBar.Value); } }
		public Int32 VerticalSmallChange { get { return ((verticalBar == null) ? 0 : verticalBar.SmallChange); } }
		public Int32 VerticalMinimum { get { return ((verticalBar == null) ? 0 : verticalBar.Minimum); } }
		public Int32 VerticalMaximum { get { return ((verticalBar == null) ? 0 : verticalBar.Maximum); } }
		/// <summary>
		/// Falls back to this panel's own Controls after ReleaseControls.
		/// </summary>
		public Control.ControlCollection ContentControls { get { return ((contentPanel == null) ? Controls : contentPanel.Controls); } }
		public Control.ControlCollection GetContentControls() { return ContentControls; }
		public Control.ControlCollection GetControls() { return ContentControls; }
		public TextBoxScrollBar GetVerticalScrollBar() { return VerticalBar; }
		// The inner panel that scrolls the content (its VerticalScroll and Controls).
		public Panel GetScrollHost() { return ContentPanel; }
		public Panel GetContentPanel() { return ContentPanel; }
		// The designers' other names: the scrolled content's controls, and the smooth (double-buffered)
		// scrolling switch they set right after Dock.
		public Control.ControlCollection GetContentPanelControls() { return ContentPanel.Controls; }
		// The background of the panel and of the content it scrolls.
		public void SetBackColor(System.Drawing.Color color) { BackColor = color; if (contentPanel != null) contentPanel.BackColor = color; }
		public void SetIsLeftBorderVisible(bool visible) { LeftBorder.Visible = visible; Invalidate(); }
		// Whether the content scrolls, and the panel's own double buffering (the content always has it).
		public void EnableScrollBars(bool enabled) { HideVerticalBar = !enabled; HideHorizontalBar = !enabled; UpdateScrollBars(); }
		public void EnableScrollDoubleBuffered(bool enabled) { DoubleBuffered = enabled; }
		public System.Drawing.Color ContentBackColor { get { return contentPanel.BackColor; } set { contentPanel.BackColor = value; } }
		/// <summary>
		/// As with AutoScrollPosition, the coordinates are negative once the content is scrolled.
		/// </summary>
		public System.Drawing.Point ContentScrollPosition { get { return ((contentPanel == null) ? AutoScrollPosition : contentPanel.AutoScrollPosition); } }

		public Boolean ContentAutoScroll { get { return contentPanel.AutoScroll; } set { contentPanel.AutoScroll = value; } }
		public AdvancedScrollablePanel()
		{
			// The outer panel's own scroll settings only seed the themed bars in CreateScrollBars.
			// The inner panel's values replace them on the first UpdateScrollBars.
			AutoScroll = true;
			DoubleBuffered = true;

			contentPanel = new ScrollContentPanel();
			contentPanel.AutoSize = false;
			contentPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			// Docked to fill, so the inner panel takes whatever area the docked bars leave.
			contentPanel.Dock = DockStyle.Fill;
			contentPanel.BackColor = ThemeManager.Instance.ActiveTheme.Colors.TableBackcolor;
			contentPanel.AutoScroll = true;
			contentPanel.AllowDrop = true;
			Controls.Add(contentPanel);
			contentPanel.BringToFront();
			// Each inner-panel event is passed to the matching On method of this panel, so
			// handlers on this panel see clicks, drags and wheel turns made over the content.
			contentPanel.MouseClick += new MouseEventHandler(HandleMouseClick);
			contentPanel.MouseDoubleClick += new MouseEventHandler(HandleMouseDoubleClick);
			contentPanel.MouseDown += new MouseEventHandler(HandleMouseDown);
			contentPanel.MouseUp += new MouseEventHandler(HandleMouseUp);
			contentPanel.MouseMove += new MouseEventHandler(HandleMouseMove);
			contentPanel.MouseWheel += new MouseEventHandler(HandleMouseWheel);
			contentPanel.DragEnter += new DragEventHandler(HandleDragEnter);
			contentPanel.DragDrop += new DragEventHandler(HandleDragDrop);
			contentPanel.DragLeave += new EventHandler(HandleDragLeave);
			contentPanel.DragOver += new DragEventHandler(HandleDragOver);
			contentPanel.VisibleChanged += new EventHandler(HandleContentVisibleChanged);
			contentPanel.Paint += new PaintEventHandler(HandlePaint);
			// Resizes of the inner panel run this panel's OnResize, which resyncs the bars.
			contentPanel.Resize += new EventHandler(HandleContentResize);
			// Adding or removing content can change the scroll range, so the bars are refreshed
			// each time.
			contentPanel.ControlAdded += new ControlEventHandler(HandleControlAdded);
			contentPanel.ControlRemoved += new ControlEventHandler(HandleControlRemoved);

			CreateScrollBars();
		}

		/// <summary>
		/// Drops the inner panel and both bars. Afterwards the Vertical getters return 0 and
		/// ContentControls returns this panel's own Controls.
		/// </summary>
		public void ReleaseControls() { contentPanel = null; verticalBar = null; horizontalBar = null; }
		/// <summary>
		/// Each bar starts hidden. Dock is set after the bar is added, and BringToFront puts each
		/// bar in front of the inner panel.
		/// </summary>
		private void CreateScrollBars()
		{
			verticalBar = new TextBoxScrollBar();
			verticalBar.Visible = false;
			verticalBar.Minimum = VerticalScroll.Minimum;
			verticalBar.Maximum = VerticalScroll.Maximum;
			verticalBar.SmallChange = VerticalScroll.SmallChange;
			verticalBar.LargeChange = VerticalScroll.LargeChange;
			verticalBar.Scrolled += new System.Windows.Forms.ScrollEventHandler(HandleVerticalScroll);
			verticalBar.MouseCaptureChanged += new EventHandler(HandleBarCaptureChanged);
			if (!HideScrollBars) Controls.Add(verticalBar);
			verticalBar.Dock = DockStyle.Right;
			verticalBar.BringToFront();
			horizontalBar = new AdvancedHorisontalScrollbar();
			horizontalBar.Visible = false;
			horizontalBar.Minimum = HorizontalScroll.Minimum;
			horizontalBar.Maximum = HorizontalScroll.Maximum;
			horizontalBar.SmallChange = HorizontalScroll.SmallChange;
			horizontalBar.LargeChange = HorizontalScroll.LargeChange;
			horizontalBar.ScrollOccurred += new System.Windows.Forms.ScrollEventHandler(HandleHorizontalScroll);
			horizontalBar.MouseCaptureChanged += new EventHandler(HandleBarCaptureChanged);
			if (!HideScrollBars) Controls.Add(horizontalBar);
			horizontalBar.Dock = DockStyle.Bottom;
			horizontalBar.BringToFront();
		}

		/// <summary>
		/// When either bar captures or releases the mouse, focus returns to the inner panel.
		/// </summary>
		private void HandleBarCaptureChanged(object sender, EventArgs e) { FocusContent(); }
		/// <summary>
		/// The first query fills the vertical bar; the same structure is then reused for the
		/// horizontal one. Maximum is nMax + 1 and LargeChange is the page size. A bar shows only
		/// if the native bar is visible, this panel is visible, the range exceeds the page by more
		/// than 1, and its Hide flag is off. For example, nMax 499 with nPage 300 gives Maximum 500
		/// and a visible bar, while nPage 500 hides it.
		/// </summary>
		public void UpdateScrollBars()
		{
			try
			{
				updatingBars = true;
				NativeMethods.ScrollInfo scrollInfo;
				scrollInfo = new NativeMethods.ScrollInfo();
				scrollInfo.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(scrollInfo);
				scrollInfo.fMask = 23;
				NativeMethods.GetScrollInfo(contentPanel.Handle, 1, ref scrollInfo);
				verticalBar.Minimum = 0;
				verticalBar.Maximum = scrollInfo.nMax + 1;
				verticalBar.LargeChange = scrollInfo.nPage;
				// A vertical step is 10 and a horizontal step is 1.
				verticalBar.SmallChange = 10;
				verticalBar.Value = scrollInfo.nPos;
				Boolean verticalVisible = ((contentPanel.VerticalScroll.Visible) && (Visible) && (scrollInfo.nMax + 1 - scrollInfo.nPage > 1));
				verticalBar.Visible = verticalVisible && (!HideVerticalBar);
				NativeMethods.GetScrollInfo(contentPanel.Handle, 0, ref scrollInfo);
				horizontalBar.Minimum = 0;
				horizontalBar.Maximum = scrollInfo.nMax + 1;
				horizontalBar.LargeChange = scrollInfo.nPage;
				horizontalBar.SmallChange = 1;
				horizontalBar.Value = scrollInfo.nPos;
				Boolean horizontalVisible = ((contentPanel.HorizontalScroll.Visible) && (Visible) && (scrollInfo.nMax + 1 - scrollInfo.nPage > 1));
				horizontalBar.Visible = horizontalVisible && (!HideHorizontalBar);
			}
			catch
			{
			}
			finally
			{
				updatingBars = false;
			}
		}

		/// <summary>
		/// Applies the themed bar's new value to the inner panel only if it lies within the native
		/// range. AutoScrollPosition accepts positive offsets but reports negative ones, hence
		/// Math.Abs. With the content scrolled 40 pixels right, X reads -40 and is written back as
		/// 40, so the horizontal offset survives while Y changes.
		/// </summary>
		public void HandleVerticalScroll(object sender, ScrollEventArgs e)
		{
			try
			{
				if ((updatingBars)) return;
				scrolling = true;
				if ((contentPanel.VerticalScroll.Minimum <= e.NewValue) && (contentPanel.VerticalScroll.Maximum >= e.NewValue))
				{
					contentPanel.VerticalScroll.Value = e.NewValue;
					var scrollX = Math.Abs(contentPanel.AutoScrollPosition.X);
					contentPanel.AutoScrollPosition = new System.Drawing.Point(scrollX, e.NewValue);
					contentPanel.Refresh();
				}
			}
			catch
			{
			}
			finally
			{
				scrolling = false;
			}
		}

		public void HandleHorizontalScroll(object sender, ScrollEventArgs e)
		{
			try
			{
				if ((updatingBars)) return;
				if ((contentPanel.HorizontalScroll.Minimum <= e.NewValue) && (contentPanel.HorizontalScroll.Maximum >= e.NewValue))
				{
					contentPanel.HorizontalScroll.Value = e.NewValue;
					// Y is negated for the same reason that X is made positive in
					// HandleVerticalScroll.
					contentPanel.AutoScrollPosition = new System.Drawing.Point(e.NewValue, -contentPanel.AutoScrollPosition.Y);
					contentPanel.Refresh();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets the inner panel's position for the given orientation, then raises this panel's
		/// Scroll event through base.OnScroll. Any exception is swallowed.
		/// </summary>
		public void HandleScroll(object sender, ScrollEventArgs e)
		{
			try
			{
				if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
					contentPanel.VerticalScroll.Value = e.NewValue;
				else
					contentPanel.HorizontalScroll.Value = e.NewValue;
				base.OnScroll(e);
			}
			catch
			{
			}
		}

		public void HandleControlAdded(object sender, ControlEventArgs e) { UpdateScrollBars(); }

		public void HandleControlRemoved(object sender, ControlEventArgs e) { UpdateScrollBars(); }

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Skipped while resizeLocked is set or a vertical scroll from the themed bar is under
			// way. Content resizes also reach this method through HandleContentResize.
			if ((!resizeLocked) && (!scrolling))
				UpdateScrollBars();
		}
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// Wheel turns on the inner panel reach this method through HandleMouseWheel, so the
			// bars resync after wheel scrolling.
			UpdateScrollBars();
		}
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			UpdateScrollBars();
		}
		/// <summary>
		/// Focuses this panel first, then hands focus on to the inner panel.
		/// </summary>
		public void FocusContent() { Focus(); contentPanel.Focus(); }
		protected void HandleContentVisibleChanged(object sender, EventArgs e) { UpdateScrollBars(); }
		private void HandleDragOver(object sender, DragEventArgs e) { this.OnDragOver(e); }
		private void HandleDragLeave(object sender, EventArgs e) { this.OnDragLeave(e); }
		private void HandleDragDrop(object sender, DragEventArgs e) { this.OnDragDrop(e); }
		private void HandleDragEnter(object sender, DragEventArgs e) { this.OnDragEnter(e); }
		protected void HandleMouseDoubleClick(object sender, MouseEventArgs e) { OnMouseDoubleClick(e); }
		protected void HandleMouseClick(object sender, MouseEventArgs e) { OnMouseClick(e); }
		/// <summary>
		/// Pressing on the content also focuses the inner panel.
		/// </summary>
		protected void HandleMouseDown(object sender, MouseEventArgs e) { OnMouseDown(e); contentPanel.Focus(); }
		protected void HandleMouseUp(object sender, MouseEventArgs e) { OnMouseUp(e); }
		protected void HandleMouseMove(object sender, MouseEventArgs e) { OnMouseMove(e); }
		public void HandleMouseWheel(object sender, MouseEventArgs e) { OnMouseWheel(e); }
		/// <summary>
		/// Runs this panel's OnPaint with the inner panel's PaintEventArgs, so Paint handlers on
		/// this panel draw onto the content.
		/// </summary>
		public void HandlePaint(object sender, PaintEventArgs e) { this.OnPaint(e); }
		public void HandleContentResize(object sender, EventArgs e) { this.OnResize(e); }

	}
}
