using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;

namespace OrderEntry
{
	/// <summary>
	/// The size strip below the SL/TP rows of the group (MAM) order entry: the account's available margin beside
	/// the sizing. The group entry switches the margin off (ShowMargin false: the strip then takes no room) and
	/// marks group mode; the account follows the selected group's order account.
	/// </summary>
	public class PositionSizeControl : UserControl
	{
		private readonly Label marginLabel = new Label();
		private Account account;
		private bool showMargin = true;

		public PositionSizeControl()
		{
			marginLabel.AutoSize = false;
			marginLabel.TextAlign = ContentAlignment.MiddleLeft;
			marginLabel.Dock = DockStyle.Fill;
			Controls.Add(marginLabel);
		}

		/// <summary>The entry places orders for a group of accounts.</summary>
		public bool IsGroupMode { get; set; }

		public bool ShowMargin
		{
			get { return showMargin; }
			set { showMargin = value; UpdateText(); }
		}

		public Account Account
		{
			get { return account; }
			set { account = value; UpdateText(); }
		}

		/// <summary>
		/// Places the strip at (left, top) across width and moves top below it; with addGap a row gap follows.
		/// Without the margin the strip is hidden and top stays where it was.
		/// </summary>
		public void ArrangeControls(int left, ref int top, int width, bool addGap)
		{
			bool visible = showMargin && account != null;
			Visible = visible;
			if (!visible)
				return;
			Bounds = new Rectangle(left, top, width, 20);
			top += Height;
			if (addGap)
				top += 4;
		}

		private void UpdateText()
		{
			marginLabel.Text = account == null ? string.Empty
				: Charting.Localization2.Translate("panel.accounts.AvailableMargin") + " " + account.MarginAvailable.ToString("N2") + " " + account.Currency;
		}
	}
}
