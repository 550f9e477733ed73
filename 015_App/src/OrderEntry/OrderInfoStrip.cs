using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
	/// <summary>
	/// A line of information under the order entry's inputs (the order's risk, its expiry): a label across the
	/// entry's width, shown only while it has a text. ArrangeControls places it at the given row and moves the
	/// row below it.
	/// </summary>
	public class OrderInfoStrip : Panel
	{
		private readonly AdvancedLabel textLabel = new AdvancedLabel();

		public OrderInfoStrip()
		{
			textLabel.Dock = DockStyle.Fill;
			textLabel.AutoEllipsis = true;
			Controls.Add(textLabel);
			Visible = false;
		}

		/// <summary>The information shown (none: the strip stays hidden).</summary>
		public string InfoText
		{
			get { return textLabel.Text; }
			set { textLabel.Text = value; }
		}

		public bool HasContent => !string.IsNullOrEmpty(textLabel.Text);

		/// <summary>Places the strip at (x, y) across the width when it has a text and moves y below it (a 4 px gap after it with addGap).</summary>
		public void ArrangeControls(int x, ref int y, int width, bool addGap = false)
		{
			Visible = HasContent;
			if (!Visible)
				return;
			Bounds = new Rectangle(x, y, width, 19);
			y += Height + (addGap ? 4 : 0);
		}

		public void ThemeChanged()
		{
			BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
		}

		/// <summary>The text comes from the order; nothing of the strip itself is translated.</summary>
		public void Localize()
		{
		}
	}
}
