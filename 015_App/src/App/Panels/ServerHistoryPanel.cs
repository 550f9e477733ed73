/*
 * Shows a given list of history entries in a grid. The constructor looks at the first entry to
 * choose a bar, quote or trade row model and records that choice in wvp and wvq. populate then
 * reads those fields to cast every entry the same way, adds a row for it, and paints invalid rows
 * red.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AccountSelection;
using Parties;
using QuickTableControls;
using QuickTables;

namespace App.Panels
{
	[Controls2.ScreenNameAttribute("ViewServerHistoryPanel")]
	internal partial class ServerHistoryPanel : ApplicationPanelBase
	{
		public ServerHistoryPanel(List<HistoryEntry> history)
			: base(global::Charting.AppContext.Instance)
		{
			wvo = history;
			ITableItem gridItem = null;
			if (history.Count > 0)
			{
				HistoryEntry first = history[0];
				if (!(first is QuoteHistoryEntry))
				{
					gridItem = new BarTableModel();
					wvp = 1;
				}
				else
				{
					wvp = 0;
					// A quote entry whose first two data values are equal is treated as trade
					// history (wvq 4); otherwise it is bid/ask quotes (wvq 1).
					bool flag = first.GetData(0) == first.GetData(1);
					wvq = (flag ? 4 : 1);
					gridItem = ((!flag) ? ((ITableItem)new QuoteTableModel()) : ((ITableItem)new TradeTableModel()));
				}
			}
			else
			{
				// An empty list still gets a bar model, and populate then has nothing to add.
				gridItem = new BarTableModel();
			}
			PositionStore = new QuickTable();
			PositionStore.BindTable(gridItem, this);
			PositionStore.Dock = DockStyle.Fill;
			PositionStore.qjw = true;
			PositionStore.qdv = true;
			PositionStore.qkx = true;
			PositionStore.AmountText = SetAmountText;
			base.Controls.Add(PositionStore);
		}

		public override string PanelHeader
		{
			get
			{
				return "View History";
			}
		}

		public override string ToString()
		{
			return "NAME_VIEW_SERVER_HISTORY_PANEL";
		}

		public override void populate()
		{
			base.populate();
			foreach (HistoryEntry item in wvo)
			{
				TableRow row = null;
				// wvp 0 with wvq 1 gives quote rows, wvp 0 with wvq 4 gives trade rows, and
				// anything else gives bar rows. Every entry is cast to the kind chosen from the
				// first one.
				row = ((wvp != 0 || wvq != 1) ? ((wvp == 0 && wvq == 4) ? PositionStore.GetOrCreateRow(new TradeTableModel(((TradeHistoryEntry)item).ToTradeData())) : PositionStore.GetOrCreateRow(new BarTableModel(((BarHistoryEntry)item).ToBarData()))) : PositionStore.GetOrCreateRow(new QuoteTableModel(((QuoteHistoryEntry)item).ToQuoteData())));
				if (!item.IsValid && row != null)
				{
					row.BackColor = Color.Red;
				}
			}
		}
	}
}
