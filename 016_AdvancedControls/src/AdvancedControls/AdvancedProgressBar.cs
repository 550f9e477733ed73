/*
 * Draws a themed progress bar whose filled part is a rectangle recomputed whenever the value,
 * range, size or marquee position changes, then painted by OnPaint. The Value setter clamps to the
 * range, raises ProgressChanged, recomputes the fill and repaints. In marquee style, a handler on
 * the theme manager's shared refresh timer moves a fixed-width block on each tick. Brushes and
 * pens come from the active theme and are reloaded through a theme handler registered in the
 * constructor, and disposal detaches the timer handler.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Runtime;
using App.Shared;

namespace AdvancedControls
{
	[ComponentName("AdvancedProgressBar")]
	public class AdvancedProgressBar : UserControl, IDisposable, IIdentifiedItem
	{
		/// <summary>
		/// Taken from the theme and swapped by ThemeChanged; the bar never disposes them.
		/// </summary>
		protected Pen outlinePen;
		protected Brush textBrush;
		protected Brush fillBrush;
		protected Brush filledBrush;

		readonly string guid;
		private bool isAnimated;
		string text;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Font LabelFont
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
			}
		}

		public string Guid => guid;

		private int barHeight = 17;
		private int marqueeWidth = 40;
		/// <summary>
		/// Left edge of the marquee block in pixels. It can go negative, so the block slides in
		/// from the left.
		/// </summary>
		protected int marqueeOffset;
		protected int maxValue = 100;
		protected int minValue;
		protected int currentValue;
		private StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap);
		protected ProgressBarStyle barStyle = ProgressBarStyle.Continuous;
		protected bool marqueeActive;
		protected int step = 1;
		private EventHandler ValueChanged;

		public bool IsAnimated
		{
			set
			{
				isAnimated = value;
			}

			get
			{
				return isAnimated;
			}
		}

		public override string Text
		{
			set
			{
				text = value;

				Refresh();
			}

			get
			{
				return text;
			}
		}

		public int Maximum
		{
			set
			{
				maxValue = value;

				// Recomputing only when Maximum exceeds Minimum keeps a range that is set in two
				// steps from throwing. In marquee style the timer recomputes instead.
				if (barStyle == ProgressBarStyle.Continuous && maxValue > minValue)
				{
					ProrgessFilledRectRounds();
					Refresh();
				}
			}

			get
			{
				return maxValue;
			}
		}

		public int Minimum
		{
			set
			{
				minValue = value;

				if (barStyle == ProgressBarStyle.Continuous && maxValue > minValue)
				{
					ProrgessFilledRectRounds();
					Refresh();
				}
			}

			get
			{
				return minValue;
			}
		}

		public int Value
		{
			set
			{
				// Out-of-range input is clamped and counts as a change even when the stored value
				// already equals the bound: with range 0 to 100 and value 0, setting -5 stores 0
				// and still raises ProgressChanged. Handlers run before the fill is recomputed and
				// repainted.
				bool valueChanged = true;

				if (value < minValue)
				{
					currentValue = minValue;
				}
				else if (value > maxValue)
				{
					currentValue = maxValue;
				}
				else if (currentValue != value)
				{
					currentValue = value;
				}
				else
				{
					valueChanged = false;
				}
				if (valueChanged)
				{
					if (ValueChanged != null)
						ValueChanged(this, new EventArgs());

					ProrgessFilledRectRounds();
					Refresh();
				}
			}

			get
			{
				return currentValue;
			}
		}

		public ProgressBarStyle BarStyle
		{
			set
			{
				barStyle = value;

				// The style is stored before IsMarquee subscribes or unsubscribes the tick
				// handler, so the first tick already sees the marquee style.
				IsMarquee = value == ProgressBarStyle.Marquee;
			}

			get
			{
				return barStyle;
			}
		}

		public bool IsMarquee
		{
			set
			{
				// The flag checks keep OnTick subscribed at most once, however often the property
				// is set.
				if (value && !marqueeActive)
				{
					marqueeActive = value;

					ThemeManager.Instance.RefreshTimer.Tick += OnTick;
				}
				else if (!value && marqueeActive)
				{
					marqueeActive = value;

					ThemeManager.Instance.RefreshTimer.Tick -= OnTick;
				}
			}

			get
			{
				return marqueeActive;
			}
		}

		public event EventHandler ProgressChanged
		{
			add
			{
				ValueChanged += value;
			}
			remove
			{
				ValueChanged -= value;
			}
		}

		public int Step
		{
			set
			{
				step = value;
			}

			get
			{
				return step;
			}
		}

		public void Advance()
		{
			Value = Value + step;
		}

		public void Advance(int value)
		{
			Value = Value + value;
		}

		private Rectangle filledRect;
		bool disposed;

		public AdvancedProgressBar()
		{
			guid = SessionIdProvider.CreateSessionGuid();

			// Goes through LabelFont, which sets base.Font.
			LabelFont = ThemeManager.Instance.ThemeState.ProgressBarFont;
			stringFormat.Trimming = StringTrimming.EllipsisWord;
			stringFormat.Alignment = StringAlignment.Near;
			stringFormat.LineAlignment = StringAlignment.Center;
			Name = "AdvancedProgressBar";
			Size = new System.Drawing.Size(0x89, barHeight);

			DoubleBuffered = true;

			// The handler is registered and then run once, so the brushes exist before the first
			// paint.
			ThemeManager.Instance.AddThemeHandler(ThemeChanged);
			ThemeChanged();
		}

		~AdvancedProgressBar()
		{
			// Runs on the finalizer thread, so managed members and the timer are left alone.
			Dispose(false);
		}

		protected virtual void ThemeChanged()
		{
			textBrush = ThemeManager.Instance.ActiveTheme.Brushes.ProgressBarForegroundBrush;
			fillBrush = ThemeManager.Instance.ActiveTheme.Brushes.ProgressBarBackgroundBrush;
			filledBrush = ThemeManager.Instance.ActiveTheme.Brushes.ProgressBarFillBrush;
			outlinePen = ThemeManager.Instance.ActiveTheme.Brushes.ProgressBarBackgroundPen;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(fillBrush, ClientRectangle);

			// In continuous style filledRect starts at x 0, so its Width is also its right edge.
			// The polygon paints a background triangle over the last 13 pixels, slanting the end,
			// and the two outline lines draw slants whose tops sit 13 and 26 pixels left of that
			// edge.
			int shiftFrom = 0xd;

			Rectangle prectangle = filledRect;

			if (barStyle == ProgressBarStyle.Continuous && prectangle.Width != 0)
			{
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				e.Graphics.FillRectangle(filledBrush, prectangle);

				e.Graphics.FillPolygon(fillBrush,
					new Point[]
					{
						new Point(prectangle.Width - shiftFrom, prectangle.Height),
						new Point(prectangle.Width + 1, prectangle.Y),
						new Point(prectangle.Width + 1, prectangle.Height)
					});
				e.Graphics.DrawLine(outlinePen, prectangle.Width - shiftFrom * 2, prectangle.Height,
					prectangle.Width - shiftFrom, prectangle.Y);
				e.Graphics.DrawLine(outlinePen, prectangle.Width - shiftFrom * 3, prectangle.Height,
					prectangle.Width - shiftFrom * 2, prectangle.Y);
			}
			else if (barStyle == ProgressBarStyle.Marquee && prectangle.Width != 0)
			{
				e.Graphics.FillRectangle(filledBrush, prectangle);
			}

			// Text sits 8 pixels in from the left, on one line, centred vertically and trimmed
			// with an ellipsis at a word break.
			if (!string.IsNullOrEmpty(text))
			{
				Rectangle prectangle1 = ClientRectangle;
				prectangle1.X += 8;
				prectangle1.Width -= 8;

				e.Graphics.DrawString(text, LabelFont, textBrush, prectangle1, stringFormat);
			}
		}

		/// <summary>
		/// In marquee style each call moves the block 2 pixels right, and once its left edge
		/// reaches Width it restarts just off the left edge: with Width 100, an offset of 98
		/// becomes 100 and then -40. Otherwise the fill width is the value's share of the range
		/// times Width, truncated, so range 0 to 200, value 50 and Width 150 give 37. A range whose
		/// Maximum is not above Minimum throws here, also when called from the Value setter and
		/// OnResize.
		/// </summary>
		protected virtual void ProrgessFilledRectRounds()
		{
			if (BarStyle == ProgressBarStyle.Marquee)
			{
				marqueeOffset += 2;

				if (marqueeOffset >= Width)
					marqueeOffset = -marqueeWidth;

				filledRect = new Rectangle(marqueeOffset, 0, marqueeWidth, barHeight);
			}
			else
			{
				if (maxValue <= minValue)
				{
					throw new ArgumentOutOfRangeException("AdvancedProgressBar:: 'Maximum <= Minimum'");
				}

				filledRect = new Rectangle(0, 0, (int)((double)(currentValue - minValue) / (double)(maxValue - minValue) * Width), barHeight);
			}
		}

		protected void OnTick(object sender, EventArgs e)
		{
			ProrgessFilledRectRounds();

			Refresh();
		}

		/// <summary>
		/// Calls from another thread run on the control's thread through Invoke, which waits until
		/// the repaint finishes.
		/// </summary>
		public override void Refresh()
		{
			if (InvokeRequired)
			{
				Invoke(new Action(base.Refresh));
				return;
			}

			base.Refresh();
		}

		protected override void OnResize(EventArgs e)
		{
			// The fill width depends on Width, so it is recomputed on every resize.
			ProrgessFilledRectRounds();
			Refresh();

			base.OnResize(e);
		}

		/// <summary>
		/// Detaching OnTick matters because the shared timer's Tick list would otherwise keep
		/// referencing, and ticking, this bar after disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Stops the marquee before the base control disposes.
				IsMarquee = false;

				disposed = true;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Hides Component.Dispose. The base call runs Dispose(true), which detaches the timer
		/// handler again with no further effect.
		/// </summary>
		public void Dispose()
		{
			IsMarquee = false;

			disposed = true;

			base.Dispose();
		}
	}
}
