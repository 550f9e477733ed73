/*
 * Draws account menu entries as a rounded, colour-coded account-type badge followed by the
 * account's name, and supplies the width measurements menus need to size and align them. Brushes
 * and string formats are static and shared by every item. The static constructor creates the
 * formats, builds the brushes and hooks ApplyThemeColors to theme changes. The type labels stay
 * null until LoadAccountTypeLabels is called. GetMaxAccountTypeWidth yields a common badge width
 * that is passed to MeasureItemWidth, GetItemWidth and DrawAccountType, so names start at the same
 * x in every entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using Controls2;
using Core2;
using Rendering;
using Resources;
using GraphicsExtensions = App.Rendering.GraphicsExtensions;

namespace AccountMenu {
    partial class AccountTypeMenuItem : ToolStripMenuItem, IMeasurableMenuItem {
        private static StringFormat accountTypeFormat;
        private static StringFormat textFormat;

        private static SolidBrush demoBrush;
        private static SolidBrush liveBrush;
        private static SolidBrush contestBrush;
        private static SolidBrush challengeBrush;
        private static SolidBrush fundedBrush;
        private static SolidBrush accountTypeForeBrush;
        private static SolidBrush textBrush;
        private static SolidBrush activeTextBrush;
        private static SolidBrush activeBackBrush;

        private static string demoText;
        private static string liveText;
        private static string contestText;
        private static string challengeText;
        private static string fundedText;

        private Account itemAccount;
        private bool addInstrumentTypeOffset;
        private int accountTypeWidth;

        public AccountTypeMenuItem(Account account, bool isAddInstrumentTypeOffset, int maxAccountTypeWidth) {
            itemAccount = account;
            addInstrumentTypeOffset = isAddInstrumentTypeOffset;
            accountTypeWidth = maxAccountTypeWidth;
        }

        static AccountTypeMenuItem() {
            accountTypeFormat = new StringFormat() {
                FormatFlags = StringFormatFlags.NoWrap,
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };
            textFormat = new StringFormat() {
                FormatFlags = StringFormatFlags.NoWrap,
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
            };
            // Each theme change replaces the static brushes, so every item uses the new colours
            // the next time it paints.
            ThemeManager.Instance.AddThemeChangedHandler(new App.Runtime.RefreshCallback(ApplyThemeColors));
            ApplyThemeColors();
        }
       
        public static void ApplyThemeColors() {
            ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
            demoBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_DemoColor);
            liveBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_LiveColor);
            contestBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_ContestColor);
            challengeBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_ChallengeColor);
            fundedBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_FundedColor);
            accountTypeForeBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_AccountTypeForegroundColor);
            textBrush = BrushFactory.CreateSolidBrush(colors.DropdownMenu_TextColor);
            activeTextBrush = BrushFactory.CreateSolidBrush(colors.DropdownMenu_ActiveTextColor);
            activeBackBrush = BrushFactory.CreateSolidBrush(colors.DropdownMenu_ActiveItemBackColor);
        }

        /// <summary>
        /// Must run before any label is drawn or measured, because the static constructor does not
        /// set these fields and they stay null until then.
        /// </summary>
        public static void LoadAccountTypeLabels() {
            demoText = Charting.Localization2.Translate("panel.accounts.accountDetails.DemoOrLive.Demo");
            liveText = Charting.Localization2.Translate("panel.accounts.accountDetails.DemoOrLive.Live");
            contestText = Charting.Localization2.Translate("panel.accounts.accountDetails.DemoOrLive.Contest");
            challengeText = Charting.Localization2.Translate("panel.accounts.accountDetails.DemoOrLive.Challenge");
            fundedText = Charting.Localization2.Translate("panel.accounts.accountDetails.DemoOrLive.Funded");
        }

        public void DrawBackground(Graphics gr) {
            // Checked counts as hovered here, so the checked entry keeps its highlight.
            DrawHoverBackground(gr, ContentRectangle, Selected || Checked);
        }

        public void DrawText(Graphics gr) {
            DrawAccountType(gr, ContentRectangle, Font, itemAccount, addInstrumentTypeOffset, true, Selected || Checked, 8, accountTypeWidth);
        }

        public static string GetAccountTypeText(Account account) {
            // A null account, or any type outside the five handled values, falls back to the demo
            // label. GetAccountTypeBrush uses the same mapping, so label and colour always agree.
            if (account == null) return demoText;

            switch (account.Type) {
                case AccountSeal.Demo:
                    return demoText;
                case AccountSeal.Live:
                    return liveText;
                case AccountSeal.Contest:
                    return contestText;
                case AccountSeal.Funded:
                    return fundedText;
                case AccountSeal.Challenge:
                    return challengeText;
                default:
                    return demoText;
            }
        }

        public static int MeasureAccountTypeWidth(string accountType, Font accountTypeFont) {
            // Adds 4 px to the measured text and enforces a 35 px minimum, so a 20 px label gives
            // 35 and a 50 px label gives 54.
            int textWidth = TextRenderer.MeasureText(accountType, accountTypeFont).Width + 4;

            if (textWidth < 35) return 35;

            return textWidth;
        }

        public static SolidBrush GetAccountTypeBrush(Account account) {
            if (account == null) return demoBrush;

            switch (account.Type) {
                case AccountSeal.Demo:
                    return demoBrush;
                case AccountSeal.Live:
                    return liveBrush;
                case AccountSeal.Contest:
                    return contestBrush;
                case AccountSeal.Funded:
                    return fundedBrush;
                case AccountSeal.Challenge:
                    return challengeBrush;
                default:
                    return demoBrush;
            }
        }

        public static void DrawAccountType(Graphics gr, Rectangle bounds, Font font, Account account, bool isAddInstrumentTypeOffset, bool isDrawInstrumentType, bool isHovered, int leftPadding = 8, int maxAccountTypeWidth = 0) {
            string accountType = GetAccountTypeText(account);
            SolidBrush brush = GetAccountTypeBrush(account);

            // The badge's x is leftPadding alone, and its 13 px height starts 6 px above the
            // vertical middle of bounds. Its width is measured with the menu item font, not the
            // font argument, which is used only for the account name.
            var accountTypeRect = new Rectangle(leftPadding, (bounds.Y + bounds.Height / 2) - 6, MeasureAccountTypeWidth(accountType, AppContext2.Instance.GetFonts().GetMenuItemFont()), 13);

            // With a shared maximum, the name column begins after the widest badge, whatever this
            // badge's own width. For example, leftPadding 8 and maxAccountTypeWidth 40 give a
            // right edge of 48 and a contentX of 57.
            var accountTypeRectRight = maxAccountTypeWidth == 0 ? accountTypeRect.Right : accountTypeRect.Left + maxAccountTypeWidth;
            int contentX = accountTypeRectRight + 9;

            using (var path = AppHost.AppContext2.CreateRoundedPath(accountTypeRect, 9, AppHost.TextAnchor.All, true)) {
                // The shadow is drawn before the fill, so the badge body paints over it.
                AppContext2.DrawShadow(gr, accountTypeRect, 9, 1f);

                gr.FillPath(brush, path);
            }

            // The label rectangle is lifted 1 px and then shifted down by the offset
            // TextMetrics.GetTopOffset returns for this text and font.
            accountTypeRect.Y -= 1;

            var miniFont = AppContext2.Instance.GetFonts().GetMenuItemFont();
            var height = TextMetrics.GetTopOffset(miniFont, accountType);

            var td = new Rectangle(accountTypeRect.X, accountTypeRect.Y + height, accountTypeRect.Width, accountTypeRect.Height);
            gr.DrawString(accountType, miniFont, accountTypeForeBrush, td, accountTypeFormat);

            if (isDrawInstrumentType) {
                // A value of -1 skips the image. In that case the name is pushed right by 31 only
                // when the offset flag is set.
                if ((int)account.PrefferedInstrumentType != -1) {
                    var instrRect = accountTypeRect;

                    instrRect.X = accountTypeRectRight + 3;
                    instrRect.Y += 1;
                    instrRect.Width = 28;

                    Image instrumentBadge = App.Rendering.InstrumentImageCache.GetInstrumentTypeImage(account.PrefferedInstrumentType, false, App.Runtime.ScaleMode.UI);
                    if (instrumentBadge != null) { gr.DrawImage(instrumentBadge, instrRect); }

                    // The image sits at the right edge + 3 and is 28 wide, followed by a 9 px gap,
                    // so contentX becomes right + 40. The 31 px offset gives the same right + 9 +
                    // 31, so names line up whether or not an image is shown.
                    contentX = instrRect.Right + 9;
                } else if (isAddInstrumentTypeOffset) {
                    contentX += 31;
                }
            }

            // The width is taken from x = 0 rather than from bounds.X, so the name rectangle ends
            // at bounds.Width.
            var drawRect = new Rectangle(contentX, bounds.Y, bounds.Width - contentX, bounds.Height);

            GraphicsExtensions.DrawStringOffset(gr, account.ToString(), font, isHovered ? activeTextBrush : textBrush, drawRect, textFormat, 2);
        }

        public static void DrawHoverBackground(Graphics gr, Rectangle bounds, bool isHovered) {
            if (isHovered) {
                gr.FillRectangle(activeBackBrush, bounds);
            }
        }

        public static int GetItemWidth(bool isAddInstrumentTypeOffset, int maxAccountTypeWidth) {
            // This is the fixed part of MeasureItemWidth without the name text: 8 px left padding,
            // the badge width, a 9 px gap and 1 more px. A maxAccountTypeWidth of 40 gives 58, or
            // 89 with the 31 px offset.
            int menuWidth = 8 + maxAccountTypeWidth + 9 + 1;

            return isAddInstrumentTypeOffset ? menuWidth + 31 : menuWidth;
        }

        public static int GetMaxAccountTypeWidth(List<Account> accounts) {
            // Starts at 0, so an empty list returns 0, which DrawAccountType treats as having no
            // shared badge width.
            int maxTypeWidth = 0;

            foreach (var acc in accounts) {
                int width = MeasureAccountTypeWidth(GetAccountTypeText(acc), AppContext2.Instance.GetFonts().GetMenuItemFont());

                maxTypeWidth = Math.Max(maxTypeWidth, width);
            }

            return maxTypeWidth;
        }

        public static int GetMaxItemWidth(List<Account> accounts, Font font, bool isAddInstrumentTypeOffset, int maxAccountTypeWidth) {
            // Returns 0 for an empty list. Each account is measured with the same badge width and
            // offset flag, so only the name text varies.
            int maxWidth = 0;

            foreach (var acc in accounts) {
                int width = MeasureItemWidth(acc, font, isAddInstrumentTypeOffset, maxAccountTypeWidth);

                maxWidth = Math.Max(maxWidth, width);
            }

            return maxWidth;
        }

        public static int MeasureItemWidth(Account account, Font font, bool isAddInstrumentTypeOffset, int maxAccountTypeWidth) {
            int fixedWidth = 8 + maxAccountTypeWidth + 9 + 1;

            if (isAddInstrumentTypeOffset)
                fixedWidth += 31;

            // The name is measured with the font argument, the same font DrawAccountType uses to
            // draw it.
            var txtSize = TextRenderer.MeasureText(account.ToString(), font);

            return fixedWidth + txtSize.Width;
        }
    }
}
