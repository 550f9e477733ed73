/*
 * Draws a 24-hour scale with a start marker and an end marker, each topped by a billet that shows
 * its time as hh:mm, and lets the user drag either a marker or its billet to pick a time range.
 * Pixels and times are converted through ticksPerPixel, which OnSizeChanged recomputes, and every
 * time set through StartTime or EndTime passes through SnapTime, so it stays within the day and on
 * a 15-minute step. Mouse down picks the drag target and the active marker, mouse move updates the
 * time, the hover state and the tooltip and then repaints, and mouse up ends the drag and raises
 * ValueChanged. When the start is at or after the end, the highlighted region wraps around both
 * edges of the scale.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using TradeLogic;

namespace TimeSelection
{
	public partial class TimeSelector : Control, ILocalizable, Resources.IThemeable
	{
		/// <summary>
		/// Raised only from OnMouseUp, after any mouse release and in read-only mode too, so
		/// setting StartTime or EndTime in code does not raise it.
		/// </summary>
		public event EventHandler<TimeRangeChangedEventArgs> ValueChanged;

		public TimeSpan StartTime
		{
			get
			{
				return startTime;
			}
			set
			{
				// The value is clamped and snapped. For example, 10:07 is 607 minutes, 607 / 15
				// truncates to 40, and 40 × 15 gives 10:00.
				startTime = SnapTime(startTime, value);
			}
		}

		public TimeSpan EndTime
		{
			get
			{
				return endTime;
			}
			set
			{
				endTime = SnapTime(endTime, value);
			}
		}

		public Charting.Interval<TimeSpan> Interval
		{
			get
			{
				// Builds a new interval from the current values on each read.
				return new Charting.Interval<TimeSpan>(StartTime, EndTime);
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return isReadOnly;
			}
			set
			{
				isReadOnly = value;
				// Only entering read-only mode changes the width. Clearing the flag leaves the
				// start marker at thinMarkerWidth.
				if (isReadOnly)
				{
					startMarkerRect.Width = (markerWidth = thinMarkerWidth);
				}
			}
		}

		public TimeSelector()
		{
			controlHeight = 37;
			scaleHeight = 10;
			scaleTop = 26;
			cutLength = 4;
			cutMargin = 3;
			markerHeight = 12;
			thinMarkerWidth = 2;
			billetHeight = 16;
			billetWidth = 33;
			billetTop = 2;
			stepMinutes = 15;
			markerWidth = thinMarkerWidth;
			minTime = new TimeSpan(0, 0, 0);
			// 864000000000 ticks is 24 hours, so the scale spans one full day.
			maxTime = new TimeSpan(864000000000L);
			// This has to run before the marker rectangles below, because TimeSpanToCoords divides
			// by ticksPerPixel.
			calculateTicksPerPixel();
			Size = new Size(Width, controlHeight);
			scaleRect = new Rectangle(0, scaleTop, Width, scaleHeight);
			// The fields are set directly, skipping SnapTime, because the bounds are already
			// valid.
			startTime = minTime;
			endTime = maxTime;
			startMarkerRect = new Rectangle(TimeSpanToCoords(MarkerKind.Start), scaleTop - 1, markerWidth, markerHeight);
			startBilletRect = new Rectangle(0, billetTop, billetWidth, billetHeight);
			endMarkerRect = new Rectangle(TimeSpanToCoords(MarkerKind.End), scaleTop - 1, markerWidth, markerHeight);
			endBilletRect = new Rectangle(0, billetTop, billetWidth, billetHeight);
			dragState = DragState.None;
			singleMarker = false;
			DoubleBuffered = true;
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			// Only the keys are kept here. Localize looks each one up, so tooltips follow a
			// language change.
			startToolTipKey = "timeSelector.startMarker.toolTip";
			endToolTipKey = "timeSelector.endMarker.toolTip";
			Localize();
			// ThemeChanged creates the brushes, pens and font that OnPaint uses, so it must run
			// before the first paint.
			ThemeChanged();
		}
		public TimeSelector(Charting.Interval<TimeSpan> interval)
			: this()
		{
			// These go through the setters, so the interval's ends are clamped and snapped to 15
			// minutes.
			StartTime = interval.From;
			EndTime = interval.To;
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			calculateTicksPerPixel();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The scale width is refreshed on each paint because OnSizeChanged only recomputes
			// ticksPerPixel.
			scaleRect.Width = Width;
			e.Graphics.FillRectangle(scaleBrush, scaleRect);
			DrawCuts(e.Graphics);
			DrawMarkers(e.Graphics);
		}

		protected virtual void DrawCuts(Graphics gr)
		{
			// Three short ticks hang below the scale: one cutMargin in from the left, one
			// cutMargin in from the right, and one at the centre.
			gr.DrawLine(cutPen, cutMargin, scaleRect.Bottom, cutMargin, scaleRect.Bottom + cutLength);
			gr.DrawLine(cutPen, scaleRect.Right - cutMargin - 1, scaleRect.Bottom, scaleRect.Right - cutMargin - 1, scaleRect.Bottom + cutLength);
			gr.DrawLine(cutPen, scaleRect.Width / 2, scaleRect.Bottom, scaleRect.Width / 2, scaleRect.Bottom + cutLength);
		}

		protected virtual void DrawMarkers(Graphics gr)
		{
			SolidBrush startMarkerBrush = ((!Enabled) ? regionDisabledBrush : regionBrush);
			SolidBrush endMarkerBrush = ((!Enabled) ? regionDisabledBrush : regionBrush);
			// By how they are used below, endMarkerBrush fills the start marker, solidBrush fills
			// the end marker and startMarkerBrush fills the selected region.
			SolidBrush solidBrush = ((!Enabled) ? regionDisabledBrush : regionBrush);
			startMarkerRect.X = TimeSpanToCoords(MarkerKind.Start);
			endMarkerRect.X = TimeSpanToCoords(MarkerKind.End);
			bool flag = false;
			bool flag2 = false;
			// A marker is highlighted while it is dragged or while the pointer is over it or over
			// its billet.
			if (dragState == DragState.StartMarker || hoverState == HoverState.StartMarker || hoverState == HoverState.StartBillet)
			{
				endMarkerBrush = regionHoverBrush;
				flag = true;
			}
			if (dragState == DragState.EndMarker || hoverState == HoverState.EndMarker || hoverState == HoverState.EndBillet)
			{
				solidBrush = regionHoverBrush;
				flag2 = true;
			}
			DrawBillets(gr, flag, flag2);
			DrawStartMarker(gr, endMarkerBrush);
			// With a single marker, the start marker alone is drawn and there is no region.
			if (singleMarker)
			{
				return;
			}
			// A band one pixel wider on each side is first painted with the window background
			// before the marker is filled.
			gr.FillRectangle(backgroundBrush, endMarkerRect.X - 1, endMarkerRect.Y, endMarkerRect.Width + 2, endMarkerRect.Height);
			gr.FillRectangle(solidBrush, endMarkerRect);
			if (startMarkerRect.X < endMarkerRect.X)
			{
				int x = startMarkerRect.Location.X + 1 + startMarkerRect.Width;
				// For example, a start marker at X 10 with width 2 gives x 13. An end marker at X
				// 100 (Right 102) gives width 102 − 13 − 1 − 2 = 86, which leaves a one-pixel gap
				// on each side.
				int width = endMarkerRect.Right - x - 1 - endMarkerRect.Width;
				Rectangle rectangle = new Rectangle(x, scaleTop, width, scaleRect.Height);
				if (rectangle.Contains(mouseLocation))
				{
					startMarkerBrush = regionHoverBrush;
				}
				gr.FillRectangle(startMarkerBrush, rectangle);
				return;
			}
			// The start is at or right of the end, so the range crosses midnight. The region is
			// drawn from the left edge up to the end marker, and from just past the start marker
			// to the right edge.
			int num = Width - startMarkerRect.Right;
			Rectangle rectangle2 = new Rectangle(0, scaleTop, endMarkerRect.X - 1, scaleHeight);
			Rectangle rectangle3 = new Rectangle(startMarkerRect.Right + 1, scaleTop, num, scaleHeight);
			if (rectangle2.Contains(mouseLocation) || rectangle3.Contains(mouseLocation))
			{
				startMarkerBrush = regionHoverBrush;
			}
			gr.FillRectangle(startMarkerBrush, rectangle2);
			gr.FillRectangle(startMarkerBrush, rectangle3);
		}

		protected virtual void DrawStartMarker(Graphics gr, Brush StartMarkerBrush)
		{
			// In read-only mode the start marker's spot is only painted with the background, so no
			// coloured marker is drawn.
			if (IsReadOnly)
			{
				gr.FillRectangle(backgroundBrush, startMarkerRect.X - 1, startMarkerRect.Y, markerWidth, startMarkerRect.Height);
				return;
			}
			gr.FillRectangle(backgroundBrush, startMarkerRect.X - 1, startMarkerRect.Y, startMarkerRect.Width + 2, startMarkerRect.Height);
			gr.FillRectangle(StartMarkerBrush, startMarkerRect);
		}

		protected virtual void DrawBillets(Graphics gr, bool isStartMarkerHover, bool isEndMarkerHover)
		{
			Pen BilletPen = ((!Enabled) ? billetDisabledPen : billetPen);
			Pen BilletPen2 = ((!Enabled) ? billetDisabledPen : billetPen);
			if (hoverState == HoverState.StartBillet || hoverState == HoverState.StartMarker)
			{
				BilletPen = billetHoverPen;
			}
			if (hoverState == HoverState.EndBillet || hoverState == HoverState.EndMarker)
			{
				BilletPen2 = billetHoverPen;
			}
			// The active marker's billet is drawn last, so it lies on top where the two billets
			// overlap. While the start is active, its billet always uses the hover background.
			if (activeMarker == MarkerKind.Start)
			{
				if (!singleMarker)
				{
					// The clamped X is stored back so that UpdateHover and BeginBilletDrag
					// hit-test the billet where it was actually drawn.
					endBilletRect.X = drawBillet(gr, BilletPen2, billetBackBrush, endBilletRect, endMarkerRect, FormatTime(EndTime));
				}
				startBilletRect.X = drawBillet(gr, BilletPen, billetHoverBackBrush, startBilletRect, startMarkerRect, FormatTime(StartTime));
			}
			else
			{
				startBilletRect.X = drawBillet(gr, BilletPen, billetBackBrush, startBilletRect, startMarkerRect, FormatTime(StartTime));
				// While the end marker is active, its billet gets the hover background only during
				// an end-marker drag.
				SolidBrush backBrush = ((dragState != DragState.EndMarker) ? billetBackBrush : billetHoverBackBrush);
				if (!singleMarker)
				{
					endBilletRect.X = drawBillet(gr, BilletPen2, backBrush, endBilletRect, endMarkerRect, FormatTime(EndTime));
				}
			}
		}

		protected int ClampBilletX(Rectangle markerRect, Rectangle billetRect)
		{
			// Centres the billet over the marker. For example, a marker at X 100 with width 2 and
			// a billet 33 wide give 100 − 16 + 0 = 84.
			int num = markerRect.X - billetRect.Width / 2 + (markerRect.Width / 2 - 1);
			if (num < 0)
			{
				num = 0;
			}
			// Keeps the billet at least 2 pixels inside the right edge. With Width 290 and a
			// 33-pixel billet, X is capped at 255.
			if (num + billetRect.Width > Width - 2)
			{
				num = Width - billetRect.Width - 2;
			}
			return num;
		}

		protected virtual int drawBillet(Graphics gr, Pen BilletPen, Brush backBrush, Rectangle rect, Rectangle markerRect, string text)
		{
			// The arrow sits at the marker's position, not the billet's, so it stays over the
			// marker even when the billet is pushed in from an edge.
			DrawArrow(gr, BilletPen, new Point(markerRect.X - 2, scaleTop - 7), rect);
			// rect is a struct copy, so the clamped X reaches the caller only through the return
			// value.
			rect.X = ClampBilletX(markerRect, rect);
			// A disabled billet gets no background brush, and its text uses the disabled font
			// brush.
			AppContext2.DrawRoundedRectangle(gr, rect, 4, null, Enabled ? backBrush : null, Color.Empty, BilletPen);
			gr.DrawString(text, billetFont, Enabled ? fontBrush : fontDisabledBrush, rect.X + 1, rect.Y + 1);
			return rect.X;
		}

		protected virtual void DrawArrow(Graphics gr, Pen pen, Point coords, Rectangle billetrect)
		{
			// Three rows that narrow from X..X+5 to X+1..X+4 to X+2..X+3 draw a small downward
			// triangle just above the scale.
			gr.DrawLine(pen, coords.X, coords.Y + 1, coords.X + 5, coords.Y + 1);
			gr.DrawLine(pen, coords.X + 1, coords.Y + 2, coords.X + 4, coords.Y + 2);
			gr.DrawLine(pen, coords.X + 2, coords.Y + 3, coords.X + 3, coords.Y + 3);
		}

		protected virtual int TimeSpanToCoords(MarkerKind marker)
		{
			if (marker == MarkerKind.Start)
			{
				// The pixel position is truncated. For example, with 3000000000 ticks per pixel,
				// 12:00 (432000000000 ticks) maps to X 144.
				return (int)((decimal)StartTime.Ticks / ticksPerPixel);
			}
			return (int)((decimal)EndTime.Ticks / ticksPerPixel);
		}

		private TimeSpan SnapTime(TimeSpan oldVal, TimeSpan newVal)
		{
			if (newVal < minTime)
			{
				return minTime;
			}
			// The upper bound is inclusive, so anything from 24:00 up returns maxTime unchanged.
			if (newVal >= maxTime)
			{
				return maxTime;
			}
			// Truncation rounds down to the previous 15-minute step, and negative values never
			// reach here because of the minTime check.
			return TimeSpan.FromMinutes(stepMinutes * (int)(newVal.TotalMinutes / (double)stepMinutes));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (IsReadOnly)
			{
				return;
			}
			if (dragState == DragState.StartMarker)
			{
				// The pointer's X is turned back into ticks and then snapped by the setter, so the
				// marker moves in 15-minute jumps.
				StartTime = TimeSpan.FromTicks((long)((decimal)e.X * ticksPerPixel));
				Cursor = grabCursor;
			}
			if (dragState == DragState.EndMarker)
			{
				EndTime = TimeSpan.FromTicks((long)((decimal)e.X * ticksPerPixel));
				Cursor = grabCursor;
			}
			if (dragState == DragState.StartBillet)
			{
				// Adding dragOffset keeps the marker at the same distance from the pointer as when
				// the billet was grabbed.
				StartTime = TimeSpan.FromTicks((long)((decimal)(e.X + dragOffset) * ticksPerPixel));
				Cursor = grabCursor;
			}
			if (dragState == DragState.EndBillet)
			{
				EndTime = TimeSpan.FromTicks((long)((decimal)(e.X + dragOffset) * ticksPerPixel));
				Cursor = grabCursor;
			}
			UpdateHover(e);
			// The cursor is reset only when the pointer is over nothing and no drag is under way,
			// so a drag keeps the grab cursor.
			if (hoverState == HoverState.None && dragState == DragState.None)
			{
				Cursor = null;
			}
			// DrawMarkers uses the stored position to decide whether the selected region is
			// hovered.
			mouseLocation = e.Location;
			Invalidate();
		}

		private void UpdateHover(MouseEventArgs e)
		{
			// The active marker's parts are tested first, so where hit areas overlap the active
			// marker wins. While one marker is dragged, the other marker and its billet cannot
			// become hovered.
			if (activeMarker == MarkerKind.Start)
			{
				if (startMarkerRect.Contains(e.Location) && !IsDragging(MarkerKind.Start))
				{
					hoverState = HoverState.StartMarker;
					Cursor = hoverCursor;
					TooltipTypes.ToolTipR.Instance().SetTooltip(this, startToolTip, AdvancedControls.TooltipPlacement.Bottom, RectangleToScreen(startMarkerRect));
				}
				else if (startBilletRect.Contains(e.Location) && !IsDragging(MarkerKind.Start))
				{
					TooltipTypes.ToolTipR.Instance().SetTooltip(this, startToolTip, AdvancedControls.TooltipPlacement.Bottom, RectangleToScreen(startBilletRect));
					hoverState = HoverState.StartBillet;
				}
				else if (endMarkerRect.Contains(e.Location) && dragState != DragState.EndMarker && !IsDragging(MarkerKind.Start) && !singleMarker)
				{
					hoverState = HoverState.EndMarker;
					Cursor = hoverCursor;
					TooltipTypes.ToolTipR.Instance().SetTooltip(this, endToolTip, AdvancedControls.TooltipPlacement.Bottom, RectangleToScreen(endMarkerRect));
				}
				else if (endBilletRect.Contains(e.Location) && dragState != DragState.EndBillet && !IsDragging(MarkerKind.Start) && !singleMarker)
				{
					TooltipTypes.ToolTipR.Instance().SetTooltip(this, endToolTip, AdvancedControls.TooltipPlacement.Bottom, RectangleToScreen(endBilletRect));
					hoverState = HoverState.EndBillet;
				}
				else
				{
					// Leaving every hit area clears the tooltip and any pending one.
					hoverState = HoverState.None;
					TooltipTypes.ToolTipR.Instance().SetToolTip(this, null, false, false);
					TooltipTypes.ToolTipR.Instance().ClearPending();
				}
			}
			else if (endMarkerRect.Contains(e.Location) && !IsDragging(MarkerKind.End) && !singleMarker)
			{
				hoverState = HoverState.EndMarker;
				Cursor = hoverCursor;
				TooltipTypes.ToolTipR.Instance().SetTooltip(this, endToolTip, AdvancedControls.TooltipPlacement.Bottom, RectangleToScreen(endMarkerRect));
			}
			else if (endBilletRect.Contains(e.Location) && !IsDragging(MarkerKind.End) && !singleMarker)
			{
				TooltipTypes.ToolTipR.Instance().SetTooltip(this, endToolTip, AdvancedControls.TooltipPlacement.Bottom, RectangleToScreen(endBilletRect));
				hoverState = HoverState.EndBillet;
			}
			else if (startBilletRect.Contains(e.Location) && !IsDragging(MarkerKind.End) && dragState != DragState.StartBillet)
			{
				TooltipTypes.ToolTipR.Instance().SetTooltip(this, startToolTip, AdvancedControls.TooltipPlacement.Bottom, RectangleToScreen(startBilletRect));
				hoverState = HoverState.StartBillet;
			}
			else if (startMarkerRect.Contains(e.Location) && !IsDragging(MarkerKind.End) && dragState != DragState.StartMarker)
			{
				hoverState = HoverState.StartMarker;
				Cursor = hoverCursor;
				TooltipTypes.ToolTipR.Instance().SetTooltip(this, startToolTip, AdvancedControls.TooltipPlacement.Bottom, RectangleToScreen(startMarkerRect));
			}
			else
			{
				hoverState = HoverState.None;
				TooltipTypes.ToolTipR.Instance().SetToolTip(this, null, false, false);
				TooltipTypes.ToolTipR.Instance().ClearPending();
			}
		}

		private bool IsDragging(MarkerKind marker)
		{
			if (marker == MarkerKind.Start)
			{
				return dragState == DragState.StartBillet || dragState == DragState.StartMarker;
			}
			return dragState == DragState.EndBillet || dragState == DragState.EndMarker;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// In read-only mode this returns before base.OnMouseDown, so no drag starts and the
			// MouseDown event is not raised.
			if (IsReadOnly)
			{
				return;
			}
			base.OnMouseDown(e);
			if (startMarkerRect.Contains(e.Location))
			{
				dragState = DragState.StartMarker;
				activeMarker = MarkerKind.Start;
			}
			// This is tested after the start marker, so the end marker wins where the two overlap.
			// BeginBilletDrag can still switch the drag to a billet.
			if (endMarkerRect.Contains(e.Location) && !singleMarker)
			{
				dragState = DragState.EndMarker;
				activeMarker = MarkerKind.End;
			}
			BeginBilletDrag(e);
		}

		private void BeginBilletDrag(MouseEventArgs e)
		{
			// The active marker's billet is checked first, which matters when the two billets
			// overlap.
			if (activeMarker == MarkerKind.Start)
			{
				if (startBilletRect.Contains(e.Location))
				{
					dragState = DragState.StartBillet;
					// For example, with the marker at 100 and a click at 90 the offset is 10, so
					// moving the pointer to 120 puts the marker at 130.
					dragOffset = startMarkerRect.X - e.X;
					activeMarker = MarkerKind.Start;
				}
				else if (endBilletRect.Contains(e.Location) && !singleMarker)
				{
					dragState = DragState.EndBillet;
					dragOffset = endMarkerRect.X - e.X;
					activeMarker = MarkerKind.End;
				}
			}
			else if (endBilletRect.Contains(e.Location) && !singleMarker)
			{
				dragState = DragState.EndBillet;
				dragOffset = endMarkerRect.X - e.X;
				activeMarker = MarkerKind.End;
			}
			else if (startBilletRect.Contains(e.Location))
			{
				dragState = DragState.StartBillet;
				dragOffset = startMarkerRect.X - e.X;
				activeMarker = MarkerKind.Start;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			dragState = DragState.None;
			Cursor = null;
			// The event carries the snapped values, even when no drag took place.
			this.ValueChanged?.Invoke(this, new TimeRangeChangedEventArgs
			{
				StartTime = StartTime,
				EndTime = EndTime
			});
		}

		protected virtual void calculateTicksPerPixel()
		{
			// This is long integer division, so the result is truncated. For example, Width 290
			// minus markerWidth 2 leaves 288 pixels, and 864000000000 / 288 = 3000000000 ticks,
			// which is 5 minutes per pixel.
			ticksPerPixel = maxTime.Ticks / (Width - markerWidth);
		}

		private string FormatTime(TimeSpan time)
		{
			// 24:00 would format as 00:00 with hh:mm, so one tick is taken off to show 23:59.
			if (time.Ticks == 864000000000L)
			{
				time = new TimeSpan(time.Ticks - 1);
			}
			return time.ToString("hh\\:mm");
		}

		public virtual void ThemeChanged()
		{
			// Each call builds new brushes and pens from the current theme colours. The pens reuse
			// the scale and region colours.
			backgroundBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor);
			scaleBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TimeSelector_Scale_BackColor);
			regionBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TimeSelectorScaleRegionColor);
			regionDisabledBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TimeSelectorScaleRegionDisabledColor);
			regionHoverBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TimeSelectorScaleRegionHoverColor);
			billetBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TextBox_BackGround_Color);
			billetHoverBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TimeSelectorBilletBackColorHover);
			cutPen = new Pen(scaleBrush.Color);
			billetPen = new Pen(regionBrush.Color);
			billetDisabledPen = new Pen(regionDisabledBrush.Color);
			billetHoverPen = new Pen(regionHoverBrush.Color);
			billetFont = AppContext2.Instance.GetFonts().GetDefaultFont();
			fontBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TimeSelectorFontColor);
			fontDisabledBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TimeSelectorFontColorDisabled);
			hoverCursor = Assets.ImageCache.yh(AppContext2.Instance.ThemeColors.TimeSelectorHoverCursor, 0, 0);
			grabCursor = Assets.ImageCache.yh(AppContext2.Instance.ThemeColors.Chart_GrabCursor_TwoWay_Path, 0, 0);
		}

		public void Localize()
		{
			// The stored keys are translated again on each call, so calling this after a language
			// change updates both tooltips.
			startToolTip = Charting.Localization2.Translate(startToolTipKey);
			endToolTip = Charting.Localization2.Translate(endToolTipKey);
		}
	}
}
