/*
 * Draws the ladder's header strip: each column's title across the strip's height and a separator
 * line at each column's right edge. The user can drag such an edge to resize the column. Mouse
 * down on an eligible edge starts a resize and records the column's width and right edge, each
 * mouse move then raises that column's Resized event with a width taken from the pointer, and
 * mouse up ends it. ThemeChanged must run before drawing, since it builds the font, brush, string
 * format and pen that Draw uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace ScalperRenderers
{
	partial class HeaderRenderer : RendererBase
	{
		/// <summary>
		/// Setting a color disposes the old brush or pen and makes a new one, so the drawing object
		/// always matches the color.
		/// </summary>
		private global::System.Drawing.Color FontColor { get { return this.fontColor; } set { this.fontColor = value; this.fontBrush?.Dispose (); this.fontBrush = new global::System.Drawing.SolidBrush (this.fontColor); } }
		private global::System.Drawing.Color SeparatorColor { get { return this.separatorColor; } set { this.separatorColor = value; this.separatorPen?.Dispose (); this.separatorPen = new global::System.Drawing.Pen (this.separatorColor); } }
		
		public bool IsResizing { get { return this.isResizing; } private set { this.isResizing = value; } }

		public override void Draw (global::System.Drawing.Graphics gr)
		{
			base.Draw (gr);

			// Columns with empty bounds are skipped entirely, so they get neither a title nor a
			// separator.
			foreach (ColumnRenderer sep in this.columns)
			{
				if (!sep.Bounds.IsEmpty)
				{
					if (!string.IsNullOrEmpty (sep.Title))
					{
						gr.DrawString (sep.Title, this.headerFont, this.fontBrush, new global::System.Drawing.Rectangle (sep.Bounds.X, this.Bounds.Y, sep.Bounds.Width, this.Bounds.Height), this.headerFormat);
					}

					if (this.separatorPen != null)
					{
						gr.DrawLine (this.separatorPen, sep.Bounds.Right, this.Bounds.Top, sep.Bounds.Right, this.Bounds.Bottom);
					}
				}
			}
		}

		public override void ThemeChanged ()
		{
			base.ThemeChanged ();

			this.headerFormat = RenderResources.HeaderFormat;

			this.headerFont?.Dispose ();
			this.headerFont = new global::System.Drawing.Font (AppContext2.Instance.GetFonts ().GetDefaultFont (), global::System.Drawing.FontStyle.Regular);

			this.FontColor = AppContext2.Instance.ThemeColors.Colors.ScalperHeaderRendererFontColor;
			this.BackgroundColor = AppContext2.Instance.ThemeColors.Colors.ScalperHeaderRendererBackColor;
			this.SeparatorColor = AppContext2.Instance.ThemeColors.Colors.ScalperHeaderRendererSeparatorColor;
		}

		/// <summary>
		/// Only left clicks inside the header start a resize, and only on a column that passes the
		/// same edge test GetCursor uses; the first match wins.
		/// </summary>
		public override bool ProcessMouseDown (global::System.Windows.Forms.MouseEventArgs e)
		{
			if (this.Bounds.Contains (e.Location) && !this.IsResizing && e.Button == global::System.Windows.Forms.MouseButtons.Left)
			{
				foreach (ColumnRenderer sep in this.columns)
				{
					if (sep.SpaceCoefficientNeg && !sep.ResizeTempDisabled && sep.IsNearRightEdge (e.X)){
						this.resizedColumn = sep;
						break;
					}
				}
				
				if (this.resizedColumn != null)
				{
					this.IsResizing = true;
					this.savedWidth = this.resizedColumn.Bounds.Width;
					this.savedRight = this.resizedColumn.Bounds.Right;
					return true;
				}
			}

			return base.ProcessMouseDown (e);
		}

		public override bool ProcessMouseMove (global::System.Windows.Forms.MouseEventArgs e)
		{
			// While resizing, moves are handled even outside the header, so the drag keeps going
			// when the pointer leaves the strip.
			if (this.Bounds.Contains (e.Location) || this.IsResizing)
			{
				if (this.IsResizing)
				{
					int rightPos = e.X;
					// The pointer is clamped to the header's left edge, so dragging further left
					// shrinks the column no more.
					if (e.X < this.Bounds.Left)
					{
						rightPos = this.Bounds.Left;
					}

					// The new width is the saved width shifted by the pointer's distance from the
					// saved right edge: saved width 80, saved right 200 and pointer at 230 give
					// 110.
					int delta = rightPos - this.savedRight;
					this.resizedColumn.RaiseResized (new ResizeEventArgs (this.resizedColumn, this.savedWidth + delta));

					return true;
				}
			}

			return base.ProcessMouseMove (e);
		}

		public override bool ProcessMouseUp (global::System.Windows.Forms.MouseEventArgs e)
		{
			if (this.IsResizing)
			{
				this.IsResizing = false;
				this.resizedColumn = null;
				return true;
			}

			return base.ProcessMouseUp (e);
		}

		public override global::System.Windows.Forms.Cursor GetCursor (global::System.Drawing.Point location)
		{
			if (!this.Bounds.Contains (location))
			{
				return base.GetCursor (location);
			}

			// Outside the header the base cursor wins even in mid-resize; inside, the split cursor
			// shows while resizing or over a resizable edge.
			if (this.IsResizing)
			{
				return global::System.Windows.Forms.Cursors.VSplit;
			}

			ColumnRenderer split = null;

			foreach (ColumnRenderer sep in this.columns)
			{
				if (sep.SpaceCoefficientNeg && !sep.ResizeTempDisabled && sep.IsNearRightEdge (location.X))
				{
					split = sep;
					break;
				}
			}

			if (split != null)
			{
				return global::System.Windows.Forms.Cursors.VSplit;
			}

			return base.GetCursor (location);
		}
		
		public HeaderRenderer ()
		{
			this.columns = new global::System.Collections.Generic.List<ColumnRenderer> ();
		}
	}
}
