/*
 * Draws recent bid and ask prices as two polylines running leftward from the right edge of a
 * rectangle, one step per snapshot, with the newest snapshot at the right. The color setters and
 * ThemeChanged build the pens and apply the stored widths. The width setters only change the
 * existing pens. The constructor creates no pens, so a color must be set or ThemeChanged called
 * before a width is set or DrawTickLines runs.
 */
using Localization;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace App.Scalper
{
	public partial class BidAskLineRenderer : IDrawable
	{
		public Color BidColor
		{
			get { return bidColor; }
			// Creates a new pen and reapplies the width set through BidLineWidth.
			// AskColor works the same way.
			set
			{
				this.bidColor = value;
				bidPen = new Pen(this.bidColor);
				bidPen.Width = bidLineWidth;
			}
		}

		public Color AskColor
		{
			get { return askColor; }
			set
			{
				this.askColor = value;
				askPen = new Pen(this.askColor);
				askPen.Width = askLineWidth;
			}
		}

		/// <summary>
		/// Changes the width of the current pen in place instead of building a new one.
		/// </summary>
		public int BidLineWidth
		{
			get { return bidLineWidth; }
			set
			{
				this.bidLineWidth = value;
				bidPen.Width = this.bidLineWidth;
			}
		}

		public int AskLineWidth
		{
			get { return askLineWidth; }
			set
			{
				this.askLineWidth = value;
				askPen.Width = this.askLineWidth;
			}
		}

		/// <summary>
		/// Rebuilds both pens from the current theme palette and keeps whatever widths were set
		/// before.
		/// </summary>
		public void ThemeChanged()
		{
			bidColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_Tick_BidColor;

			bidPen = new Pen(this.bidColor);
			bidPen.Width = bidLineWidth;

			askColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_Tick_AskColor;

			askPen = new Pen(this.askColor);
			askPen.Width = askLineWidth;
		}

		/// <summary>
		/// With a step of 1, each snapshot moves the line one pixel to the left.
		/// </summary>
		public BidAskLineRenderer(ChartScale scale)
		{
			step = 1;
			bidLineWidth = 2;
			askLineWidth = 2;

			this.scale = scale;
		}

		public void DrawTickLines(Graphics gr, Rectangle rect, BidAskSnapshot[] items)
		{
			try
			{
				if (!visible)
					return;

				if (items.Length == 0)
					return;

				gr.SetClip(rect);
				gr.SmoothingMode = SmoothingMode.AntiAlias;

				// The last array item is the newest, so the loop walks backward to put it at the
				// right edge.
				int Left = rect.Right - 2;

				List<Point> bidp = new List<Point>();
				List<Point> askp = new List<Point>();

				for (int i = items.Length - 1; i >= 0; i--)
				{
					BidAskSnapshot item = items[i];

					// Centers the point in its price row. For example, a RowHeight of 16 adds 8
					// pixels to the row's top y.
					int y = this.scale.PriceToY(item.Bid, rect.Y) + this.scale.RowHeight / 2;

					bidp.Add(new Point(Left, y));

					int y2 = this.scale.PriceToY(item.Ask, rect.Y) + this.scale.RowHeight / 2;

					askp.Add(new Point(Left, y2));

					Left -= step;

					// With rect.Left 0 and Right 100, points go at x 98 down to 0, which is 99
					// snapshots at most.
					if (Left < rect.Left)
						break;
				}

				// Ask is drawn first, so the bid line is painted over it where the two lines
				// cross.
				gr.DrawLines(askPen, askp.ToArray());
				gr.DrawLines(bidPen, bidp.ToArray());

				gr.SmoothingMode = SmoothingMode.None;
				gr.ResetClip();
			}
			catch
			{
			}
		}
	}
}
