/*
 * Draws account entries for a dropdown menu: a rounded colored badge naming the account type
 * (demo, live or contest), an optional instrument-type tag, and then the account's text. The
 * drawing and measuring helpers are static and take bounds, font and account as arguments. Each
 * instance passes its own content rectangle, font, account and highlight state into them. Brushes,
 * string formats and badge labels live in static fields shared by every item, so a theme reload or
 * a localization reload changes all items at once. GetItemWidth adds up the same badge width and
 * gaps that DrawAccountItem uses to place the account text.
 */
namespace AccountMenu
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using com.TalnoNor.Trading;
	using com.TalnoNor.Trading.cache;
	using Globals;
	using PanelNameAttribute;
	using Rendering;
	using Session;

	internal class AccountMenuItem : ToolStripMenuItem, IScaleDpi
	{
        /// <summary>
        /// Static brushes are shared by every item, and each run of LoadColors replaces them rather
        /// than changing them.
        /// </summary>
        private static SolidBrush demoBrush;
        private static SolidBrush liveBrush;
        private static SolidBrush contestBrush;
        private static SolidBrush accountTypeForegroundBrush;
        private static SolidBrush textBrush;
        private static SolidBrush activeTextBrush;
        private static SolidBrush activeBackgroundBrush;
        private static readonly StringFormat centeredFormat;
        private static readonly StringFormat leftFormat;
        /// <summary>
        /// Badge labels stay null until LoadLocalizedNames runs; the static constructor loads
        /// colors but not these texts.
        /// </summary>
        private static string demoText;
        private static string liveText;
        private static string contestText;
        /// <summary>
        /// When true and the account has no preferred instrument type, the account text is still
        /// pushed right by 31 px, close to where it would start after a 28 px tag and a 3 px gap.
        /// </summary>
        private readonly bool showInstrumentTypeOffset;
        private readonly Account account;

        static AccountMenuItem()
        {
            // Both formats keep text on one line and cut overflow with an ellipsis; the centered
            // one is used for the badge label and the left one for the account text.
            centeredFormat = new StringFormat
            {
                FormatFlags = StringFormatFlags.NoWrap,
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };

            leftFormat = new StringFormat
            {
                FormatFlags = StringFormatFlags.NoWrap,
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };

            // LoadColors is handed to the theme-changed hook before the first load, so the brushes
            // follow later theme switches as well as the current theme.
            AppStyle.GetInstance().EventThemeChanged(LoadColors);
            LoadColors();
        }
		public AccountMenuItem(Account account, bool isAddInstrumentTypeOffset)
		{
            this.account = account;
            showInstrumentTypeOffset = isAddInstrumentTypeOffset;
		}

        public static void LoadColors()
        {

            // Reads the current GlobalTheme on each call, so calling it again after a theme switch
            // picks up the new colors.
            ThemeColors theme = AppStyle.GetInstance().GlobalTheme.Colors;

            demoBrush = BrushFactory.GetBrush(theme.AccountDetailsWidget_DemoColor);
            liveBrush = BrushFactory.GetBrush(theme.AccountDetailsWidget_LiveColor);
            contestBrush = BrushFactory.GetBrush(theme.AccountDetailsWidget_ContestColor);
            accountTypeForegroundBrush = BrushFactory.GetBrush(theme.AccountDetailsWidget_AccountTypeForegroundColor);
            textBrush = BrushFactory.GetBrush(theme.DropdownMenu_TextColor);
            activeTextBrush = BrushFactory.GetBrush(theme.DropdownMenu_ActiveTextColor);
            activeBackgroundBrush = BrushFactory.GetBrush(theme.DropdownMenu_ActiveItemBackColor);
        }

        public static void LoadLocalizedNames()
        {
            demoText = Localization.GetStringForKey("panel.accounts.accountDetails.DemoOrLive.Demo");
            liveText = Localization.GetStringForKey("panel.accounts.accountDetails.DemoOrLive.Live");
            contestText = Localization.GetStringForKey("panel.accounts.accountDetails.DemoOrLive.Contest");
        }

        /// <summary>
        /// The highlight applies when the item is either selected or checked, so the checked
        /// account stays highlighted without the pointer over it.
        /// </summary>
        public void DrawBackground(Graphics gr)
        {
            DrawHoverBackground(gr, this.ContentRectangle, this.Selected || Checked);
        }

        public void DrawText(Graphics gr)
        {
            // Always asks for the instrument type; here the highlight flag only switches the brush
            // used for the account text.
            DrawAccountItem(gr, this.ContentRectangle, this.Font, account, showInstrumentTypeOffset, true, this.Selected || Checked);
        }

        /// <summary>
        /// A null account and any type other than the three known ones fall back to the demo label;
        /// the type is compared as an int against the AccountSeal constants.
        /// </summary>
        public static string GetAccountTypeText(Account account)
        {
            if (account == null)
            {
                return demoText;
            }

            int accountType = (int)account.Type;
            switch (accountType)
            {
                case (int)AccountSeal.ACCOUNT_TYPE_DEMO:
                    {
                        return demoText;
                    }
                case (int)AccountSeal.ACCOUNT_TYPE_LIVE:
                    {
                        return liveText;
                    }
                case (int)AccountSeal.ACCOUNT_TYPE_CONTEST:
                    {
                        return contestText;
                    }
                default:
                    {
                        return demoText;
                    }
            }
        }

        public static int MeasureAccountTypeWidth(Graphics gr, string accountType, Font accountTypeFont)
        {
            // Example: text measuring 30 px gives 34 after padding, which is below 39, so 39 is
            // returned; text measuring 50 px returns 54.
            int initialWidth = (int)gr.MeasureString(accountType, accountTypeFont).Width;
            // The minimum check uses the same padded width as the result, so the badge grows
            // smoothly once the text needs more than 39 px.
            if (initialWidth + 4 < 39)
            {
                return 39;
            }
            return initialWidth + 4;
        }

        /// <summary>
        /// Uses the same mapping as GetAccountTypeText, so badge color and label agree, including
        /// the demo fallback for null or unknown types.
        /// </summary>
        public static SolidBrush GetAccountTypeBrush(Account account)
        {
            if (account == null)
            {
                return demoBrush;
            }

            int accountType = (int)account.Type;
            switch (accountType)
            {
                case (int)AccountSeal.ACCOUNT_TYPE_DEMO:
                    {
                        return demoBrush;
                    }
                case (int)AccountSeal.ACCOUNT_TYPE_LIVE:
                    {
                        return liveBrush;
                    }
                case (int)AccountSeal.ACCOUNT_TYPE_CONTEST:
                    {
                        return contestBrush;
                    }
                default:
                    {
                        return demoBrush;
                    }
            }
        }

        /// <summary>
        /// Draws normal state toolbar text
        /// </summary>
        /// <param name="gr">The current graphics object of the form</param>
        /// <param name="account">The account to draw</param>
        public static void DrawAccountItem(Graphics gr, Rectangle bounds, Font font, Account account, bool isAddInstrumentTypeOffset, bool isDrawInstrumentType, bool isHovered)
        {
            // Trace with bounds Y 0, height 22 and a 39 px badge: the badge is filled at X 8, Y 5,
            // 39 by 13, and the text starts at its Right edge (47) plus 9, which is 56. The badge
            // X is fixed at 8 and does not follow bounds.X.
            string accountType = GetAccountTypeText(account);
            SolidBrush accountTypeBackgroundBrush = GetAccountTypeBrush(account);
            Rectangle accountTypeBackgroundBounds = new Rectangle(8, bounds.Y + bounds.Height / 2 - 6, MeasureAccountTypeWidth(gr, accountType, AppStyle.GetInstance().GetFont().GetAccountTypeBoldFont()), 13);
            int instrumentTypeOffset = accountTypeBackgroundBounds.Right + 9;

            using (System.Drawing.Drawing2D.GraphicsPath accountTypeBackgroundPath = AppStyle.CreateRoundRectangle(accountTypeBackgroundBounds, 9, Corners.All, true))
            {
                AppStyle.DrawRoundedRectangleShadow(gr, accountTypeBackgroundBounds, 9, 1f);
                gr.FillPath(accountTypeBackgroundBrush, accountTypeBackgroundPath);
            }
            // The one-pixel shift happens after the fill, so it moves only the label and the
            // instrument tag, not the badge already drawn.
            accountTypeBackgroundBounds.X += 1;
            accountTypeBackgroundBounds.Y -= 1;

            Font boldFont = AppStyle.GetInstance().GetFont().GetAccountTypeBoldFont();
            int boldFontHeight = FontHelper.GetHeight(boldFont, accountType);
            Rectangle accountTypeDrawBounds = new Rectangle(accountTypeBackgroundBounds.X, accountTypeBackgroundBounds.Y + boldFontHeight, accountTypeBackgroundBounds.Width, accountTypeBackgroundBounds.Height);
            gr.DrawString(accountType, boldFont, accountTypeForegroundBrush, accountTypeDrawBounds, centeredFormat);

            if (isDrawInstrumentType)
            {
                // With a preferred type, the tag sits 3 px right of the shifted badge (X 51 in the
                // trace above, 28 wide), and the text starts 9 px after it, at 88. Without one,
                // the optional gap gives 56 + 31 = 87.
                if (account.PrefferedInstrumentType != InstrumentType.NoType)
                {
                    Rectangle instrumentTypeBounds = accountTypeBackgroundBounds;
                    instrumentTypeBounds.X = accountTypeBackgroundBounds.Right + 3;
                    instrumentTypeBounds.Y += 1;
                    instrumentTypeBounds.Width = 28;
                    InstrumentHelper.DrawInstrumentType(gr, instrumentTypeBounds, account.PrefferedInstrumentType, null, null);
                    instrumentTypeOffset = instrumentTypeBounds.Right + 9;
                }
                else if (isAddInstrumentTypeOffset)
                {
                    instrumentTypeOffset += 31;
                }
            }

            // The text area runs from the computed offset to bounds.Width measured from X 0.
            Rectangle traderDrawBounds = new Rectangle(instrumentTypeOffset, bounds.Y, bounds.Width - instrumentTypeOffset, bounds.Height);
            GraphicsExtensions.DrawString(gr, account.ToString(), font, isHovered ? activeTextBrush : textBrush, traderDrawBounds, leftFormat, 2);
        }

        /// <summary>
        /// Draws nothing when the item is not highlighted, which leaves the existing background in
        /// place.
        /// </summary>
        public static void DrawHoverBackground(Graphics gr, Rectangle bounds, bool isHovered)
        {
            if (isHovered)
            {
                gr.FillRectangle(activeBackgroundBrush, bounds);
            }
        }

        /// <summary>
        /// Example: a 39 px badge gives 8 + 39 + 9 + 1 = 57, or 88 with the 31 px instrument gap.
        /// The account text itself is not counted.
        /// </summary>
        public static int GetItemWidth(Graphics gr, Account account, bool isAddInstrumentTypeOffset)
        {
            int toolbarExchangeWidth = 8;
            string accountType = GetAccountTypeText(account);
            toolbarExchangeWidth += MeasureAccountTypeWidth(gr, accountType, AppStyle.GetInstance().GetFont().GetAccountTypeBoldFont()) + 9 + 1;
            if (isAddInstrumentTypeOffset)
            {
                toolbarExchangeWidth += 31;
            }

            return toolbarExchangeWidth;
        }
	}
}
