using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;
using OrderTypes;
using TradeHistory;
using QuickTable = QuickTableControls.QuickTable;
using Account = com.TalnoNor.Trading.cache.Account;
using ApplicationHost = Charting.UserSession;
using PlacedFrom = Charting.ActiveTradeManager.PlacedFrom;

namespace App.Panels
{
    /// <summary>
    /// The close-all dialog's content (Screens.ClosePositionsForm): a table of the session's open positions - or of its
    /// working orders - one CloseAllPositionRow each, all marked; the selection the dialog was opened with, when there is
    /// one, instead of everything. The accounts and instruments it is opened for narrow the table. The action button closes
    /// the marked positions (each at market, as the positions panel does) or cancels the marked orders, each only when the
    /// trading rules allow it, and the dialog is told to close (OnClose); the other button only closes it.
    /// </summary>
    public partial class CloseAllPositionsPanel
    {
        private readonly ApplicationHost session;
        private readonly bool ordersMode;
        private readonly List<PositionBase> selection;
        private readonly List<KeyValuePair<CloseAllPositionRow, PositionBase>> shownRows = new List<KeyValuePair<CloseAllPositionRow, PositionBase>>();
        private List<Account> accountFilter;
        private List<InstrumentDescription> instrumentFilter;
        private QuickTable table;
        private Panel buttonsPanel;
        private AdvancedButton actionButton;
        private AdvancedButton cancelButton;

        /// <summary>The dialog is to close (after the action, or on the cancel button).</summary>
        public event EventHandler OnClose;

        public CloseAllPositionsPanel(ApplicationHost session, bool orders, List<PositionBase> selectedItems)
        {
            this.session = session;
            ordersMode = orders;
            selection = selectedItems;
            listeners = new List<IItemListener>();

            actionButton = new AdvancedButton
            {
                Style = AdvancedButtonStyle.Blue,
                Size = new Size(120, 25),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Text = global::Charting.Localization2.Translate(orders ? "screen.CloseAllPosition.cancelOrder" : "screen.CloseAllPosition.closePosition")
            };
            cancelButton = new AdvancedButton
            {
                Style = AdvancedButtonStyle.Standard,
                Size = new Size(98, 25),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Text = global::Charting.Localization2.Translate("general.messageBox.cancel")
            };
            buttonsPanel = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            buttonsPanel.Controls.Add(actionButton);
            buttonsPanel.Controls.Add(cancelButton);
            buttonsPanel.Resize += (sender, e) => PlaceButtons();
            actionButton.Click += OnActionClicked;
            cancelButton.Click += (sender, e) => OnClose?.Invoke(this, EventArgs.Empty);

            table = new QuickTable { Dock = DockStyle.Fill };
            // A row on no item only sets the table's columns up (as the mutual closing form does).
            table.BindTable(new CloseAllPositionRow(null, global::Charting.AppContext.Instance.GetSettings(), true, orders), null);

            Controls.Add(table);
            Controls.Add(buttonsPanel);
            PlaceButtons();
            FillTable();
        }

        /// <summary>Only the positions / orders of these accounts are listed (null or empty: all).</summary>
        public void SetAccounts(List<Account> accounts)
        {
            accountFilter = accounts;
            FillTable();
        }

        /// <summary>Only the positions / orders on these instruments are listed (null or empty: all).</summary>
        public void SetInstruments(List<InstrumentDescription> instruments)
        {
            instrumentFilter = instruments;
            FillTable();
        }

        public void ApplyTheme()
        {
            com.TalnoNor.Trading.ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
            BackColor = buttonsPanel.BackColor = colors.Window_BackgroundColor;
            table.ThemeChanged();
        }

        private void PlaceButtons()
        {
            int top = (buttonsPanel.Height - cancelButton.Height) / 2;
            cancelButton.Location = new Point(buttonsPanel.Width - cancelButton.Width - 8, top);
            actionButton.Location = new Point(cancelButton.Left - actionButton.Width - 6, top);
        }

        /// <summary>The items the table may list: the dialog's selection, else every connection's open positions or working orders.</summary>
        private List<PositionBase> CollectItems()
        {
            if (selection != null)
            {
                return new List<PositionBase>(selection);
            }
            var items = new List<PositionBase>();
            if (session == null)
            {
                return items;
            }
            foreach (DataCache2 cache in session.GetDataCaches())
            {
                IOrderBook book = cache?.OpenOrdersCache;
                if (book == null)
                {
                    continue;
                }
                if (ordersMode)
                {
                    items.AddRange(book.GetOrders(false));
                }
                else
                {
                    items.AddRange(book.ActivePositions);
                }
            }
            return items;
        }

        private bool IsListed(PositionBase item)
        {
            if (item == null)
            {
                return false;
            }
            if (accountFilter != null && accountFilter.Count > 0 && !accountFilter.Contains(item.GetAccount()))
            {
                return false;
            }
            if (instrumentFilter != null && instrumentFilter.Count > 0)
            {
                InstrumentDescription description = item.GetInstrument()?.InstrumentDescription;
                if (description == null || !instrumentFilter.Contains(description))
                {
                    return false;
                }
            }
            return true;
        }

        private void FillTable()
        {
            ClearRows();
            foreach (PositionBase item in CollectItems())
            {
                if (!IsListed(item))
                {
                    continue;
                }
                var row = new CloseAllPositionRow(item, global::Charting.AppContext.Instance.GetSettings(), true, ordersMode);
                shownRows.Add(new KeyValuePair<CloseAllPositionRow, PositionBase>(row, item));
                table.GetOrCreateRow(row);
            }
            actionButton.Enabled = shownRows.Count > 0;
        }

        private void ClearRows()
        {
            table.ResetRows();
            foreach (KeyValuePair<CloseAllPositionRow, PositionBase> shown in shownRows)
            {
                shown.Key.Dispose();
            }
            shownRows.Clear();
        }

        private void OnActionClicked(object sender, EventArgs e)
        {
            var marked = new List<PositionBase>();
            foreach (KeyValuePair<CloseAllPositionRow, PositionBase> shown in shownRows)
            {
                if (shown.Key.CheckedState == CheckState.Checked)
                {
                    marked.Add(shown.Value);
                }
            }
            if (ordersMode)
            {
                CancelOrders(marked, PlacedFrom.CLOSE_ALL_ORDERS);
            }
            else
            {
                ClosePositions(marked, PlacedFrom.CLOSE_ALL_POSITIONS);
            }
            OnClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The same close (or cancel) of given items for the other screens (the scalper closes its current position
        /// through it): positions or orders in the list, marked as placed from that screen.
        /// </summary>
        public static void ClosePositions(bool orders, System.Collections.ArrayList items, com.TalnoNor.Trading.util.PlacedFrom placedFrom)
        {
            if (items == null)
            {
                return;
            }
            var list = new List<PositionBase>();
            foreach (object item in items)
            {
                PositionBase positionOrOrder = item as PositionBase;
                if (positionOrOrder != null)
                {
                    list.Add(positionOrOrder);
                }
            }
            if (orders)
            {
                CancelOrders(list, (PlacedFrom)(int)placedFrom);
            }
            else
            {
                ClosePositions(list, (PlacedFrom)(int)placedFrom);
            }
        }

        /// <summary>Each position the rules let close is closed at market, on a worker thread (as the positions panel sends it).</summary>
        private static void ClosePositions(List<PositionBase> items, PlacedFrom placedFrom)
        {
            var positions = new List<Position2>();
            foreach (PositionBase item in items)
            {
                Position2 position = item as Position2;
                if (position != null && position.DataCache != null && TradeAllowance.CheckPositionClose(position).IsAllowed)
                {
                    positions.Add(position);
                }
            }
            if (positions.Count == 0)
            {
                return;
            }
            Task.Run(() =>
            {
                foreach (Position2 position in positions)
                {
                    position.DataCache.ConnectionManager.ClosePositionOnVendor(Indicators.OrderExecutor.CreateClosePositionMessage(position, placedFrom));
                }
            });
        }

        /// <summary>The orders the rules let cancel are cancelled, one request list per connection.</summary>
        private static void CancelOrders(List<PositionBase> items, PlacedFrom placedFrom)
        {
            var idsByCache = new Dictionary<DataCache2, List<string>>();
            foreach (PositionBase item in items)
            {
                ProtectiveOrder order = item as ProtectiveOrder;
                if (order == null || order.DataCache == null || !TradeAllowance.CheckOrderCancel(order).IsAllowed)
                {
                    continue;
                }
                List<string> ids;
                if (!idsByCache.TryGetValue(order.DataCache, out ids))
                {
                    ids = new List<string>();
                    idsByCache[order.DataCache] = ids;
                }
                ids.Add(order.GetId());
            }
            foreach (KeyValuePair<DataCache2, List<string>> pair in idsByCache)
            {
                pair.Key.ConnectionManager.CancelOrderList(pair.Value, null, null, placedFrom);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearRows();
            }
            base.Dispose(disposing);
        }
    }
}
