/*
 * A ladder bar that scrolls the ladder with the mouse wheel and can be dragged to a new width.
 * While IsResizing is true, every mouse move raises ResizeRequested with the pointer's x, held at
 * or right of the bar's left edge. Mouse up ends the drag and releases the cursor clip.
 * IsOnResizeHandle tests whether an x lies in the grab zone at the right edge.
 */
using Localization;
using Scalper;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Scalper.Rendering
{
	abstract partial class ResizableBarBase : SettingsRendererBase
	{
		public virtual bool ResizeTempDisabled
		{
			get { return resizeTempDisabled; }
		}

		#region Attributes

		/// <summary>
		/// Setting true confines the system cursor to the ladder bounds less 3 pixels on the right.
		/// Setting false passes Rectangle.Empty to release the confinement.
		/// </summary>
		bool IsResizing
		{
			get { return isResizing; }
			set
			{
				this.isResizing = value;

				Rectangle cliprect = new Rectangle(Model.LadderBounds.X, Model.LadderBounds.Y, Model.LadderBounds.Width - 3, Model.LadderBounds.Height);

				Cursor.Clip = value ? cliprect : Rectangle.Empty;
			}
		}

		public event Action<ResizeEventArgs> ResizeRequested;
		#endregion

		#region Methods

		#region Constructor

		public ResizableBarBase(ScalperSettings settings, ScalperLadder model)
			: base(settings, model)
		{
			label = string.Empty;
			labelVisible = true;
		}

		#endregion

		#region Implemented members

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			return base.ProcessMouseDown(e);
		}

		public override bool ProcessMouseMove(MouseEventArgs e)
		{
			// Moves outside the bar pass through only when no drag is active, so a drag keeps
			// going after the pointer leaves the bar.
			if (!this.Bounds.Contains(e.Location) && !this.IsResizing)
				return base.ProcessMouseMove(e);

			if (!IsResizing) return base.ProcessMouseMove(e);

			int x = e.X;

			// Holds x at the left edge so the requested width cannot go below zero. For example,
			// with the left edge at 50 and the mouse at 30, the event gets 50.
			if (e.X < this.Bounds.Left)
				x = this.Bounds.Left;

			int promo = x;

			ResizeRequested?.Invoke(new ResizeEventArgs(this, promo));

			return true;
		}

		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (!IsResizing) return base.ProcessMouseUp(e);
			IsResizing = false;
			return true;
		}

		public override bool ProcessMouseWheel(MouseEventArgs e)
		{
			if (!Bounds.Contains(e.Location))
				return base.ProcessMouseWheel(e);

			// Each notch is 120 units of Delta. A Delta of -240 scrolls down 2 rows. A Delta below
			// 120 in size gives 0 rows but still counts as handled.
			int cc = Math.Abs(e.Delta / 120);
			if (e.Delta < 0)
			{
				Model.ScrollDown(cc);
			}
			else if (e.Delta > 0)
			{
				Model.ScrollUp(cc);
			}

			return true;
		}

		/// <summary>
		/// Called to determine the cursor on the Control
		/// </summary>
		/// <param name="location">Cursor location</param>
		/// <returns>Cursor to show</returns>
		public override Cursor GetCursor(Point location)
		{
			return base.GetCursor(location);
		}
		#endregion

		/// <summary>
		/// The grab zone is 7 pixels wide around the right edge, inclusive. With Right at 200, x
		/// from 197 to 203 matches.
		/// </summary>
		public bool IsOnResizeHandle(int x)
		{
			return Bounds.Right - 3 <= x && x <= Bounds.Right + 3;
		}

		/// <summary>
		/// Lets other code raise ResizeRequested with arguments it has built itself.
		/// </summary>
		public void RaiseResized(ResizeEventArgs args)
		{
			ResizeRequested?.Invoke(args);
		}
		#endregion
	}
}
