using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using App.Runtime;
using App.Shared;

namespace AdvancedControls {

	/// <summary>
	/// A panel with two-line borders per side and optional shadowed text.
	/// </summary>
	[ComponentName("AdvancedPanel")]
	public class AdvancedPanel : Panel, IIdentifiedItem {
		/// <summary>
		/// Параметры верхней границы
		/// </summary>
		public BorderSide TopBorder = new BorderSide();

		/// <summary>
		/// Параметры нижней границы
		/// </summary>
		public BorderSide BottomBorder = new BorderSide();

		/// <summary>
		/// Параметры левой границы
		/// </summary>
		public BorderSide LeftBorder = new BorderSide();

		/// <summary>
		/// Параметры правой границы
		/// </summary>
		public BorderSide RightBorder = new BorderSide();

		// The side borders under the names the tab host's frame uses (left, right and the
		// two-line bottom, as its padding 1, 1, 2 leaves room for).
		// The top side is the separator line between a panel and the one above it (as AccountSelection's
		// bordered panel draws it); the bottom side the one below.

		/// <summary>
		/// Color.Empty skips that line, and Visible set to false skips both lines of the side.
		/// </summary>
		public class BorderSide {
			public Color OuterColor {
				get => outerColor;
				set => outerColor = value;
			}

			public Color InnerColor = Color.Empty;

			public Color Color {
				get => OuterColor;
				set => OuterColor = value;
			}

			public void SetColor(Color color) {
				OuterColor = color;
			}
			public Color InnerLineColor {
				get => InnerColor;
				set => InnerColor = value;
			}
			private Color outerColor = Color.Empty;
			public bool Visible = true;

			// A side as a two-tone separator line: the first (top) colour is the outer line, the second
			// (bottom) colour the inner one, under the names the forms set them by.
			public void SetColor1(Color color) => OuterColor = color;
			public void SetTopColor(Color color) => OuterColor = color;
			// The option chain's, the product catalogue's and the MAM manager's names: the side shown, its (outer)
			// colour set, and the colour as a property.
			public void SetOuterColor(Color color) => OuterColor = color;
		}

		protected StringFormat textFormat;

		/// <summary>
		/// Указывает, нужно ли рисовать текст
		/// </summary>
		public bool TextShadow = false;

		// The same switch under the name the function lookup's description panel sets it by.
		public void ShowColoredShadow(bool show) { TextShadow = show; Invalidate(); }

		private readonly string guid;

		public string Guid {
			get => guid;
		}

		public AdvancedPanel() {
			guid = SessionIdProvider.CreateSessionGuid();
			textFormat = new StringFormat {
				FormatFlags = StringFormatFlags.NoWrap,
				Trimming = StringTrimming.EllipsisCharacter,
				Alignment = StringAlignment.Near,
				LineAlignment = StringAlignment.Center,
			};

			// Together with ResizeRedraw, this repaints the whole panel on resize, so borders are
			// not left at their old positions.
			DoubleBuffered = true;

			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// Задает цвета границ
		/// </summary>
		/// <param name="outer">Внешний цвет</param>
		/// <param name="inner">Внутренний цвет</param>
		public void SetBorderColors(Color outer, Color inner) {
			TopBorder.OuterColor = LeftBorder.OuterColor = BottomBorder.OuterColor = RightBorder.OuterColor = outer;
			TopBorder.InnerColor = LeftBorder.InnerColor = BottomBorder.InnerColor = RightBorder.InnerColor = inner;
		}

		/// <summary>The panel's whole frame as one: SetColor gives the four sides' outer line one colour (= BorderColor).</summary>
		public PanelFrame Border => new PanelFrame(this);

		public sealed class PanelFrame {
			private readonly AdvancedPanel owner;

			internal PanelFrame(AdvancedPanel owner) {
				this.owner = owner;
			}

			public void SetColor(Color color) {
				owner.BorderColor = color;
				owner.Invalidate();
			}
		}

		/// <summary>The outer colour of every side (the inner lines are kept).</summary>
		public Color BorderColor {
			get => TopBorder.OuterColor;
			set => TopBorder.OuterColor = LeftBorder.OuterColor = BottomBorder.OuterColor = RightBorder.OuterColor = value;
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);

			var gr = e.Graphics;

			var area = ClientRectangle;
			// Shrinks the area by one pixel, so Right and Bottom fall on the last visible pixel:
			// width 100 gives Right 99.
			area.Width--;
			area.Height--;

			if (TopBorder.Visible) {
				if (TopBorder.OuterColor != Color.Empty)
					using (var pen = new Pen(TopBorder.OuterColor)) gr.DrawLine(pen, area.X, area.Y, area.Right, area.Y);
				// The inner line is drawn one pixel inside the outer line, here and on every side.
				if (TopBorder.InnerColor != Color.Empty)
					using (var pen = new Pen(TopBorder.InnerColor)) gr.DrawLine(pen, area.X, area.Y + 1, area.Right, area.Y + 1);
			}

			if (BottomBorder.Visible) {
				if (BottomBorder.OuterColor != Color.Empty)
					using (var pen = new Pen(BottomBorder.OuterColor)) gr.DrawLine(pen, area.X, area.Bottom, area.Right, area.Bottom);
				if (BottomBorder.InnerColor != Color.Empty)
					using (var pen = new Pen(BottomBorder.InnerColor)) gr.DrawLine(pen, area.X, area.Bottom - 1, area.Right, area.Bottom - 1);
			}

			if (LeftBorder.Visible) {
				if (LeftBorder.OuterColor != Color.Empty)
					using (var pen = new Pen(LeftBorder.OuterColor)) gr.DrawLine(pen, area.X, area.Y, area.X, area.Bottom);
				if (LeftBorder.InnerColor != Color.Empty)
					using (var pen = new Pen(LeftBorder.InnerColor)) gr.DrawLine(pen, area.X + 1, area.Y, area.X + 1, area.Bottom);
			}

			if (RightBorder.Visible) {
				if (RightBorder.OuterColor != Color.Empty)
					using (var pen = new Pen(RightBorder.OuterColor)) gr.DrawLine(pen, area.Right, area.Y, area.Right, area.Bottom);
				if (RightBorder.InnerColor != Color.Empty)
					using (var pen = new Pen(RightBorder.InnerColor)) gr.DrawLine(pen, area.Right - 1, area.Y, area.Right - 1, area.Bottom);
			}

			// Text is drawn only when TextShadow is true: first the shadow 1 px lower, then the
			// text on top of it.
			if (TextShadow) {
				area.Y++;
				e.Graphics.DrawString(Text, Font, ThemeManager.Instance.ActiveTheme.Brushes.LabelShadowBrush, area, textFormat);
				area.Y--;
				e.Graphics.DrawString(Text, Font, ThemeManager.Instance.ActiveTheme.Brushes.LabelForeBrush, area, textFormat);
			}
		}
	}
}
