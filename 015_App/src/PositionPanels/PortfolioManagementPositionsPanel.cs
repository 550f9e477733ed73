/*
 * Provides a positions table with a row type that adds two weight columns and a panel that filters
 * positions by the selected account or group. The row reads the actual weight from the
 * position-share data and the target weight from the target allocations, and shows N/A when either
 * is missing. The panel subscribes to target-allocation changes, which only mark it dirty; the
 * next RecalculateTotal refreshes all rows once. Changing the selection repopulates through the
 * filtered GetPositionList, and new positions outside the filter are dropped as they arrive.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PmGroup = PortfolioGroups.AccountGroup;

namespace PositionPanels
{
	partial class PositionItem : Accounts.PositionRow
	{
		public PositionItem(OrderTypes.Position2 pos, SessionSettings sessionSettings) :
			base(pos, sessionSettings)
		{
		}


		public override AccountSelection.ColumnParams GetColumnParams(int i)
		{
			// Columns 51 and 52 come from this class's own template array and are forced visible
			// there; all others come from the base row. Setting Hidden changes the shared static
			// template, so it holds for every row.
			var r = ColumnTemplates[i];
			switch (i)
			{
				case 51:
					{
						r.Hidden = false;
						break;
					}
				case 52:
					{
						r.Hidden = false;
						break;
					}
				default: 
					return base.GetColumnParams(i);
			}
			return r;
		}

		public override string getColumnLabel(int column, out object o)
		{
			switch (column)
			{
				case 51:
					o = getValue(column);
					// o receives getValue's number while the returned string is the formatted
					// percentage.
					return FormatPercent(GetActualWeight());
				case 52:
					o = getValue(column);
					return FormatPercent(GetTargetWeight());
				default:
					return base.getColumnLabel(column, out o);
			}
		}

		public override object getValue(int column)
		{
			switch (column)
			{
				case 51:
					// A NaN weight (missing) is replaced by the default 0 (ValueOrDefault), so a
					// missing weight shows as N/A but sorts as 0.
					return Utils.ValueOrDefault(GetActualWeight(), 0d);
				case 52:
					return Utils.ValueOrDefault(GetTargetWeight(), 0d);
				default:
					return base.getValue(column);
			}
		}

		private double GetActualWeight()
		{
			// Any null along the chain, or no share entry for this instrument and account, yields
			// NaN, which FormatPercent shows as N/A.
			var px = Position?.GetDataCache()?.DepthCache.GetPositionShare(Position?.GetInstrument(), Position?.GetAccount());
			if (px == null)
				return double.NaN;

			return px.Amount;
		}

		private double GetTargetWeight()
		{
			var position = Position;
			if (position == null)
				return double.NaN;

			var api = position?.GetDataCache()?.DepthCache.GetTargetAllocations().GetInstrumentMetrics(position?.GetInstrument(), position?.GetAccount())?.Weight;
			if (api == null)
				return double.NaN;

			return api.Value;
		}

		public static string FormatPercent(double val)
		{
			if (double.IsNaN(val))
				return Charting.Localization2.Translate("general.N_A");

			// The value is printed as stored, not multiplied by 100: 12.3 becomes "12.30%" and
			// 0.25 becomes "0.25%"; N2 also uses the current culture's separators.
			return string.Format("{0}%", val.ToString("N2"));
		}

		static PositionItem()
		{
			// Built once per type by calling Clone on each base column and collecting the results
			// into an array of its own, which GetColumnParams then edits.
			ColumnTemplates = Accounts.PositionRow.columns.Select(p => (AccountSelection.ColumnParams)p.Clone()).ToArray();
		}
	}
	partial class PositionsPanel : Positions.PositionsPanel
	{
		protected override bool IsAsyncPopulate
		{
			get
			{
				return false;
			}
		}

		public PositionsPanel(Charting.AppContext application, bool satelite) : base(application, satelite)
		{
			TopLevel = false;
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			ShowToolBar = false;
			ShowStatusBar = false;
			this.isResizable = false;
			this.IsInitialized = false;
			base.Visible = true;
			this.isEmbedded = true;
			this.HasHeader = true;
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.hideHeaderButtons = true;
			this.showGroupingRow = false;
			this.showGroupsPanel = false;
			this.showAccountsHeader = false;
			this.showCaption = false;
			base.Width = 300;

			ApplyDefaultColumns();

			global::Charting.UserSession.Current.DCache.DepthCache.GetTargetAllocations().Subscribe(new Action(OnTargetAllocationsChanged));
		}

		private void OnTargetAllocationsChanged()
		{
			// Only a flag is set here, so several notifications before the next RecalculateTotal
			// lead to a single table refresh.
			needsRecalculate = true;
		}
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

			if (needsRecalculate == false)
				return;

			needsRecalculate = false;

			positionsTable.UpdateAllItems(false);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			ApplyDefaultColumns();
		}

		private void ApplyDefaultColumns()
		{
			// Listed columns become visible with DisplayIndex equal to their position in this
			// array, so column 51 gets index 8 and column 52 index 9; every other column is
			// hidden, and columns 51 and 52 also have Hidden cleared.
			int[] array = new int[10]
			{
			  0,
			  7,
			  2,
			  3,
			  9,
			  24,
			  1,
			  48,
			  51,
				52
			};

			for (int i = 0; i < positionsTable.tableColumns.Count; i++)
			{
				if (array.Contains(i))
				{
					if (i == 51 || i == 52)
						positionsTable.tableColumns[i].Hidden = false;
					positionsTable.tableColumns[i].DisplayIndex = Array.FindIndex(array, (int w) => w == i);
					positionsTable.tableColumns[i].Visible = true;
				}
				else
				{
					positionsTable.tableColumns[i].Visible = false;
				}
			}
			positionsTable.ApplyColumnLayout();
			positionsTable.RequestRepaint();
		}

		/// <summary>
		/// Выбранная групп
		/// </summary>
		internal void SetSelectedGroup(PmGroup group)
		{
			// Setting the same group again does nothing, so repeated selection events do not
			// trigger a full repopulate.
			if (group == selectedGroup)
				return;

			selectedGroup = group;

			populate();
		}

		/// <summary>
		/// Выбранный счет
		/// </summary>
		internal void SetSelectedAccount(Account acc)
		{
			if (acc == selectedAccount)
				return;

			selectedAccount = acc;

			populate();
		}

		private bool MatchesFilter(Account account)
        {
			// A selected account overrides the group: with account A and group G both set, only
			// A's positions pass; with neither set, every position passes.
			if (selectedAccount != null && selectedAccount != account)
				return false;

			if(selectedAccount == null && selectedGroup != null && !selectedGroup.GetAccounts().Contains(account))
				return false;

			return true;
		}

		protected override List<OrderTypes.Position2> GetPositionList()
		{
			var positionList = new List<OrderTypes.Position2>();
			foreach (var position in base.GetPositionList())
			{
				if (MatchesFilter(position.GetAccount()))
					positionList.Add(position);
			}
			return positionList;
		}

		protected override void BaseDataCache_AddPositionEvent(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            if (!MatchesFilter(position.GetAccount()))
				return;

			base.BaseDataCache_AddPositionEvent(sender, position);
		}

		public override Accounts.PositionRow CreatePositionItem(OrderTypes.Position2 pos, SessionSettings sessionSettings)
		{
			return new PositionItem(pos, sessionSettings);
		}

		public override void destroy()
		{
			// Paired with the subscription in the constructor; the new delegate targets the same
			// method and instance.
			global::Charting.UserSession.Current.DCache.DepthCache.GetTargetAllocations().Unsubscribe(new Action(OnTargetAllocationsChanged));

			base.destroy();
		}
	}
}
