using System.Drawing;
using System.Windows.Forms;
using Core2;

namespace OrderEntry2
{
	/// <summary>
	/// The drag preview of the account details widget as a plain WinForms window: a stand-in for the WPF drag window
	/// where WPF cannot be loaded. It shows the same thing - the value's picture, then its name, in a one-pixel frame -
	/// in the theme's drag-window colours, without taking the focus.
	/// </summary>
	public class AccountDetailsDragPreviewForm : Form, IAccountDetailsDragPreview
	{
		private const int Padding2 = 4;

		private Bitmap picture;
		private string description = string.Empty;
		private Color borderColor = Color.Gray;

		public AccountDetailsDragPreviewForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			TopMost = true;
			StartPosition = FormStartPosition.Manual;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
		}

		public Font CurrentFont { get; private set; }

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		double IAccountDetailsDragPreview.Left
		{
			get { return Left; }
			set { Left = (int)value; }
		}

		double IAccountDetailsDragPreview.Top
		{
			get { return Top; }
			set { Top = (int)value; }
		}

		public void SetDescription(string descriptionText, Bitmap image)
		{
			description = descriptionText ?? string.Empty;
			picture?.Dispose();
			picture = image != null ? new Bitmap(image) : null;
			Size textSize = TextRenderer.MeasureText(description, CurrentFont ?? Font);
			int pictureWidth = picture != null ? picture.Width + Padding2 : 0;
			int height = System.Math.Max(picture != null ? picture.Height : 0, textSize.Height);
			ClientSize = new Size(Padding2 + pictureWidth + textSize.Width + Padding2, height + 2 * Padding2);
			Invalidate();
		}

		public void ThemeChanged()
		{
			CurrentFont = AppContext2.Instance.GetFonts().GetDefaultFont();
			BackColor = AppContext2.Instance.ThemeColors.Colors.AccountDetailsWidgetDragWindow_BackgroundColor;
			borderColor = AppContext2.Instance.ThemeColors.Colors.AccountDetailsWidgetDragWindow_BorderColor;
			ForeColor = AppContext2.Instance.ThemeColors.Colors.TextBox_ForeGround_Color;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int x = Padding2;
			if (picture != null)
			{
				e.Graphics.DrawImage(picture, x, (ClientSize.Height - picture.Height) / 2, picture.Width, picture.Height);
				x += picture.Width + Padding2;
			}
			TextRenderer.DrawText(e.Graphics, description, CurrentFont ?? Font, new Rectangle(x, 0, ClientSize.Width - x, ClientSize.Height), ForeColor,
				TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.NoPrefix);
			using (var pen = new Pen(borderColor))
			{
				e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				picture?.Dispose();
				picture = null;
			}
			base.Dispose(disposing);
		}
	}
}
