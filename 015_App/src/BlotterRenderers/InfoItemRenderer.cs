using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Accounts;
using AccountInfoBarGroup = Trading.Orders.AccountInfoBarGroup;
using AccountInfoBarItem = Trading.Orders.AccountInfoBarItem;
using ClockInfoBarGroup = Trading.Orders.ClockInfoBarGroup;
using ClockInfoBarItem = Trading.Orders.ClockInfoBarItem;
using SymbolInfoBarGroup = Trading.Orders.SymbolInfoBarGroup;
using SymbolInfoBarItem = Trading.Orders.SymbolInfoBarItem;
using InfoBarItem = Trading.Orders.InfoBarGroup;

namespace BlotterRenderers
{
    /// <summary>
    /// One item of the info bar as the renderer list lays it out: where it is drawn (Bounds: the list sets
    /// its left edge and height, UpdateSize its width), whether it takes a place at all (ItemWidth, 0 for
    /// an item with nothing to show), and its drawing, theme and disposal. CreateRenderer makes the item
    /// for one group of the info bar's settings; a group it cannot draw gives null (the list skips it).
    /// </summary>
    public abstract class InfoItemRenderer : IDisposable
    {
        public Rectangle Bounds { get; set; }

        /// <summary>The width the item takes; 0 when it shows nothing (a hidden group, no entry selected).</summary>
        public abstract int ItemWidth { get; }

        public abstract void Draw(Graphics gr);

        public abstract void ThemeChanged();

        /// <summary>Measures the item with the graphics it is drawn on and sets Bounds' width.</summary>
        public abstract void UpdateSize(Graphics gr);

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The renderer of one settings group, laying out one entry renderer per shown entry: the clock group
        /// a caption and time per selected time zone, the symbol group a symbol with the group's columns per
        /// symbol, the account group the chosen values of each of its accounts (the default account when it
        /// names none) in its asset (the account's default asset when it names none).
        /// </summary>
        public static InfoItemRenderer CreateRenderer(InfoBarItem settings)
        {
            if (settings is ClockInfoBarGroup clocks)
            {
                return new GroupRenderer<ClockInfoBarItem>(clocks, clocks.Items.OfType<ClockInfoBarItem>().Where(i => i.Selected)
                    .Select(i => (DataRenderer<ClockInfoBarItem>)new TimedTextRenderer(i)));
            }
            if (settings is SymbolInfoBarGroup symbols)
            {
                return new GroupRenderer<SymbolInfoBarItem>(symbols, symbols.Items.OfType<SymbolInfoBarItem>().Where(i => i.Instrument != null)
                    .Select(i => (DataRenderer<SymbolInfoBarItem>)new ColumnRowRenderer(i, symbols)));
            }
            if (settings is AccountInfoBarGroup accounts)
            {
                List<AccountInfoBarItem> values = accounts.Items.OfType<AccountInfoBarItem>().ToList();
                List<string> logins = accounts.Accounts != null && accounts.Accounts.Count > 0
                    ? accounts.Accounts
                    : new List<string> { com.TalnoNor.Trading.util.Utils.CurrentAccountLogin };
                List<AccountRow> rows = new List<AccountRow>();
                List<DataRenderer<AccountRow>> renderers = new List<DataRenderer<AccountRow>>();
                foreach (string login in logins)
                {
                    com.TalnoNor.Trading.cache.Account account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(login);
                    if (account == null || values.Count == 0)
                    {
                        continue;
                    }
                    com.TalnoNor.Trading.cache.AssetBalance balance = (accounts.Asset != null ? account.GetAssetBalanceByName(accounts.Asset) : null) ?? account.assetBalanceDefault;
                    AccountRow row = new AccountRow(account, Charting.AppContext.Instance.GetSettings(), balance, balance.Asset);
                    rows.Add(row);
                    renderers.Add(new SelectedItemsRenderer(row, values, logins.Count > 1));
                }
                return new GroupRenderer<AccountRow>(accounts, renderers, rows);
            }
            return null;
        }

        /// <summary>The entries of one group side by side, each drawn by its entry renderer.</summary>
        private sealed class GroupRenderer<TData> : InfoItemRenderer
        {
            private const int Gap = 2;

            private readonly InfoBarItem group;

            private readonly List<DataRenderer<TData>> entries;

            /// <summary>What the group made for its entries to show (the account rows), disposed with it.</summary>
            private readonly IEnumerable<IDisposable> owned;

            public GroupRenderer(InfoBarItem group, IEnumerable<DataRenderer<TData>> entries, IEnumerable<IDisposable> owned = null)
            {
                this.group = group;
                this.entries = entries.ToList();
                this.owned = owned ?? Enumerable.Empty<IDisposable>();
            }

            public override int ItemWidth
            {
                get
                {
                    if (!group.Visible || entries.Count == 0)
                    {
                        return 0;
                    }
                    // Not measured yet: a place is still taken, so the list measures it.
                    return Math.Max(Bounds.Width, 1);
                }
            }

            public override void Draw(Graphics gr)
            {
                foreach (DataRenderer<TData> entry in entries)
                {
                    entry.Draw(gr);
                }
            }

            public override void ThemeChanged()
            {
                foreach (DataRenderer<TData> entry in entries)
                {
                    entry.ThemeChanged();
                }
            }

            public override void UpdateSize(Graphics gr)
            {
                int x = Bounds.X;
                foreach (DataRenderer<TData> entry in entries)
                {
                    entry.Bounds = new Rectangle(x, Bounds.Y, 0, Bounds.Height);
                    entry.UpdateSize(gr);
                    x += entry.Bounds.Width + Gap;
                }
                int width = entries.Count == 0 ? 0 : x - Bounds.X - Gap;
                Bounds = new Rectangle(Bounds.X, Bounds.Y, width, Bounds.Height);
            }

            public override void Dispose()
            {
                foreach (DataRenderer<TData> entry in entries)
                {
                    (entry as IDisposable)?.Dispose();
                }
                foreach (IDisposable item in owned)
                {
                    item.Dispose();
                }
            }
        }
    }
}
