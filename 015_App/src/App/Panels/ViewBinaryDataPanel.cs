/*
 * Lets the user pick an instrument, a period (ticks, minutes or days), a history type and a date
 * range, then loads that history from the cache store into a grid. The period combo rebuilds the
 * history-type combo whenever it changes. The GET handler reads both combos to choose a quote,
 * trade or bar row model, cast the loaded entries to match it, and write a summary into the label.
 * populate resets the symbol lookup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuickTableControls;
using QuickTables;

namespace App.Panels
{
	[Controls2.ScreenNameAttribute("ViewBinaryDataBasePanel")]
	internal partial class ViewBinaryDataPanel : ApplicationPanelBase
	{
		public ViewBinaryDataPanel(global::Charting.AppContext app)
			: base(app)
		{
			PositionStore = new QuickTable();
			PositionStore.BindTable(new QuoteTableModel(), this);
			PositionStore.Dock = DockStyle.Fill;
			PositionStore.qjw = true;
			PositionStore.qdv = true;
			PositionStore.qkx = true;
			base.Controls.Add(PositionStore);
			ShowToolBar = true;
			Panel panel = new Panel
			{
				Dock = DockStyle.Top,
				Height = 30,
				Visible = true
			};
			// The top bar's controls sit left to right at x = 0 (symbol), 100 (period), 180
			// (type), 260 (range), 660 (button) and 760 (summary).
			wvf = new AccountLookup.AdvancedSymbolLookup(global::Charting.UserSession.Current, TradeHistory.SubscriptionFlags.ScrollableComboBox, null);
			wvf.Size = new Size(150, 30);
			wvf.Location = new Point(0, 0);
			wvf.TabStop = false;
			wvg = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
			wvg.Size = new Size(80, 30);
			wvg.Location = new Point(180, 0);
			wvh = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
			wvh.Size = new Size(80, 30);
			wvh.Location = new Point(100, 0);
			wvh.Items.AddRange(new List<com.TalnoNor.Trading.util.Utils.ComboItem>
			{
				new com.TalnoNor.Trading.util.Utils.ComboItem("Ticks", 0),
				new com.TalnoNor.Trading.util.Utils.ComboItem("Minutes", 1),
				new com.TalnoNor.Trading.util.Utils.ComboItem("Days", 1440)
			}.ToArray());
			// The handler is attached before the index is set, so setting index 0 fills the type
			// combo and gives it a selection before GET can read it.
			wvh.SelectedIndexChanged += OnPeriodChanged;
			wvh.SelectedIndex = 0;
			DateTime now = com.TalnoNor.Trading.util.Utils.ServerTime;
			wvi = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedDateTimePicker(true);
			wvi.Bounds = new Rectangle(260, 0, 400, 25);
			wvi.DateTimePickerType = com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType.DateTimePickerDay;
			// DateTime.MinValue is year 1, so the allowed range runs from year 1951 to year 2031.
			wvi.MinDate = DateTime.MinValue.AddYears(1950);
			wvi.MaxDate = DateTime.MinValue.AddYears(2030);
			wvi.Format = DateTimePickerFormat.Custom;
			wvi.CustomFormat = "dd.MM.yyyy HH:mm:ss";
			// The default range is the whole current server day, from 00:00:00 to 23:59:59.
			wvi.Value = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
			wvi.ToValue = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
			com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton advancedButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			advancedButton.Location = new Point(660, 0);
			advancedButton.Size = new Size(100, 25);
			advancedButton.Text = "GET";
			advancedButton.Click += OnGetClick;
			wvj = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			wvj.AutoSize = true;
			wvj.Location = new Point(760, 3);
			wvj.Height = 25;
			wvj.TextAlign = ContentAlignment.BottomLeft;
			panel.Controls.Add(wvf);
			panel.Controls.Add(wvh);
			panel.Controls.Add(wvg);
			panel.Controls.Add(wvi);
			panel.Controls.Add(advancedButton);
			panel.Controls.Add(wvj);
			Controls.Add(panel);
		}

		private void OnGetClick(object sender, EventArgs e)
		{
			global::Trading.Orders.IInstrument instrument = wvf.SelectedInstrument;
			// Without a selected instrument nothing is requested and the grid stays as it was.
			if (instrument == null)
			{
				return;
			}
			int period = (int)((com.TalnoNor.Trading.util.Utils.ComboItem)wvh.SelectedItem).value;
			int historyType = (int)((com.TalnoNor.Trading.util.Utils.ComboItem)wvg.SelectedItem).value;
			// Ticks with type 1 get quote rows, ticks with type 4 get trade rows, and every minute
			// or day period gets bar rows.
			if (period == 0 && historyType == 1)
			{
				PositionStore.BindTable(new QuoteTableModel(), this);
			}
			else if (period == 0 && historyType == 4)
			{
				PositionStore.BindTable(new TradeTableModel(), this);
			}
			else
			{
				PositionStore.BindTable(new BarTableModel(), this);
			}
			Parties.HistoryQuery request = new Parties.HistoryQuery();
			request.SetInstrument(instrument);
			request.Options = new Parties.TimeFrame(period, historyType);
			request.StartTicks = wvi.Value.Ticks;
			request.EndTicks = wvi.ToValue.Ticks;
			// Each entry is cast by the same rule used to pick the model, so the loaded records
			// must be of that kind.
			foreach (Parties.HistoryEntry item in TradeHistory.ConnectionManager.CacheStore.LoadHistory(request).Records)
			{
				if (period == 0 && historyType == 1)
				{
					PositionStore.GetOrCreateRow(new QuoteTableModel(((Parties.QuoteHistoryEntry)item).ToQuoteData()));
				}
				else if (period == 0 && historyType == 4)
				{
					PositionStore.GetOrCreateRow(new TradeTableModel(((Parties.TradeHistoryEntry)item).ToTradeData()));
				}
				else
				{
					PositionStore.GetOrCreateRow(new BarTableModel(((Parties.BarHistoryEntry)item).ToBarData()));
				}
			}
			string periodName = GetPeriodName(period);
			string historyTypeName = GetHistoryTypeName(period, historyType);
			// Count reports the grid's row count after loading.
			wvj.Text = "Symbol: " + instrument.DisplayName + "; Period: " + periodName + "; History type: " + historyTypeName + "; " + $"Range: {wvi.Value} - {wvi.ToValue}; " + $"Count: {PositionStore.RowCount};  ";
		}

		private void OnPeriodChanged(object sender, EventArgs e)
		{
			// Keeps the current history type across the rebuild, using 1 when nothing is selected
			// yet. For example, switching to Ticks while "Ask" (1000) is selected finds no match
			// and falls back to index 0, "Bid/Ask".
			int previousType = ((int?)((com.TalnoNor.Trading.util.Utils.ComboItem)wvg.SelectedItem)?.value).GetValueOrDefault(1);
			wvg.Items.Clear();
			// Ticks offer combined bid/ask quotes or trades, while bar periods split Bid (1) from
			// Ask (1000).
			if ((int)((com.TalnoNor.Trading.util.Utils.ComboItem)wvh.SelectedItem).value == 0)
			{
				wvg.Items.AddRange(new List<com.TalnoNor.Trading.util.Utils.ComboItem>
				{
					new com.TalnoNor.Trading.util.Utils.ComboItem("Bid/Ask", 1),
					new com.TalnoNor.Trading.util.Utils.ComboItem("Trades", 4)
				}.ToArray());
			}
			else
			{
				wvg.Items.AddRange(new List<com.TalnoNor.Trading.util.Utils.ComboItem>
				{
					new com.TalnoNor.Trading.util.Utils.ComboItem("Bid", 1),
					new com.TalnoNor.Trading.util.Utils.ComboItem("Ask", 1000),
					new com.TalnoNor.Trading.util.Utils.ComboItem("Trades", 4)
				}.ToArray());
			}
			int selectedIndex = 0;
			for (int i = 0; i < wvg.Items.Count; i++)
			{
				if ((int)((com.TalnoNor.Trading.util.Utils.ComboItem)wvg.Items[i]).value == previousType)
				{
					selectedIndex = i;
					break;
				}
			}
			wvg.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// Any period other than 0 or 1, such as 1440, is named "Day".
		/// </summary>
		private string GetPeriodName(int period)
		{
			if (period == 0)
			{
				return "Ticks";
			}
			if (period == 1)
			{
				return "Min";
			}
			return "Day";
		}

		/// <summary>
		/// Type 1 means "Bid/Ask" for ticks and "Bid" for bar periods, 1000 is "Ask", and any other
		/// value is "Trade".
		/// </summary>
		private string GetHistoryTypeName(int period, int historyType)
		{
			if (period == 0 && historyType == 1)
			{
				return "Bid/Ask";
			}
			if (period != 0 && historyType == 1)
			{
				return "Bid";
			}
			if (historyType == 1000)
			{
				return "Ask";
			}
			return "Trade";
		}

		public override string PanelHeader
		{
			get
			{
				return "View Binary DB";
			}
		}

		public override string ToString()
		{
			return "NAME_VIEW_BINARY_DB_PANEL";
		}

		public override void populate()
		{
			base.populate();
			wvf.ResetLookup(null, false);
		}
	}
}
