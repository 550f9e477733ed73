/*
 * Selects one date between StartDate and EndDate by dragging a single marker along a timeline, or
 * by clicking its billet to type the date into a date picker. Pixels and dates are converted
 * through ticksPerPixel, which holds ticks or days per pixel depending on useTicks. SelectedDate
 * recomputes that scale on every set, so a change of range or width takes effect at the next
 * selection. DateValueChanged fires on mouse up after a drag or timeline click, and on Enter in
 * the picker. When allowEmpty is set and SelectedDate is MinValue, the marker and billet are
 * hidden and mouse input is ignored.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using az;
using AppSettings;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Localization;

namespace OrderEntry
{
	public partial class DateRangeSlider : TimelineControl
	{
		public event EventHandler<DateChangedEventArgs> DateValueChanged;

		public DateTime StartDate
		{
			get
			{
				return startDate;
			}
			set
			{
				startDate = value;
				Invalidate();
			}
		}

		public DateTime EndDate
		{
			get
			{
				return endDate;
			}
			set
			{
				endDate = value;
				Invalidate();
			}
		}

		public DateTime SelectedDate
		{
			get
			{
				return selectedDate;
			}
			// The order matters: the scale must be current before the marker X is derived from the
			// clamped date.
			set
			{
				calculateTicksPerPixel();
				selectedDate = ClampDate(value);
				startMarkerRect.X = TimeSpanToCoords(TimelineControl.MarkerKind.Start);
				Invalidate();
			}
		}

		public DateRangeValue Range => new DateRangeValue
		{
			Start = StartDate,
			End = EndDate,
			Selected = SelectedDate
		};

		public DateRangeSlider()
			: base()
		{
			singleMarkerMode = true;
			startMarkerRect.Width = (markerWidth = 6);
			startMarkerRect.X = TimeSpanToCoords(TimelineControl.MarkerKind.Start);
			billetRect.Width = billetWidth;
			billetRect.X = CalculateBilletX(startMarkerRect, billetRect);
			datePicker = new AdvancedDateTimePicker(false);
			datePicker.Visible = false;
			datePicker.LostFocus += OnPickerLostFocus;
			datePicker.KeyDown += OnPickerKeyDown;
			showRangeLabels = true;
			showBillet = true;
			Controls.Add(datePicker);
		}

		/// <summary>
		/// Enter commits only a changed value and raises the event with the date part. Escape
		/// closes the picker and keeps the old selection.
		/// </summary>
		private void OnPickerKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				HideDatePicker();
			}
			if (e.KeyCode == Keys.Return)
			{
				if (SelectedDate != datePicker.Value)
				{
					SelectedDate = datePicker.Value;
					DateValueChanged?.Invoke(this, new DateChangedEventArgs
					{
						Date = SelectedDate.Date
					});
				}
				HideDatePicker();
				Invalidate();
			}
		}

		private void OnPickerLostFocus(object sender, EventArgs e)
		{
			HideDatePicker();
		}

		/// <summary>
		/// The picker is 29 pixels wider than the billet and starts 12 pixels to its left. It is
		/// pinned to the left edge when that would reach x ≤ 0, and right-aligned when the billet's
		/// right side plus 12 reaches Width.
		/// </summary>
		private void ShowDatePicker()
		{
			datePicker.ButtonDropDown.Visible = false;
			datePicker.Visible = true;
			datePicker.CustomFormat = Utils.GetDateFormatString(DateFormat.ShortDate);
			datePicker.Format = DateTimePickerFormat.Custom;
			datePicker.Width = billetRect.Width + 29;
			Point location = new Point(billetRect.Location.X - 12, billetRect.Location.Y);
			if (billetRect.Location.X - 12 <= 0)
			{
				location.X = 0;
			}
			if (billetRect.Right + 12 >= Width)
			{
				location.X = Width - datePicker.Width;
			}
			datePicker.Location = location;
			// The bounds are widened, then narrowed to the range before Value is set; SelectedDate
			// is already clamped into this range.
			datePicker.MinDate = DateTimePicker.MinimumDateTime;
			// DateTimePicker rejects a MaxDate below the current MinDate, so MinDate is lowered
			// first.
			datePicker.MaxDate = EndDate;
			datePicker.MinDate = StartDate;
			datePicker.Value = SelectedDate;
			datePicker.Focus();
			datePicker.SelectDay();
		}

		private void HideDatePicker()
		{
			datePicker.Visible = false;
		}

		/// <summary>
		/// Draws nothing, so this control shows no cuts.
		/// </summary>
		protected override void DrawCuts(Graphics gr)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			DrawRangeLabels(e.Graphics);
			base.OnPaint(e);
		}

		private void DrawRangeLabels(Graphics gr)
		{
			// Labels are skipped only when allowEmpty is set and all three dates are MinValue. The
			// start label is drawn at the left and the end label right-aligned, both 9 pixels
			// above the timeline.
			if ((!allowEmpty || !(SelectedDate == DateTime.MinValue) || !(StartDate == DateTime.MinValue) || !(EndDate == DateTime.MinValue)) && showRangeLabels)
			{
				string s = StartDate.ToShortDateString();
				SizeF sizeF = gr.MeasureString(s, labelFont);
				gr.DrawString(s, labelFont, Enabled ? textBrush : disabledTextBrush, new Point(0, timelineTop - (int)sizeF.Height - 9));
				string s2 = EndDate.ToShortDateString();
				SizeF sizeF2 = gr.MeasureString(s2, labelFont);
				gr.DrawString(s2, labelFont, Enabled ? textBrush : disabledTextBrush, new Point(Width - (int)sizeF2.Width, timelineTop - (int)sizeF2.Height - 9));
			}
		}

		/// <summary>
		/// Example in day mode: a range of 30 days with Width 306 and markerWidth 6 gives 30 / 300
		/// = 0.1 days per pixel.
		/// </summary>
		protected override void calculateTicksPerPixel()
		{
			TimeSpan timeSpan = EndDate.Date - StartDate.Date;
			if (useTicks)
			{
				ticksPerPixel = timeSpan.Ticks / (Width - markerWidth);
			}
			else
			{
				ticksPerPixel = (decimal)(timeSpan.TotalDays / (Width - markerWidth));
			}
		}

		/// <summary>
		/// Returns 0 when the selection is at StartDate, when the scale is zero, or for any marker
		/// other than Start. Day mode uses whole days only, so with a scale of 0.1 a selection 15
		/// days in gives pixel 150.
		/// </summary>
		protected override int TimeSpanToCoords(MarkerKind marker)
		{
			if ((selectedDate - StartDate).Ticks == 0L || ticksPerPixel == 0m || marker != MarkerKind.Start)
			{
				return 0;
			}
			if (useTicks)
			{
				return (int)Math.Round((decimal)(selectedDate - StartDate).Ticks / ticksPerPixel);
			}
			return (int)Math.Round((decimal)(selectedDate - StartDate).Days / ticksPerPixel);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!isReadOnly)
			{
				if (allowEmpty && SelectedDate == DateTime.MinValue)
				{
					hoverState = HoverState.None;
					Cursor = null;
					Invalidate();
					return;
				}
				// While the marker is dragged, each move sets the date from the cursor X, which
				// also clamps it and moves the marker.
				if (dragState == DragState.Marker)
				{
					SelectedDate = CoordsToDate(e.X);
					HideDatePicker();
				}
				if (startMarkerRect.Contains(e.Location) && dragState != DragState.Marker)
				{
					ToolTipHelper.ToolTipService().ShowToolTip(this, markerTooltip, true, false);
					hoverState = HoverState.Marker;
					Cursor = markerCursor;
				}
				else if (billetRect.Contains(e.Location) && dragState != DragState.Billet)
				{
					hoverState = HoverState.Billet;
				}
				else
				{
					ToolTipHelper.ToolTipService().Hide();
					hoverState = HoverState.None;
					Cursor = null;
				}
				Invalidate();
			}
		}

		/// <summary>
		/// billetWidth only grows to fit the text and never shrinks.
		/// </summary>
		protected override int drawBillet(Graphics gr, Pen BilletPen, Brush backBrush, Rectangle rect, Rectangle markerRect, string text)
		{
			if ((allowEmpty && SelectedDate == DateTime.MinValue) || !showBillet)
			{
				return 0;
			}
			text = SelectedDate.ToShortDateString();
			SizeF sizeF = gr.MeasureString(text, labelFont);
			if (sizeF.Width > (float)billetWidth)
			{
				billetWidth = (int)sizeF.Width;
			}
			billetRect.X = TimeSpanToCoords(TimelineControl.MarkerKind.Start);
			billetRect.Width = billetWidth;
			return base.drawBillet(gr, BilletPen, backBrush, billetRect, markerRect, text);
		}

		protected override void DrawArrow(Graphics gr, Pen pen, Point coords, Rectangle billetrect)
		{
			coords.X = startMarkerRect.X;
			base.DrawArrow(gr, pen, coords, billetrect);
		}

		/// <summary>
		/// A click on the billet opens the picker and any other click closes it. A timeline click
		/// moves the selection, but the event is raised in OnMouseUp.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (isReadOnly)
			{
				return;
			}
			base.OnMouseDown(e);
			if (allowEmpty && SelectedDate == DateTime.MinValue)
			{
				return;
			}
			if (billetRect.Contains(e.Location))
			{
				ShowDatePicker();
			}
			else
			{
				HideDatePicker();
			}
			if (timelineRect.Contains(e.Location))
			{
				SelectedDate = CoordsToDate(e.X);
			}
		}

		protected override void DrawMarkers(Graphics gr)
		{
			base.DrawMarkers(gr);
			if (fillStyle == FillStyle.FilledBefore)
			{
				// Fills from the left edge up to the marker, shading the part of the range before
				// the selection.
				gr.FillRectangle(Enabled ? fillBrush : disabledFillBrush, new Rectangle(0, timelineTop, startMarkerRect.Left - 1, timelineRect.Height));
			}
		}

		protected override void DrawStartMarker(Graphics gr, Brush StartMarkerBrush)
		{
			if (!allowEmpty || !(SelectedDate == DateTime.MinValue))
			{
				base.DrawStartMarker(gr, StartMarkerBrush);
			}
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			datePicker?.ThemeChanged();
		}

		/// <summary>
		/// Inverse of TimeSpanToCoords. In day mode, pixel 150 at 0.1 days per pixel rounds to 15,
		/// giving StartDate plus 15 days.
		/// </summary>
		private DateTime CoordsToDate(int coords)
		{
			if (useTicks)
			{
				return StartDate + new TimeSpan((long)((decimal)coords * ticksPerPixel));
			}
			return StartDate.AddDays(Math.Round((double)((decimal)coords * ticksPerPixel)));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Read before the base call, so the drag that just ended is seen whatever the base
			// handler does to dragState.
			DragState previousDragState = dragState;
			base.OnMouseUp(e);
			if (allowEmpty && SelectedDate == DateTime.MinValue)
			{
				return;
			}
			if (DateValueChanged != null && (previousDragState == DragState.Marker || timelineRect.Contains(e.Location)))
			{
				DateValueChanged(this, new DateChangedEventArgs
				{
					Date = SelectedDate.Date
				});
			}
		}

		/// <summary>
		/// A value at or after EndDate returns EndDate, so the selection always stays within the
		/// range.
		/// </summary>
		private DateTime ClampDate(DateTime value)
		{
			if (value < StartDate)
			{
				return StartDate;
			}
			if (value >= EndDate)
			{
				return EndDate;
			}
			return value;
		}

		public partial class DateChangedEventArgs : EventArgs
		{
		}
	}
}
