/*
 * A header button with the notifications icons, badge colours and translated tooltip text. It
 * keeps IsMouseOver and IsHighlighted flags, which only internal code and the mouse-enter handler
 * set. RefreshHighlight flips the highlight and repaints only while IsMouseOver is true.
 */
using System;

namespace OrderEntry2
{
	[Controls2.ScreenNameAttribute("NotificationsButton")]
	public partial class NotificationsButton : BadgeButton
	{
		private bool isMouseOver;

		private bool isHighlighted;

		public bool IsMouseOver
		{
			get
			{
				return isMouseOver;
			}
			internal set
			{
				isMouseOver = value;
			}
		}

		public bool IsHighlighted
		{
			get
			{
				return isHighlighted;
			}
			internal set
			{
				isHighlighted = value;
			}
		}

		public NotificationsButton()
		{
			Name = "Notifications";
			ThemeChanged();
			Localize();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			com.TalnoNor.Trading.Theme theme = AppContext2.Instance.ThemeColors;
			com.TalnoNor.Trading.ThemeColors colors = theme.Colors;
			NormalImage = theme.GetBitmap("a_header.account_details_widget_notifications_default.png", false);
			CheckedImage = theme.GetBitmap("a_header.account_details_widget_notifications_hover.png", false);
			BadgeForeground = BrushFactory.CreateSolidBrush(colors.TradingIdeas_ForeGround_CounterColor);
			BadgeBackground = BrushFactory.CreateSolidBrush(colors.TradingIdeas_BackGround_CounterColor);
		}

		public override void Localize()
		{
			base.Localize();
			ImageName = Charting.Localization2.Translate("panel.Notifications.Tooltip");
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			// After the pointer enters, RefreshHighlight does nothing until internal code sets
			// IsMouseOver back to true.
			IsMouseOver = false;
			IsHighlighted = true;
		}

		/// <summary>
		/// When IsMouseOver is true, each call toggles IsHighlighted and repaints. Otherwise
		/// nothing changes and nothing is redrawn.
		/// </summary>
		public void RefreshHighlight()
		{
			bool flag = false;
			if (IsMouseOver)
			{
				IsHighlighted = !IsHighlighted;
				flag = true;
			}
			if (flag)
			{
				Refresh();
			}
		}
	}
}
