using System;
using System.Drawing;
using System.Windows.Forms;

namespace Scalper
{
	/// <summary>
	/// The trader buttons strip the ladder lays out at its foot (three buttons side by side). It is drawn over
	/// the ladder, shows the button under the mouse and the pressed one, and takes the clicks that fall on it
	/// so they do not reach the ladder under it. Which commands its buttons carry is set by no piece of this
	/// layout: it draws and tracks them only.
	/// </summary>
	public class ScalperOverlayPanel
	{
		private int hoverButton = -1;
		private int pressedButton = -1;

		public Rectangle Bounds { get; set; }

		/// <summary>The ladder's timer: a press is released once the mouse button is up.</summary>
		public void Update()
		{
			if (pressedButton >= 0 && Control.MouseButtons == MouseButtons.None)
				pressedButton = -1;
		}

		public void HandleMouseDown(MouseEventArgs e)
		{
			pressedButton = ButtonAt(e.X, e.Y);
		}

		public void HandleMouseLeave(EventArgs e)
		{
			hoverButton = -1;
			pressedButton = -1;
		}

		/// <summary>True when the point lies on the strip (the click is the strip's).</summary>
		public bool HandleClick(int x, int y)
		{
			hoverButton = ButtonAt(x, y);
			return Bounds.Contains(x, y);
		}

		public void Draw(Graphics gr)
		{
			if (Bounds.Width <= 0 || Bounds.Height <= 0)
				return;
			var colors = AppContext2.Instance.ThemeColors.Colors;
			using (var back = new SolidBrush(colors.Scalper_BackGroundColor))
				gr.FillRectangle(back, Bounds);
			for (int i = 0; i < 3; i++)
			{
				if (i != hoverButton && i != pressedButton)
					continue;
				using (var mark = new SolidBrush(Color.FromArgb(i == pressedButton ? 60 : 30, colors.Scalper_Info_GridColor)))
					gr.FillRectangle(mark, ButtonRect(i));
			}
		}

		private Rectangle ButtonRect(int index)
		{
			int width = Bounds.Width / 3 - 1;
			int x = Bounds.X + index * (width + 1);
			return new Rectangle(x, Bounds.Y, index == 2 ? Bounds.Right - x : width, Bounds.Height);
		}

		private int ButtonAt(int x, int y)
		{
			if (!Bounds.Contains(x, y))
				return -1;
			for (int i = 0; i < 3; i++)
				if (ButtonRect(i).Contains(x, y))
					return i;
			return -1;
		}
	}
}
