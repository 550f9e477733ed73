/*
 * A checkable account entry for a menu. It keeps its own checked state, paints through the shared
 * AccountTypeMenuItem drawing routines and reports a fixed-height size.
 */
using System;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using Controls2;
using Core2;
using ChartActionMenuItem = App.Panels.ChartActionMenuItem;

namespace AccountMenu {
    class AccountCheckItem : ChartActionMenuItem, IMeasurableMenuItem {
        private Account itemAccount;
        private bool addInstrumentTypeOffset;
        private int accountTypeWidth;
        private int preferredWidth;

        /// <summary>The account the item stands for.</summary>
        public Account Account => itemAccount;

        public AccountCheckItem(Account account, bool isAddInstrumentTypeOffset, int maxAccountTypeWidth, int itemWidth) : base(string.Empty) {
            itemAccount = account;
            addInstrumentTypeOffset = isAddInstrumentTypeOffset;
            CheckOnClick = true;
            accountTypeWidth = maxAccountTypeWidth;
            preferredWidth = itemWidth;
        }

        public void DrawBackground(Graphics gr) {
            // Unlike AccountTypeMenuItem, only Selected turns on the highlight, so a checked item
            // that is not hovered gets no background fill.
            AccountTypeMenuItem.DrawHoverBackground(gr, ContentRectangle, Selected);
        }

        public void DrawText(Graphics gr) {
            Rectangle r = new Rectangle(ContentRectangle.X, ContentRectangle.Y, ContentRectangle.Width, ContentRectangle.Height);
            AccountTypeMenuItem.DrawAccountType(gr, r, Font, itemAccount, addInstrumentTypeOffset, true, Selected, 28, accountTypeWidth);
        }

        public override Size GetPreferredSize(Size constrainingSize) {
            int menuWidth = 198;
            // The constraint is ignored. Width is the larger of itemWidth and 198, and height is
            // always 25, so an itemWidth of 150 still yields 198 by 25.
            return new Size(Math.Max(preferredWidth, menuWidth), 25);
        }

        protected override void OnClick(EventArgs e) {
            Checked = !Checked;
        }
    }
}
